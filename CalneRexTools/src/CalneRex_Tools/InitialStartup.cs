/*
 * Sets up the application shell and keeps a NAS status light up to date. The constructor clears
 * the stored UserInfo and points logging at the Log folder. It then ends any other copy of this
 * process and adds a tray icon with a show-on-double-click action and a close menu. Load starts a
 * background loop that polls every three seconds once UserInfo holds a user list and NasScan is
 * true. Each poll POSTs to the first user's NAS and colours lblNasStatus by its system_error.
 * ShutdownProgram cancels that loop and stops the WPF application, so Load must run first to
 * create the cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using GeneralTools;

namespace QuadaTra.MainClass
{
    public class InitialStartup
    {
        private Window _mainWindow;
        private Task checkTsk;
        private CancellationTokenSource cts;
        /// <summary>
        /// Checked on each pass, so setting it false pauses polling without stopping the loop.
        /// </summary>
        private bool _nasScan;
        public bool NasScan { get { return _nasScan; } set { _nasScan = value; } }
        private HttpClient _client = new HttpClient();
        public InitialStartup(Window mainWindow)
        {
            _nasScan = true;
            Application.Current.Properties["UserInfo"] = null;
            WriteToLog.LogPath = AppDomain.CurrentDomain.BaseDirectory + "\\Log";
            _mainWindow = mainWindow;
            NotifySetting();
        }

        private void NotifySetting()
        {
            try
            {
                Process[] myProcesses = System.Diagnostics.Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                Process CurrentProcess = Process.GetCurrentProcess();

                // After a message box, every other process with the same name is killed, leaving
                // this one running.
                if (myProcesses.Length > 1)
                {
                    MessageBox.Show("偵測程式重複執行，系統重新啟動");
                    foreach (Process p in myProcesses)
                    {
                        if (p.Id != CurrentProcess.Id)
                            p.Kill();
                    }
                }

                System.Windows.Forms.NotifyIcon notify = new System.Windows.Forms.NotifyIcon();

                
                // BaseDirectory ends in a separator, so this yields the folder itself, e.g.
                // C:\App\ becomes C:\App.
                string currentDirectory = System.IO.Path.GetDirectoryName(System.AppDomain.CurrentDomain.BaseDirectory);
                // A missing icon file throws, which skips the rest of the tray setup and is only
                // logged.
                notify.Icon = new System.Drawing.Icon(currentDirectory+"\\Images\\cloudtools.ico");
                notify.Visible = true;
                notify.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(notifyIcon_MouseDoubleClick);

                // Add the Shutdown menu.
                System.Windows.Forms.ContextMenuStrip menu = new System.Windows.Forms.ContextMenuStrip();
                notify.ContextMenuStrip = menu;
                
                var menuClose = new System.Windows.Forms.ToolStripMenuItem("關閉程式");
                menuClose.Click += new EventHandler(menuClose_Click);
                menuClose.Image = System.Drawing.Image.FromFile(currentDirectory + "\\Images\\cloudtools.ico");
                menu.Items.Add(menuClose);
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }
        }

        private void menuClose_Click(object sender, EventArgs e)
        {
            ShutdownProgram();
        }

        public void ShutdownProgram()
        {
            cts.Cancel();
            System.Windows.Application.Current.Shutdown();
        }

        private void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _mainWindow.Show();
        }

        public void Load()
        {
            cts = new CancellationTokenSource();
            // ShowNasStatus is async void, so this task completes at its first await; the loop
            // checks the token itself at the top of each pass.
            checkTsk = new Task(ShowNasStatus, cts.Token);
            checkTsk.Start();
        }

        private async void ShowNasStatus()
        {
            while (true)
            {
                if (cts.Token.IsCancellationRequested)
                    break;
                String RespStr = "";
                try
                {
                    // Until UserInfo is set, or while NasScan is false, the loop only sleeps.
                    if (Application.Current.Properties["UserInfo"] != null && _nasScan)
                    {
                        IPAddress nasip = ((List<UserInfo>)Application.Current.Properties["UserInfo"])[0].Info.NasIP;
                        string nasurl = "http://" + nasip.ToString() + "/CalneRex/Index/calnerex.php";
                        using (var request = new HttpRequestMessage(HttpMethod.Post, nasurl))
                        {
                            HttpResponseMessage response = await _client.SendAsync(request);
                            // A non-success status throws here and is swallowed below, leaving the
                            // light unchanged until a later poll succeeds.
                            response.EnsureSuccessStatusCode();

                            RespStr = await response.Content.ReadAsStringAsync();
                            RespStr = Regex.Replace(RespStr, "\r\n", "");

                            XDocument xd = XDocument.Parse(RespStr);

                            if (xd.Descendants("Identity").First().Value.Trim() == "CalneRex")
                            {
                                // The label is a UI element, so the update runs on the window's
                                // dispatcher thread and this call waits for it.
                                _mainWindow.Dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        BrushConverter converter = new BrushConverter();
                                        // Only the exact text false means healthy; any other value
                                        // turns the label red, and a missing element is logged.
                                        bool systemOk = xd.Descendants("system_error").First().Value.Trim() == "false";
                                        ((MainWindow)_mainWindow).lblNasStatus.Background = (Brush)converter.ConvertFromString(systemOk ? "LightGreen" : "Red");
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteToLog.Write("MainWindow", ex);
                                    }
                                }


                                );
                            }

                        }
                    }

                }
                catch
                {

                }
                // Blocks this thread for three seconds between polls, after failures too.
                Thread.Sleep(3000);
            }

        }
    }
}
