using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VoteRightNow;
using Xunit;

public class MainFormTests {
  // Creates MainForm as Main does and returns the toast window that it sends.
  static Form SendToast() {
    new MainForm();
    return Application.OpenForms.Cast<Form>().Last();
  }

  [Fact]
  public void StartShowsTheVoteToast() {
    string[] texts = SendToast().Controls.Cast<Control>().Select(c => c.Text).ToArray();
    Assert.Contains("Self-Host Vote", texts);
    Assert.Contains(texts, t => t.StartsWith("You have been using this Longhorn build"));
    Assert.Equal(new[] { "Vote Now", "Later" }, texts.Skip(texts.Length - 2));
  }
}
