/*
 * Main tool window for a single storage device. On load it runs InitialStartup, opens any window
 * named by the startup "Run" property, and makes sure a login exists in the "UserInfo" application
 * property, opening NasLogin when none does. Button and menu handlers take the device IP, user
 * name and session key from the first UserInfo entry. They then either open device web pages in
 * the default browser or post commands such as poweroff, reboot, update or restore to
 * appcommand.php. After a command that restarts or resets the device, the stored login is cleared,
 * the cached list is reloaded as null and the login dialog is shown again; closing the window only
 * hides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using QuadaTra.MainClass;
using QuadaTra.GeneralClass;
using System.Net;
using System.Net.NetworkInformation;
using GeneralTools;
using System.Diagnostics;
using System.Xml.Linq;

namespace QuadaTra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Device IP, refreshed from the login by each command handler before it builds its URL.
        /// </summary>
        IPAddress ipaddr;
        /// <summary>
        /// Cached copy of the "UserInfo" property, set by LoadNasData; btnEdit_Click uses it to
        /// choose which login dialog to show.
        /// </summary>
        List<UserInfo> listuserInfo;
        InitialStartup inis;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                btnLogin.Style = new StyleSetting().DymanicImage("ScanNASBtn", "ScanNASBtnHov");

                // InitialStartup receives this window and is kept so that the exit menu can later
                // call its ShutdownProgram.
                inis = new InitialStartup(this);
                inis.Load();

                if (Application.Current.Properties["Run"] != null)
                {
                    // The "Run" value is the ProgramCommand set in App; its ToString becomes a
                    // window type name, and that window opens while this one stays open.
                    navigateMainPage(Application.Current.Properties["Run"].ToString(), false);
                }

                // With no login yet, LoginCheck opens the login dialog and loading stops here;
                // AppLogin calls LoadNasData itself when it succeeds.
                if (!LoginCheck()) return;
                LoadNasData();
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }
        }

        #region general function

        /// <summary>
        /// Only copies the property into the cache, so after the property is set to null this call
        /// also clears the cache.
        /// </summary>
        public void LoadNasData()
        {
            listuserInfo = (List<UserInfo>)Application.Current.Properties["UserInfo"];
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            NasLogin();
        }

        #endregion

        #region Menu Item

        private void mLoginNas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LoginCheck()) return;
                // Only the first UserInfo entry is used, and the page opens in the default browser
                // through the shell.
                NasInfo nasInfo = ((List<UserInfo>)Application.Current.Properties["UserInfo"])[0].Info;
                System.Diagnostics.Process.Start("http://" + nasInfo.NasIP.ToString() + "/CalneRex/Index/login.php");
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }

        }

        /// <summary>
        /// Returns true when a login is stored; otherwise it shows the login dialog modally and
        /// returns false, so callers stop even if the dialog logs in.
        /// </summary>
        private bool LoginCheck()
        {
            if (Application.Current.Properties["UserInfo"] == null)
            {
                NasLogin();
                return false;
            }
            return true;
        }

        private void NasLogin()
        {
            // The dialog is given this window so it can call back into it; ShowDialog blocks until
            // the dialog closes.
            NasLogin _nasLogin = new NasLogin();
            _nasLogin.mainWindow = this;
            _nasLogin.ShowDialog();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps the process alive with the window hidden;
            // mCloseProgram_Click is the exit path.
            e.Cancel = true;
            this.Hide();
        }

        private void mCloseProgram_Click(object sender, RoutedEventArgs e)
        {
            inis.ShutdownProgram();
        }

        private void btnShowApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Tag must expose an InnerText member at runtime, and its text is the tool
                // name passed to openPNTool; otherwise the runtime binder throws and the error is
                // logged.
                string itemName = ((dynamic)((Button)sender).Tag).InnerText;
                openPNTool(itemName);
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }
        }

        private void navigateMainPage(string mainPageName, bool MainWindowClose)
        {
            try
            {
                if (!string.IsNullOrEmpty(mainPageName))
                {
                    // With a namespace-qualified name, Type.GetType searches only the calling
                    // assembly and the core library, so "AppLogin" resolves to QuadaTra.AppLogin.
                    // A name that matches nothing gives null, CreateInstance then throws and the
                    // exception is logged.
                    Type classType = Type.GetType("QuadaTra." + mainPageName);
                    Window mainPage = (Window)Activator.CreateInstance(classType);
                    mainPage.Show();
                    // The startup call passes false, so the main window stays open beside the new
                    // one.
                    if (MainWindowClose)
                        this.Close();
                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }
        }

        private void openPNTool(string exeName)
        {
            try
            {
                // Two names map to device management pages; any other name, including an empty
                // one, opens the vendor download page.
                switch (exeName)
                {
                    case "calnerexsettings":
                        openCalneRexUrl("../Management/SettingMain.php");
                        break;
                    case "communitySettings":
                        openCalneRexUrl("../Management/PersonalSetting/PersonalSocial.php");
                        break;
                    default:
                        Process p = new Process();
                        // UseShellExecute lets the default browser open the URL instead of the URL
                        // being run as a file.
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.FileName = "https://www.vendorsupport.example/Support/Download";
                        p.Start();
                        break;
                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }
        }

        private void openCalneRexUrl(string pageName)
        {
            var userInfo = (List<UserInfo>)Application.Current.Properties["UserInfo"];
            // Logs in through the device's Login.php with the stored user name and key, and passes
            // the target page in DirectionTo. There is no LoginCheck or try here, so a missing
            // login makes the indexing throw, and openPNTool's catch logs it.
            System.Diagnostics.Process.Start("http://" + userInfo[0].Info.NasIP.ToString() + "/CalneRex/Index/Login.php?username=" + userInfo[0].UserName + "&key=" + userInfo[0].key + "&DirectionTo=" + pageName);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // A cached login means the user is already signed in, so AppLogin is shown to edit the
            // account; otherwise the device login dialog runs first.
            if (listuserInfo != null)
            {
                AppLogin _applogin = new AppLogin();
                _applogin.mainWindow = this;
                _applogin.ShowDialog();
            }
            else
            {
                NasLogin nasLogin = new NasLogin();
                nasLogin.mainWindow = this;
                nasLogin.ShowDialog();
            }
        }

        /// <summary>
        /// Does the same as mLoginNas_Click and opens the device login page.
        /// </summary>
        private void mLinkToNas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LoginCheck()) return;
                NasInfo nasInfo = ((List<UserInfo>)Application.Current.Properties["UserInfo"])[0].Info;
                System.Diagnostics.Process.Start("http://" + nasInfo.NasIP.ToString() + "/CalneRex/Index/login.php");
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }
        }

        private void btnShutdown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LoginCheck()) return;
                // Only a Yes answer sends the command; No returns with nothing changed.
                if (MessageBox.Show("請問是否關機？", "關機確認", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    List<UserInfo> userInfo = (List<UserInfo>)Application.Current.Properties["UserInfo"];
                    ipaddr = userInfo[0].Info.NasIP;
                    MessageBox.Show("系統開始關機，您即將被登出。");
                    // The form body carries the user name, the session key from login and a
                    // command name.
                    string strParam = "username=" + userInfo[0].UserName + "&key=" + userInfo[0].key;
                    strParam += "&command=poweroff";
                    HttpCommand hcmd = new HttpCommand("http://" + ipaddr.ToString() + "/CalneRex/app/appcommand.php", strParam);
                    // The reply is ignored, so the user is logged out locally whether or not the
                    // device accepted the command.
                    hcmd.POSTCommand();

                    // Clearing the property and then calling LoadNasData nulls the cache, so later
                    // handlers and btnEdit_Click treat the user as logged out until a new login
                    // succeeds.
                    Application.Current.Properties["UserInfo"] = null;
                    LoadNasData();
                    NasLogin();
                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }
        }

        private void btnReboot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same flow as btnShutdown_Click, but sends the reboot command.
                if (!LoginCheck()) return;
                if (MessageBox.Show("請問是否重新啟動？", "重啟確認", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    List<UserInfo> userInfo = (List<UserInfo>)Application.Current.Properties["UserInfo"];
                    ipaddr = userInfo[0].Info.NasIP;
                    MessageBox.Show("系統正在重新啟動，您即將被登出，請稍後重新登入。");

                    string strParam = "username=" + userInfo[0].UserName + "&key=" + userInfo[0].key;
                    strParam += "&command=reboot";
                    HttpCommand hcmd = new HttpCommand("http://" + ipaddr.ToString() + "/CalneRex/app/appcommand.php", strParam);
                    hcmd.POSTCommand();

                    Application.Current.Properties["UserInfo"] = null;
                    LoadNasData();
                    NasLogin();
                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                if (!LoginCheck()) return;

                List<UserInfo> userInfo = (List<UserInfo>)Application.Current.Properties["UserInfo"];
                ipaddr = userInfo[0].Info.NasIP;
                WebClient wc = new WebClient();

                // Reads the installed version from the first Version element of the XML returned
                // by calnerex.php; with no such element FirstOrDefault gives null, Trim throws and
                // the catch logs it.
                string url = "http://" + userInfo[0].Info.NasIP.ToString() + "/CalneRex/Index/calnerex.php";
                byte[] bytes = wc.DownloadData(url);
                string innerVersion = (
                from e1 in XDocument.Parse(new System.Text.UTF8Encoding().GetString(bytes)).Descendants("Version")
                select e1.Value).FirstOrDefault().Trim();

                // The latest available version is the trimmed plain text of this page.
                string mUrl = "http://www.storagevendor.example/update/Version.htm";
                string remoteVersion = string.Empty;
                HttpWebResponse _HttpWResponse = (HttpWebResponse)WebRequest.Create(mUrl).GetResponse();
                if (_HttpWResponse.StatusCode == HttpStatusCode.OK)
                {
                    System.IO.Stream receiveStream = _HttpWResponse.GetResponseStream();
                    System.IO.StreamReader sr = null;
                    // Without a charset header, the StreamReader uses its default UTF-8 decoding.
                    if (_HttpWResponse.CharacterSet == null)
                    {
                        sr = new System.IO.StreamReader(receiveStream);
                    }
                    else
                    {
                        sr = new System.IO.StreamReader(receiveStream, Encoding.GetEncoding(_HttpWResponse.CharacterSet));
                    }
                    remoteVersion = sr.ReadToEnd().Trim();
                    _HttpWResponse.Close();
                    sr.Close();
                }

                // result stays 0 when either version string is empty, and 0 is reported as up to
                // date.
                int result = 0;
                if (!string.IsNullOrEmpty(innerVersion) && !string.IsNullOrEmpty(remoteVersion))
                {
                    Version inner, remote;
                    // Dotted versions compare numerically, so 1.10.0 against 1.9.2 gives 1 and no
                    // update is offered. If either string fails to parse, a case-insensitive text
                    // comparison is used instead, where "1.10" sorts before "1.9".
                    if (Version.TryParse(innerVersion, out inner) && Version.TryParse(remoteVersion, out remote))
                        result = inner.CompareTo(remote);
                    else
                        result = string.Compare(innerVersion, remoteVersion, true);
                }

                // Only a result of exactly -1, meaning the device is older, offers the update; any
                // other value reports the installed version as current.
                if (result == -1)
                {
                    if (MessageBox.Show("有更新版本" + remoteVersion + "，是否更新？", "系統更新", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        MessageBox.Show("系統開始更新，您即將被登出，請稍後重新登入。");
                        string strParam = "username=" + userInfo[0].UserName + "&key=" + userInfo[0].key;
                        strParam += "&command=update";
                        HttpCommand hcmd = new HttpCommand("http://" + ipaddr.ToString() + "/CalneRex/app/appcommand.php", strParam);
                        hcmd.POSTCommand();

                        Application.Current.Properties["UserInfo"] = null;
                        LoadNasData();
                        NasLogin();
                    }
                }
                else
                {
                    MessageBox.Show("目前為最新版本(" + innerVersion + ")");
                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }

        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LoginCheck()) return;

                List<UserInfo> userInfo = (List<UserInfo>)Application.Current.Properties["UserInfo"];
                ipaddr = userInfo[0].Info.NasIP;
                // Yes keeps the disk settings (restore), No also clears the disks
                // (restore_delete_disk), and Cancel or closing the box stops here.
                MessageBoxResult result = MessageBox.Show("是否保留硬碟設定？", "系統更新", MessageBoxButton.YesNoCancel);
                string strParam = "username=" + userInfo[0].UserName + "&key=" + userInfo[0].key;
                if (result == MessageBoxResult.Yes)
                {
                    strParam += "&command=restore";
                }
                else if (result == MessageBoxResult.No)
                {
                    strParam += "&command=restore_delete_disk";
                }
                else
                {
                    return;
                }

                // Before resetting, the device is asked whether it is locked; only the literal
                // reply "false" lets the reset go ahead, and any other reply is shown as busy.
                string strLockParam = "username=" + userInfo[0].UserName + "&key=" + userInfo[0].key + "&command=CheckSystemLock";
                HttpCommand hcmd2 = new HttpCommand("http://" + ipaddr.ToString() + "/CalneRex/app/appcommand.php", strLockParam);
                if (hcmd2.POSTCommand() == "false")
                {
                    MessageBox.Show("系統開始重置，您即將被登出，請稍後重新登入。");
                    HttpCommand hcmd = new HttpCommand("http://" + ipaddr.ToString() + "/CalneRex/app/appcommand.php", strParam);
                    hcmd.POSTCommand();
                    Application.Current.Properties["UserInfo"] = null;
                    LoadNasData();
                    NasLogin();
                }
                else
                {
                    MessageBox.Show("系統忙碌中，請再試一次。");
                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("MainWindow", ex);
            }
        }



        #endregion
    }
}
