/*
 * Sends a PLU or hot-key file to a networked barcode scale through the native library named in
 * LibraryName. FrmProgressDownShown turns the scale's dotted IP into a 32-bit host number and
 * starts CheckDeviceInfo asynchronously. Its continuation, DeviceCallBack, queries the device and
 * hands a responsive scale to DownScale, which starts a native download task. The task's outcome
 * arrives in the static OnProgressEvent. LoadAclasSDK must run first: it initialises the library
 * and sets the static Comm instance that OnProgressEvent uses to clear the isDownIng flag.
 */
using AiManager.CommonFile;
using DrasaRia.Common;
using DrasaRia.TLog;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DrasaRia.BarCodeComm
{
    public class DJComm
    {
        /// <summary>
        /// Holds the object handed out by GetInstance, created on the first call.
        /// </summary>
        private static DJComm instance;

        /// <summary>
        /// Rebuilt by each FrmProgressDownShown call with just the one scale; DeviceCallBack looks
        /// the scale up here by IP so status updates land on this object.
        /// </summary>
        public List<BarList> Lstbar;
        /// <summary>
        /// Check run asynchronously per scale; it is also passed as its own BeginInvoke state so
        /// DeviceCallBack can call EndInvoke on it.
        /// </summary>
        public Func<BarList, BarList> CheckHost;

        /// <summary>
        /// Static reference for the static OnProgressEvent callback, which has no instance of its
        /// own; only LoadAclasSDK sets it, so that call must come before any download ends.
        /// </summary>
        private static  DJComm Comm;

        //条码形状文件地址
        public string BarCodeFileName { get; set; } = Application.StartupPath + "\\BarCode\\BarCode.txt";

        //单键件列名称
        public string HotKeyFileName { get; set; } = Application.StartupPath + "\\BarCode\\HotKey.txt";

        //是否计重,1是,计件0
        public bool IsPLUOrKey = true;//true

        //是否正在下发
        public bool isDownIng = false;

        /// <summary>
        /// The DllImport attributes below repeat this same literal, so a rename must change both.
        /// </summary>
        public const string LibraryName = "AclasSDK.dll";

        /// <summary>
        /// Checked by DeviceCallBack; when true the callback returns at once and the scale is
        /// neither queried nor downloaded.
        /// </summary>
        public bool IsClose = false;
     
        /// <summary>
        /// Result codes reported in nErrorCode: OnProgressEvent treats 0 as success, 1 as an
        /// intermediate progress report and every other value as a failed transfer.
        /// </summary>
        public const int ASSDK_Err_Success = 0;
        public const int ASSDK_Err_Progress = 1;
        public const int ASSDK_Err_Terminate = 2;
        public const int ASSDK_Err_0x0100 = 256;
        public const int ASSDK_Err_0x0101 = 257;
        public const int ASSDK_Err_0x0102 = 258;
        public const int ASSDK_Err_0x0103 = 259;
        public const int ASSDK_Err_0x0104 = 260;
        public const int ASSDK_Err_0x0105 = 261;
        public const int ASSDK_Err_0x0108 = 264;
        public const int ASSDK_Err_0x0109 = 265;
        public const int ASSDK_Err_0x010A = 266;
        public const int ASSDK_Err_0x010B = 267;
        public const int ASSDK_Err_0x010C = 268;
        public const int ASSDK_Err_0x010D = 269;

        /// <summary>
        /// None is passed to the device query, and the ProtocolType the device fills in is then
        /// used for the download; a result of None counts as an unrecognised device.
        /// </summary>
        public const int ASSDK_ProtocolType_None = 0;
        public const int ASSDK_ProtocolType_Pecr = 1;
        public const int ASSDK_ProtocolType_Hecr = 2;
        public const int ASSDK_ProtocolType_TSecr = 3;

        /// <summary>
        /// Task kinds passed as ProcType; only Down is issued in this class.
        /// </summary>
        public const int ASSDK_ProcType_Down = 0;
        public const int ASSDK_ProcType_UP = 1;
        public const int ASSDK_ProcType_Edit = 2;
        public const int ASSDK_ProcType_Del = 3;
        public const int ASSDK_ProcType_List = 4;
        public const int ASSDK_ProcType_Empty = 5;
        public const int ASSDK_ProcType_Reserve = 16;

        /// <summary>
        /// Numeric data categories passed as DataType; the sequence jumps from 14 to 16, so each
        /// value is fixed explicitly rather than counted.
        /// </summary>
        public const int ASSDK_DataType_PLU = 0;
        public const int ASSDK_DataType_Unit = 1;
        public const int ASSDK_DataType_Department = 2;
        public const int ASSDK_DataType_HotKey = 3;
        public const int ASSDK_DataType_Group = 4;
        public const int ASSDK_DataType_Discount = 5;
        public const int ASSDK_DataType_Origin = 6;
        public const int ASSDK_DataType_Country = 7;
        public const int ASSDK_DataType_SlaughterHouse = 8;
        public const int ASSDK_DataType_Cuttinghall = 9;
        public const int ASSDK_DataType_Tare = 10;
        public const int ASSDK_DataType_Nutrition = 11;
        public const int ASSDK_DataType_Note1 = 12;
        public const int ASSDK_DataType_Note2 = 13;
        public const int ASSDK_DataType_Note3 = 14;
        public const int ASSDK_DataType_Options = 16;
        public const int ASSDK_DataType_CustomBarcode = 17;
        public const int ASSDK_DataType_LabelPrintRecord = 18;
        public const int ASSDK_DataType_HeaderInfo = 19;
        public const int ASSDK_DataType_FooterInfo = 20;
        public const int ASSDK_DataType_AdvertisementInfo = 21;
        public const int ASSDK_DataType_HeaderLogo = 22;
        public const int ASSDK_DataType_FooterLogo = 23;
        public const int ASSDK_DataType_LabelAdvertisement = 24;
        public const int ASSDK_DataType_VendorInfo = 25;
        public const int ASSDK_DataType_NutritionElement = 26;
        public const int ASSDK_DataType_NutritionInfo = 27;
        public const int ASSDK_DataType_Note4 = 28;

        /// <summary>
        /// Kept in an instance field so the delegate handed to native code stays referenced while
        /// this object lives; a collected delegate would leave the library calling a dead function
        /// pointer.
        /// </summary>
        public DJComm.TASSDKOnProgressEvent OnProgress = new DJComm.TASSDKOnProgressEvent(DJComm.OnProgressEvent);

        /// <summary>
        /// Filled by AclasSDK_GetDevicesInfo through a ref parameter; Pack = 1 and the fixed
        /// SizeConst arrays make the managed layout match the native one byte for byte, so no field
        /// may be reordered, resized or added.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TASSDKDeviceInfo
        {
            public uint ProtocolType;
            public uint Addr;
            public uint Port;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Name;
            public uint ID;
            public uint Version;
            public byte Country;
            public byte DepartmentID;
            public byte KeyType;
            public ulong PrinterDot;
            public long PrnStartDate;
            public uint LabelPage;
            public uint PrinterNo;
            public ushort PLUStorage;
            public ushort HotKeyCount;
            public ushort NutritionStorage;
            public ushort DiscountStorage;
            public ushort Note1Storage;
            public ushort Note2Storage;
            public ushort Note3Storage;
            public ushort Note4Storage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] FirmwareVersion;
            public byte DefaultProtocol;
            public byte LFCodeLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] DeviceId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] StockId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 155)]
            public byte[] Adjunct;
        }

        /// <summary>
        /// StdCall lets the native library invoke the managed callback with the convention it
        /// expects; lpUserData carries whatever pointer was given when the task was started.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void TASSDKOnProgressEvent(uint nErrorCode, uint Index, uint Total, IntPtr lpUserData);

        /// <summary>
        /// The default argument new IntPtr() passes a zero pointer.
        /// </summary>
        [DllImport("AclasSDK.dll", EntryPoint = "AclasSDK_Initialize")]
        public static extern bool AclasSDK_Initialize(IntPtr Adjuct = new IntPtr());
        [DllImport("AclasSDK.dll", EntryPoint = "AclasSDK_Finalize")]
        public static extern void AclasSDK_Finalize();
        [DllImport("AclasSDK.dll", CharSet = CharSet.Ansi, EntryPoint = "AclasSDK_GetDevicesInfo")]
        public static extern bool AclasSDK_GetDevicesInfo(uint Addr, uint Port, uint ProtocolType, ref TASSDKDeviceInfo DeviceInfo);
        [DllImport("AclasSDK.dll", CharSet = CharSet.Ansi, EntryPoint = "AclasSDK_GetNetworkSectionDevicesInfo")]
        public static extern int AclasSDK_GetNetworkSectionDevicesInfo(uint Addr, uint Port, uint ProtocolType, IntPtr lpDeviceInfos, uint dwCount);

        /// <summary>
        /// FileName is marshalled as an ANSI string by the DllImport default; the returned IntPtr
        /// is the kind of handle StopTask and WaitForTask take, and DownScale discards it.
        /// </summary>
        [DllImport("AclasSDK.dll", EntryPoint = "AclasSDK_ExecTaskA")]
        public static extern IntPtr AclasSDK_ExecTaskA(uint Addr, uint Port, uint ProtocolType, uint ProcType, uint DataType, string FileName, DJComm.TASSDKOnProgressEvent OnProgress, IntPtr lpUserData);
        [DllImport("AclasSDK.dll", EntryPoint = "AclasSDK_ExecTask", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr AclasSDK_ExecTask(uint Addr, uint Port, uint ProtocolType, uint ProcType, uint DataType,
            string FileName, DJComm.TASSDKOnProgressEvent OnProgress, IntPtr lpUserData);
        [DllImport("AclasSDK.dll", EntryPoint = "AclasSDK_ExecTaskW")]
        public static extern IntPtr AclasSDK_ExecTaskW(uint Addr, uint Port, uint ProtocolType, uint ProcType, uint DataType,
            string FileName, DJComm.TASSDKOnProgressEvent OnProgress, IntPtr lpUserData);
        
        [DllImport("AclasSDK.dll", EntryPoint = "AclasSDK_GetLastTaskError")]
        public static extern int AclasSDK_GetLastTaskError();
        [DllImport("AclasSDK.dll", EntryPoint = "AclasSDK_StopTask")]
        public static extern void AclasSDK_StopTask(IntPtr TaskHandle);
        [DllImport("AclasSDK.dll", EntryPoint = "AclasSDK_WaitForTask")]
        public static extern void AclasSDK_WaitForTask(IntPtr TaskHandle);
        /// <summary>
        /// Creates one shared object on the first call and returns that same object on every later
        /// call.
        /// </summary>
        public static DJComm GetInstance()
        {
            if (instance == null)
            {
                instance = new DJComm();
            }
            return instance;
        }

        /// <summary>
        /// Initialises the native library and records this object as Comm, the instance
        /// OnProgressEvent reports to.
        /// </summary>
        public void LoadAclasSDK()
        {
            AclasSDK_Initialize();
            Comm = this;
        }

        /// <summary>
        /// Starts a download to one scale without waiting: the bar becomes the only entry of
        /// Lstbar, and the file path is BarCodefile when that is non-empty. A valid IP launches
        /// CheckDeviceInfo asynchronously with DeviceCallBack as its continuation; a null bar does
        /// nothing.
        /// </summary>
        public void FrmProgressDownShown(BarList BarCode,bool IsPLUOrKeys,string BarCodefile=null)
        {
            if (BarCode == null) return;
            IsPLUOrKey = IsPLUOrKeys;
            Lstbar = new List<BarList>();
            CheckHost = CheckDeviceInfo;
            BarCode.SortNo = 1;
            // Reset on every call so a custom path from an earlier call does not carry over.
            BarCodeFileName = Application.StartupPath + "\\BarCode\\BarCode.txt";
            if (!string.IsNullOrEmpty(BarCodefile))
            {
                BarCodeFileName = BarCodefile;
            }
            Lstbar.Add(BarCode);
            try
            {
                Lstbar.ForEach(delegate (BarList bar)
                {
                    uint host = MakeHostToDWord(bar);
                    // An address that fails to parse is reported and clears isDownIng.
                    if (host != 0)
                    {
                        bar.IAddr = host;
                        bar.Completion = $"正在检测设备{bar.Name}";
                        //验证主机连接状况和获取设备信息
                        Log.SaveLogByElec("检测设备状态IP" + bar.IP+",使用下发文件地址:"+ BarCodeFileName);
                        CheckHost.BeginInvoke(bar, new AsyncCallback(this.DeviceCallBack), CheckHost);
                    }
                    else
                    {
                        bar.Completion = $"设备{bar.Name}的IP地址{bar.IP}不正确";
                        Log.SaveLogByElec("设备IP地址不正确！下发失败:" + bar.IP);
                        this.isDowningFalse();
                    }
                });
            }
            catch {
            }
        }
        //设备下发baCode或HotKey文件
        private void DownScale(BarList bar)
        {
            // Runs on the DeviceCallBack thread after a successful query. It queries the device
            // again, picks file and data type from IsPLUOrKey and starts the native download,
            // swallowing any exception. When State is false nothing further happens and isDownIng
            // is left unchanged.
            try
            {
                Log.SaveLogByElec("条码秤" + bar.IP+ "开始传称！状态:"+ (bar.State?"正常":"不通"));
                if (bar.State)
                {
                    //设备信息检测
                    TASSDKDeviceInfo Info = new TASSDKDeviceInfo();
                    // Port 0 and protocol None are passed; the Addr, Port and ProtocolType the
                    // device fills in are what the download call uses.
                    if (DJComm.AclasSDK_GetDevicesInfo(bar.IAddr, 0, ASSDK_ProtocolType_None, ref Info))
                    {
                        // A protocol type of None means the scale answered but was not
                        // recognised, so the transfer is abandoned.
                        if (Info.ProtocolType == ASSDK_ProtocolType_None)
                        {
                            bar.Completion = "设备无法识别！";
                            this.isDowningFalse();
                            return;
                        }

                        uint dataType = (uint)(IsPLUOrKey ? ASSDK_DataType_PLU : ASSDK_DataType_HotKey);
                        var fileName = IsPLUOrKey ? BarCodeFileName : HotKeyFileName;

                        // Boxes the host address behind a GCHandle so native code can carry it as
                        // an opaque pointer; OnProgressEvent turns it back into the address for
                        // its failure log and frees it.
                        var ptr = GCHandle.Alloc(bar.IAddr);
                        IntPtr lpUserData = GCHandle.ToIntPtr(ptr);


                        // Returns without waiting; completion is reported only through OnProgress.
                        // Data type is PLU for weighed items and HotKey otherwise.
                        DJComm.AclasSDK_ExecTaskA(Info.Addr, Info.Port, Info.ProtocolType, ASSDK_ProcType_Down, dataType, fileName, OnProgress, lpUserData);

                        // Logged once the task has been started, not when it finishes.
                        Log.SaveLogByElec("条码秤" + bar.IP + "已传称！");
                    }
                    else
                    {
                        bar.Completion = $"初始化设备{bar.IP}失败";
                        Log.SaveLogByElec("初始化设备失败:" + bar.IP);
                        this.isDowningFalse();
                    }
                }
            }
            catch
            {

            }
        }

        public uint MakeHostToDWord(BarList sHost)
        {
            uint dwHost = 0;
            //解析字符串的IP地址
            string[] Host = sHost.IP.Split('.');
            if (Host.Length != 4) return dwHost;

            for (int i = 0; i < Host.Length; i++)
            {
                // A non-numeric or negative part, or one above 255, is no address and returns 0.
                if (!uint.TryParse(Host[i], out uint part) || part > 255)
                {
                    return 0;
                }
                // Multiplication binds tighter than the shift, so parts 0 to 3 move left by 24,
                // 16, 8 and 0 bits.
                dwHost += part << (3 - i) * 8;
            }
            return dwHost;
        }

        /// <summary>
        /// Inverse of MakeHostToDWord: it takes the low byte off four times and prepends each one.
        /// 3232235786 yields 10, 1, 168 and 192, building "192.168.1.10." before the trailing dot
        /// is cut off.
        /// </summary>
        public static string MakeDWordToHost(uint ihost)
        {
            string strHost = "";

            for (int i = 0; i < 4; i++)
            {
                strHost = ihost % 256 + "." + strHost;
                ihost = ihost / 256;
            }

            return strHost.Substring(0, strHost.Length - 1);
        }

        /// <summary>
        /// Lets only one CheckDeviceInfo ping run at a time across threads.
        /// </summary>
        public static readonly object PingObj = new object();

        //设备信息检测回调处理
        private void DeviceCallBack(IAsyncResult ar)
        {

            // Runs when CheckDeviceInfo finishes. It takes the pinged bar from EndInvoke and finds
            // the matching Lstbar entry by IP; if the ping succeeded it queries the device, sets
            // State and hands over to DownScale. A failed query, failed ping, null clone or any
            // exception clears isDownIng.
            try
            {
                // A close request stops the chain here, before EndInvoke and without touching
                // isDownIng.
                if (IsClose)
                {
                    return;
                }
                //取得一个启动异步调用的委托
                Func<BarList, BarList> del = ((Func<BarList, BarList>)ar.AsyncState);

                var caller = del.EndInvoke(ar);
                // The clone is used only for the null check and its IP; updates go to the list
                // entry found next.
                BarList com = AiUtils.ObjClone<BarList>.DeepClone(caller);
                if (com != null)
                {
                    BarList bar = Lstbar.Find(p => p.IP.Equals(com.IP));
                    if (bar.NetState)
                    {
                        //初始化设备
                        TASSDKDeviceInfo Info = new TASSDKDeviceInfo();
                        // This query must succeed before State is set, since DownScale does
                        // nothing for a scale whose State is false.
                        if (DJComm.AclasSDK_GetDevicesInfo(bar.IAddr, 0, ASSDK_ProtocolType_None, ref Info))
                        {
                            bar.State = true;
                            bar.Completion =$"初始化设备{bar.IP}成功";
                            Log.SaveLogByElec("初始化成功！准备下发:" + bar.IP);
                            DownScale(bar);
                        }
                        else
                        {
                            bar.Completion=$"初始化设备{bar.IP}失败";
                            Log.SaveLogByElec("初始化设备失败:" + bar.IP);
                            this.isDowningFalse();
                        }
                    }
                    else
                    {
                        Log.SaveLogByElec("网络设备不通！下发失败:" + bar.IP);
                        this.isDowningFalse();
                    }
                }
                else
                {
                    Log.SaveLogByElec("设备数据转换失败！");
                    this.isDowningFalse();
                }
            }
            catch
            {
                this.isDowningFalse();
            }
        }

        /// <summary>
        /// 下发进度回调
        /// </summary>
        /// <param name="nErrorCode"></param>
        /// <param name="Index"></param>
        /// <param name="Total"></param>
        /// <param name="lpUserData"></param>
        public static void OnProgressEvent(uint nErrorCode, uint Index, uint Total, IntPtr lpUserData)
        {
            // Recovers the boxed host address passed as user data when the transfer started; the
            // transfer's last callback (success or error, not progress) frees the handle.
            var gchHandle = GCHandle.FromIntPtr(lpUserData);
            // The cast needs the handle's target to be a boxed uint, which DownScale ensures by
            // boxing IAddr; the value is read before the handle can be freed below.
            uint ihost = (uint)gchHandle.Target;
            if (nErrorCode != ASSDK_Err_Progress)
                gchHandle.Free();
            switch (nErrorCode)
            {
                // Success and every error code (terminate, protocol errors ...) end the transfer
                // and clear the busy flag; progress is ignored.
                case ASSDK_Err_Success:
                    // Comm is the object registered by LoadAclasSDK, the static callback's only
                    // route to the instance.
                    Comm.isDowningFalse();
                    Log.SaveLogByElec("下发成功！");
                    break;
                case ASSDK_Err_Progress:
                    break;
                default:
                    Comm.isDowningFalse();
                    Log.SaveLogByElec("下发失败！错误代码:" + nErrorCode + ",IP:" + MakeDWordToHost(ihost));
                    break;
            }
        }

        /// <summary>
        /// Clears the busy flag; called from the failure branches in this class and from the
        /// completion callback.
        /// </summary>
        private void isDowningFalse()
        {
            isDownIng = false;
               
        }
        /// <summary>
        /// 检测设备网络状态
        /// </summary>
        /// <param name="bar"></param>
        private BarList CheckDeviceInfo(BarList bar)
        {
            // Runs asynchronously through CheckHost: pings the scale with a 3000 ms timeout,
            // records the outcome in NetState and appends a success or failure word to Completion.
            // If Send throws, NetState keeps its previous value and only the failure word is
            // added.
            lock (PingObj)
            {
                bar.Completion = $"检测设备网络状态{bar.IP}";
                try
                {
                    using (Ping myPing = new Ping())
                    {
                        var reply = myPing.Send(bar.IP, 3000);
                        // NetState is true only on a successful reply.
                        bar.NetState = reply.Status == IPStatus.Success;
                        bar.Completion += reply.Status == IPStatus.Success ? "成功" : "失败";
                    }
                }
                catch {
                    bar.Completion += "失败";
                }
                // Returns the argument so DeviceCallBack gets the same object back from EndInvoke.
                return bar;
            }
               
        }
    }
}
