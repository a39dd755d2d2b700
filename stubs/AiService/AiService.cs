// 替身(stand-in): AI 识别服务。HttpListener 监听参数给出的前缀 (如 http://127.0.0.1:11200/):
//   recognize  multipart 的 "file" 部分(JPEG): 由像素算出特征(4x4 网格的平均颜色), 与已存特征比较,
//              返回 {"ctg":[...],"top5":[["0.9731","CODE_3"],...],"feature":"..."}
//   add/confirm multipart 的 "json" 部分 ({cat, sim, feature}): 特征存为新记录 CODE_n
//   del        请求体为商品编码, 删除其全部记录: "Deleted", 没有记录时 "Failed"
//   delLast    删除最新一条记录: "Last line deleted"
//   load       重新读取特征库
// 记录存放在 DrasaRia.TData.AiHelper 打开的 feature_list 表 (经 AILog), POS 端可见学习结果。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DrasaRia.TBLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AiService
{
    class Program
    {
        private const int Grid = 4;

        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:11200/");
            listener.Start();
            Console.WriteLine("AI service listening on " + listener.Prefixes.First());
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string reply;
                try
                {
                    reply = Handle(context.Request);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    reply = ex.Message;
                }
                byte[] data = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        private static string Handle(HttpListenerRequest request)
        {
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            List<FeatureMaster> records = AILog.GetInstance().GetAi_feature_list();
            switch (request.Url.Segments.Last().Trim('/'))
            {
                case "recognize":
                    return Recognize(GetPart(request.ContentType, body, "file"), records);
                case "add":
                case "confirm":
                    return Store(Encoding.UTF8.GetString(GetPart(request.ContentType, body, "json")), records);
                case "del":
                    string itemCode = Encoding.UTF8.GetString(body).Trim();
                    List<string> ids = records.Where(r => CodeOf(r.id) == itemCode).Select(r => r.id).ToList();
                    return ids.Count > 0 && AILog.GetInstance().DeleteDAL(string.Join(",", ids)).IsSuccess ? "Deleted" : "Failed";
                case "delLast":
                    return records.Count > 0 && AILog.GetInstance().DeleteDAL(records.Last().id).IsSuccess ? "Last line deleted" : "Failed";
                case "load":
                    return "Loaded " + records.Count;
                default:
                    throw new InvalidOperationException("unknown path " + request.Url.AbsolutePath);
            }
        }

        private static string Recognize(byte[] jpeg, List<FeatureMaster> records)
        {
            double[] feature;
            using (Bitmap bitmap = new Bitmap(new MemoryStream(jpeg)))
            {
                feature = GetFeature(bitmap);
            }
            var top5 = records.Select(r => new { r.id, sim = Similarity(feature, Parse(r.features)) })
                .OrderByDescending(r => r.sim).Take(5).ToList();
            return JsonConvert.SerializeObject(new
            {
                ctg = top5.Select(r => CodeOf(r.id)).Distinct().ToList(),
                top5 = top5.Select(r => new[] { r.sim.ToString("0.0000", CultureInfo.InvariantCulture), r.id }).ToList(),
                feature = string.Join(",", feature.Select(v => v.ToString("0.######", CultureInfo.InvariantCulture)))
            });
        }

        /// <summary>
        /// 每个商品编码的特征存为新记录 CODE_n, n 接在该编码已有记录之后
        /// </summary>
        private static string Store(string json, List<FeatureMaster> records)
        {
            JObject input = JObject.Parse(json);
            List<string> cats = input["cat"].ToObject<List<string>>();
            List<string> features = input["feature"].ToObject<List<string>>();
            List<string> stored = new List<string>();
            for (int i = 0; i < cats.Count; i++)
            {
                int n = records.Where(r => CodeOf(r.id) == cats[i]).Select(r => int.TryParse(r.id.Substring(cats[i].Length + 1), out int k) ? k : 0).DefaultIfEmpty(0).Max() + 1;
                double[] feature = Parse(features[i]);
                FeatureMaster record = new FeatureMaster() { id = cats[i] + "_" + n, features = features[i], norm = (decimal)Math.Sqrt(feature.Sum(v => v * v)), feature_id = n };
                AILog.GetInstance().Add(record);
                records.Add(record);
                stored.Add(record.id);
            }
            return JsonConvert.SerializeObject(new { stored });
        }

        /// <summary>
        /// 4x4 网格中每格的平均 R、G、B (0..1)
        /// </summary>
        private static double[] GetFeature(Bitmap bitmap)
        {
            double[] feature = new double[Grid * Grid * 3];
            int[] counts = new int[Grid * Grid];
            int step = Math.Max(1, Math.Min(bitmap.Width, bitmap.Height) / 64);
            for (int y = 0; y < bitmap.Height; y += step)
            {
                for (int x = 0; x < bitmap.Width; x += step)
                {
                    Color c = bitmap.GetPixel(x, y);
                    int cell = y * Grid / bitmap.Height * Grid + x * Grid / bitmap.Width;
                    feature[cell * 3] += c.R / 255.0;
                    feature[cell * 3 + 1] += c.G / 255.0;
                    feature[cell * 3 + 2] += c.B / 255.0;
                    counts[cell]++;
                }
            }
            for (int i = 0; i < feature.Length; i++)
            {
                feature[i] /= Math.Max(1, counts[i / 3]);
            }
            return feature;
        }

        /// <summary>
        /// 1 减去平均绝对差: 相同为 1, 越不同越小
        /// </summary>
        private static double Similarity(double[] a, double[] b)
        {
            if (a.Length != b.Length) return 0;
            return 1 - a.Zip(b, (x, y) => Math.Abs(x - y)).Average();
        }

        private static double[] Parse(string features)
        {
            return (features ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        private static string CodeOf(string id)
        {
            int index = id.IndexOf('_');
            return index < 0 ? id : id.Substring(0, index);
        }

        /// <summary>
        /// 取 multipart/form-data 中名为 name 的部分的内容
        /// </summary>
        private static byte[] GetPart(string contentType, byte[] body, string name)
        {
            string boundary = "--" + contentType.Split(';').Select(s => s.Trim()).First(s => s.StartsWith("boundary=")).Substring(9).Trim('"');
            Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
            string text = latin1.GetString(body);
            foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int headerEnd = part.IndexOf("\r\n\r\n");
                if (headerEnd < 0) continue;
                string headers = part.Substring(0, headerEnd);
                if (headers.Contains("name=" + name + ";") || headers.Contains("name=\"" + name + "\""))
                {
                    string content = part.Substring(headerEnd + 4);
                    return latin1.GetBytes(content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content);
                }
            }
            throw new InvalidOperationException("multipart part not found: " + name);
        }
    }
}
