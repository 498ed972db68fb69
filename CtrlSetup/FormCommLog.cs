using System;
using System.Windows.Forms;
using CtrlSetupLib;

namespace CtrlSetup
{
    /// <summary>
    /// 通信ログウインドウ
    /// </summary>
    public class FormCommLog : Form
    {
        /// <summary>
        /// 表示中の通信ログウインドウ（表示していないときは null）
        /// </summary>
        public static FormCommLog formCommLog = null;

        private TextBox textBoxLog = new TextBox() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };

        public FormCommLog()
        {
            Text = "Communication Log";
            Controls.Add(textBoxLog);
        }

        public static void CloseCommlog()
        {
            if (formCommLog != null)
            {
                formCommLog.Close();
                formCommLog = null;
            }
        }

        /// <summary>
        /// エラー行を追加する（別スレッドから呼ばれることがある）
        /// </summary>
        public static void AddLogErr(string str)
        {
            FormCommLog form = formCommLog;
            if (form == null)
            {
                return;
            }
            string line = ControllerManager.LOG_HEADER_CMT + ControllerManager.LOG_HEADER_ERR + str + "\r\n";
            form.BeginInvoke(new Action(() => form.textBoxLog.AppendText(line)));
        }
    }
}
