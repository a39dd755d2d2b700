/*
 * Integration tests for AiCommon, run against the AiService process that the fixture starts once
 * for the class. The constructor empties feature_list before each test, so stored ids restart at
 * CODE_1. AiCommon reports its results through static events. The helpers subscribe a handler,
 * start the call, block for up to 20 seconds on a ManualResetEventSlim, and unsubscribe in finally
 * so that later tests do not receive the message. Teaching always recognizes a photo first and
 * then adds, and the tests expect the added record to carry the 48-value feature from that
 * recognition.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AiManager;
using AiManager.CommonFile;
using AiTControl;
using DrasaRia.TBLog;
using DrasaRia.TData;
using Xunit;

namespace PosTests
{
    /// <summary>
    /// 启动 AI 识别服务替身 (测试输出目录的 AiService.exe, 与测试共用 Data\Ai.db)
    /// </summary>
    public class AiServiceFixture : IDisposable
    {
        private readonly Process service;
        public readonly string Url;

        public AiServiceFixture()
        {
            // Binding to port 0 lets the OS choose a free loopback port; the probe is stopped so
            // the service can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            service = Process.Start(new ProcessStartInfo("mono", "AiService.exe " + Url) { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the service prints its listening line, so no test sends a request
            // before the listener has started.
            service.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            service.Kill();
        }
    }

    public class AiCommonTests : IClassFixture<AiServiceFixture>
    {
        private readonly string url;
        private readonly AiCommon ai = AiCommon.GetInstance();

        public AiCommonTests(AiServiceFixture fixture)
        {
            url = fixture.Url;
            // xUnit creates a new class instance for each test, so this delete runs before every
            // test and the expected ids such as 6901_1 stay predictable.
            AiHelper.GetInstance().GetSQLHelper().ExecuteNonQuery("delete from feature_list");
        }

        #region 辅助
        /// <summary>
        /// The 90-degree gradient runs from top to bottom, so the rows of the image differ in
        /// colour and the two photos give different features.
        /// </summary>
        private static Bitmap Photo(Color top, Color bottom)
        {
            Bitmap bitmap = new Bitmap(320, 240);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, 320, 240), top, bottom, 90f))
            {
                g.FillRectangle(brush, 0, 0, 320, 240);
            }
            return bitmap;
        }

        private static readonly Bitmap Apple = Photo(Color.Red, Color.Yellow);
        private static readonly Bitmap Pear = Photo(Color.Green, Color.White);

        /// <summary>
        /// 等待 subscribe 订阅的事件送来的消息
        /// </summary>
        private static string WaitMessage(Action<Action<string>> subscribe, Action<Action<string>> unsubscribe, Action start)
        {
            string msg = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // The handler keeps only the last message and releases the wait; Assert.True fails
            // with "no event" if nothing arrives within 20 seconds.
            Action<string> handler = s => { msg = s; done.Set(); };
            subscribe(handler);
            try
            {
                start();
                Assert.True(done.Wait(20000), "no event");
            }
            finally
            {
                unsubscribe(handler);
            }
            return msg;
        }

        private List<string> Recognize(Bitmap photo)
        {
            List<string> items = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // Only the item list is kept; the bitmaps, the top string and the manual flag are
            // ignored.
            RefreshAiRecognizeEventHandler handler = (lstItem, bitmap, aiBitmap, strTop, isManual) => { items = lstItem; done.Set(); };
            AiCommon.RefreshAiRecognizeByPromEvent += handler;
            try
            {
                // The busy flag is set by the test before the call, and the assertion after the
                // loop expects the flag to be cleared again.
                AiUtils.GetInstance().IsRecognizeStatus = true;
                ai.AiSaveImgOpenCV(photo, "photo.jpg", 0, 0, 0, 0, 0, 0, 0, 0, url + "recognize", 0.5m, 5, "1");
                Assert.True(done.Wait(20000), "no recognize result");
            }
            finally
            {
                AiCommon.RefreshAiRecognizeByPromEvent -= handler;
            }
            // AiRecognize 的 finally 在事件之后复位识别状态
            for (int i = 0; i < 50 && AiUtils.GetInstance().IsRecognizeStatus; i++) Thread.Sleep(20);
            // The loop above polls up to 50 times at 20 ms, about one second, because the flag is
            // cleared only after the event fires.
            Assert.False(AiUtils.GetInstance().IsRecognizeStatus);
            return items;
        }

        private string Add(string itemCode, string addUrl)
        {
            // Each lambda builds a new RefreshAiAddEventHandler around h; removal still works
            // because delegates with the same target and method compare equal.
            return WaitMessage(h => AiCommon.RefreshAiAddByPromEvent += new RefreshAiAddEventHandler(h), h => AiCommon.RefreshAiAddByPromEvent -= new RefreshAiAddEventHandler(h), () => ai.AiAdd(itemCode, addUrl));
        }

        private string Confirm(string itemCode)
        {
            return WaitMessage(h => AiCommon.RefreshAiConfirmByPromEvent += new RefreshAiConfirmEventHandler(h), h => AiCommon.RefreshAiConfirmByPromEvent -= new RefreshAiConfirmEventHandler(h), () => ai.AiConfirm(itemCode, url + "confirm"));
        }

        private string Del(string itemCode, string delUrl)
        {
            return WaitMessage(h => AiCommon.RefreshAiDelByPromEvent += new RefreshAiDelEventHandler(h), h => AiCommon.RefreshAiDelByPromEvent -= new RefreshAiDelEventHandler(h), () => ai.AiDel(itemCode, delUrl));
        }

        private string DelLast()
        {
            return WaitMessage(h => AiCommon.RefreshAiDelLastByPromEvent += new RefreshAiDelLastEventHandler(h), h => AiCommon.RefreshAiDelLastByPromEvent -= new RefreshAiDelLastEventHandler(h), () => ai.AiDelLast(url + "delLast"));
        }

        private void Teach(Bitmap photo, string itemCode)
        {
            Recognize(photo);
            Assert.Equal("商品新增成功.", Add(itemCode, url + "add"));
        }

        private static List<string> Ids()
        {
            // The order of this list is what the assertions compare against, and delete-latest
            // depends on it as well.
            return AILog.GetInstance().GetAi_feature_list().Select(f => f.id).ToList();
        }
        #endregion

        #region 1-7 识别、学习、新增、确认、删除
        [Fact]
        public void RecognizeOffersTheTaughtCodeFirst()
        {
            // Apple runs from red to yellow and Pear from green to white, so each photo should be
            // closest to its own taught code.
            Teach(Apple, "6901");
            Teach(Pear, "6902");
            Assert.Equal("6901", Recognize(Apple).First());
            Assert.Equal("6902", Recognize(Pear).First());
        }

        [Fact]
        public void StudyAddsNewCodeAndConfirmsKnownCode()
        {
            // On an empty table the first study raises the Add event. The second study, with the
            // code now known, raises the Confirm event and stores 6901_2.
            string msg = WaitMessage(h => AiCommon.RefreshAiAddByPromEvent += new RefreshAiAddEventHandler(h), h => AiCommon.RefreshAiAddByPromEvent -= new RefreshAiAddEventHandler(h),
                () => ai.AiStudyRecognize(Apple, "apple.jpg", "6901", url + "recognize", url + "add", url + "confirm", 0.5m, 5));
            Assert.Equal("商品新增成功.", msg);
            msg = WaitMessage(h => AiCommon.RefreshAiConfirmByPromEvent += new RefreshAiConfirmEventHandler(h), h => AiCommon.RefreshAiConfirmByPromEvent -= new RefreshAiConfirmEventHandler(h),
                () => ai.AiStudyRecognize(Apple, "apple.jpg", "6901", url + "recognize", url + "add", url + "confirm", 0.5m, 5));
            Assert.Equal("加深学习成功.", msg);
            Assert.Equal(new[] { "6901_1", "6901_2" }, Ids());
        }

        [Fact]
        public void AddStoresTheRecognizedFeature()
        {
            Recognize(Pear);
            Assert.Equal("商品新增成功.", Add("6902", url + "add"));
            FeatureMaster record = AILog.GetInstance().GetAi_feature_list().Single();
            Assert.Equal("6902_1", record.id);
            // 48 values come from a 4×4 grid times three colour channels.
            Assert.Equal(48, record.features.Split(',').Length);
        }

        [Fact]
        public void ConfirmStoresAnotherRecordForTheCode()
        {
            Teach(Apple, "6901");
            // Single holds because only one record, 6901_1, exists.
            Assert.Equal("6901", Recognize(Apple).Single());
            Assert.Equal("加深学习成功.", Confirm("6901"));
            Assert.Equal(new[] { "6901_1", "6901_2" }, Ids());
        }

        [Fact]
        public void DeleteRemovesEveryRecordOfTheCode()
        {
            Teach(Apple, "6901");
            Teach(Apple, "6901");
            Teach(Pear, "6902");
            Assert.Equal("删除品类学习记录成功.", Del("6901", url + "del"));
            Assert.Equal(new[] { "6902_1" }, Ids());
            // Both 6901 records are gone and only 6902_1 remains, so the Apple photo can no longer
            // offer 6901.
            Assert.DoesNotContain("6901", Recognize(Apple));
        }

        [Fact]
        public void DeleteLatestRemovesOnlyTheNewestRecord()
        {
            Teach(Apple, "6901");
            Teach(Pear, "6902");
            // The newest record is 6902_1, so only 6901_1 is left.
            Assert.Equal("删除最新一条学习记录成功.", DelLast());
            Assert.Equal(new[] { "6901_1" }, Ids());
        }

        [Fact]
        public void ServiceDownShowsWaitDialogThenAllowsTheNextRecognize()
        {
            // 有名为 httpd 的进程时, 等待窗口执行 load 并等待 10 秒
            string httpd = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "httpd");
            // A copy of sleep named httpd keeps a process with that name alive for 60 seconds.
            File.Copy("/bin/sleep", httpd, true);
            Process fakeHttpd = Process.Start(httpd, "60");
            try
            {
                AiUtils.GetInstance().IsRecognizeStatus = true;
                // Nothing is expected to answer on port 1, so the recognize request fails and the
                // waiting path is taken.
                ai.AiSaveImgOpenCV(Apple, "apple.jpg", 0, 0, 0, 0, 0, 0, 0, 0, "http://127.0.0.1:1/recognize", 0.5m, 5, "1");
                Form waiting = null;
                // Polls for up to 5 seconds until the waiting form appears.
                for (int i = 0; i < 50 && waiting == null; i++)
                {
                    Thread.Sleep(100);
                    waiting = Application.OpenForms.OfType<FrmAiWaiting>().FirstOrDefault();
                }
                Assert.NotNull(waiting);
                Assert.Equal("AI正在尝试执行load接口,请稍后...", waiting.Controls.OfType<Label>().Single().Text);
                // The busy flag stays set while the waiting dialog is open.
                Assert.True(AiUtils.GetInstance().IsRecognizeStatus);
                // Polls up to 150 times at 100 ms, which covers the 10-second wait.
                for (int i = 0; i < 150 && AiUtils.GetInstance().IsRecognizeStatus; i++) Thread.Sleep(100);
                Assert.False(AiUtils.GetInstance().IsRecognizeStatus);
                Assert.Empty(Application.OpenForms.OfType<FrmAiWaiting>());
            }
            finally
            {
                fakeHttpd.Kill();
            }
        }
        #endregion

        #region 规则
        [Fact]
        public void ItemListDropsCandidatesBelowSimilarityAndKeepsNamesWithoutUnderscore()
        {
            // Trace at 0.5: "A_1" scores 0.4 and is dropped, and so is the duplicate "A". "B_2"
            // scores 0.9 and gives "B". "C" has no underscore and is kept despite its 0.1, giving
            // ["B","C"].
            List<string> list = new List<string>() { "A", "B", "C", "A" };
            List<List<string>> top5 = new List<List<string>>()
            {
                new List<string>() { "0.4", "A_1" },
                new List<string>() { "0.9", "B_2" },
                new List<string>() { "0.1", "C" }
            };
            Assert.Equal(new[] { "B", "C" }, ai.GetItemList(list, top5, 0.5m));
        }

        [Theory]
        [InlineData("0", 3)]
        [InlineData("1", 5)]
        [InlineData("2", 8)]
        [InlineData("3", 10)]
        [InlineData(null, 20)]
        public void RequestTimeMapsIndexToSeconds(string index, int seconds)
        {
            // Index "0" maps to 3 seconds, "1" to 5, "2" to 8 and "3" to 10; null falls back to
            // 20.
            Assert.Equal(seconds, AiCommon.GetRequestTime(index));
        }

        [Fact]
        public void EmptyAddressGivesItsMessage()
        {
            // An empty or null address produces its message through the same event.
            Assert.Equal("新增商品访问服务器地址为空!", Add("6901", ""));
            Assert.Equal("删除品类学习记录访问服务器地址为空!", Del("6901", null));
        }

        [Fact]
        public void CoordinateBitmapsHaveTheirSizes()
        {
            Bitmap photo = new Bitmap(800, 600);
            // For these corners the new method yields 640×480, while the old one crops the 290×190
            // box (300−10 by 200−10).
            Assert.Equal(new Size(640, 480), AiUtils.GetCoordinateBitmap(photo, 10, 10, 300, 10, 300, 200, 10, 200).Size);
            Assert.Equal(new Size(290, 190), AiUtils.GetOldCoordinateBitmap(photo, 10, 10, 300, 10, 300, 200, 10, 200).Size);
        }
        #endregion
    }
}
