/*
 * Registers a custom URL protocol in the Windows registry on startup, so that links with that
 * scheme launch the executable with the link as its first argument. It then wraps that argument in
 * a ProgramCommand and stores it under the "Run" application property, where the main window reads
 * it. Failures in either step are logged and startup carries on.
 */
using System;
using System.Linq;
using System.Windows;
using QuadaTra.GeneralClass;
using GeneralTools;
using Microsoft.Win32;

namespace QuadaTra
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Registration runs on every launch, before the arguments are read.
            RegisterProgram();
            try
            {
                if (e.Args.Count() > 0)
                {
                    ProgramCommand pcUrlCommand = new ProgramCommand(e.Args[0]);
                    if (pcUrlCommand != null)
                    {
                        Application.Current.Properties["Run"] = pcUrlCommand;
                    }

                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("App_Startup", ex);
            }

        }

        /// <summary>
        /// 註冊檔案副檔名協定
        /// </summary>
        private void RegisterProgram()
        {
            try
            {
                string exePath = AppDomain.CurrentDomain.BaseDirectory + "CalneRex Tools.exe";
                // CreateSubKey opens the key when it already exists, so each run overwrites the
                // same values.
                RegistryKey rkRt = Registry.ClassesRoot.CreateSubKey("QuadaTra");
                rkRt.SetValue("", "URL:" + "QuadaTra" + " Protocol");
                rkRt.SetValue("URL Protocol", "");
                using (RegistryKey rkIcon = rkRt.CreateSubKey("DefaultIcon"))
                using (RegistryKey rkShell = rkRt.CreateSubKey("shell"))
                {
                    rkIcon.SetValue("", "QuadaTra.exe" + ",1");
                    // The shell replaces %1 with the full link, which then arrives as e.Args[0] in
                    // Application_Startup.
                    rkShell.CreateSubKey("open").CreateSubKey("command").SetValue("", exePath + " %1");
                }
            }
            catch (Exception ex)
            {
                WriteToLog.Write("App_Startup", ex);
            }
        }

    }
}
