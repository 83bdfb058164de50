/*
 * Shows a modal yes/no message box from a main window button. Show fills the label, text block and
 * button captions, blocks in ShowDialog, then returns the flag the button handlers set before
 * closing. On load, the dialog clears the window's system-menu style bit, which removes the
 * title-bar close button.
 */
namespace CommonWindows {
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    
    public partial class App : System.Windows.Application {
    }

    public partial class MainWindow : System.Windows.Window {
        
        public MainWindow() {
            InitializeComponent();
        }
        
        private void OnbtClick(object sender, System.Windows.RoutedEventArgs e) {
            // A new dialog is created per click because a closed WPF window cannot be shown again;
            // the returned choice is ignored here.
            DialogMessageBox dialogMessageBox = new DialogMessageBox();
            dialogMessageBox.Show("测试", "是", "否");
        }
    }

    public partial class DialogMessageBox : System.Windows.Window {
        
        private const int GWL_STYLE = -16;
        
        /// <summary>
        /// Win32 WS_SYSMENU style bit (0x80000); GWL_STYLE selects the window style word it lives
        /// in.
        /// </summary>
        private const int WS_SYSMENU = 524288;
        
        /// <summary>
        /// Stays false unless Yes is clicked, so any other way of closing reads as No.
        /// </summary>
        private bool m_bResult;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        
        public DialogMessageBox() {
            InitializeComponent();
            m_bResult = false;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }
        
        /// <summary>
        /// ShowDialog blocks until a button handler calls Close, so the flag read afterwards holds
        /// the user's choice.
        /// </summary>
        public bool Show(string strMessage, string strYES, string strNO) {
            this.lbMessage.Content = strMessage;
            this.txBMessage.Text = strMessage;
            this.btYES.Content = strYES;
            this.btNO.Content = strNO;
            this.ShowDialog();
            return m_bResult;
        }
        
        public bool Show(string strMessage, string strYES) {
            this.lbMessage.Content = strMessage;
            this.txBMessage.Text = strMessage;
            this.btYES.Content = strYES;
            // Hidden, unlike Collapsed, keeps No's layout space, so Yes stays in the same place.
            this.btNO.Visibility = Visibility.Hidden;
            this.ShowDialog();
            return m_bResult;
        }
        
        private void btYES_Click(object sender, RoutedEventArgs e) {
            m_bResult = true;
            this.Close();
        }
        
        private void btNO_Click(object sender, RoutedEventArgs e) {
            m_bResult = false;
            this.Close();
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The native handle exists only after the window is shown; the style is read, the bit
            // masked out, then written back.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);   //禁用窗体中关闭按钮
        }
    }
}
