/*
 * Runs MainForm and checks the toast window it sends. Each test finds a control on that window by
 * its text, raises its Click, and reads the URL that the browser script from the stubs folder
 * writes to a temp log, plus the VoteNow key under HKCU. The static constructor sets the
 * environment once for the whole class, before any test runs. The instance constructor then runs
 * before each test and deletes the log and the VoteNow key, so a URL or vote from one test does
 * not carry into the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using VoteRightNow;
using Xunit;

public class MainFormTests {
  static readonly string log = Path.GetTempFileName();

  // Puts the browser stand-in on PATH, logging to a file of the tests, and HKLM in a folder of their own.
  static MainFormTests() {
    // The folder is four levels above the test output directory. PATH entries are joined with ':',
    // the Unix separator, so the script is found first under Mono.
    string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
    Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
    Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);
    // A new random folder name for each test run means registry values written here never mix with
    // those of an earlier run.
    Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
  }

  public MainFormTests() {
    File.Delete(log);
    Registry.CurrentUser.DeleteSubKeyTree(@"Software\VoteNow", false);
  }

  // Creates MainForm as Main does and returns the toast window that it sends.
  static Form SendToast() {
    new MainForm();
    // Send() calls Show, which adds the toast to Application.OpenForms after the form that created
    // it, so Last() picks the toast.
    return Application.OpenForms.Cast<Form>().Last();
  }

  // Clicks the toast's control whose text starts with text, then returns what the browser stand-in
  // opened within the given seconds.
  static string Click(string text, int seconds) {
    Control control = SendToast().Controls.Cast<Control>().First(c => c.Text.StartsWith(text));
    // OnClick is protected, so reflection is used to raise Click. This runs the handlers that Send
    // attached, as a user click would.
    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    string opened = "";
    // Polls every 50 ms until the log has text or the time runs out. A 2-second wait therefore
    // allows about 40 reads before giving up with an empty string.
    for (DateTime end = DateTime.Now.AddSeconds(seconds); opened == "" && DateTime.Now < end; Thread.Sleep(50)) {
      opened = File.Exists(log) ? File.ReadAllText(log).Trim() : "";
    }
    return opened;
  }

  static string Vote(string buildLab) {
    // Under MONO_REGISTRY_PATH, this key is created in the temp folder rather than on the machine.
    RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
    key.SetValue("BuildLab", buildLab);
    key.SetValue("CurrentBuildNumber", "2766");
    key.Close();
    return Click("Vote Now", 10);
  }

  [Fact]
  public void StartShowsTheVoteToast() {
    string[] texts = SendToast().Controls.Cast<Control>().Select(c => c.Text).ToArray();
    Assert.Contains("Self-Host Vote", texts);
    Assert.Contains(texts, t => t.StartsWith("You have been using this Longhorn build"));
    // Send adds the icon, header and body first and the buttons after them in AddButton order, so
    // the last two texts are the two buttons.
    Assert.Equal(new[] { "Vote Now", "Later" }, texts.Skip(texts.Length - 2));
  }

  [Fact]
  public void TextClickOpensTheInformationPageAndExits() {
    Assert.Equal("http://info.example/selfhost/", Click("You have been using", 10));
    // An empty OpenForms shows that the click closed both the toast and the main form.
    Assert.Empty(Application.OpenForms);
  }

  [Fact]
  public void LaterOpensNothingRecordsNothingAndExits() {
    Assert.Equal("", Click("Later", 2));
    Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\VoteNow"));
    Assert.Empty(Application.OpenForms);
  }

  [Fact]
  public void VoteNowRecordsTheVoteOpensTheBallotAndExits() {
    // With BuildLab "2766.Lab06_N.010730-1915" and CurrentBuildNumber "2766", the ballot is
    // expected to carry lab=6 and build=2766.010730. The same build string is stored as VotedOn.
    Assert.Equal("http://ballot.example/selfhost2/?ballot=3&lab=6&build=2766.010730", Vote("2766.Lab06_N.010730-1915"));
    Assert.Equal("2766.010730", Registry.CurrentUser.OpenSubKey(@"Software\VoteNow").GetValue("VotedOn"));
    Assert.Empty(Application.OpenForms);
  }

  [Theory]
  [InlineData("2766.main.010730-1915", "lab=main&build=2766.010730")]
  [InlineData("2766.Lab99_N.010730-1915", "lab=BadLab&build=2766.010730")]
  public void BallotFollowsTheLabRules(string buildLab, string ballot) {
    // Only the tail of the URL is compared, so these cases check just the lab and build
    // parameters.
    Assert.EndsWith(ballot, Vote(buildLab));
  }
}
