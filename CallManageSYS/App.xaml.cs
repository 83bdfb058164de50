/*
 * Writes unhandled exceptions to the log through LogClass.G_WriteLogFile. Exceptions raised on the
 * WPF dispatcher are logged and marked handled so the application keeps running. Exceptions from
 * the wider AppDomain are only logged.
 */
namespace CallManageSYS
{
    using System;
    using System.Windows;
    using SYS_Library;


    public partial class App : Application
    {
        public App()
        {
            // The dispatcher handler is attached only when a current Application exists.
            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(this.Current_DispatcherUnhandledException);
            }
            System.AppDomain.CurrentDomain.UnhandledException += App_CurrentDomain_UnhandledException;
        }

        void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            string strLogMsg = "进程意外操作." + e.Exception.Message;
            LogClass.G_WriteLogFile(strLogMsg);
            // Marking the exception handled stops WPF from ending the process after it is logged.
            e.Handled = true;
        }

        void App_CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This handler cannot stop the process from ending, so it records the exception
            // object's full text.
            string strLogMsg = "CurrentDomain Error encountered! Please contact support," + Environment.NewLine + Convert.ToString(e.ExceptionObject);
            LogClass.G_WriteLogFile(strLogMsg);
        }
    }
}
