/*
 * Wraps a TableManagerCtl in a maximized window. Either constructor calls Init, which creates the
 * control for the given Access file name, applies language and type 0, and places it in gridMain.
 * ChangeLanguage and SetGetTableListDataEv then pass settings on to that same control.
 */
using System.Windows;
using System.Windows.Controls;
using IO_DB;
using TableManager;
using CommonWindows;

namespace CallMode
{
    /// <summary>
    /// TableManagement.xaml 的交互逻辑
    /// </summary>
    public partial class TableManagement : Window
    {
        #region 成员变量
        private TableManagerCtl m_dlgTableManage;
        private string m_strDBType;
        private string m_strAccessFileName;
        private int m_nLanguage;
        private int m_nType;
        private SYS_Library.GetTableListDataEventHandler m_GetTableListDataEv;
        #endregion
        #region 初始化
        /// <summary>
        /// m_strAccessFileName stays null here, so the control is built with a null name.
        /// </summary>
        public TableManagement()
        {

            Init();
        }
        public TableManagement(string strAccessFileName)
        {
            m_strAccessFileName = strAccessFileName;
            Init();
        }
        private void Init()
        {
            InitializeComponent();
            m_nLanguage = 0;
            m_nType = 0;

            m_dlgTableManage = new TableManagerCtl(m_strAccessFileName);
            m_dlgTableManage.ChangeLanguage(m_nLanguage, m_nType);
            gridMain.Children.Add(m_dlgTableManage);
           
            this.WindowState = WindowState.Maximized;
        }
        #endregion
        #region 改变语言和类型
        /// <summary>
        /// Both arguments default to 0, the same values Init applied.
        /// </summary>
        public void ChangeLanguage(int nLanguage = 0, int nType = 0)
        {
            m_nLanguage = nLanguage;
            m_nType = nType;
            m_dlgTableManage.ChangeLanguage(m_nLanguage, m_nType);
        }
        #endregion
        #region 初始化
        /// <summary>
        /// The handler is stored in a field first and that field is passed by ref, so the control
        /// receives a reference to this window's field rather than to the caller's variable.
        /// </summary>
        public void SetGetTableListDataEv(ref SYS_Library.GetTableListDataEventHandler EvHandler)
        {
            m_GetTableListDataEv = EvHandler;
            m_dlgTableManage.SetGetTableListDataEv(ref m_GetTableListDataEv);
        }
        #endregion
    }
}
