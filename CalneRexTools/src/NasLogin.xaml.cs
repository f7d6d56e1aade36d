/********** 功能選單 **********/
/**/using System;
/**/using System.Collections.Generic;
/**/using System.Threading;
/**/using System.Windows;
/**/using System.Windows.Controls;
/**/using System.Windows.Input;
/**/using System.Linq;
/**/using System.Diagnostics;
/**/using System.IO;
/**/using System.Reflection;
/**/using System.Net;
/**/using GeneralTools;
/**/using QuadaTra.MainClass;
/******************************/

namespace QuadaTra
{
    /// <summary>
    /// NasLogin.xaml 的互動邏輯
    /// </summary>
    /// 
    public partial class NasLogin : Window
    {
        #region 全域變數、屬性

        /// <summary>
        /// 先建立一個MainWidow屬性
        /// </summary>
        private MainWindow _mainWindow;
        /// <summary>
        /// Whoever opens this window sets this property, and btnMainWindow_Click passes it on to
        /// AppLogin.
        /// </summary>
        public MainWindow mainWindow
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        }

        private FindCalneRex fpn;
        private Thread findfpnThr;
        private Thread setgridThr;
        /// <summary>
        /// Created in Window_Loaded. Both the first scan and btnRescan_Click go through this one
        /// instance, so its Changed handler stays attached across rescans.
        /// </summary>
        private QuadaTra.MainClass.FindCalneRex finder;
        #endregion
        
        /// <summary>
        /// 建構式
        /// </summary>
        public NasLogin()
        {
            InitializeComponent();

           
        }

        /// <summary>
        /// UI啟動時執行區域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                QuadaTra.MainClass.StyleSetting s = new MainClass.StyleSetting();


                // Each button gets a style built from a normal image key and a hover image key.
                this.btnRescan.Style = s.DymanicImage("exeScanBtn", "exeScanBtnHov");
                this.btnLinktoNas.Style = s.DymanicImage("NASBtn", "NASBtnHov");
                this.btnMainWindow.Style = s.DymanicImage("WidgetBtn", "WidgetBtnHov");
                finder = new QuadaTra.MainClass.FindCalneRex();
                // The handler is attached before Scan is called, so results from the first scan
                // reach the grid.
                finder.Changed += new FindCalneRex.ChangeEventHandler(Finder_Changed);

                radGridView.Focus();
                finder.Scan();
            }
            catch (Exception ex)
            {
                // Errors during loading are only written to the log, so the window still opens
                // with an empty grid.
                WriteToLog.Write("NasLogin", ex);
            }

        }

        #region FindNAS
        /// <summary>
        /// 取得Nas的List結果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="list"></param>
        /// <param name="e"></param>
        private void Finder_Changed(object sender, List<NasInfo> list, EventArgs e)
        {

            // Invoke runs the update on the window's dispatcher thread, which owns the grid, and
            // blocks the raiser of Changed until it finishes.
            this.Dispatcher.Invoke(() =>
            {
                // The rows are anonymous objects. Their property names IP, Host, Model, SN and Mac
                // are what LinkToNas and btnMainWindow_Click later read back through dynamic, so
                // renaming them here breaks those reads at run time.
                var all = list.Select(o => new
                {
                    IP = o.NasIP,
                    Host = o.HostName,
                    Model = o.Model,
                    SN = o.SN,
                    Mac = o.MacAddr,
                    Version = o.Version
                }).ToList();

                // The whole source is replaced on each event, so the grid always shows the latest
                // full list rather than adding to the old one.
                radGridView.ItemsSource = all;
            });
        }

        private void showGrid()
        {
            
        }

        /// <summary>
        /// 重新掃描按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRescan_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //把ItemSource清空
                this.Dispatcher.Invoke(() =>
                {
                    // Clearing the grid before the scan stops stale hosts from staying on screen
                    // while the new scan runs.
                    radGridView.ItemsSource = new List<NasInfo>();
                });
                finder.Scan();
            }
            catch (Exception ex)
            {
                WriteToLog.Write("NasLogin", ex);
            }
        }
        #endregion



        /// <summary>
        /// nasloginGrid 選中結果後點登入的事件觸發
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// ///
        private void radGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            LinkToNas();
        }

        private void LinkToNas()
        {
            // With nothing selected, the user gets a prompt and nothing is opened.
            if (radGridView.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show("請先選擇NAS主機");
                return;
            }

            // Rows are anonymous types, so dynamic is needed to reach their properties. Only the
            // first selected row is used.
            dynamic item = "";
            foreach (var x in radGridView.SelectedItems)
            {
                item = x;
                break;
            }

            NasInfo nas = new NasInfo();


            // The dynamic value is bound at run time, so item.IP must be convertible to NasIP's
            // type. Otherwise the assignment throws here.
            nas.NasIP = item.IP; // must be Ip Address 
            System.Diagnostics.Process.Start("http://" + nas.NasIP.ToString());

        }

        /// <summary>
        /// 檢查選擇項目是否為空
        /// </summary>
        private void CheckSelected()
        {
            // The prompt is the method's only effect; when something is selected it returns at the
            // first item and does nothing else.
            if (radGridView.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show("請先選擇NAS主機");
                return;
            }

            foreach (var x in radGridView.SelectedItems)
            {
                return;
            }
        }
        private void btnLinktoNas_Click(object sender, RoutedEventArgs e)
        {

            LinkToNas();
        }



        /// <summary>
        /// 開啟MainWindow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMainWindow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //檢查grid是否有選nas，沒選的話彈跳提示
                if (radGridView.SelectedItems.Count == 0)
                {
                    System.Windows.MessageBox.Show("請先選擇NAS主機");
                    return;
                }

                // As in LinkToNas, only the first selected row is read. Here every displayed field
                // is copied into the NasInfo.
                dynamic item = "";
                foreach (var x in radGridView.SelectedItems)
                {
                    item = x;
                    break;
                }

                List<UserInfo> userinfo = new List<UserInfo>();
                UserInfo info = new UserInfo();
                NasInfo nas = new NasInfo();
                nas.NasIP = item.IP; // must be Ip Address 
                nas.HostName = item.Host;
                nas.MacAddr = item.Mac;
                nas.Model = item.Model;
                nas.SN = item.SN;
                info.Info = nas;
                userinfo.Add(info);
                // A one-element list is stored application-wide under this key. Any reader must
                // use the same key and cast to List<UserInfo>.
                System.Windows.Application.Current.Properties["UserInfoToLogin"] = userinfo;


                AppLogin appLogin = new AppLogin();
                appLogin.mainWindow = this._mainWindow;//將首頁的生命週期綁定到nasLogin
                // ShowDialog blocks until AppLogin closes, and only then does this window close.
                appLogin.ShowDialog();

                this.Close();
            }
            catch (Exception ex)
            {
                // Failures are logged only and this window stays open, so the user sees no
                // message.
                WriteToLog.Write("NasLogin", ex);

            }
        }






    }
}
