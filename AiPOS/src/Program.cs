using System;
using Ai.MainMenu;
using System.Windows.Forms;

namespace AiPOS
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Blocks until the RecognizeUI form closes, then the process exits; args are ignored.
            Application.Run(new RecognizeUI());   //点击识别
        }
    }
}
