/*
 * Hosts a MemberManagerCtl inside a maximized window. Init builds the control from the stored
 * Access file path, applies language 0 to it and adds it to gridMain, and ChangeLanguage later
 * forwards a new language code to that same control.
 */
using System.Windows;
using System.Windows.Controls;
using IO_DB;
using TableManager;
using MemberManager;

namespace CallMode
{
    /// <summary>
    /// MemberManagement.xaml 的交互逻辑
    /// </summary>
    public partial class MemberManagement : Window
    {
        #region 成员变量
        private string m_strAccessFile;
        private string m_strDBType;
        private int m_nLanguage;
        private MemberManagerCtl m_dlgMemberWindow;
        #endregion
        #region 初始化
        /// <summary>
        /// The parameterless constructor leaves m_strAccessFile unset, so Init passes a null path
        /// to the control.
        /// </summary>
        public MemberManagement()
        {
            m_strDBType = "access";
            this.Init();
        }

        public void ChangeLanguage(int nLanguage)
        {
            m_nLanguage = nLanguage;
            // Relies on Init, which both constructors run, having created m_dlgMemberWindow.
            m_dlgMemberWindow.ChangeLanguage(m_nLanguage);
        }
        public MemberManagement(string strAccessFile)
        {
            m_strDBType = "access";
            m_strAccessFile = strAccessFile;
            this.Init();
        }
        private void Init()
        {
            InitializeComponent();
            m_nLanguage = 0;
            m_dlgMemberWindow = new MemberManagerCtl(m_strAccessFile );
            m_dlgMemberWindow.ChangeLanguage( m_nLanguage );
            gridMain.Children.Add( m_dlgMemberWindow );
            this.WindowState = WindowState.Maximized;
        }
        #endregion
    }
}
