/*
 * Window for recognising a product from a photo. The user opens an image, starts recognition,
 * picks a candidate code, then learns, adds, confirms or deletes records through AiCommon calls.
 * Every setting is read once from the [AI] section when the form is built. Buttons only start the
 * calls, and results arrive through static AiCommon events whose handlers update the controls with
 * BeginInvoke. Handlers are subscribed in the constructor and removed in FormClosed, so the two
 * lists must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AiManager.CommonFile;

namespace Ai.MainMenu
{
    /// <summary>
    /// AI识别界面: 打开商品照片, 识别、学习、新增、确认、删除学习记录
    /// </summary>
    public class RecognizeUI : Form
    {
        #region 参数(Config\POS.INI [AI])
        private readonly string regzUrl = AiPosINI.GetIniValue("AI", "RegzUrl");
        private readonly string addUrl = AiPosINI.GetIniValue("AI", "AddUrl");
        private readonly string confirmUrl = AiPosINI.GetIniValue("AI", "ConfirmUrl");
        private readonly string delUrl = AiPosINI.GetIniValue("AI", "DelUrl");
        private readonly string delLastUrl = AiPosINI.GetIniValue("AI", "DelLastUrl");
        /// <summary>
        /// Parsed with invariant culture, so "0.85" gives 0.85 on any locale, and a missing or
        /// unparsable value leaves 0.
        /// </summary>
        private readonly decimal similarity = GetDecimal("Similarity");
        private readonly int requestTime = AiCommon.GetRequestTime(AiPosINI.GetIniValue("AI", "RequestTime"));
        /// <summary>
        /// These are the crop corner coordinates. Any missing or non-numeric key becomes 0, and
        /// GetAiBitmap treats all four X values at 0 or below as no cropping.
        /// </summary>
        private readonly int oneX = GetInt("OneX"), oneY = GetInt("OneY"), twoX = GetInt("TwoX"), twoY = GetInt("TwoY");
        private readonly int threeX = GetInt("ThreeX"), threeY = GetInt("ThreeY"), fourX = GetInt("FourX"), fourY = GetInt("FourY");
        /// <summary>
        /// Compared with "1" in GetAiBitmap to choose between the two crop methods, and also passed
        /// through to recognition.
        /// </summary>
        private readonly string cutawayType = AiPosINI.GetIniValue("AI", "CutawayType");

        private static int GetInt(string key)
        {
            // The TryParse result is ignored: on failure the out value is already 0, and that is
            // what gets returned.
            int.TryParse(AiPosINI.GetIniValue("AI", key), out int value);
            return value;
        }

        private static decimal GetDecimal(string key)
        {
            decimal.TryParse(AiPosINI.GetIniValue("AI", key), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value);
            return value;
        }
        #endregion

        #region 控件
        private readonly PictureBox picPhoto = new PictureBox() { Location = new Point(12, 12), Size = new Size(480, 360), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
        private readonly PictureBox picAi = new PictureBox() { Location = new Point(12, 384), Size = new Size(240, 180), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
        private readonly ListBox lstItem = new ListBox() { Location = new Point(508, 36), Size = new Size(220, 200) };
        private readonly TextBox txtTop = new TextBox() { Location = new Point(744, 36), Size = new Size(240, 200), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private readonly TextBox txtItemCode = new TextBox() { Location = new Point(590, 260), Size = new Size(200, 24) };
        private readonly ToolStripStatusLabel lblStatus = new ToolStripStatusLabel("请打开商品图片");
        private Bitmap photo;
        private string photoFileName = string.Empty;
        #endregion

        public RecognizeUI()
        {
            this.Text = "AI识别";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(1000, 600);
            this.Controls.AddRange(new Control[] { picPhoto, picAi, lstItem, txtTop, txtItemCode,
                new Label() { Text = "候选商品", Location = new Point(508, 12), AutoSize = true },
                new Label() { Text = "Top5", Location = new Point(744, 12), AutoSize = true },
                new Label() { Text = "商品编码", Location = new Point(508, 263), AutoSize = true } });
            AddButton("打开图片", 508, 300, BtnOpen_Click);
            AddButton("识别", 628, 300, BtnRecognize_Click);
            // Learning passes the cropped image from GetAiBitmap, the bare file name and the
            // trimmed code typed or picked in txtItemCode.
            AddButton("学习", 748, 300, (s, e) => AiCommon.GetInstance().AiStudyRecognize(GetAiBitmap(), photoFileName, txtItemCode.Text.Trim(), regzUrl, addUrl, confirmUrl, similarity, requestTime));
            AddButton("新增", 508, 350, (s, e) => AiCommon.GetInstance().AiAdd(txtItemCode.Text.Trim(), addUrl));
            AddButton("确认", 628, 350, (s, e) => AiCommon.GetInstance().AiConfirm(txtItemCode.Text.Trim(), confirmUrl));
            AddButton("删除", 748, 350, (s, e) => AiCommon.GetInstance().AiDel(txtItemCode.Text.Trim(), delUrl));
            AddButton("删除最新", 868, 350, (s, e) => AiCommon.GetInstance().AiDelLast(delLastUrl));
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(lblStatus);
            this.Controls.Add(statusStrip);
            // Picking a candidate copies its text into the code box, which the learn, add, confirm
            // and delete buttons read.
            lstItem.SelectedIndexChanged += (s, e) =>
            {
                if (lstItem.SelectedItem != null) txtItemCode.Text = lstItem.SelectedItem.ToString();
            };

            // The events are static, so these subscriptions keep referencing this form until
            // RecognizeUI_FormClosed removes them. Each += here needs its matching -= there.
            AiCommon.RefreshAiRecognizeByPromEvent += AiCommon_RefreshAiRecognize;
            AiCommon.RefreshAiStudyByPromEvent += ShowStatus;
            AiCommon.RefreshAiAddByPromEvent += ShowStatus;
            AiCommon.RefreshAiConfirmByPromEvent += ShowStatus;
            AiCommon.RefreshAiDelByPromEvent += ShowStatus;
            AiCommon.RefreshAiDelLastByPromEvent += ShowStatus;
            this.FormClosed += RecognizeUI_FormClosed;
        }

        private void AddButton(string text, int x, int y, EventHandler click)
        {
            Button button = new Button() { Text = text, Location = new Point(x, y), Size = new Size(110, 40) };
            button.Click += click;
            this.Controls.Add(button);
        }

        private void RecognizeUI_FormClosed(object sender, FormClosedEventArgs e)
        {
            AiCommon.RefreshAiRecognizeByPromEvent -= AiCommon_RefreshAiRecognize;
            AiCommon.RefreshAiStudyByPromEvent -= ShowStatus;
            AiCommon.RefreshAiAddByPromEvent -= ShowStatus;
            AiCommon.RefreshAiConfirmByPromEvent -= ShowStatus;
            AiCommon.RefreshAiDelByPromEvent -= ShowStatus;
            AiCommon.RefreshAiDelLastByPromEvent -= ShowStatus;
        }

        #region 按钮
        private void BtnOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog() { Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp|所有文件|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    OpenPhoto(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// 打开图片作为商品照片
        /// </summary>
        private void OpenPhoto(string fileName)
        {
            // The photo is kept so recognition and learning can reuse it. Only the bare file name
            // is passed with later calls.
            photo = new Bitmap(fileName);
            photoFileName = System.IO.Path.GetFileName(fileName);
            picPhoto.Image = photo;
            // Results from the previous photo are cleared so they are not shown against the new
            // one.
            picAi.Image = null;
            lstItem.Items.Clear();
            txtTop.Text = string.Empty;
            lblStatus.Text = "已打开图片:" + photoFileName;
        }

        private void BtnRecognize_Click(object sender, EventArgs e)
        {
            if (photo == null)
            {
                lblStatus.Text = "请先打开商品图片";
                return;
            }
            // 上一次识别结束(AiRecognize 的 finally 复位)之前不再发起识别
            if (AiUtils.GetInstance().IsRecognizeStatus)
            {
                return;
            }
            // The flag is set before the call, so a second click while recognition runs stops at
            // the check above.
            AiUtils.GetInstance().IsRecognizeStatus = true;
            lblStatus.Text = "正在识别...";
            // This only starts recognition. The candidate list, the AI picture and the Top5 text
            // are filled later by AiCommon_RefreshAiRecognize.
            AiCommon.GetInstance().AiSaveImgOpenCV(photo, photoFileName, oneX, oneY, twoX, twoY, threeX, threeY, fourX, fourY, regzUrl, similarity, requestTime, cutawayType);
        }

        /// <summary>
        /// 按切图参数取识别用的图片(与识别时的切图相同)
        /// </summary>
        private Bitmap GetAiBitmap()
        {
            // Returns the uncropped photo, or null, when there is no photo or every X coordinate
            // is 0 or less. For example, OneX=TwoX=ThreeX=FourX=0 skips cropping, while OneX=10
            // alone enables it.
            if (photo == null || !(oneX > 0 || twoX > 0 || threeX > 0 || fourX > 0))
                return photo;
            // A CutawayType of "1" picks GetCoordinateBitmap. Any other value, including empty,
            // uses GetOldCoordinateBitmap.
            if (cutawayType == "1")
                return AiUtils.GetCoordinateBitmap(photo, oneX, oneY, twoX, twoY, threeX, threeY, fourX, fourY);
            return AiUtils.GetOldCoordinateBitmap(photo, oneX, oneY, twoX, twoY, threeX, threeY, fourX, fourY);
        }
        #endregion

        #region AiCommon 事件(在界面线程上刷新)
        private void AiCommon_RefreshAiRecognize(List<string> lstItems, Bitmap bitmap, Bitmap aiBitmap, string strTop, bool aiIsManualRegz)
        {
            // BeginInvoke queues the update on the UI thread without blocking the thread that
            // raised the event.
            this.BeginInvoke(new Action(() =>
            {
                lstItem.Items.Clear();
                if (lstItems != null)
                {
                    lstItem.Items.AddRange(lstItems.ToArray());
                }
                picAi.Image = aiBitmap;
                txtTop.Text = strTop;
                // After the list is refilled, the status shows the first candidate, or the
                // no-match text when the list came back null or empty.
                lblStatus.Text = lstItem.Items.Count > 0 ? "识别完成: " + lstItem.Items[0] : "识别完成: 没有匹配的商品";
            }));
        }

        private void ShowStatus(string str)
        {
            // Shared by the study, add, confirm, delete and delete-latest events, each of which
            // only replaces the status text.
            this.BeginInvoke(new Action(() => lblStatus.Text = str));
        }
        #endregion
    }
}
