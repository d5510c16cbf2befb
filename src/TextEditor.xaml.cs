/*
 * A small popup for editing one piece of text of at most 60 characters after trimming. The caller
 * passes its own position, the starting text and a context object. On confirmation the trimmed
 * text and that object go out through GetTextEvent and the window closes. Losing focus also closes
 * it, without raising the event. A live counter switches to a warning style once the limit is
 * passed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Forms = System.Windows.Forms;

namespace PassWordManager
{
    /// <summary>
    /// TextEditor.xaml 的交互逻辑
    /// </summary>
    public partial class TextEditor : Window
    {
        public delegate void GetTextHandler(object sender, string text);//处理从文本编辑器返回编辑结果的事件委托
        public event GetTextHandler GetTextEvent;//处理从文本编辑器返回编辑结果的事件实例化
        /// <summary>
        /// Passed back as the sender argument of GetTextEvent, so one handler can tell which field
        /// was being edited.
        /// </summary>
        private Object OBJ;//相关回调对象，用于让文本编辑器知道当前编辑的是哪个对象
        /// <summary>
        /// 打开编辑器
        /// </summary>
        /// <param name="L">当前窗口的左坐标</param>
        /// <param name="T">当前窗口的上坐标</param>
        /// <param name="text">当前文本编辑器要输入的初始字符</param>
        /// <param name="obj">相关回调对象，用于让文本编辑器知道当前编辑的是哪个对象</param>
        /// <param name="isMultiLine">决定编辑器的样式为多行可换行模式（默认）或单行不可换行模式</param>
        public TextEditor(double L,double T, string text, Object obj, bool isMultiLine = true)
        {
            InitializeComponent();
            // The popup is offset 250 down and 150 right of the coordinates passed in.
            Top = T + 250;
            Left = L + 150;
            Editor.Text = text;
            InputCountBar.Content = text.Length + "/60 字";
            OBJ = obj;
            if (isMultiLine)
            {
                Editor.AcceptsReturn = true;
            }
            else
            {
                Editor.AcceptsReturn = false;
            }
        }

        /// <summary>
        /// 编辑窗口失去焦点后关闭编辑窗口
        /// </summary>
        private void TextEditorWin_Deactivated(object sender, EventArgs e)
        {
            try
            {
                // This path closes without calling GetTextEvent, so the edit is discarded.
                TextEditorWin.Close();
            }
            catch(Exception)
            { 
            }
        }
        /// <summary>
        /// 关闭该窗口
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            TextEditorWin.Close();
        }
        /// <summary>
        /// 使用左键拖动窗口移动
        /// </summary>
        private void DragMoveWin(object sender, MouseButtonEventArgs e)
        {
            TextEditorWin.DragMove();
        }
        /// <summary>
        /// 保存文本编辑器的内容之后，关闭编辑器窗口，将输入内容自动回传调用编辑器的父窗口
        /// </summary>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Only the trimmed length is counted; over the limit, Confirm does nothing and the
            // window stays open, with the counter already in warning style.
            if (Editor.Text.Trim().Length > 60)
            {
                return;
            }
            // The event is raised directly, so a handler must be subscribed before the user can
            // confirm.
            GetTextEvent(OBJ, Editor.Text.Trim());
            TextEditorWin.Close();
        }
        /// <summary>
        /// 当编辑器中的字符串发生改变之后更新当前输入注释处的字数约束状态
        /// </summary>
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            int count = Editor.Text.Trim().Length;
            InputCountBar.Content = count + "/60 字";
            // NomalLabelColor and WarnColor must be resources that FindResource can reach from
            // this window.
            if (count <= 60)
            {
                InputCountBar.FontSize = 10;
                Editor.BorderThickness = new Thickness(0);
                InputCountBar.Foreground = (Brush)TextEditorWin.FindResource("NomalLabelColor");
            }
            else
            {
                InputCountBar.FontSize = 12;
                Editor.BorderThickness = new Thickness(1);
                InputCountBar.Foreground = (Brush)TextEditorWin.FindResource("WarnColor");
            }
        }
    }
}
