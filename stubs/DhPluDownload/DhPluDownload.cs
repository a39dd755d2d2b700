// 替身(stand-in): 大华条码秤下发工具 DhPluDownload.exe, 由 DHDownLoad.StartDhDown 启动。
// 调用 DhScalePluNet.dll 的 dhSendPluDefault() 并把返回代码写到标准输出。
using System;
using System.Runtime.InteropServices;

namespace DhPluDownload
{
    class Program
    {
        [DllImport("DhScalePluNet.dll")]
        private static extern int dhSendPluDefault();

        static void Main(string[] args)
        {
            Console.WriteLine("dhSendPluDefault: " + dhSendPluDefault());
        }
    }
}
