using System;
using System.Drawing;
using System.Windows.Forms;

namespace CtrlSetup
{
    /// <summary>
    /// 接続パスワード入力ダイアログ
    /// </summary>
    public class FormPasswordInput : DialogForm
    {
        private TextBox textBoxPassword;

        public string Password { get => textBoxPassword.Text; }

        public FormPasswordInput()
        {
            Label label = new Label() { Text = "Enter the connection password of the controller.", Location = new Point(12, 12), AutoSize = true };
            textBoxPassword = new TextBox() { Name = "textBoxPassword", UseSystemPasswordChar = true, Location = new Point(12, 36), Width = 260 };
            Button buttonOK = new Button() { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(116, 70) };
            Button buttonCancel = new Button() { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 70) };

            InitDialog("Password", new Size(284, 105), buttonOK, buttonCancel, label, textBoxPassword);
        }
    }
}
