/*
 * Wraps an HTTP image-recognition service behind one shared AiCommon instance. A bitmap is encoded
 * as JPEG and posted, the reply's ctg candidates are filtered by its top5 similarity scores, and
 * the result goes to subscribers through static events rather than a return value. A successful
 * recognition stores the raw reply in recognizeStr and the score table in lstTopStr, and AiAdd and
 * AiConfirm both read these, so a recognition must succeed before either is called.
 * AiStudyRecognize chains the steps: it recognizes, then confirms when the item code is among the
 * candidates and adds it otherwise. Every request goes through one lazily built HttpClient, and
 * the async void methods catch their own errors instead of throwing to callers.
 */
using static AiManager.CommonFile.AiEntity;
using AiTControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DrasaRia;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Drawing;

namespace AiManager.CommonFile
{
    public class AiCommon
    {
        /// <summary>
        /// The single instance handed out by GetInstance; all recognition state below lives on it.
        /// </summary>
        private static AiCommon instance;
        private AiCommon()
        {

        }

        /// <summary>
        /// Creates the instance on first call and returns that same object on every later call.
        /// </summary>
        public static AiCommon GetInstance()
        {
            if (instance == null)
            {
                instance = new AiCommon();
            }
            return instance;
        }
        /// <summary>
        /// Seconds. Read only once, when G_HttpClient first builds the client, so later changes to
        /// it do not reach the client.
        /// </summary>
        public double AiReqTimeOut { get; set; } = 30.0;
        public string AiReqUrl { get; set; }
        /// <summary>
        /// Static, so AiSaveImgOpenCV calls are serialized even across separate objects.
        /// </summary>
        private static readonly object LockTackPicOpenCV = new object();
        private HttpClient _httpClient;
        /// <summary>
        /// Builds the shared client on first access and returns that same client afterwards. Every
        /// request method here uses it, so CancelPendingRequests in any catch block also cancels
        /// requests that other methods still have in flight.
        /// </summary>
        public HttpClient G_HttpClient
        {
            get
            {
                if (_httpClient == null)
                {
                    // The client asks for gzip/deflate below, so it must also decompress what comes back.
                    _httpClient = new HttpClient(new HttpClientHandler() { AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate });
                    _httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
                    _httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip,deflate");
                    _httpClient.DefaultRequestHeaders.Add("User-Agent", "python - requests / 2.18.4");
                    _httpClient.DefaultRequestHeaders.Add("Accept", "*/*");
                    // POST bodies are sent at once instead of waiting for a 100-Continue reply.
                    _httpClient.DefaultRequestHeaders.ExpectContinue= false;
                    _httpClient.Timeout = TimeSpan.FromSeconds(AiReqTimeOut);
                }

                return _httpClient;
            }
        }

        /// <summary>
        /// Last non-null top5 table; each row is [score, category]. GetTopStr reads it for
        /// AiConfirm.
        /// </summary>
        private List<List<string>> lstTopStr = null;
        /// <summary>
        /// Score most recently picked by GetTopStr, sent as the sim value in the confirm request.
        /// </summary>
        private string topStr = string.Empty;
        /// <summary>
        /// Raw JSON of the last successful recognition; AiAdd and AiConfirm take its feature value
        /// from here.
        /// </summary>
        private string recognizeStr = string.Empty;
        private string filePath { get; set; }

        private string fileName { get; set; }
        /// <summary>
        /// Uploads aiBitmap and raises RefreshAiRecognizeByPromEvent with the filtered candidates;
        /// bitmap itself is only forwarded to the event. Being async void, it returns to its caller
        /// at the first await and cannot be awaited.
        /// </summary>
        public async void AiRecognize(Bitmap bitmap,Bitmap aiBitmap,string aiFileName, string regzUrl, decimal aiSimilarity ,int aiRequestTime, bool aiIsManualRegz)
        {
            // This return happens before the try, so the finally that clears IsRecognizeStatus
            // does not run on this path.
            if (string.IsNullOrEmpty(regzUrl))
            {
                DrasaRiaMessageBox.ShowMsg("识别接口访问服务器地址为空!");
                return;
            }
            // A URL containing "11200" is recorded in AiUtils as the new-style endpoint along with
            // the URL itself; any other URL clears both values.
            if (regzUrl.Contains("11200"))
            {
                AiUtils.GetInstance().IsNewRegzUrl = true;
                AiUtils.GetInstance().NewLoadUrl = regzUrl;
            }
            else
            {
                AiUtils.GetInstance().IsNewRegzUrl = false;
                AiUtils.GetInstance().NewLoadUrl = "";
            }
            var httpClient = G_HttpClient;
            MultipartFormDataContent multipartFormData = new MultipartFormDataContent();
            try
            {
                byte[] fileBytes = ImageToBytes(aiBitmap);
                // ImageToBytes has shown why the image could not be read; the service is not at fault.
                if (fileBytes == null)
                    return;
                // The JPEG bytes go in a form part named "file", with aiFileName as its file name.
                multipartFormData.Add(new ByteArrayContent(fileBytes), "file", aiFileName);
                using (var rep = await httpClient.PostAsync(regzUrl, multipartFormData))
                {
                    // A non-2xx status throws here and lands in the catch, so no recognition event
                    // is raised.
                    rep.EnsureSuccessStatusCode();
                    string ret = await rep.Content.ReadAsStringAsync();
                    JObject intelReturnStr = JsonConvert.DeserializeObject<JObject>(ret);
                    // The reply must be a JSON object with "ctg" and "top5"; if either key is
                    // missing, GetValue returns null and ToString throws into the catch.
                    string ctgStr = intelReturnStr.GetValue("ctg").ToString();
                    string top5Str = intelReturnStr.GetValue("top5").ToString();
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    List<string> list = js.Deserialize<List<string>>(ctgStr);
                    List<List<string>> lstTop = js.Deserialize<List<List<string>>>(top5Str);
                    // A top5 that deserializes to null keeps the previous table, so a later
                    // GetTopStr matches against the older recognition.
                    if (lstTop != null)
                    {
                        lstTopStr = lstTop;
                    }
                    // Drops candidates whose top5 score is below aiSimilarity; the list is edited
                    // in place.
                    list = GetItemList(list, lstTop, aiSimilarity);
                    // Kept so that a following AiAdd or AiConfirm can reuse this reply's feature.
                    recognizeStr = ret;
                    fileName =  string.Empty;
                    filePath = string.Empty;
                    RefreshAiRecognizeByProm(list,bitmap,aiBitmap,top5Str,aiIsManualRegz);
                }

            }
            catch(Exception ex)
            {
                // Any exception that has a message opens the modal wait dialog, which blocks this
                // continuation until it closes. No event reaches subscribers on failure.
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    SetApacheServer();
                }
                httpClient.CancelPendingRequests();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    fileName = string.Empty;
                    filePath = string.Empty;
                }
                else
                {
                    fileName = string.Empty;
                    filePath = string.Empty;
                }
                
            }
            finally
            {
                if (multipartFormData != null)
                    multipartFormData.Dispose();
                // Also runs after the early return for a null image and after failures.
                AiUtils.GetInstance().IsRecognizeStatus = false;
            }
        }

        
        /// <summary>
        /// Registers itemCode as a new category for the feature from the last recognition, using
        /// similarity "1", and reports through RefreshAiAddByPromEvent. The success text does not
        /// depend on the reply body.
        /// </summary>
        public async void AiAdd(string itemCode,string addUrl)
        {
            string msg = string.Empty;
            if (string.IsNullOrEmpty(addUrl))
            {
                msg = "新增商品访问服务器地址为空!";
                RefreshAiAddByProm(msg);
                return;
            }
            var httpClient = G_HttpClient;
            MultipartFormDataContent multipartFormData = new MultipartFormDataContent();
            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                // Only feature is used from this parse; cat and sim are overwritten just below.
                AIAddProductSKU addSKu = js.Deserialize<AIAddProductSKU>(recognizeStr);
                addSKu.cat = new List<string>();
                addSKu.cat.Add(itemCode);
                addSKu.sim = new List<string>();
                addSKu.sim.Add("1");
                string feature = addSKu.feature;
                AIAddProductSKUList lstAddSKu = new AIAddProductSKUList();
                lstAddSKu.cat = addSKu.cat;
                lstAddSKu.sim = addSKu.sim;
                lstAddSKu.feature = new List<string>();
                lstAddSKu.feature.Add(feature);
                // With itemCode "123", this yields
                // {"cat":["123"],"sim":["1"],"feature":[<feature>]}.
                string jsonInput = JsonConvert.SerializeObject(lstAddSKu);

                byte[] fileBytes = Encoding.UTF8.GetBytes(jsonInput);
                // Sent as a form part named "json" with file name "json", not as a JSON request
                // body.
                multipartFormData.Add(new ByteArrayContent(fileBytes), "json", "json");

                using (var rep = await httpClient.PostAsync(addUrl, multipartFormData))
                {
                    rep.EnsureSuccessStatusCode();
                    string ret = await rep.Content.ReadAsStringAsync();
                    Console.WriteLine(ret);
                    msg = "商品新增成功.";
                    RefreshAiAddByProm(msg);
                }

            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    msg = "AIAdd:" + ex.Message;
                }
                httpClient.CancelPendingRequests();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // Matches the framework's default AggregateException message, in Chinese or in
                    // English, and replaces it with a service-starting notice. Any other message
                    // stays as "AIAdd:" plus the exception text.
                    if (ex.Message == "发生一个或多个错误。" || ex.Message == "One or more errors have occurred.")
                    {
                        msg = "AI服务正在启动,请稍后(30s左右)...";
                    }
                }
                else
                {
                    msg = "AiAdd连接服务器失败";
                }
                RefreshAiAddByProm(msg);
            }
            finally
            {
                if (multipartFormData != null)
                    multipartFormData.Dispose();
            }
        }


        /// <summary>
        /// Works like AiAdd, but sends the score that GetTopStr finds for itemCode in the last top5
        /// table instead of "1", and reports through RefreshAiConfirmByPromEvent.
        /// </summary>
        public async void AiConfirm(string itemCode,string confirmUrl)
        {
            string msg = string.Empty;
            if (string.IsNullOrEmpty(confirmUrl))
            {
                msg = "深度学习访问服务器地址为空!";
                RefreshAiConfirmByProm(msg);
                return;
            }
            var httpClient = G_HttpClient;
            MultipartFormDataContent multipartFormData = new MultipartFormDataContent();
            try
            {
                // Returns "" when itemCode is not among the last top5 categories, and that empty
                // score is still sent.
                topStr = GetTopStr(itemCode);
                JavaScriptSerializer js = new JavaScriptSerializer();
                AIAddProductSKU addSKu = js.Deserialize<AIAddProductSKU>(recognizeStr);
                addSKu.cat = new List<string>();
                addSKu.cat.Add(itemCode);
                addSKu.sim = new List<string>();
                addSKu.sim.Add(topStr);
                string feature = addSKu.feature;
                AIAddProductSKUList lstAddSKu = new AIAddProductSKUList();
                lstAddSKu.cat = addSKu.cat;
                lstAddSKu.sim = addSKu.sim;
                lstAddSKu.feature = new List<string>();
                lstAddSKu.feature.Add(feature);
                string jsonInput = JsonConvert.SerializeObject(lstAddSKu);
                
                byte[] fileBytes = Encoding.UTF8.GetBytes(jsonInput);
                multipartFormData.Add(new ByteArrayContent(fileBytes), "json", "json");
                using (var rep = await httpClient.PostAsync(confirmUrl, multipartFormData))
                {
                    rep.EnsureSuccessStatusCode();
                    string ret = await rep.Content.ReadAsStringAsync();
                    msg = "加深学习成功.";
                    RefreshAiConfirmByProm(msg);
                }

            }
            catch (Exception ex)
            {
                // Unlike AiAdd, this reports every failure message as it is, with no
                // service-starting substitution.
                httpClient.CancelPendingRequests();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    msg = "AiConfirm加深学习失败,连接服务器失败:" + ex.Message;
                }
                else
                {
                    msg = "AiConfirm加深学习失败,连接服务器失败";
                }
                RefreshAiConfirmByProm(msg);
            }
            finally
            {
                if (multipartFormData != null)
                    multipartFormData.Dispose();
            }
        }

        /// <summary>
        /// Recognizes aiBitmap, then passes the item to AiConfirm or AiAdd, which run on their own
        /// and raise their own events. RefreshAiStudyByPromEvent therefore fires only for an empty
        /// URL or for a failure caught here.
        /// </summary>
        public async void AiStudyRecognize(Bitmap aiBitmap,string fileName, string itemCode,string regzUrl,string addUrl, string confirmUrl, decimal aiSimilarity, int aiRequestTime)
        {
            string msg = string.Empty;
            if (string.IsNullOrEmpty(regzUrl))
            {
                msg = "自主学习访问服务器地址为空!";
                RefreshAiStudyByProm(msg);
                return;
            }
            if (regzUrl.Contains("11200"))
            {
                AiUtils.GetInstance().IsNewRegzUrl = true;
                AiUtils.GetInstance().NewLoadUrl = regzUrl;
            }
            else
            {
                AiUtils.GetInstance().IsNewRegzUrl = false;
                AiUtils.GetInstance().NewLoadUrl = "";
            }
            var httpClient = G_HttpClient;
            MultipartFormDataContent multipartFormData = new MultipartFormDataContent();
            try
            {
                byte[] fileBytes = ImageToBytes(aiBitmap);
                if (fileBytes == null)
                    return;
                multipartFormData.Add(new ByteArrayContent(fileBytes), "file", fileName);
                using (var rep = await httpClient.PostAsync(regzUrl, multipartFormData))
                {
                    rep.EnsureSuccessStatusCode();
                    string ret = await rep.Content.ReadAsStringAsync();
                    JObject intelReturnStr = JsonConvert.DeserializeObject<JObject>(ret);
                    string ctgStr = intelReturnStr.GetValue("ctg").ToString();
                    string top5Str = intelReturnStr.GetValue("top5").ToString();
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    List<string> list = js.Deserialize<List<string>>(ctgStr);
                    List<List<string>> lstTop = js.Deserialize<List<List<string>>>(top5Str);
                    if (lstTop != null)
                    {
                        lstTopStr = lstTop;
                    }
                    list = GetItemList(list, lstTop, aiSimilarity);
                    recognizeStr = ret;
                    fileName = string.Empty;
                    filePath = string.Empty;
                    // A null or empty list after filtering means no candidate reached
                    // aiSimilarity, so the item is added as new. For example, candidates
                    // ["123","456"] with itemCode "456" lead to a confirm.
                    if (list != null && list.Count > 0)
                    {
                        // Only a candidate that is itemCode itself counts as a match; "A123" is
                        // not item "123".
                        if (list.Any(p => p == itemCode))
                        {
                            // Not awaited: AiConfirm is async void, so this method finishes while
                            // the confirm request is still running.
                            AiConfirm(itemCode,confirmUrl);
                        }
                        else
                        {
                            AiAdd(itemCode, addUrl);
                        }
                    }
                    else
                    {
                        AiAdd(itemCode, addUrl);
                    }
                }

            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    SetApacheServer();
                }
                httpClient.CancelPendingRequests();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message == "发生一个或多个错误。" || ex.Message == "One or more errors have occurred.")
                    {
                        msg = "AiStudyRecognize:AI服务正在启动,请稍后(30s左右)...";
                    }
                    else if (ex.Message == "发送请求时出错。")
                    {
                        msg = "AiStudyRecognize:发送请求时出错, 请前往参数设置->基本设置->AI设置,尝试切换AI版本类型.";
                    }
                    else
                    {
                        msg = "AiStudyRecognize:连接服务器失败!";
                    }
                }
                else
                {
                    msg = "AiStudyRecognize:连接服务器失败!";
                }
                RefreshAiStudyByProm(msg);
            }
            finally
            {
                if (multipartFormData != null)
                    multipartFormData.Dispose();
            }
        }

        /// <summary>
        /// Asks the service, over GET, to drop its latest learning record. Only the exact reply
        /// "Last line deleted" gives the success text; any other reply raises the event with an
        /// empty message.
        /// </summary>
        public async void AiDelLast(string delLastUrl)
        {
            string msg = string.Empty;
            if (string.IsNullOrEmpty(delLastUrl))
            {
                msg = "删除最新一条学习记录访问服务器地址为空!";
                RefreshAiDelLastByProm(msg);
                return;
            }
            var httpClient = G_HttpClient;
            try
            {
                var rep = await httpClient.GetAsync(delLastUrl);
                rep.EnsureSuccessStatusCode();
                string ret = await rep.Content.ReadAsStringAsync();
                if (ret == "Last line deleted")
                {
                    msg = "删除最新一条学习记录成功.";
                }
                RefreshAiDelLastByProm(msg);

            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    msg = "delLast:" + ex.Message;
                }
                httpClient.CancelPendingRequests();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message == "发生一个或多个错误。" || ex.Message == "One or more errors have occurred.")
                    {
                        msg = "AI服务正在启动,请稍后(30s左右)...";
                    }
                }
                else
                {
                    msg = "delLast连接服务器失败";
                }
                RefreshAiDelLastByProm(msg);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Posts itemCode as a plain-text body. The replies "Deleted" and "Failed" both produce the
        /// success text, and any other reply produces an empty message.
        /// </summary>
        public async void AiDel(string itemCode, string delUrl)
        {
            string msg = string.Empty;
            if (string.IsNullOrEmpty(delUrl))
            {
                msg = "删除品类学习记录访问服务器地址为空!";
                RefreshAiDelByProm(msg);
                return;
            }
            var httpClient = G_HttpClient;
            try
            {
                StringContent strContent = new StringContent(itemCode);
                var rep = await httpClient.PostAsync(delUrl, strContent);
                rep.EnsureSuccessStatusCode();
                string ret = await rep.Content.ReadAsStringAsync();
                if (ret == "Deleted" || ret=="Failed")
                {
                    msg = "删除品类学习记录成功.";
                }
                RefreshAiDelByProm(msg);

            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    msg = "Del:" + ex.Message;
                }
                httpClient.CancelPendingRequests();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message == "发生一个或多个错误。" || ex.Message == "One or more errors have occurred.")
                    {
                        msg = "AI服务正在启动,请稍后(30s左右)...";
                    }
                }
                else
                {
                    msg = "Del连接服务器失败";
                }
                RefreshAiDelByProm(msg);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Fire-and-forget GET: the reply body and every error are discarded, so callers get no
        /// signal either way.
        /// </summary>
        public async void AiLoad(string loadUrl)
        {
            if (string.IsNullOrEmpty(loadUrl))
                return;
            var httpClient = G_HttpClient;
            try
            {
                using (var rep = await httpClient.GetAsync(loadUrl))
                {
                    rep.EnsureSuccessStatusCode();
                    string ret = await rep.Content.ReadAsStringAsync();
                }

            }
            catch
            {
            }
            finally
            {
            }
        }
        /// <summary>
        /// Removes from list, in place, each candidate that any top5 row names with a score below
        /// aiSimilarity, and returns that same list. Only categories containing "_" are compared,
        /// by their text before the first "_". For example, list ["123","456"] with rows
        /// [["0.95","123_a"],["0.40","456_b"]] and aiSimilarity 0.8 keeps "123" and removes "456".
        /// A candidate that no row names is kept. A null list comes back null, and a parse failure
        /// returns the list as edited so far.
        /// </summary>
        public List<string> GetItemList(List<string> list, List<List<string>> lstTop, decimal aiSimilarity)
        {
            List<string> lstItem = new List<string>();
            try
            {
                if (list != null && list.Count > 0 && lstTop != null && lstTop.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        string itemName = list[i];
                        for (int j = 0; j < lstTop.Count; j++)
                        {
                            var sim_ctgs = lstTop[j];
                            decimal sim = Convert.ToDecimal(sim_ctgs[0]);
                            string ctg = sim_ctgs[1];
                            if (ctg.Contains("_"))
                            {
                                string ctgNameStr = ctg.Split('_')[0];
                                if (ctgNameStr == itemName)
                                {
                                    if (sim < aiSimilarity)
                                    {
                                        list.RemoveAt(i);
                                        // Stepping back keeps the next candidate, now shifted into
                                        // slot i, from being skipped; break stops scanning rows
                                        // once a candidate is removed.
                                        i--;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                lstItem = list;
            }
            catch
            {
                lstItem = list;
            }
            return lstItem;
        }

        /// <summary>
        /// Returns the score of the first two-element row in lstTopStr whose category, before the
        /// first "_", equals itemName, and also stores it in topStr. Returns "" when lstTopStr is
        /// null or no row matches. For example, row ["0.91","123_x"] with itemName "123" gives
        /// "0.91".
        /// </summary>
        private string GetTopStr(string itemName)
        {
            try
            {
                if (lstTopStr != null)
                {
                    for (int i = 0; i < lstTopStr.Count; i++)
                    {
                        if (lstTopStr[i].Count == 2)
                        {
                            string ctg = lstTopStr[i][1];
                            if (!string.IsNullOrEmpty(ctg) && ctg.Contains('_'))
                            {
                                string[] ctgParts = ctg.Split('_');
                                if (ctgParts != null)
                                {
                                    if (ctgParts[0] == itemName)
                                    {
                                        topStr = lstTopStr[i][0];
                                        return topStr;
                                    }
                                }
                            }

                        }

                    }

                }
            }
            catch
            {

            }
            return "";
        }

        /// <summary>
        /// Maps "0", "1", "2" and "3" to 3, 5, 8 and 10 seconds. Any other value, null included,
        /// gives 20, so the initial 3 is always overwritten.
        /// </summary>
        public static int GetRequestTime(string timeIndex)
        {
            int requestTime = 3;
            if (timeIndex == "0")//3秒
                requestTime = 3;
            else if (timeIndex == "1")//5秒
                requestTime = 5;
            else if (timeIndex == "2")//8秒
                requestTime = 8;
            else if (timeIndex == "3")//10秒
                requestTime = 10;
            else//20秒
                requestTime = 20;
            return requestTime;
        }

        /// <summary>
        /// Always encodes as JPEG, whatever the source format. If saving fails it shows the error
        /// and returns null, and null must not be handed to ByteArrayContent.
        /// </summary>
        public static byte[] ImageToBytes(System.Drawing.Image image)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    // Save leaves the stream at its end, so it is rewound before Read copies all
                    // ms.Length bytes.
                    byte[] byteImage = new Byte[ms.Length];
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.Read(byteImage, 0, byteImage.Length);
                    return byteImage;
                }
            }
            catch (Exception ex)
            {
                DrasaRiaMessageBox.ShowMsg("图片转换失败:" + ex.Message);
            }
            return null;
        }

       

        /// <summary>
        /// Crops bitmap by the four corner points when any X coordinate is positive, otherwise uses
        /// the whole image, then starts AiRecognize as a manual recognition with both images.
        /// Because AiRecognize is async void, the lock covers only the cropping and the start of
        /// the upload; the request finishes after the lock is released.
        /// </summary>
        public void AiSaveImgOpenCV(Bitmap bitmap, string fileName, int aiOneX, int aiOneY, int aiTwoX, int aiTwoY, int aiThreeX, int aiThreeY, int aiFourX, int aiFourY, string regzUrl, decimal aiSimilarity, int aiRequestTime, string aiCutawayType)
        {
            lock (LockTackPicOpenCV)
            {
                int orgWidth = bitmap.Width;
                int orgHeight = bitmap.Height;
                try
                {
                    Bitmap bitmapAi = null;
                    if (aiOneX > 0 || aiTwoX > 0 || aiThreeX > 0 || aiFourX > 0)
                    {
                        // aiCutawayType "1" selects AiUtils.GetCoordinateBitmap; any other value,
                        // null included, selects GetOldCoordinateBitmap.
                        if (aiCutawayType=="1")
                            bitmapAi = AiUtils.GetCoordinateBitmap(bitmap, aiOneX, aiOneY, aiTwoX, aiTwoY, aiThreeX, aiThreeY, aiFourX, aiFourY);
                        else
                            bitmapAi = AiUtils.GetOldCoordinateBitmap(bitmap, aiOneX, aiOneY, aiTwoX, aiTwoY, aiThreeX, aiThreeY, aiFourX, aiFourY);

                    }
                    else
                    {
                        bitmapAi = bitmap;
                    }

                    AiRecognize(bitmap,bitmapAi,fileName, regzUrl, aiSimilarity, aiRequestTime, true);

                }
                catch (Exception ex)
                {
                    // Shows the source width and height with the error, so the corner coordinates
                    // can be checked against them.
                    DrasaRiaMessageBox.ShowMsg("图片错误(原图宽:" + orgWidth + ",高:" + orgHeight + "),请查看切图参数是否超过有效大小:" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Each Refresh*ByProm method below raises its matching static event only when a handler is
        /// attached; otherwise the message is dropped.
        /// </summary>
        public static event RefreshAiRecognizeEventHandler RefreshAiRecognizeByPromEvent;
        public static void RefreshAiRecognizeByProm(List<string> lstItem, Bitmap bitmap, Bitmap aiBitmap, string strTop, bool aiIsManualRegz)
        {
            if (RefreshAiRecognizeByPromEvent != null)
            {
                RefreshAiRecognizeByPromEvent(lstItem, bitmap, aiBitmap, strTop, aiIsManualRegz);
            }
        }
        public static event RefreshAiAddEventHandler RefreshAiAddByPromEvent;
        public static void RefreshAiAddByProm(string str)
        {
            if (RefreshAiAddByPromEvent != null)
            {
                RefreshAiAddByPromEvent(str);
            }
        }

        /// <summary>
        /// Raised by AiConfirm with either success or failure text.
        /// </summary>
        public static event RefreshAiConfirmEventHandler RefreshAiConfirmByPromEvent;
        public static void RefreshAiConfirmByProm(string str)
        {
            if (RefreshAiConfirmByPromEvent != null)
            {
                RefreshAiConfirmByPromEvent(str);
            }
        }

        /// <summary>
        /// Raised only by AiStudyRecognize, for its own empty-URL or failure messages.
        /// </summary>
        public static event RefreshAiStudyEventHandler RefreshAiStudyByPromEvent;
        public static void RefreshAiStudyByProm(string str)
        {
            if (RefreshAiStudyByPromEvent != null)
            {
                RefreshAiStudyByPromEvent(str);
            }
        }

        public static event RefreshAiDelLastEventHandler RefreshAiDelLastByPromEvent;
        public static void RefreshAiDelLastByProm(string str)
        {
            if (RefreshAiDelLastByPromEvent != null)
            {
                RefreshAiDelLastByPromEvent(str);
            }
        }

        public static event RefreshAiDelEventHandler RefreshAiDelByPromEvent;
        public static void RefreshAiDelByProm(string str)
        {
            if (RefreshAiDelByPromEvent != null)
            {
                RefreshAiDelByPromEvent(str);
            }
        }

        /// <summary>
        /// Shows a modal FrmAiWaiting, centered on screen, whose callback runs AiUtils.OpenCmd. It
        /// passes whether GetServerIsRun found "httpd" running, and that result also picks the
        /// waiting text. ShowDialog blocks the calling recognition method until the form closes.
        /// </summary>
        private void SetApacheServer()
        {
            bool IsOpen = false;
            string msgWait = "AI服务正在启动,请稍后...";
            if (AiUtils.GetInstance().GetServerIsRun("httpd"))
            {
                IsOpen = true;
                msgWait = "AI正在尝试执行load接口,请稍后...";
            }
            FrmAiWaiting frmUpdateData = new FrmAiWaiting((object objYun, EventArgs args) => {
                AiUtils.GetInstance().OpenCmd(IsOpen);
            }, 30, msgWait, true, true);
            frmUpdateData.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            frmUpdateData.ShowDialog();
        }
    }

    public class ObjClone<T> where T : class
    {
        /// <summary>
        /// Copies t through a Newtonsoft JSON round trip, so only what Newtonsoft serializes
        /// survives. On failure it shows the message and returns null.
        /// </summary>
        public static T DeepClone(T t)
        {
            try
            {
                string json = JsonConvert.SerializeObject(t);
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch(Exception ex)
            {
                DrasaRiaMessageBox.ShowMsg(ex.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// Pairs a candidate list with a message, using plain settable properties.
    /// </summary>
    public class CommonRecognize
    {
        public List<string> lstItem { get; set; }
        public string msg { get; set; }
    }
}
