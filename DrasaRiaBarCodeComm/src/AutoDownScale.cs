/*
 * Pushes item data to the configured barcode scales on a background thread, when the trade type
 * and the auto-push setting allow it. AutoDownLoad starts a thread that waits up to about 15
 * seconds for a cloud data download to finish and then calls DownLoadScale. DownLoadScale loads
 * the items and, if enabled, writes promotional prices into them. It then exports text files for
 * brand codes "0" and "1" and sends them to each of those scales in turn, and finally builds an
 * XML task for all brand "3" scales in DownTld. A static flag checked and set under a lock keeps
 * two pushes from overlapping, and a finally block clears it.
 */
using DrasaRia.Common;
using DrasaRia.ItemManage.BLL;
using DrasaRia.ItemManage.Entity;
using DrasaRia.TLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

namespace DrasaRia.BarCodeComm
{
    /// <summary>
    /// 自动下传条码秤
    /// </summary>
    public class AutoDownScale
    {
        #region 字段
        /// <summary>
        /// Created on the first GetInstance call and returned on every later call.
        /// </summary>
        private static AutoDownScale Instance;
        private static string strDicBarCode = Application.StartupPath + "\\BarCode";
        /// <summary>
        /// CopyBarCodeText takes a timestamped copy of this file for each scale before that scale
        /// is sent to.
        /// </summary>
        private static string strBarCodeFileName = Application.StartupPath + "\\BarCode\\BarCode.txt";

        /// <summary>
        /// 顶尖原dll
        /// </summary>
        private static string strAclasSourceLibFileName = Application.StartupPath + "\\ComDll\\Aclas\\AclasSDK.dll";
        /// <summary>
        /// 顶尖目标地址
        /// </summary>
        private static string strAclasDestLibFileName = Application.StartupPath + "\\AclasSDK.dll";
        /// <summary>
        /// 新托利多dll目录
        /// </summary>
        private string strNewTldDllPath = "ComDll/NewTld/";

        /// <summary>
        /// 日志目录
        /// </summary>
        private string DicDownLog { get; set; } = Application.StartupPath + "\\BarCode\\DownLog";
        /// <summary>
        /// 是否正在下传
        /// </summary>
        private static bool DownBarProcess { get; set; } = false;
        /// <summary>
        /// 下传标志的检查与置位锁
        /// </summary>
        private static readonly object DownBarLock = new object();
        #endregion
        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static AutoDownScale GetInstance()
        {
            if(Instance == null)
            {
                Instance = new AutoDownScale();
            }
            return Instance;
        }
        /// <summary>
        /// 自动下传
        /// </summary>
        private void DownBarScale()
        {
            //检查是否有后台下载中
            var iWaitTime = 0;
            // 如果没下载完过15秒后退出执行下载
            bool IsRunDown = true;
            // Polls once a second while the cloud download is running. After 15 polls the push is
            // skipped entirely, not started late. For example, if the status clears after 3
            // seconds, iWaitTime is 3 and the push runs.
            while (CommonParam.GetInstance().YunDownloadDataStatus)
            {
                if (iWaitTime >= 15)
                {
                    IsRunDown = false;
                    break;
                }

                Thread.Sleep(1000);
                iWaitTime++;
            }
            if (IsRunDown)
                DownLoadScale();
        }
        /// <summary>
        /// 自动下载
        /// </summary>
        public void AutoDownLoad()
        {
            // Only these three trade types push automatically; any other trade type never starts
            // the thread.
            bool bIsRun = SysConfig.GetInstance().TradeType == TradeTypeEnum.Restaurant
                       || SysConfig.GetInstance().TradeType == TradeTypeEnum.Fruit 
                       || SysConfig.GetInstance().TradeType == TradeTypeEnum.FreshSea;

            // DownBarProcess is checked here and again inside DownLoadScale, where it is checked
            // and set under one lock, so of two threads started close together only one pushes.
            if (SysConfig.GetInstance().SysINIData.IsAutoDownScale
                && !DownBarProcess && bIsRun)
            {
                // A background thread does not keep the process alive at exit, so an unfinished
                // push can be cut off when the application closes.
                Thread Thread = new Thread(() => DownBarScale());
                Thread.IsBackground = true;
                Thread.Start();
            }
        }
        /// <summary>
        /// 自动下载
        /// </summary>
        private void DownLoadScale()
        {
            // Checked and set together before the try: a call that finds a push running returns
            // without reaching the finally block, so it never clears the running push's flag.
            lock (DownBarLock)
            {
                if (DownBarProcess)
                    return;
                DownBarProcess = true;
            }
            try
            {
                // The item list is loaded once per push and shared by every brand below, including
                // the promotional prices written into it.
                var model = ItemBLL.getInstance().GetBarCodeMoudle(string.Empty, string.Empty, 10000, 1, false, string.Empty);
                // Returning here still runs the finally block, so the running flag is cleared.
                if (model.Data == null || model.Data.Count == 0)
                    return;
                var lstItems = model.Data;

                //是否下传特价
                bool IsDownSpecialPrice = SysConfig.GetInstance().G_hardwareConfig.DownSpecialPrice;

                //不开启下传特价不执行
                if (IsDownSpecialPrice)
                {
                    var dtItem = PromItemBLL.GetInstance().GetPromItemByMeasureBarList(string.Empty);
                    //处理特价下载的问题[称重商品]
                    for (int i = 0; dtItem != null && i < dtItem.Rows.Count; i++)
                    {
                        var dr = dtItem.Rows[i];
                        var itemCode = $"{dr["ItemCode"]}";
                        var item = lstItems.FirstOrDefault(p => string.Compare(p.ItemCode, itemCode, true) == 0);
                        if (item != null)
                        {
                            var itemValue = dr["ItemValue"];
                            // A null promotional value leaves the item's retail price unchanged.
                            // Otherwise both RetailPrice and StrPromDiscPrice are overwritten on
                            // the shared item objects, so every later export uses the promotional
                            // price.
                            if (itemValue != DBNull.Value)
                            {
                                item.RetailPrice = ConvertData.GetDecimalValue(itemValue);
                                item.StrPromDiscPrice = itemValue.ToString();
                            }
                        }
                    }
                }

                var lstBarScale = BarCodeAll.GetInstance().LoadScales();
                // With no scales configured, nothing is exported; only a business log line asks
                // for scale IPs to be set up.
                if (lstBarScale == null || lstBarScale.Count == 0)
                {
                    Log.SaveLogByBusiness("请先配置条码秤对应的设备IP地址");
                    return;
                }

                var lstList = lstBarScale.FindAll(p => p.Brand.Equals("0")).ToList();
                if (lstList != null && lstList.Count > 0) //存在大华
                {
                    // A failed export is only logged. The per-scale loop below still runs for
                    // brand "0" scales, using whatever text file already exists.
                    if (!BarCodeAll.GetInstance().GetBarCodeForTxt(BarCodesCaleType.DH, NewAndOldType.New,ProcessType.PLU, lstItems))
                    {
                        Log.SaveLogByBusiness("大华导出文件失败,无法下载");
                    }
                }

                var lstDJ = lstBarScale.FindAll(p => p.Brand.Equals("1")).ToList();
                if (lstDJ != null && lstDJ.Count > 0)
                {
                    // Same as the brand "0" export: a failure is logged and does not stop the
                    // sends below.
                    if (!BarCodeAll.GetInstance().GetBarCodeForTxt(BarCodesCaleType.DJ, NewAndOldType.New, ProcessType.PLU, lstItems))
                    {
                        Log.SaveLogByBusiness("顶尖导出文件失败,无法下载");
                    }
                }

                // Only brand "0" and "1" entries are sent one by one here. Brand "3" scales are
                // handled together later in DownTld.
                var lstBars = BarCodeAll.GetInstance().GetBarCodeSetDataToList(lstBarScale).FindAll(p => p.Brand.Equals("0") || p.Brand.Equals("1"));
                if (lstBars != null && lstBars.Count > 0)
                {
                    foreach (var BarCodeEntity in lstBars)
                    {
                        // Runs for every listed scale, whichever branch follows. It returns null
                        // when the text file is missing, and that null is then passed on in the
                        // second case.
                        var sFileName = CopyBarCodeText(BarCodeEntity.IP, strBarCodeFileName);
                        // Entries whose BrandName matches neither case are passed over without a
                        // log line.
                        switch (BarCodeEntity.BrandName)
                        {
                            case "大华":
                                try
                                {
                                    // When CreateDhPluIp returns false, nothing is run and nothing
                                    // is logged for this scale.
                                    bool result = DHDownLoad.GetInstance().CreateDhPluIp(BarCodeEntity, out string strIps);

                                    // Exceptions in this branch are logged and the loop moves on
                                    // to the next scale.
                                    if (result)
                                    {
                                        string sRunResult = DHDownLoad.GetInstance().RunDHExec();
                                        Log.SaveLogByBusiness($"大华条码秤：{BarCodeEntity.IP}下发结果：{sRunResult}");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.SaveLogByError($"大华条码秤自动下发失败{ex}");
                                }
                                break;

                            case "顶尖":
                                try
                                {
                                    //拷贝顶尖DLL文件
                                    BarCodeScale.GetInstance().CreateFile(strAclasSourceLibFileName, strAclasDestLibFileName, true);

                                    //创建顶尖支持IP的清单文件
                                    List<BarList> lstDJ1 = new List<BarList>();
                                    lstDJ1.Add(BarCodeEntity);
                                    // The flag is set before the send starts. The loop below waits
                                    // for it to be cleared, polling once a second.
                                    DJComm.GetInstance().isDownIng = true;
                                    DJComm.GetInstance().LoadAclasSDK();
                                    DJComm.GetInstance().FrmProgressDownShown(BarCodeEntity, true, sFileName);

                                    int iTime = 0;
                                    while (DJComm.GetInstance().isDownIng)
                                    {
                                        Thread.Sleep(1000);
                                        iTime++;
                                        // After 20 polls the wait is ended by force, so each scale
                                        // blocks this thread for at most about 20 seconds; for
                                        // example, three stalled scales take about a minute.
                                        if (iTime == 20)
                                        {
                                            DJComm.GetInstance().isDownIng = false;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.SaveLogByError($"顶尖条码秤自动下发失败{ex}");
                                }
                                break;
                        }
                    }
                }

                //带打价条码秤(托利多)
                var lstZBList = lstBarScale.FindAll(p => p.Brand.Equals("3")).ToList();
                // All brand "3" scales share one task and one data file, built after the per-scale
                // loop.
                if (lstZBList != null && lstZBList.Count > 0)
                {
                    DownTld(lstZBList, lstItems);
                }
            }
            catch (Exception ex)
            {
                // An exception here abandons every scale not yet reached, but the flag is still
                // cleared in finally.
                Log.SaveLogByError($"下传条码秤失败！{ex}");
            }
            finally
            {
                // Always cleared so a failure or exception never leaves the flag stuck.
                DownBarProcess = false;
            }
        }
        /// <summary>
        /// 自动下载
        /// </summary>
        private void DownTld(List<BarCodeSetData> lstScale, List<ItemMaster> lstItem)
        {
            //先复制一份覆盖
            string sFileTargetName = strDicBarCode + "\\DeviceList.xml";
            string sFileResourceName = strDicBarCode + "\\TldDeviceList.xml";
            // The brand-specific device list overwrites DeviceList.xml on each run. If
            // TldDeviceList.xml is missing, the exception reaches the catch in DownLoadScale.
            System.IO.File.Copy(sFileResourceName, sFileTargetName, true);

            // The DLL path is set before the other MTScale calls that follow.
            MTScale.strDllPath = strNewTldDllPath;
            MTScale.DeleteScale(strNewTldDllPath, false);
            //创建任务目录
            string sTaskID = Guid.NewGuid().ToString();
            MTScale.CreateDirectory(sTaskID);
            // Data1.xml数据文件
            string strInputDir = Application.StartupPath + "\\Data\\" + sTaskID + "\\Input";
            string strOuputputDir = Application.StartupPath + "\\Data\\" + sTaskID + "\\Output";
            // Task.xml names DeviceList.xml as its data file. Command1.xml issues an "Item"
            // command reading Data1.xml, so all four files must end up in the Input folder.
            MTTask objMTTask = new MTTask() { TaskID = sTaskID, DataFile = "DeviceList.xml" };
            Commands objCommands = new Commands()
            {
                Command = new Command()
                {
                    CommandID = Guid.NewGuid().ToString(),
                    CommandText = "Item",
                    DataFile = "Data1.xml"
                }
            };
            var xmlUtils = new XmlUtils();
            string strCommandsXmlPath = strInputDir + "\\Command1.xml";
            xmlUtils.Save(objCommands, strCommandsXmlPath);
            string strTaskXmlPath = strInputDir + "\\Task.xml";
            xmlUtils.Save(objMTTask, strTaskXmlPath);

            // 复制设备清单文件
            string strDeviceListPath = strDicBarCode + "\\DeviceList.xml";
            // No overwrite flag is passed; the task folder is new, so the target does not exist
            // yet.
            System.IO.File.Copy(strDeviceListPath, strInputDir + "\\DeviceList.xml");
            DataItem dataItems = new DataItem();
            dataItems.Item = new List<GoodItem>();
            lstItem.ForEach(p =>
            {
                var goodItem = new GoodItem();
                //电子条码
                // An item whose PLU is not a 32-bit number is logged and left out, so the other
                // items are still sent.
                if (!int.TryParse(string.IsNullOrEmpty(p.ElecPLU) ? p.ItemCode : p.ElecPLU, out int iPLU))
                {
                    Log.SaveLogByError($"托利多条码秤下发跳过商品{p.ItemCode}:PLU不是有效数字");
                    return;
                }
                goodItem.PLU = iPLU;
                //处理单号条码
                var forCWNO = INIFile.GetInstance().IniReadValue("POS", INIType.SingleCWNO.ToString());
                if (forCWNO == "1")
                {
                    goodItem.DepartmentID = int.Parse(SysConfig.ElecPrefixItem);
                }
                else
                {
                    //电子称条码设置0开头
                    goodItem.DepartmentID = 0;
                }

                goodItem.AlternativeItemIDs = new AlternativeItems()
                {
                    AlternativeItemID = p.ItemCode
                };
                goodItem.Descriptions = new Descriptionss()
                {
                    Description = new List<Description>()
                    {
                        new Description()
                        {
                            ID = 0,
                            Type = "ItemName",
                            Text = p.ItemName
                        },
                        new Description()
                        {
                            ID = 1,
                            Type = "ExtraText",
                            Text =""
                        }
                    }
                };

                //称重商品使用配置的倍率，其他商品固定100
                decimal ratio = p.MeasureFlag.Equals("Z") ? SysConfig.GetInstance().SysINIData.RatioPrice : 100.00M;

                goodItem.ItemPrices = new GoodPrices()
                {
                    ItemPrice = new List<ItemPrice>
                    {
                        //保存零售价
                        new  ItemPrice()
                        {
                            // Only price index 0 carries the price; index 1 is sent as zero. On
                            // both, the override and discount flags follow IsEnjoyVIPPrice being
                            // "1", and the unit is KGM for MeasureFlag "Z", otherwise PCS.
                            Index=0,
                            UnitOfMeasureCode=p.MeasureFlag.Equals("Z")?"KGM":"PCS",
                            PriceOverrideFlag=p.IsEnjoyVIPPrice.Equals("1")?true:false,
                            DiscountFlag=p.IsEnjoyVIPPrice.Equals("1")?true:false,
                            Quantity=0,
                            Value=p.RetailPrice * ratio
                        },
                        new  ItemPrice()
                        {
                            Index=1,
                            UnitOfMeasureCode=p.MeasureFlag.Equals("Z")?"KGM":"PCS",
                            PriceOverrideFlag=p.IsEnjoyVIPPrice.Equals("1")?true:false,
                            DiscountFlag=p.IsEnjoyVIPPrice.Equals("1")?true:false,
                            Quantity=0,
                            Value=0
                        }
                    }
                };
                goodItem.LabelFormats = new LabelFormats()
                {
                    LabelFormatID = new List<LabelFormat>
                    {
                        new LabelFormat()
                        {
                            // Both label slots use format 0.
                            Index =0,
                            LabelFormatID =0
                        },
                        new LabelFormat()
                        {
                            Index =1,
                            LabelFormatID =0
                        }
                    }
                };
                // These parts are sent as empty objects.
                goodItem.CategoryIDs = new Category();
                goodItem.Tares = new Tare();
                goodItem.Taxes = new Taxe();
                goodItem.Barcodes = new BarCode();
                goodItem.Dates = new Date()
                {
                    DateOffset = new List<DateOffsets>
                    {
                        new DateOffsets()
                        {
                            // BestBefore is fixed at 1 day and SellBy comes from ValidityDays.
                            // PackedDate uses ProductionDate, or the current date string when that
                            // is empty.
                            Type = "BestBefore",
                            UnitOfOffset = "day",
                            PrintFormat = "MMDD",
                            PrintEnabled = true,
                            Value = "1"
                        },
                        new DateOffsets()
                        {
                            Type = "SellBy",
                            UnitOfOffset = "day",
                            PrintFormat = "DDMMYY",
                            PrintEnabled = true,
                            Value = p.ValidityDays.ToString()
                        },
                        new DateOffsets()
                        {
                            Type = "PackedDate",
                            UnitOfOffset = "date",
                            PrintFormat = "YYMMDD",
                            PrintEnabled = true,
                            Value = string.IsNullOrEmpty(p.ProductionDate) ? Utils.CurrentDateToString : p.ProductionDate
                        }
                    }
                };
                // Every item gets a fixed quantity of 10 in the same unit as its price.
                goodItem.FixedQuantity = new FixedQuantitys
                {
                    UnitOfMeasureCode = p.MeasureFlag.Equals("Z") ? "KGM" : "PCS",
                    Value = 10
                };
                // Only items that got past the PLU check reach the list.
                dataItems.Item.Add(goodItem);
            });
            string strDataPath = strInputDir + "\\Data1.xml";
            // Saved once, after all items are built, because the copies below and the task read
            // this file.
            xmlUtils.Save(dataItems, strDataPath);
            lstScale.ForEach(p => {
                try
                {
                    // A timestamped copy of the data file is kept in the download log folder for
                    // each brand "3" scale IP. Any failure to copy is ignored so the send still
                    // goes ahead.
                    System.IO.File.Copy(strDataPath, $"{DicDownLog}\\{p.IP}_{DateTime.Now.ToString("yyyyMMddHHmmss")}_Data1.xml");                
                }
                catch { }
            });
            MTScale.ScaleCopyFile();
            string strTaskResultPath = strOuputputDir + "\\TaskResult.xml";
            // ExecuteTask gets the task id, Task.xml and the path expected for the result. The
            // returned string is written to the error log whether or not it reports success.
            string sResilt = MTScale.ExecuteTask(objMTTask.TaskID, strTaskXmlPath, strTaskResultPath);
            Log.SaveLogByError("托利多条码秤下发:" + sResilt);
        }

        /// <summary>
        /// 复制条码文本并保存
        /// </summary>
        /// <param name="BarCodeIP">条码秤IP</param>
        /// <param name="FileName">条码秤的商品信息文件</param>
        private static string CopyBarCodeText(string BarCodeIP, string FileName)
        {
            // Returns the path of a copy named from the scale IP and a timestamp to the second, or
            // null when the source file does not exist. A second copy for the same IP within the
            // same second throws, because File.Copy is called without overwrite.
            if (System.IO.File.Exists(FileName))
            {
                var sFileTwoName = $@"BarCode{BarCodeIP}({DateTime.Now.ToString("yyyyMMddHHmmss")}).txt";
                var sSaveFile = $@"{strDicBarCode}\{sFileTwoName}";
                System.IO.File.Copy(FileName, sSaveFile);
                return sSaveFile;
            }
            return null;
        }
    }
}
