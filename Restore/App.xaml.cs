/*
 * Starts the restore program: on startup it creates the main window and copies the command-line
 * arguments into static fields. It then makes that window the application's main window, passes it
 * the arguments and shows it.
 */
using System;
using System.Windows;

namespace Restore
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static MainWindow m_wndMainWindow;
        private static String[] m_szArgv;

        protected override void OnStartup(StartupEventArgs e)
        {
            //启动主窗口
            m_wndMainWindow = new MainWindow();
            m_szArgv = new String[e.Args.Length];
            //保存所有启动参数
            for (int i = 0; i < e.Args.Length; i++)
            {
                m_szArgv[i] = e.Args[i];
            }

            //进入主窗口
            MainRun();
        }

        /// <summary>
        /// SetRestoreConfig runs before Show, so by the time the window appears the backup has been
        /// read and the restore timer started, unless the configuration was missing.
        /// </summary>
        [STAThread]
        private void MainRun()
        {
            //显示主窗口
            this.MainWindow = m_wndMainWindow;
            //设置配置数据
            m_wndMainWindow.SetRestoreConfig(m_szArgv);

            //显示主窗口
            m_wndMainWindow.Show();

        }
    }
}
