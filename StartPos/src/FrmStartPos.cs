/*
 * Launcher form that resolves the POS executable from the ini, starts it as a separate process,
 * and closes itself during Load. It shows a warning only when the file is missing. GetPosExe
 * supplies the name, and StartPosExe turns it into a path and starts it. An empty return string
 * signals success.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace StartPos
{
    /// <summary>
    /// 启动界面: 读取 Config\POS.ini 中 [StartPos] PosExe 指定的 POS 程序, 启动后关闭自身
    /// </summary>
    public class FrmStartPos : Form
    {
        /// <summary>
        /// 未配置时默认启动的POS程序
        /// </summary>
        public const string DefaultPosExe = "AiPOS.exe";

        public FrmStartPos()
        {
            this.Text = "启动POS";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(320, 80);
            this.Controls.Add(new Label() { Text = "正在启动POS程序,请稍后...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            this.Load += FrmStartPos_Load;
        }

        private void FrmStartPos_Load(object sender, EventArgs e)
        {
            string msg = StartPosExe();
            if (!string.IsNullOrEmpty(msg))
            {
                MessageBox.Show(msg, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Close runs in Load whether or not the start worked, so the form closes right after
            // the attempt and any warning.
            this.Close();
        }

        #region 启动POS程序
        /// <summary>
        /// 读取要启动的POS程序名; 为空时使用 AiPOS.exe 并写回 ini
        /// </summary>
        public string GetPosExe()
        {
            new StartPOS().CreateDicFile("Config", "POS.ini");
            string posExe = StartPOS.GetIniValue("StartPos", "PosExe");
            // An empty or missing value falls back to AiPOS.exe and is written back, so later
            // starts read it from the ini.
            if (string.IsNullOrEmpty(posExe))
            {
                posExe = DefaultPosExe;
                StartPOS.WriteIniValue("StartPos", "PosExe", posExe);
            }
            return posExe;
        }

        /// <summary>
        /// 从程序目录启动POS程序; 成功返回空串, 程序文件不存在时返回提示信息
        /// </summary>
        public string StartPosExe()
        {
            string posPath = StartPOS.GetFilePath(GetPosExe());
            if (!File.Exists(posPath))
            {
                return "POS程序不存在:" + posPath;
            }
            // With UseShellExecute false the file is started directly. WorkingDirectory makes the
            // started program resolve relative paths against the StartPOS.GetFilePath() directory
            // rather than the launcher's.
            Process.Start(new ProcessStartInfo(posPath) { WorkingDirectory = StartPOS.GetFilePath(), UseShellExecute = false });
            return string.Empty;
        }
        #endregion
    }
}
