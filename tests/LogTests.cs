using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using CalneRexNas;
using GeneralTools;
using QuadaTra.GeneralClass;
using QuadaTra.MainClass;
using Xunit;

namespace CalneRexTools.Tests
{
    public class LogTests
    {
        [Fact]
        public void ExceptionIsWrittenToTheDaysFileUnderLogPath()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // LogPath is static and shared by every test in the process, so each test that writes
            // logs sets it first.
            WriteToLog.LogPath = Path.Combine(dir, "Log");

            WriteToLog.Write("MainWindow", new InvalidOperationException("disk gone"));

            // The expected file is LogPath, then the source name as a folder, then the day's date
            // as eight digits, year first, with ".log".
            string file = WriteToLog.LogPath + @"\" + "MainWindow" + @"\" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            // Fields in a line are tab-separated, with ERR as the level for an exception.
            Assert.Contains("MainWindow\tERR\t", File.ReadAllText(file));
            Assert.Contains("disk gone", File.ReadAllText(file));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LogLineIsPostedToTheNas()
        {
            using (NasServer nas = new NasServer("127.0.0.5", "Nas", "CR-400", "SN1", "2.1.0", "00-11-22-33-44-55", "admin", "pw", false))
            {
                nas.Start();
                UserInfo user = new UserInfo { UserName = "admin", Info = new NasInfo { NasIP = IPAddress.Parse("127.0.0.5") } };
                // With the right password app.php returns a 32-hex-digit key; a wrong one would
                // give "false", and later commands would be refused.
                user.key = new HttpCommand("http://127.0.0.5/CalneRex/Index/app.php", "username=admin&password=pw").POSTCommand();

                WriteToLog.Write(user, LogType.Error, "disk gone", "MainWindow", "at Reboot");

                // This is checked straight after Write with no wait, so it holds only if the post
                // has finished before Write returns.
                Assert.Single(nas.Log);
                // Only the end of the line is checked, so whatever comes before the type is left
                // free.
                Assert.EndsWith(", Error, admin, disk gone, MainWindow, at Reboot", nas.Log[0]);
            }
        }
    }
}
