using System;
using System.IO;
using QuadaTra.MainClass;
using QuadaTra.GeneralClass;

namespace GeneralTools
{
    /// <summary>
    /// Write text to a log file
    /// </summary>
    public static class WriteToLog
    {
        private static Object syncObj = new Object();
        public static string LogPath;
        private static TextWriter writer;


        /// <summary>
        /// Write Error to log file
        /// </summary>
        /// <param name="State">log file name</param>
        /// <param name="exception">error exception</param>
        public static void Write(string State, Exception exception)
        {
            string Message = State + "\tERR\t" + DateTime.Now.ToString() + "\t" + exception.StackTrace + "\t" + exception.Message;
            WriteToText(LogPath +  @"\" + State + @"\" + DateTime.Now.ToString("yyyyMMdd") + ".log", Message);
        }

        /// <summary>
        /// Write Error or info to nasserver
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="logtype"></param>
        /// <param name="exMessage"></param>
        /// <param name="exSource"></param>
        /// <param name="exStackTrace"></param>
        public static void Write(UserInfo userInfo, LogType logtype, string exMessage, string exSource, string exStackTrace)
        {
            if (userInfo != null && userInfo.key != "")
            {
                string log = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + ", " + logtype.ToString() + ", " + userInfo.UserName + ", " + exMessage + ", " + exSource + ", " + exStackTrace;
                string param = "username=" + userInfo.UserName + "&key=" + userInfo.key + "&command=AppLogRecord&file=CalneRexTools_log.log&value=" + log;
                HttpCommand hcmd = new HttpCommand("http://" + userInfo.Info.NasIP.ToString() + "/CalneRex/app/appcommand.php", param);
                hcmd.POSTCommand();
            }
        }


        /// <summary>
        /// Write Info to log file
        /// </summary>
        /// <param name="State">log file name</param>
        /// <param name="Message">log Info</param>
        public static void Write(string State, string Message)
        {
            string LogInfo = State + "\t" + DateTime.Now.ToString() + "\t" + Message;
            WriteToText(LogPath +  @"\" + State + @"\" + DateTime.Now.ToString("yyyyMMdd") + ".log", LogInfo);
        }


        /// <summary>
        /// Write Error to log file
        /// </summary>
        /// <param name="State">log file name</param>
        /// <param name="exception">error exception</param>
        public static void Write(string State, string Message, Exception exception)
        {
            string ErrInfo = State + "\tERR\t" + DateTime.Now.ToString() + "\t" + Message + "\t" + exception.StackTrace + "\t" + exception.Message;
            WriteToText(LogPath + @"\" + State + @"\" + DateTime.Now.ToString("yyyyMMdd") + ".log", ErrInfo);
        }
        

        /// <summary>
        /// Write to text file
        /// </summary>
        /// <param name="FileName">file name</param>
        /// <param name="Text">text content</param>
        private static void WriteToText(string FileName, string Text)
        {
            // Thread-safe code
            lock (syncObj)
            {
                Check(FileName);

                try
                {
                    using (writer = TextWriter.Synchronized(File.AppendText(FileName)))
                    {
                        writer.WriteLine(Text);
                        writer.Flush();
                    }
                }
                finally
                {
                    writer.Close();
                }
            }
        }


        /// <summary>
        /// Assert folder path exists
        /// </summary>
        /// <param name="FileName">file name</param>
        public static void Check(string FileName)
        {
            string destFolder = System.IO.Path.GetDirectoryName(FileName);
            if (!System.IO.Directory.Exists(destFolder))
            {
                System.IO.Directory.CreateDirectory(destFolder);
            }
        }
    }
}
