/*
 * Builds the diary window by hand and wires each button to the database classes. Those classes
 * take the user name and password from the static CurrentUser, which LogIn fills in. Every
 * successful login, add, save or delete calls Read, which replaces the list items and the entries
 * array together, so a list index picks the matching string array of time, title and text. Save
 * and delete find an entry by the text of the time box alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelraTia
{
    /// <summary>
    /// The main window: log in or create a diary, list its entries, add, save and delete one, and
    /// change the diary's password. The database classes' message boxes are its only feedback.
    /// </summary>
    class MainForm : Form
    {
        /// <summary>
        /// Tests look these boxes up by the order they join Controls: user 0, password 1, time 2,
        /// title 3, article 4 and new password 5. Reordering the Box calls breaks those tests.
        /// </summary>
        private readonly TextBox userBox, passwordBox, timeBox, titleBox, articleBox, newPasswordBox;
        private readonly ListBox entryList = new ListBox();
        /// <summary>
        /// Holds one string[] per list item, at the same index; only Read replaces it.
        /// </summary>
        private System.Collections.ArrayList entries = new System.Collections.ArrayList();

        public MainForm()
        {
            Text = "爱日记";
            ClientSize = new Size(640, 420);
            userBox = Box("用户名", 10, 10, 120);
            passwordBox = Box("密码", 200, 10, 120);
            passwordBox.UseSystemPasswordChar = true;
            Button("登录", 390, 10, (s, e) => LogIn(false));
            Button("新建", 480, 10, (s, e) => LogIn(true));

            entryList.SetBounds(10, 45, 250, 330);
            entryList.SelectedIndexChanged += (s, e) => ShowEntry();
            Controls.Add(entryList);

            timeBox = Box("时间", 270, 45, 300);
            // Default time of the next entry, to the second. A second add with the same time text
            // is refused.
            timeBox.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            titleBox = Box("标题", 270, 75, 300);
            articleBox = Box("正文", 270, 105, 300);
            articleBox.Multiline = true;
            articleBox.ScrollBars = ScrollBars.Vertical;
            articleBox.Height = 230;
            // Each call returns true on success, and only then is the list reread, so a failed
            // action leaves the list as it was.
            Button("添加", 330, 345, (s, e) => { if (new _database_AddItems().AddItems(timeBox.Text, titleBox.Text, articleBox.Text, false)) Read(); });
            Button("保存", 420, 345, (s, e) => { if (new _database_EditItems().EditItems(timeBox.Text, titleBox.Text, articleBox.Text, false)) Read(); });
            Button("删除", 510, 345, (s, e) => { if (new _database_DeleteItems().DeleteItems(timeBox.Text, false)) Read(); });

            newPasswordBox = Box("新密码", 10, 385, 120);
            Button("随机", 200, 385, (s, e) => newPasswordBox.Text = new Welsario.RandString().getRandomString(8));
            // Passes the remembered login password as the old one; the list is not reread.
            Button("修改密码", 290, 385, (s, e) => new _database_ChangePwd(CurrentUser.PassWord, newPasswordBox.Text));
        }

        /// <summary>A labelled text box at x, y.</summary>
        private TextBox Box(string label, int x, int y, int width)
        {
            Controls.Add(new Label { Text = label, Location = new Point(x, y + 3), AutoSize = true });
            TextBox box = new TextBox();
            box.SetBounds(x + 60, y, width, 23);
            Controls.Add(box);
            return box;
        }

        private void Button(string text, int x, int y, EventHandler click)
        {
            Button button = new Button { Text = text };
            button.SetBounds(x, y, 80, 25);
            button.Click += click;
            Controls.Add(button);
        }

        private void LogIn(bool create)
        {
            // These are set before creating, so a failed creation still leads to a read with the
            // typed name and password.
            CurrentUser.UserName = userBox.Text;
            CurrentUser.PassWord = passwordBox.Text;
            if (create) new _database_CreatNewMDB();
            Read();
        }

        /// <summary>Reads the diary again and lists its entries by 时间 and 标题.</summary>
        private void Read()
        {
            _database_ConnectAndRead read = new _database_ConnectAndRead();
            // On failure the old list and entries stay, still in step.
            if (!read.CommandDone) return;
            entries = read.ArrayInfo;
            entryList.Items.Clear();
            foreach (string[] entry in entries) entryList.Items.Add(entry[0] + "  " + entry[1]);
        }

        private void ShowEntry()
        {
            if (entryList.SelectedIndex < 0) return;
            string[] entry = (string[])entries[entryList.SelectedIndex];
            timeBox.Text = entry[0];
            titleBox.Text = entry[1];
            articleBox.Text = entry[2];
        }
    }
}
