/*
 * Shows a running message log in a text box with the newest entry on top, and writes each message
 * to the NLog logger as well. UpdateMsg adds a new timestamped line at the top through SetText.
 * AppendMsg instead edits the current top line through AppendText. Both run their edit with
 * Dispatcher.Invoke, so a caller on a background thread waits until the UI thread has applied the
 * change.
 */
using Common;
using Model;
using NLog;
using System;
using System.Windows.Controls;

namespace SMARTQC
{
    /// <summary>
    /// MessagePage.xaml 的交互逻辑
    /// </summary>
    public partial class MessagePage : Page
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private string strMessage { get; set; }

        private void SetText(string strText)
        {
            // Once the text passes 262144 characters, all earlier lines are discarded. Only the
            // new entry and a notice line remain.
            if (txtMessage.Text.Length > 262144)
            {
                txtMessage.Text = string.Format("{0}:{1}\r\n{2}", DateTime.Now.ToString(), strText, "日志过多，清除部分日志....");
            }
            else
            {
                // New entries go in front of the old text, so the newest message is always the
                // first line.
                txtMessage.Text = string.Format("{0}:{1}\r\n{2}", DateTime.Now.ToString(), strText, txtMessage.Text);
            }
        }

        public void UpdateMsg(string str)
        {
            txtMessage.Dispatcher.Invoke(new AppendMessageDelegate(this.SetText), new object[] { str });
            logger.Info(str);
        }

        public void AppendMsg(string str)
        {
            txtMessage.Dispatcher.Invoke(new AppendMessageDelegate(this.AppendText), new object[] { str });
            logger.Info(str);
        }

        /// <summary>
        /// Example: with the top line "10:00:00:Scan (350ms)" and strText " OK", the trailing
        /// "(350ms)" is replaced, which gives "10:00:00:Scan OK". Without such a marker, " OK" is
        /// added to the end of the line.
        /// </summary>
        private void AppendText(string strText)
        {
            // 获取当前文本的所有行
            string[] lines = txtMessage.Text.Split(new[] { "\r\n" }, StringSplitOptions.None);

            // 检查是否有至少一行内容
            if (lines.Length > 0)
            {
                // 获取第一行的内容
                string firstLine = lines[0];

                // 正则表达式模式匹配行尾的 (数字ms)
                var regex = new System.Text.RegularExpressions.Regex(@"\(\d+ms\)$");

                // 检查第一行末尾是否包含 (数字ms) 模式
                if (regex.IsMatch(firstLine))
                {
                    // 替换匹配的部分为传入的文本
                    firstLine = regex.Replace(firstLine, strText);
                }
                else
                {
                    // 如果没有匹配到，将文本追加到末尾
                    firstLine += strText;
                }

                // 更新第一行
                lines[0] = firstLine;

                // 重新组合所有行并设置回 TextBox
                txtMessage.Text = string.Join("\r\n", lines);
            }
            else
            {
                // 如果没有任何行（文本为空），直接追加传入的文本
                txtMessage.Text += strText;
            }
        }


        public MessagePage()
        {
            InitializeComponent();
        }

        public void SetFontSize(bool isFullScreen)
        {
            txtMessage.FontSize = isFullScreen ? 16 : 14;
        }

        /// <summary>
        /// Wraps SetText and AppendText so they can be passed to Dispatcher.Invoke.
        /// </summary>
        private delegate void AppendMessageDelegate(string str);
    }
}
