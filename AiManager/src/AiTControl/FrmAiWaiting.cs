/*
 * Shows a small dialog with a message and closes it when its timer fires, when work finishes on a
 * thread-pool thread, or at whichever of the two comes first. The constructor only stores the
 * settings and builds the label. The Shown handler starts the timer and the work, so nothing runs
 * until the form is on screen. The timer is disposed when the form closes.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AiTControl
{
    /// <summary>
    /// 等待窗口: 显示后在后台线程执行 work, 执行完毕即关闭, 最迟 seconds 秒后关闭
    /// </summary>
    public class FrmAiWaiting : Form
    {
        private readonly EventHandler work;
        private readonly int seconds;
        /// <summary>
        /// 显示后是否执行 work, 执行完毕关闭窗口
        /// </summary>
        private readonly bool isRunWork;
        /// <summary>
        /// 是否到时间后关闭窗口
        /// </summary>
        private readonly bool isTimeClose;
        private readonly Timer timer = new Timer();

        public FrmAiWaiting(EventHandler work, int seconds, string message, bool isRunWork, bool isTimeClose)
        {
            this.work = work;
            this.seconds = seconds;
            this.isRunWork = isRunWork;
            this.isTimeClose = isTimeClose;
            this.Text = "请稍后";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(360, 100);
            this.Controls.Add(new Label() { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            this.Shown += FrmAiWaiting_Shown;
            this.FormClosed += (sender, e) => timer.Dispose();
        }

        private void FrmAiWaiting_Shown(object sender, EventArgs e)
        {
            if (isTimeClose)
            {
                // Interval is in milliseconds, and seconds below 1 are raised to 1: 0 or -5 closes
                // after 1000 ms, and 3 closes after 3000 ms.
                timer.Interval = Math.Max(1, seconds) * 1000;
                timer.Tick += (s, args) => this.Close();
                timer.Start();
            }
            if (isRunWork && work != null)
            {
                // ContinueWith runs whether work completes or throws. Close is posted to the UI
                // thread with BeginInvoke because the continuation runs off that thread.
                Task.Run(() => work(this, EventArgs.Empty)).ContinueWith(t =>
                {
                    if (!this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(this.Close));
                    }
                });
            }
        }
    }
}
