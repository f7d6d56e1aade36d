/*
 * Login dialog that posts the typed account and password to the device's app.php. When the reply
 * is a key rather than a failure text, it stores the user list with that key under "UserInfo",
 * saves or deletes the remembered credentials in a local encrypted file, and asks the main window
 * to reload. The device list is read from the "UserInfoToLogin" property, which must be set before
 * the window opens. Window_Loaded sets the file path and prefills the fields, and mainWindow must
 * be assigned by the caller because a successful login calls back into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using QuadaTra.MainClass;
using QuadaTra.GeneralClass;
using System.IO;
using GeneralTools;
using System.Text.RegularExpressions;
using System.Net;

namespace QuadaTra
{
    /// <summary>
    /// AppLogin.xaml 的互動邏輯
    /// </summary>
    public partial class AppLogin : Window
    {
        MainWindow _mainWindow;
        private  string pwPath;
        IPAddress ipaddr;

        public AppLogin()
        {
            InitializeComponent();

            btnLogin.Style = new StyleSetting().DymanicImage("exeLoginBtn", "exeLoginBtnHov");

            txtAccount.Focus();
        }

        public MainWindow mainWindow
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        }
        
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                List<UserInfo> userInfo = (List<UserInfo>)Application.Current.Properties["UserInfoToLogin"];
                // Only the first entry is used; on an empty list FirstOrDefault gives null, and
                // the exception that follows is logged by the catch.
                ipaddr = userInfo.FirstOrDefault().Info.NasIP;
                string strParam = "username=" + txtAccount.Text;
                // Only the password is escaped; the account goes into the form body as typed.
                strParam += "&password=" +  Uri.EscapeDataString(txtPassword.Password);

                HttpCommand hcmd = new HttpCommand("http://" + ipaddr + "/CalneRex/Index/app.php", strParam);
                string key = hcmd.POSTCommand();
                // The server replies with the session key on success, or with one of these two
                // literal strings on failure.
                if (key != "false" && key != "no key or user")
                {
                    userInfo[0].UserName = txtAccount.Text;
                    userInfo[0].key = key;
                    Application.Current.Properties["UserInfo"] = userInfo;
                    // The saved record is host name, IP, account and password joined by '|',
                    // encrypted by DataEncrypt into a base64 string; Window_Loaded splits it back
                    // on the same separator.
                    if (chkRemember.IsChecked == true)
                        File.WriteAllText(pwPath, DataEncrypt.Encrypt(userInfo[0].Info.HostName + "|" + ipaddr + "|" + txtAccount.Text + "|" + txtPassword.Password, "DES_KEY!", "DES_IV!!", true));
                    else
                        File.Delete(pwPath);
                    _mainWindow.LoadNasData();
                    this.Close();
                }
                else
                {
                    MessageBox.Show("帳號或密碼錯誤");
                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("NasLogin", ex);
            }


        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Remembered-login file in the application folder; btnLogin_Click writes or
                // deletes it at this same path, so this handler must run before a login click.
                pwPath = AppDomain.CurrentDomain.BaseDirectory + @"\" + "Telerik.Windows.Controls.TextBox.dll";
                List<UserInfo> userInfo = (List<UserInfo>)Application.Current.Properties["UserInfoToLogin"];
                if (userInfo != null)
                {
                    ipaddr = userInfo[0].Info.NasIP;
                    if (File.Exists(pwPath))
                    {
                        string readText = "";
                        using (StreamReader sr = new StreamReader(pwPath))
                        {
                            readText = sr.ReadToEnd();
                        }

                        // Passing false makes Encrypt decrypt: it base64-decodes the text and
                        // returns its first line. Index 1 is the IP, 2 the account and 3 the
                        // password.
                        string[] readfromfile = Regex.Split(DataEncrypt.Encrypt(readText, "DES_KEY!", "DES_IV!!", false), @"\|");

                        // Saved credentials are filled in only when they were saved for the same
                        // device IP as the current one.
                        if (ipaddr.ToString() == readfromfile[1])
                        {
                            txtAccount.Text = readfromfile[2];
                            txtPassword.Password = readfromfile[3];
                            chkRemember.IsChecked = true;
                        }
                        else
                        {
                            chkRemember.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("AppLogin", ex);
            }
        }
    }
}
