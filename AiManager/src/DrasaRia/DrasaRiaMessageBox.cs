/*
 * Shows a fixed-size modal prompt with a centred message and one OK button. ShowMsg builds the
 * form, waits in ShowDialog, and disposes the form before returning the result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrasaRia
{
    /// <summary>
    /// 提示框: 显示消息, 点击确定关闭
    /// </summary>
    public class DrasaRiaMessageBox : Form
    {
        private DrasaRiaMessageBox(string msg)
        {
            this.Text = "提示";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new Size(400, 150);
            Label lblMsg = new Label() { Text = msg, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(this.Font.FontFamily, 11f) };
            // Setting DialogResult on the button makes a click close the modal form and return OK
            // from ShowDialog. AcceptButton also maps Enter to the same button.
            Button btnOk = new Button() { Text = "确定", Dock = DockStyle.Bottom, Height = 36, DialogResult = DialogResult.OK };
            this.Controls.Add(lblMsg);
            this.Controls.Add(btnOk);
            this.AcceptButton = btnOk;
        }

        /// <summary>
        /// 以模态方式显示消息
        /// </summary>
        public static DialogResult ShowMsg(string msg, params int[] msgType)
        {
            using (DrasaRiaMessageBox msgBox = new DrasaRiaMessageBox(msg))
            {
                return msgBox.ShowDialog();
            }
        }
    }
}
