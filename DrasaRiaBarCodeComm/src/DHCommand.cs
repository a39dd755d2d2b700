/*
 * Holds file-name and line-template constants and imports dhSendPluDefault from DhScalePluNet.dll,
 * whose integer result DHDownLoad.RunDHExec turns into messages.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

namespace DrasaRia.BarCodeComm
{
    public class DHCommand
    {
        public static  readonly string DEV_FILE="\\dhip.ini";
        public static readonly string PATH_FILE = "\\dhplupathname.ini";
        public static  readonly string PLU_FILE= "\\PLU";
        public static  readonly string TPL = "{0}\t{1}";
        public static  readonly string PLU_TPL=@"1P{0}A{1}{2}{3}{4}000000000{5}000000000000000000000000010610071220131830192440##{6}####";

        /// <summary>
        /// RunDHExec treats 0 as success and maps negative codes to messages.
        /// </summary>
        [DllImport("DhScalePluNet.dll", EntryPoint = "dhSendPluDefault")]
        public static extern int dhSendPluDefault();


        /// <summary>
        /// 取程序目录[动态链接库路径]
        /// </summary>
        /// <returns></returns>
        public static string GetDllPath()
        {
            string path = Assembly.GetExecutingAssembly().Location;
            DirectoryInfo dllPathInfo = new DirectoryInfo(path);
            
            // Location is the assembly file path, so its Parent is the folder containing the
            // assembly.
            return dllPathInfo.Parent.FullName;
        }
     
    }
}
