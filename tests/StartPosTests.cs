/*
 * Tests the INI read/write helpers and the startup form that launches the program named under
 * StartPos/PosExe. xUnit builds a new instance for each test, so the constructor runs
 * CreateDicFile before every test. All tests share one INI file, and the assembly attribute in
 * TestSetup.cs runs them one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using StartPos;
using Xunit;

namespace PosTests
{
    public class StartPosTests
    {
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        public StartPosTests()
        {
            new StartPOS().CreateDicFile("Config", "POS.ini");
        }

        [Fact]
        public void IniValueWrittenReadsBackAndAbsentKeyIsEmpty()
        {
            StartPOS.WriteIniValue("StartPosTest", "Key", "第一个值");
            // The second write to the same section and key replaces the first, so only the later
            // value reads back.
            StartPOS.WriteIniValue("StartPosTest", "Key", "第二个值");
            Assert.Equal("第二个值", StartPOS.GetIniValue("StartPosTest", "Key"));
            // A key that was never written reads back as an empty string, not null.
            Assert.Equal("", StartPOS.GetIniValue("StartPosTest", "Absent"));
        }

        [Fact]
        public void IniWriteFileWritesIntoBarCodeFolder()
        {
            string path = Path.Combine(BaseDir, "BarCode", "StartPosTest.ini");
            // Deleting first keeps a file from an earlier run from satisfying the Contains check.
            File.Delete(path);
            // Only a bare file name is passed, yet the assertion expects the file under
            // BaseDir/BarCode.
            StartPOS.IniWriteFile("Scale", "IP", "127.0.0.1", "StartPosTest.ini");
            Assert.Contains("IP=127.0.0.1", File.ReadAllText(path));
        }

        [Fact]
        public void FormStartsTheProgramNamedInIni()
        {
            string marker = Path.Combine(BaseDir, "started.txt");
            File.Delete(marker);
            // The script uses a relative path, so started.txt lands in whatever working directory
            // the form gives the launched process.
            File.WriteAllText(Path.Combine(BaseDir, "marker.sh"), "#!/bin/sh\npwd > started.txt\n");
            // WaitForExit makes sure the script is executable before the form tries to start it;
            // this test needs sh and chmod.
            Process.Start("chmod", "+x " + Path.Combine(BaseDir, "marker.sh")).WaitForExit();
            StartPOS.WriteIniValue("StartPos", "PosExe", "marker.sh");

            // Run blocks, so the test goes on only after the form has closed itself.
            Application.Run(new FrmStartPos());

            // The launched process runs on its own, so this polls up to 50 × 100 ms = 5 s for the
            // marker.
            for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
            // pwd prints no trailing slash while BaseDirectory ends with one, hence TrimEnd; this
            // checks that the process started in the base directory.
            Assert.Equal(BaseDir.TrimEnd('/'), File.ReadAllText(marker).Trim());
        }

        [Fact]
        public void EmptySettingFallsBackToAiPosAndIsWrittenBack()
        {
            StartPOS.WriteIniValue("StartPos", "PosExe", "");
            Assert.Equal("AiPOS.exe", new FrmStartPos().GetPosExe());
            // The fallback value is also stored back into the INI, not only returned.
            Assert.Equal("AiPOS.exe", StartPOS.GetIniValue("StartPos", "PosExe"));
        }

        [Fact]
        public void MissingProgramIsReportedNotStarted()
        {
            StartPOS.WriteIniValue("StartPos", "PosExe", "NoSuchPos.exe");
            // A missing program is reported through the returned message instead of an exception;
            // the message carries the file name and the not-exist text.
            string msg = new FrmStartPos().StartPosExe();
            Assert.Contains("NoSuchPos.exe", msg);
            Assert.Contains("不存在", msg);
        }
    }
}
