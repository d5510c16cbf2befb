/*
 * Opens a password vault file with a typed password, lists its apps and their accounts, adds
 * accounts and edits an account's tip. Open_Click loads the vault into SC through IO, and SC stays
 * null until a correct password is given. Add_Click and the tip editor change the objects held in
 * SC and then call Save, which writes the whole vault back. ShowSecret then rebinds and refreshes
 * both lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PassWordManager
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private SecretIOsp IO = new SecretIOsp();//读写数据文件的对象
        private SecretM SC;//当前打开的保险箱，未打开时为null
        public MainWindow()
        {
            InitializeComponent();
            // The default path sits in the program's base directory, and the user can change it
            // before opening.
            PathBox.Text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Secret.dat");
        }

        /// <summary>
        /// 以输入的口令打开数据文件，文件为新文件或空文件时以该口令新建保险箱
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // A blank password is rejected before any file access, so a new vault never gets an
            // empty password.
            if (PwdBox.Password == "")
            {
                MessageBox.Show("请输入口令");
                return;
            }
            IO.SetFilePath(PathBox.Text);
            // A null result means the file could not be read at all, while a vault whose PWD is
            // null means a new or empty file.
            SC = IO.ReadSecret();
            if (SC == null)
            {
                MessageBox.Show("无法打开该文件");
            }
            else if (SC.PWD == null)
            {
                // The typed password becomes the new vault's password, and it is saved at once so
                // the next open is checked against it.
                SC.PWD = PwdBox.Password;
                SC.KV = new List<SecretKV>();
                Save();
            }
            else if (SC.PWD != PwdBox.Password)
            {
                // Dropping the vault on a mismatch leaves the other handlers refusing to work
                // until a correct open.
                SC = null;
                MessageBox.Show("口令错误");
            }
            // This runs on every branch, so a failed open clears the lists too.
            ShowSecret();
        }
        /// <summary>
        /// 将输入的账号密码添加到指定App中并保存
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            if (SC == null)
            {
                MessageBox.Show("请先打开保险箱");
                return;
            }
            if (KeyBox.Text == "")
            {
                MessageBox.Show("App名称不能为空");
                return;
            }
            SecretAP AP = new SecretAP();
            AP.Account = AccountBox.Text;
            AP.PassWord = PassWordBox.Text;
            AP.Tip = TipBox.Text;
            SecretKV KeyVal = new SecretKV();
            KeyVal.KEY = KeyBox.Text;
            KeyVal.VAL = new List<SecretAP> { AP };
            // AddKV merges into an existing app of the same name: an account with the same account
            // name and tip gets the new password, and any other account is appended.
            SC.AddKV(KeyVal);
            Save();
            ShowSecret();
        }
        /// <summary>
        /// 选中App后显示其中的所有账号
        /// </summary>
        private void AppList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SecretKV KeyVal = AppList.SelectedItem as SecretKV;
            // The account list is bound directly to the app's own VAL list, so refreshing it shows
            // later edits.
            APList.ItemsSource = KeyVal == null ? null : KeyVal.VAL;
        }
        /// <summary>
        /// 双击账号后在文本编辑器中编辑其描述
        /// </summary>
        private void APList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SecretAP AP = APList.SelectedItem as SecretAP;
            if (AP == null)
            {
                return;
            }
            // Editor_GetText casts the event sender to SecretAP, so it relies on the editor
            // passing back the account given here.
            TextEditor editor = new TextEditor(Left, Top, AP.Tip, AP);
            editor.GetTextEvent += Editor_GetText;
            editor.Show();
        }
        /// <summary>
        /// 接收文本编辑器返回的描述，写入对应账号并保存
        /// </summary>
        private void Editor_GetText(object sender, string text)
        {
            ((SecretAP)sender).Tip = text;
            // The tip is changed on the object inside SC, so saving SC writes it out.
            Save();
            ShowSecret();
        }
        /// <summary>
        /// 保存当前保险箱，未能保存时给出提示
        /// </summary>
        private void Save()
        {
            // A failed write only shows a message, and the change stays in memory.
            if (!IO.WriteSecret(SC))
            {
                MessageBox.Show("保险箱未能保存");
            }
        }
        /// <summary>
        /// 刷新App列表与当前App的账号列表
        /// </summary>
        private void ShowSecret()
        {
            // Refresh is needed because AddKV changes the same List instance, and that change
            // alone does not update the bound list.
            AppList.ItemsSource = SC == null ? null : SC.KV;
            AppList.Items.Refresh();
            APList.Items.Refresh();
        }
    }
}
