/*
 * Drives the diary's database classes and main window against real files through the static
 * CurrentUser, one test at a time. Each test creates a diary named after its own user and lists it
 * in users, so that Dispose, run after every test, deletes the file. Boxes closes every message
 * box the code shows and returns the captions for the tests to assert: 提示 after an add, edit or
 * delete, 成功 after a password change and 出错 on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelraTia;
using Xunit;

// CurrentUser is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DiaryTests : IDisposable
{
  /// <summary>
  /// Names must differ between tests, since creating a diary whose file already exists fails.
  /// </summary>
  private readonly List<string> users = new List<string>();

  public void Dispose()
  {
    // File.Delete does nothing for a missing file, so a test that fails before creating its diary
    // causes no error here.
    foreach (string user in users) File.Delete(Path.Combine(Application.StartupPath, user + ".mdb"));
  }

  /// <summary>Runs a job and closes each message box that it shows; returns their captions.</summary>
  private static List<string> Boxes(Action job)
  {
    List<string> captions = new List<string>();
    // A Windows Forms timer ticks through the message loop that a modal box runs, so it fires
    // while job is blocked in the box. It stops when disposed.
    using (Timer timer = new Timer { Interval = 50 })
    {
      timer.Tick += (s, e) =>
      {
        // The open modal forms are copied first because closing one changes OpenForms.
        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) { captions.Add(box.Text); box.Close(); }
      };
      timer.Start();
      job();
    }
    return captions;
  }

  /// <summary>Sets CurrentUser as the login does and creates the diary.</summary>
  private void NewDiary(string user, string password)
  {
    users.Add(user);
    CurrentUser.UserName = user;
    CurrentUser.PassWord = password;
    Assert.Empty(Boxes(() => new _database_CreatNewMDB()));
  }

  /// <summary>The entries as "时间|标题|正文", sorted, or null when the diary can't be read.</summary>
  private static string[] Entries()
  {
    _database_ConnectAndRead read = null;
    List<string> boxes = Boxes(() => read = new _database_ConnectAndRead());
    // A read that works shows no box; one that fails shows exactly one 出错.
    Assert.Equal(read.CommandDone ? new string[0] : new[] { "出错" }, boxes);
    // Sorted so the assertions do not depend on the order in which rows are read.
    return read.CommandDone ? read.ArrayInfo.Cast<string[]>().Select(e => string.Join("|", e)).OrderBy(e => e).ToArray() : null;
  }

  private static List<string> Add(string time, string title, string article)
  {
    return Boxes(() => new _database_AddItems().AddItems(time, title, article, false));
  }

  [Fact]
  public void CreatedDiaryIsEmpty()
  {
    NewDiary("create", "pw");
    Assert.Empty(Entries());
  }

  [Fact]
  public void AddedEntriesAreRead()
  {
    NewDiary("add", "pw");
    Assert.Equal(new[] { "提示" }, Add("2026-01-02 09:00", "二", "第二篇"));
    Add("2026-01-01 08:00", "一", "第一篇");
    Assert.Equal(new[] { "2026-01-01 08:00|一|第一篇", "2026-01-02 09:00|二|第二篇" }, Entries());
  }

  [Fact]
  public void EditKeepsTheTime()
  {
    NewDiary("edit", "pw");
    Add("2026-01-01 08:00", "一", "第一篇");
    Add("2026-01-02 09:00", "二", "第二篇");
    // The entry is found by its time text; its title and text are replaced and the other entry is
    // left alone.
    Assert.Equal(new[] { "提示" }, Boxes(() => new _database_EditItems().EditItems("2026-01-01 08:00", "改", "改过", false)));
    Assert.Equal(new[] { "2026-01-01 08:00|改|改过", "2026-01-02 09:00|二|第二篇" }, Entries());
  }

  [Fact]
  public void DeleteRemovesOneEntry()
  {
    NewDiary("delete", "pw");
    Add("2026-01-01 08:00", "一", "第一篇");
    Add("2026-01-02 09:00", "二", "第二篇");
    Assert.Equal(new[] { "提示" }, Boxes(() => new _database_DeleteItems().DeleteItems("2026-01-01 08:00", false)));
    Assert.Equal(new[] { "2026-01-02 09:00|二|第二篇" }, Entries());
  }

  [Fact]
  public void ChangedPasswordOpensTheDiaryAndTheOldOneNoLonger()
  {
    NewDiary("password", "old");
    Add("2026-01-01 08:00", "一", "第一篇");
    Assert.Equal(new[] { "成功" }, Boxes(() => new _database_ChangePwd("old", "new")));
    Assert.Equal("new", CurrentUser.PassWord);
    Assert.Single(Entries());
    // Reading with the old password must now fail, which Entries reports as null.
    CurrentUser.PassWord = "old";
    Assert.Null(Entries());
    // An empty password is written as NULL.
    Assert.Equal(new[] { "成功" }, Boxes(() => new _database_ChangePwd("new", "")));
    Assert.Single(Entries());
  }

  [Fact]
  public void MainWindowCreatesADiaryAndListsAnAddedEntry()
  {
    users.Add("window");
    using (MainForm form = new MainForm())
    {
      form.Show();
      // The boxes come in the order MainForm adds them; index 2 is the time box, holding the
      // default time.
      TextBox[] boxes = form.Controls.OfType<TextBox>().ToArray();
      Func<string, List<string>> click = text => Boxes(() => form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick());
      boxes[0].Text = "window";
      boxes[1].Text = "pw";
      Assert.Empty(click("新建"));
      boxes[3].Text = "一";
      boxes[4].Text = "第一篇";
      Assert.Equal(new[] { "提示" }, click("添加"));
      // The list item is the time, two spaces and the title.
      Assert.Equal(new[] { boxes[2].Text + "  一" }, form.Controls.OfType<ListBox>().Single().Items.Cast<string>());
    }
  }

  [Fact]
  public void RandomStringHasLettersAndDigits()
  {
    Assert.Matches("^[0-9A-Za-z]{200}$", new Welsario.RandString().getRandomString(200));
  }

  [Fact]
  public void SecondEntryWithTheSameTimeIsRefused()
  {
    NewDiary("duplicate", "pw");
    Add("2026-01-01 08:00", "一", "第一篇");
    Assert.Equal(new[] { "出错" }, Add("2026-01-01 08:00", "二", "第二篇"));
    Assert.Equal(new[] { "2026-01-01 08:00|一|第一篇" }, Entries());
  }

  [Fact]
  public void CreatingAnExistingDiaryFailsAndKeepsItsEntries()
  {
    NewDiary("exists", "pw");
    Add("2026-01-01 08:00", "一", "第一篇");
    Assert.Equal(new[] { "出错" }, Boxes(() => new _database_CreatNewMDB()));
    Assert.Equal(new[] { "2026-01-01 08:00|一|第一篇" }, Entries());
  }

  [Fact]
  public void PasswordWithBracketIsRefusedAndTheOldOneStays()
  {
    NewDiary("bracket", "old");
    // A password containing ] is refused with 出错. The stored password and CurrentUser keep the old
    // one, and the diary still opens.
    Assert.Equal(new[] { "出错" }, Boxes(() => new _database_ChangePwd("old", "a]b")));
    Assert.Equal("old", CurrentUser.PassWord);
    Assert.Empty(Entries());
  }
}
