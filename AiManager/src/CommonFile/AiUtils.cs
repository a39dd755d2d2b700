/*
 * Holds one shared helper object with recognition flags and a load URL, checks whether a named
 * process is running, starts a local web server service, crops bitmaps and deep-copies objects.
 * After the server work, OpenCmd asks the AI layer to load a URL built from NewLoadUrl. It reads
 * IsNewRegzUrl and NewLoadUrl through the shared instance, so set them before calling it. Its
 * sleeps block the calling thread while the service comes up.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using DrasaRia;

namespace AiManager.CommonFile
{
    public class AiUtils
    {
        /// <summary>
        /// Created lazily by GetInstance on its first call; every later call returns this same
        /// object.
        /// </summary>
        private static AiUtils instance;

        public bool IsRecognizeStatus { get; set; } = false;

        public bool IsNewRegzUrl { get; set; } = false;

        public string NewLoadUrl { get; set; }

        private AiUtils()
        {
        }

        public static AiUtils GetInstance()
        {
            if (instance == null)
            {
                instance = new AiUtils();
            }
            return instance;
        }

        /// <summary>
        /// Returns true at the first running process whose name contains serverName as a
        /// case-sensitive substring, so "ai" also matches "aiserver". Processes whose name cannot
        /// be read are skipped by the empty catch.
        /// </summary>
        public bool GetServerIsRun(string serverName)
        {
            bool result = false;
            Process[] processes = Process.GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                try
                {
                    if (processes[i].ProcessName.Contains(serverName))
                    {
                        result = true;
                        break;
                    }
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// With IsOpen true, only the load request is sent and the thread then waits 10 seconds.
        /// Otherwise the service is started first, but only if the server executable exists; the
        /// load request follows and the wait is 20 seconds. Any exception is shown in a message box
        /// instead of propagating.
        /// </summary>
        public void OpenCmd(bool IsOpen = false)
        {
            try
            {
                if (IsOpen)
                {
                    if (GetInstance().IsNewRegzUrl)
                    {
                        if (!string.IsNullOrEmpty(GetInstance().NewLoadUrl))
                        {
                            // Keeps the first 23 characters of the configured URL and appends
                            // "load"; a URL shorter than 23 characters throws here, and the catch
                            // below shows the error.
                            string url = GetInstance().NewLoadUrl.Substring(0, 23) + "load";
                            AiCommon.GetInstance().AiLoad(url);
                        }
                    }
                    Thread.Sleep(10000);
                }
                else
                {
                    string httpdPath = @"D:\DorteBex\Apache24\bin\httpd.exe";
                    bool httpdExists = File.Exists(Path.GetFullPath(httpdPath));
                    if (httpdExists)
                    {
                        using (Process process = new Process
                        {
                            StartInfo =
                        {
                            FileName = "cmd.exe",
                            UseShellExecute = false,
                            RedirectStandardInput = true,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true
                        }
                        })
                        {
                            process.Start();
                            // Starts the Apache service through a hidden cmd shell; "exit" closes the
                            // shell, and nothing waits for it or reads its output; the handles and
                            // pipes are released when the block ends.
                            process.StandardInput.WriteLine("sc start Apache2.4");
                            process.StandardInput.WriteLine("exit");
                        }
                        if (GetInstance().IsNewRegzUrl)
                        {
                            if (!string.IsNullOrEmpty(GetInstance().NewLoadUrl))
                            {
                                string url = GetInstance().NewLoadUrl.Substring(0, 23) + "load";
                                AiCommon.GetInstance().AiLoad(url);
                            }
                        }
                        Thread.Sleep(20000);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                DrasaRiaMessageBox.ShowMsg("AI服务启动失败:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns a new 640x480 bitmap with tmpMap drawn at the origin, clipped to the
        /// quadrilateral through the four points in the order given. Pixels outside that shape stay
        /// transparent, and any part of tmpMap beyond 640x480 is cut off.
        /// </summary>
        public static Bitmap GetCoordinateBitmap(Bitmap tmpMap, int oneX, int oneY, int twoX, int twoY, int threeX, int threeY, int fourX, int fourY)
        {
            Bitmap map = new Bitmap(640, 480);
            GraphicsPath path = new GraphicsPath();
            PointF[] pfs = { new PointF(oneX, oneY), new PointF(twoX, twoY), new PointF(threeX, threeY), new PointF(fourX, fourY) };
            path.AddPolygon(pfs);
            using (path)
            using (Graphics graph = Graphics.FromImage(map))
            using (Region region = new Region(path))
            {
                graph.Clip = region;
                graph.DrawImage(tmpMap, 0, 0);
            }
            return map;
        }

        /// <summary>
        /// Copies the axis-aligned rectangle that starts at (oneX, oneY), with width twoX - oneX
        /// and height fourY - oneY; the other coordinates are ignored. For example, the points
        /// (10,20), (110,20), (110,90) and (10,90) give a 100x70 crop. Clone throws if the
        /// rectangle has a non-positive size or lies outside tmpMap.
        /// </summary>
        public static Bitmap GetOldCoordinateBitmap(Bitmap tmpMap, int oneX, int oneY, int twoX, int twoY, int threeX, int threeY, int fourX, int fourY)
        {
            int width = twoX - oneX;
            int height = fourY - oneY;
            RectangleF cloneRect = new RectangleF(oneX, oneY, width, height);
            return tmpMap.Clone(cloneRect, tmpMap.PixelFormat);
        }

        public class ObjClone<T> where T : class
        {
            /// <summary>
            /// Serializes t into memory and deserializes a separate copy, so T and everything it
            /// references must be serializable. On failure the error is shown and null is returned.
            /// </summary>
            public static T DeepClone(T t)
            {
                try
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(stream, t);
                        byte[] data = stream.ToArray();
                        stream.Seek(0L, SeekOrigin.Begin);
                        return (formatter.Deserialize(new MemoryStream(data)) as T);
                    }
                }
                catch (Exception ex)
                {
                    DrasaRiaMessageBox.ShowMsg(ex.Message);
                    return default(T);
                }
            }
        }
    }
}
