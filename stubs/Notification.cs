// Stand-in for the desktop shell's notification service (System.Windows.Desktop, System.Windows.Media),
// which no registry serves and these machines lack. Send() shows the toast as a small Windows Forms window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media;

namespace System.Windows.Desktop {
  public delegate void NotificationClickedEventHandler(object sender, NotificationClickedEventArgs e);

  public class NotificationClickedEventArgs : EventArgs {
    public int ID { get; set; }
  }

  public class NotificationButton {
    public string Text { get; set; }
    public int ID { get; set; }
  }

  public class Notification {
    private List<NotificationButton> buttons = new List<NotificationButton>();

    public string HeaderText { get; set; }
    public string BodyText { get; set; }
    // When set, a click on the body text raises NotificationClickedEvent with ID 0.
    public bool IsBodyClickable { get; set; }
    public ImageData HeaderIcon { get; set; }
    public event NotificationClickedEventHandler NotificationClickedEvent;

    public void AddButton(NotificationButton button) {
      buttons.Add(button);
    }

    public void Send() {
      Form window = new Form();
      window.Text = HeaderText;
      window.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      window.ClientSize = new Size(320, 150);

      PictureBox icon = new PictureBox();
      icon.Image = HeaderIcon.Image;
      icon.SetBounds(8, 8, 16, 16);
      Label header = new Label();
      header.Text = HeaderText;
      header.Font = new Font(window.Font, FontStyle.Bold);
      header.SetBounds(32, 8, 280, 16);
      Label body = new Label();
      body.Text = BodyText;
      body.SetBounds(8, 32, 304, 80);
      if (IsBodyClickable) {
        body.Click += delegate { Clicked(0); };
      }
      window.Controls.AddRange(new Control[] { icon, header, body });

      int left = 8;
      foreach (NotificationButton item in buttons) {
        Button button = new Button();
        button.Text = item.Text;
        button.SetBounds(left, 118, 80, 24);
        button.Click += delegate { Clicked(item.ID); };
        window.Controls.Add(button);
        left += 88;
      }
      window.Show();
    }

    private void Clicked(int id) {
      NotificationClickedEventArgs e = new NotificationClickedEventArgs();
      e.ID = id;
      if (NotificationClickedEvent != null) {
        NotificationClickedEvent(this, e);
      }
    }
  }
}

namespace System.Windows.Media {
  public class ImageData {
    // Loads the named image from the program's own folder.
    public ImageData(string name) {
      Image = Image.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
    }

    internal Image Image { get; private set; }
  }
}
