using System;
using System.Drawing;
using System.Windows.Forms;

namespace CtrlSetup
{
    /// <summary>
    /// 文字列入力ダイアログ（コントローラ名、シリアルNo.、MACアドレス）
    /// </summary>
    public class FormInputString : DialogForm
    {
        /// <summary>
        /// 入力値の検証（null のときは検証しない）
        /// </summary>
        public Func<string, bool> isValidString = null;

        public string NewString { get; private set; }

        private TextBox textBoxInput;
        private string currentString;
        private string confirmMessage;

        public FormInputString(string title, string current, string description, string confirm)
        {
            currentString = current ?? "";
            confirmMessage = confirm;
            NewString = currentString;

            Label labelDescription = new Label() { Name = "labelDescription", Text = description, Location = new Point(12, 12), Size = new Size(300, 70) };
            textBoxInput = new TextBox() { Name = "textBoxInput", Text = currentString, Location = new Point(12, 86), Width = 300 };
            Button buttonOK = new Button() { Name = "buttonOK", Text = "OK", Location = new Point(156, 120) };
            Button buttonCancel = new Button() { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, 120) };
            buttonOK.Click += buttonOK_Click;

            InitDialog(title, new Size(324, 155), buttonOK, buttonCancel, labelDescription, textBoxInput);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            string str = textBoxInput.Text;

            // 不正な値のときはダイアログを閉じない
            if (isValidString != null && !isValidString(str))
            {
                MessageBox.Show(this, "The value is invalid.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // 値が変わったときは確認する
            if (confirmMessage != "" && str != currentString)
            {
                if (MessageBox.Show(this, confirmMessage, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }
            }

            NewString = str;
            DialogResult = DialogResult.OK;
        }
    }
}
