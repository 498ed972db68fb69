using System;
using System.Drawing;
using System.Windows.Forms;

namespace CtrlSetup
{
    /// <summary>
    /// グローバルアドレス接続時のパスワード認証に関する注意ダイアログ
    /// </summary>
    public class FormAuthConfirm : DialogForm
    {
        public FormAuthConfirm()
        {
            Label labelMessage1 = new Label() { Name = "labelMessage1", Text = MessageDefine.AuthConfirmMessage1, Location = new Point(12, 12), Size = new Size(460, 110) };
            Label labelMessage2 = new Label() { Name = "labelMessage2", Text = MessageDefine.AuthConfirmMessage2, Location = new Point(12, 126), Size = new Size(460, 50), ForeColor = Color.Red };
            Button buttonOK = new Button() { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(316, 186) };
            Button buttonCancel = new Button() { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(397, 186) };

            InitDialog(MessageDefine.AuthConfirmTitle, new Size(484, 221), buttonOK, buttonCancel, labelMessage1, labelMessage2);
        }
    }
}
