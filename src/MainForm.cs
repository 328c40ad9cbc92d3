using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Desktop;
using System.Windows.Media;

namespace VoteRightNow {
  public class MainForm : System.Windows.Forms.Form {
    public MainForm() {
      InitializeComponent();
    }

    [STAThread]
    public static void Main(string[] args) {
      Application.Run(new MainForm());
    }

    private void InitializeComponent() {
      // 
      // Main Form
      // 
      this.ClientSize = new System.Drawing.Size(1, 1);
      this.Text = "VoteRightNow";
      this.Name = "VoteRightNow";
      this.Opacity = 0.0;
      this.ShowInTaskbar = false;

      SendVoteToast();
    }


    #region Toast
    private void SendVoteToast() { 
      Notification toast = new Notification();

      toast.HeaderText = "Self-Host Vote";
      toast.BodyText = "You have been using this Longhorn build for a few hours now.  By using the Vote now button below, you can vote to let us know what you think of it.  To learn more, click this text.";
      // This makes clicks on the body text raise ID 0, which opens the information page.
      toast.IsBodyClickable = true;

      // Default Actions
      // ID 0 - Whole Toast Notificaiton
      // ID 1 - "Vote Now"
      // ID 2 - "Later"

      NotificationButton ButtonNow = new NotificationButton();    
      ButtonNow.Text = "Vote Now";
      ButtonNow.ID = 1;
      toast.AddButton(ButtonNow);

      NotificationButton ButtonLater = new NotificationButton();    
      ButtonLater.Text = "Later";
      ButtonLater.ID = 2;
      toast.AddButton(ButtonLater);

      toast.HeaderIcon = new ImageData("ThumbsUp.png");

      toast.NotificationClickedEvent += new NotificationClickedEventHandler(NotificationClicked);
      toast.Send();
    }

    private void NotificationClicked(Object sender, NotificationClickedEventArgs e) {
      switch (e.ID) {
        case 0: 
          // User clicked on the whole notification.
          OpenLonghornVoteInfoPage();
          break;

        case 1:
          // User clicked the "Vote Now" Button
          OpenSelfHostVotePage();
          break;

        case 2:
          // User clicked the "Later" Button
          break;

        default:
          break;
      }
      // Exit the app once the user has made a decision
      Application.Exit();
    }
    #endregion Toast

    private void OpenLonghornVoteInfoPage() {
      Process newProc;
      newProc = Process.Start("IExplore.exe", "http://info.example/selfhost/"); 
    }

    private void OpenSelfHostVotePage() {

      // write the real build number with both the build date time 
      // this should allow us to differentiate between different daily builds and 
      // tell when the latest daily build installed
      // The result has the form "<CurrentBuildNumber>.<six characters from BuildLab>".
      string buildnumber = GetBuildnumber() + "." + GetBuildDateTime();
      RegistryKey rkVoteNow = Registry.CurrentUser.OpenSubKey("Software", true);
      rkVoteNow.CreateSubKey("VoteNow").Close();
      rkVoteNow.Close();
      rkVoteNow = Registry.CurrentUser.OpenSubKey(@"Software\VoteNow", true);
      rkVoteNow.SetValue("VotedOn", buildnumber);
      rkVoteNow.Close();

      string lab = GetLAB();
      Process newProc;
      string selfhostvoteURL= "http://ballot.example/selfhost2/?ballot=3&lab=" + lab + "&build=" + buildnumber;
      newProc = Process.Start("IExplore.exe", selfhostvoteURL);
    }

    private string GetBuildDateTime() {
      //  Registry Key Information
      // Current Version
      // Software\Microsoft\Windows NT\CurrentVersion
      // Relevant Values
      //     BuildLab              // 5.0.2766.main(universal).010730-1915
      RegistryKey rkCurrentVersion = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
      // GetValue returns null when BuildLab is absent, so the Substring calls below would throw.
      string buildlab = (string)rkCurrentVersion.GetValue("BuildLab");
      rkCurrentVersion.Close();

      string builddatetime;
      // get the build date time and return it
      if(GetLAB() != "main")
        builddatetime = buildlab.Substring(13,6);
      else
      // main labs do not have the same format so use this.
         	builddatetime = buildlab.Substring(10,6);

      return builddatetime;
    }

    private string GetLAB() {
      RegistryKey rkCurrentVersion = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
      string buildlab = (string)rkCurrentVersion.GetValue("BuildLab");
      // This sets the hidden form's caption to the raw BuildLab string as a side effect.
      this.Text = buildlab;
      rkCurrentVersion.Close();

      // its a very good idea to pass in a string for both labname and lab, instead of an enum. This way we dont change code every time new labs show up.
      // but we still need to convert it to the correct numbers we are using, because of the voting page that uses fixed indexs to the labs.
        if(0 == String.Compare("Lab01", 0, buildlab, 5, 5, true)) { // five characters to examine
                return "1";
          } else if(0 ==  String.Compare("Lab02", 0, buildlab, 5, 5, true)) { // five characters to examine
                return "2";
          } else if(0 ==  String.Compare("Lab21", 0, buildlab, 5, 5, true)) { // five characters to examine
                return "21";
          } else if(0 ==  String.Compare("Lab03", 0, buildlab, 5, 5, true)) { // five characters to examine
                return "3";
          } else if(0 ==  String.Compare("Lab04", 0, buildlab, 5, 5, true)) { // five characters to examine
                return "4";
          } else if(0 ==  String.Compare("Lab06", 0, buildlab, 5, 5, true)) { // five characters to examine
                return "6";
          } else if(0 ==  String.Compare("Lab07", 0, buildlab, 5, 5, true)) { // five characters to examine
                return "7";
          } else if(0 ==  String.Compare("main", 0, buildlab, 5, 4, true)) { // four characters to examine
                return "main";
          } else
          return "BadLab";
    }

    private string GetBuildnumber() {
            
      //  Registry Key Information
      // Current Version
      // Software\Microsoft\Windows NT\CurrentVersion
      // Relevant Values
      //     CurrentBuildNumber              // 5.0.2766 or 2597, etc.
      RegistryKey rkCurrentVersion = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
      string buildnum = (string)rkCurrentVersion.GetValue("CurrentBuildNumber");
      rkCurrentVersion.Close();

      return buildnum;
    }



  }
}
