/*
 * Runs the main shell of a call-management desktop app: it hosts dockable call, queue, member and
 * table pages, reads its settings from an INI file and listens on a serial port. The constructor
 * loads the language dictionaries and INI values, opens the last-used page and opens the port. It
 * then starts a 2-second reconnect timer, a 1-second maintenance timer and a reader thread. The
 * thread polls the port into a CBuffer, and UnPackingData cuts 7- or 9-byte frames from it. Those
 * frames go to the call and queue pages through delegate fields, via Dispatcher.Invoke on the UI
 * thread. Menu handlers switch language, back up or restore the install folder, compact the Access
 * file, and exit through OnApplicationExit, which sets m_bExit so the reader thread returns.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.IO.Ports;
using System.Diagnostics;
using AvalonDock;
using AvalonDock.Layout;
using CallMode;
using QueueMode;
using MemberManager;
using TableManager;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using SYS_Library;
using XmlToDictionary;

namespace CallManageSYS
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Page references; null means the page is not docked. The Show* methods set them, and
        /// dockManager_DocumentClosing and OnApplicationExit clear them. Every forwarding path
        /// tests them before use.
        /// </summary>
        private MemberManagerCtl m_windowMember = null;
        private TableManagerCtl m_windowTable = null;
        private QueueMode.QueueMode m_windowQueueMode = null;
        private CallMode.CallMode m_windowCallMode = null;

        const ushort HEAD_DATA_CALL = 0xC107;
        const ushort HEAD_DATA_QUEUE = 0xC108;
        const ushort TAIL_DATA = 0x0D0A;
        /// <summary>
        /// Compared with the first buffered byte in UnPackingData; a match means a 7-byte frame
        /// starts there.
        /// </summary>
        const ushort HEAD_DATA_C1 = 0xC1;
        /// <summary>
        /// Second single-byte frame start, also compared with the first buffered byte and also
        /// framed as 7 bytes.
        /// </summary>
        const ushort HEAD_DATA_C1999 = 0x99;
        /// <summary>
        /// Compared with the first two buffered bytes combined big-endian; a match means a 9-byte
        /// frame.
        /// </summary>
        const ushort HEAD_DATA_CHAR_C1999 = 0x3939;
        /// <summary>
        /// Length of both dictionary arrays; InitLanguageKeys only fills indexes 0 and 1, so index
        /// 2 stays an empty dictionary.
        /// </summary>
        const int m_nDictionaryCount = 3;

        /// <summary>
        /// 呼叫信息委托
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="nDataLen"></param>
        public delegate void CallMessageEventHandler(byte[] pData, int nDataLen);
        /// <summary>
        /// 窗口切换语言委托
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="nType"></param>
        public delegate void CallChangeLanguageEventHandler(int nLanguage, int nType);
        /// <summary>
        /// 排队信息委托
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="nDataLen"></param>
        public delegate void QueueMessageEventHandler(byte[] pData, int nDataLen);
        /// <summary>
        /// Same (language, machine type) shape as the call variant, so each page's
        /// ChangeLanguage(int, int) can be bound to it.
        /// </summary>
        public delegate void QueueChangeLanguageEventHandler(int nLanguage, int nType);

        /// <summary>
        /// 委托指针
        /// </summary>
        CallMessageEventHandler m_CallMessageEv;
        /// <summary>
        /// Bound to the queue page's OnHandleMsg in ShowQueueMode and invoked from the reader
        /// thread, but only while m_windowQueueMode is not null.
        /// </summary>
        QueueMessageEventHandler m_QueueMessageEv;
        /// <summary>
        /// The two language delegates are invoked by ChangeLanguage through Dispatcher.Invoke, one
        /// per matching docked document.
        /// </summary>
        CallChangeLanguageEventHandler m_CallChLanguageEv;
        QueueChangeLanguageEventHandler m_QueueChLanguageEv;
        /// <summary>
        /// Set to the call page's GetTableListData and handed by reference to both the call page
        /// and the table page; closing the call page sets it to null.
        /// </summary>
        GetTableListDataEventHandler m_GetTableListDataEv;
        /// <summary>
        /// Set to the table page's GetMemberDataToList and handed by reference to the member page,
        /// which links the member and table pages; it is set to null when the table page closes.
        /// </summary>
        MemberManagerCtl.GetMemberListDataEventHandler m_GetMemberListDataEv;
        /// <summary>
        /// Raw read buffer of BufferSIZE bytes, filled by the reader thread and zeroed after each
        /// poll.
        /// </summary>
        private byte[] m_szRecvByte;
        /// <summary>
        /// Holds bytes across reads, so a frame split over two reads is joined before it is cut; it
        /// is created with room for 3072 bytes.
        /// </summary>
        private CBuffer m_RecvBuffer = null;
        /// <summary>
        /// One frame at a time; the same array is passed to both pages on every dispatch and is
        /// overwritten by the next frame.
        /// </summary>
        private byte[] m_szPackData; //一包数据
        const Int32 BufferSIZE = 1024;
        /// <summary>
        /// Gates the reader loop and the Start/Stop menu items; set true only after a successful
        /// Open in StartWork or OpenComAgain.
        /// </summary>
        private bool m_bWork;       // 是否开始
        private SerialPort m_SerialPort;
        private string m_strCOMPort;
        /// <summary>
        /// Once true, the reader thread returns and Window_Closing skips its prompt.
        /// </summary>
        private bool m_bExit;
        private LogClass m_log;
        private string m_dbServer;//数据库服务器名称
        private string m_dbName;//数据库名称
        private string m_dbUser;//数据库用户名
        private string m_dbPassword;//数据库密码
        private string m_dbType;//数据库类型   access  sqlserver
        private string m_dbAccessFileName;  //access数据库路径
        /// <summary>
        /// Log level from the INI; a value of 1 makes UnPackingData write every frame as hex.
        /// </summary>
        private Int32 m_nLogStatus;      //log状态
        /// <summary>
        /// Index into the dictionary arrays: 0 is the zh.cn file and 1 the en.us file, matching the
        /// two language menu handlers.
        /// </summary>
        private int m_nLanguage;      //语言标识
        /// <summary>
        /// A value of 1 makes ChangeLanguage use the _h dictionaries; TimeTickFun also refreshes it
        /// from the call page.
        /// </summary>
        private int m_nMachineType;   //机型
        /// <summary>
        /// Per-language key/value maps loaded from XML; the _h array holds the second file set,
        /// used when the machine type is 1.
        /// </summary>
        private Dictionary<string, object>[] m_dictionaryLanguage = null;
        private Dictionary<string, object>[] m_dictionaryLanguage_h = null;
        /// <summary>
        /// Semicolon-separated list of every key loaded from the language files; a lookup key
        /// missing from this list is not loaded.
        /// </summary>
        private string m_strLanguageKeys;
        private static CSysCfg m_staticSysCFG;
        private static CSoundTTS m_staticSoundTTS;
        /// <summary>
        /// Flags for SetThreadExecutionState: with ES_CONTINUOUS the request lasts until the thread
        /// calls it again with ES_CONTINUOUS alone, which OnApplicationExit does.
        /// </summary>
        const uint ES_SYSTEM_REQUIRED = 0x00000001;
        const uint ES_DISPLAY_REQUIRED = 0x00000002;
        const uint ES_CONTINUOUS = 0x80000000;
        /// <summary>
        /// Current status text and icon path shown in lbStatus and imageStatus; both are rebuilt on
        /// every language change and reconnect tick.
        /// </summary>
        private string m_strStatus;
        private bool m_bConnect;
        private string m_strStatusImage;
        private string m_strStatusConnect;
        private string m_strStatusDisconnect;
        /// <summary>
        /// Reconnect timer; it fires OpenComAgain every 2 seconds until StopWork stops it.
        /// </summary>
        private DispatcherTimer m_dtGetDataTimer;
        /// <summary>
        /// Backup contents: relative file name mapped to a MemoryStream that holds the whole file.
        /// </summary>
        private Dictionary<string, object> m_dicToPack;
        private string m_strBackUpPack;
        /// <summary>
        /// One-shot flag, so the database size check runs only on the first maintenance tick.
        /// </summary>
        private bool m_bCheckDBSize;
        /// <summary>
        /// Maintenance timer; it fires TimeTickFun every second.
        /// </summary>
        private DispatcherTimer m_dtCheckDBTimer;
        /// <summary>
        /// Dictionary currently in use, chosen by ChangeLanguage from the language index and the
        /// machine type.
        /// </summary>
        private Dictionary<string, object> m_dicLanguage;
        /// <summary>
        /// Last selected page type from the INI "dock" section: 0 call, 1 queue, -1 when nothing is
        /// stored.
        /// </summary>
        private int m_nModeType;
        /// <summary>
        /// Win32 INI writer, used to persist the language, dock type and restore parameters.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string settingIniPath);
        /// <summary>
        /// Win32 INI reader; it returns the default string when the key is missing and copies at
        /// most size characters into retVal.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string settingIniPath);
        //阻止休眠
        [DllImport("kernel32.dll")]
        static extern uint SetThreadExecutionState(uint esFlags);
        /// <summary>
        /// 获取数据库连接参数
        /// </summary>
        private void GetDBParam()
        {
            // Default Access path, used when the INI has no accessfilename entry.
            string strAccessFileName = string.Format("{0}\\CallManageSYS.mdb", CSysCfg.GetModePath());
            // One builder is reused for every read; each call overwrites its contents, so each
            // value is copied out right away.
            System.Text.StringBuilder temp = new System.Text.StringBuilder(256);
            // The server, dbname, user and password values are stored but not used by this class;
            // only m_dbAccessFileName is passed to the pages.
            GetPrivateProfileString("db", "server", "", temp, 100, CSysCfg.GetINIPath());
            m_dbServer = temp.ToString();
            GetPrivateProfileString("db", "dbname", "", temp, 100, CSysCfg.GetINIPath());
            m_dbName = temp.ToString();
            GetPrivateProfileString("db", "user", "sa", temp, 100, CSysCfg.GetINIPath());
            m_dbUser = temp.ToString();
            GetPrivateProfileString("db", "password", "sa", temp, 100, CSysCfg.GetINIPath());
            m_dbPassword = temp.ToString();
            GetPrivateProfileString("db", "dbtype", "access", temp, 100, CSysCfg.GetINIPath());
            m_dbType = temp.ToString();
            // The path is read with a 256-character limit, while the other values are read with a
            // 100-character limit.
            GetPrivateProfileString("db", "accessfilename", strAccessFileName, temp, 256, CSysCfg.GetINIPath());
            m_dbAccessFileName = temp.ToString();

            GetPrivateProfileString("log", "level", "0", temp, 100, CSysCfg.GetINIPath());
            // Convert.ToInt32 throws on a non-numeric value, and there is no handler here, so a
            // bad log, language or machine entry stops the constructor.
            m_nLogStatus = Convert.ToInt32(temp.ToString());
            GetPrivateProfileString("language", "type", "0", temp, 100, CSysCfg.GetINIPath());
            // This value is later used as an array index; anything outside 0 to 2 throws
            // IndexOutOfRangeException where it is used.
            m_nLanguage = Convert.ToInt32(temp.ToString());
            GetPrivateProfileString("machine_C1", "type", "0", temp, 100, CSysCfg.GetINIPath());
            m_nMachineType = Convert.ToInt32(temp.ToString());
        }
        /// <summary>
        /// Sends a new database path to each open page by walking the docked documents and matching
        /// their exact content type. Pages that are not docked are skipped, and any exception is
        /// swallowed.
        /// </summary>
        private void ChangeDBParam(string strDBFile)
        {
            try
            {
                int nCellCount = this.dockLayoutPane.Children.Count;
                for (int cellCur = 0; cellCur < nCellCount; cellCur++)
                {
                    LayoutDocument document = (LayoutDocument)this.dockLayoutPane.Children[cellCur];
                    // GetType() equality matches the exact class only, so a derived page type
                    // would not be found.
                    if (document.Content.GetType() == typeof(QueueMode.QueueMode))
                    {
                        m_windowQueueMode.ChangeDBParam(strDBFile);
                    }

                    if (document.Content.GetType() == typeof(CallMode.CallMode))
                    {
                        m_windowCallMode.ChangeDBParam(strDBFile);
                    }
                    if (document.Content.GetType() == typeof(MemberManagerCtl))
                    {
                        m_windowMember.ChangeDBParam(strDBFile);
                    }

                    if (document.Content.GetType() == typeof(TableManagerCtl))
                    {
                        m_windowTable.ChangeDBParam(strDBFile);
                    }

                }
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// 获取串口参数
        /// </summary>
        private void GetComPort()
        {
            // Loads the port name from the INI and sets a fixed 9600 baud, no parity and one stop
            // bit; data bits keep the SerialPort default.
            try
            {
                System.Text.StringBuilder temp = new System.Text.StringBuilder(100);
                GetPrivateProfileString("com", "port", "", temp, 100, CSysCfg.GetINIPath());
                m_strCOMPort = temp.ToString();
                m_SerialPort.BaudRate = 9600;
                m_SerialPort.Parity = Parity.None;
                m_SerialPort.StopBits = StopBits.One;
                // An empty INI entry falls back to "COM0", so the later Open attempts still have a
                // name to use.
                if ("" == m_strCOMPort)
                {
                    m_strCOMPort = "COM0";
                }
                // SerialPort does not allow PortName to change while the port is open, so a new
                // name takes effect only after StopWork has closed the port, as ReStartWork does.
                if (false == m_SerialPort.IsOpen)
                {
                    m_SerialPort.PortName = m_strCOMPort;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies one dictionary to the title, every menu header and the connection status. The
        /// keys must match entries in m_strLanguageKeys exactly.
        /// </summary>
        private void ChangeThisWindowsLanguage(Dictionary<string, object> dicLanguage)
        {
            this.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("WindowTitle", dicLanguage).ToString();
            this.menuFile.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_File", dicLanguage).ToString();
            this.menuStart.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Start", dicLanguage).ToString();
            this.menuStop.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Stop", dicLanguage).ToString();

            this.menuLanguage.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Language", dicLanguage).ToString();
            this.menuChina.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_China", dicLanguage).ToString();
            this.menuEnglish.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_English", dicLanguage).ToString();

            this.menuExit.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Exit", dicLanguage).ToString();
            this.menuMode.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Mode", dicLanguage).ToString();

            this.menuCallMode.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_CallMode", dicLanguage).ToString();
            this.menuQueueMode.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_QueueMode", dicLanguage).ToString();
            // Key spelled "MenuItem_Settine", as it appears in m_strLanguageKeys.
            this.menuSetting.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Settine", dicLanguage).ToString();

            this.menuComParam.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_SetComParam", dicLanguage).ToString();
            this.menuDBParam.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_SetDBParam", dicLanguage).ToString();
            // These two keys are lower-case "menuHelp" and "menuAbout" in the key list, unlike the
            // "MenuItem_" keys.
            this.menuHelp.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("menuHelp", dicLanguage).ToString();
            this.menuAbout.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("menuAbout", dicLanguage).ToString();

            this.menuImage.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Image", dicLanguage).ToString();
            this.menuBackUp.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_BackUp", dicLanguage).ToString();
            this.menuRestore.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Restore", dicLanguage).ToString();
            this.menuMaintain.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Maintain", dicLanguage).ToString();
            this.menuHelpBook.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_HelpBook", dicLanguage).ToString();

            // The status text and icon follow m_bConnect, so a language change also redraws the
            // connection state.
            if (this.m_bConnect)
            {
                m_strStatus = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Status_USBconnect", dicLanguage).ToString();
                m_strStatusImage = m_strStatusConnect;
            }
            else
            {
                m_strStatus = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Status_USBdisconnect", dicLanguage).ToString();
                m_strStatusImage = m_strStatusDisconnect;
            }
            lbStatus.Content = m_strStatus;
            ShowStatusImage();
        }
        /// <summary>
        /// 窗口切换语言
        /// </summary>
        /// <param name="nLanguage">语言标识</param>
        private void ChangeThisWindowsLanguage(int nLanguage)
        {
            this.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("WindowTitle", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuFile.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_File", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuStart.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Start", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuStop.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Stop", m_dictionaryLanguage[nLanguage]).ToString();

            this.menuLanguage.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Language", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuChina.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_China", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuEnglish.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_English", m_dictionaryLanguage[nLanguage]).ToString();

            this.menuExit.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Exit", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuMode.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Mode", m_dictionaryLanguage[nLanguage]).ToString();

            this.menuCallMode.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_CallMode", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuQueueMode.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_QueueMode", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuSetting.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Settine", m_dictionaryLanguage[nLanguage]).ToString();

            this.menuComParam.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_SetComParam", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuDBParam.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_SetDBParam", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuHelp.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("menuHelp", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuAbout.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("menuAbout", m_dictionaryLanguage[nLanguage]).ToString();

            this.menuImage.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Image", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuBackUp.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_BackUp", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuRestore.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Restore", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuMaintain.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Maintain", m_dictionaryLanguage[nLanguage]).ToString();
            this.menuHelpBook.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_HelpBook", m_dictionaryLanguage[nLanguage]).ToString();

            if (this.m_bConnect)
            {
                m_strStatus = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Status_USBconnect", m_dictionaryLanguage[m_nLanguage]).ToString();
                m_strStatusImage = m_strStatusConnect;
            }
            else
            {
                m_strStatus = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Status_USBdisconnect", m_dictionaryLanguage[m_nLanguage]).ToString();
                m_strStatusImage = m_strStatusDisconnect;
            }
            lbStatus.Content = m_strStatus;
            ShowStatusImage();
        }
        /// <summary>
        /// 显示连接状态的图标
        /// </summary>
        private void ShowStatusImage()
        {
            // Loads the icon at m_strStatusImage into imageStatus. Any failure is swallowed, so
            // the previous icon stays on screen.
            try
            {
                BitmapImage logo = new BitmapImage();
                StreamResourceInfo info = System.Windows.Application.GetRemoteStream(new Uri(m_strStatusImage, UriKind.Relative));
                // StreamSource is read when EndInit runs, so it has to be set between BeginInit
                // and EndInit.
                logo.BeginInit();
                logo.StreamSource = info.Stream;
                logo.EndInit();
                this.imageStatus.Source = logo;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 界面切换语言
        /// </summary>
        /// <param name="nLanguage">语言标示</param>
        private void ChangeLanguage(int nLanguage = 0) //改变语言
        {
            // The dictionary is chosen outside the try block, so an out-of-range language index
            // throws to the caller. Example: machine type 1 and language 1 select
            // m_dictionaryLanguage_h[1].
            if (1 == m_nMachineType)  //中性服务器
            {
                m_dicLanguage = m_dictionaryLanguage_h[nLanguage];
            }
            else
            {
                m_dicLanguage = m_dictionaryLanguage[nLanguage];
            }
            try
            {
                ChangeThisWindowsLanguage(m_dicLanguage);
                // Argument array for the (int nLanguage, int nType) language delegates.
                object[] param = new object[] { nLanguage, m_nMachineType };
                int windowCells = this.dockLayoutPane.Children.Count;
                for (int cell = 0; cell < windowCells; cell++)
                {
                    LayoutDocument document = (LayoutDocument)this.dockLayoutPane.Children[cell];
                    if (document.Content.GetType() == typeof(QueueMode.QueueMode))
                    {
                        // Dispatcher.Invoke runs the page's ChangeLanguage synchronously on the UI
                        // thread. The delegate was bound when this page was created.
                        this.Dispatcher.Invoke(m_QueueChLanguageEv, param);
                        document.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_QueueMode", m_dicLanguage).ToString();
                    }

                    if (document.Content.GetType() == typeof(CallMode.CallMode))
                    {
                        this.Dispatcher.Invoke(m_CallChLanguageEv, param);
                        document.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_CallMode", m_dicLanguage).ToString();
                    }
                    if (document.Content.GetType() == typeof(MemberManagerCtl))
                    {
                        // All callers pass m_nLanguage as nLanguage, so the member page gets the
                        // same index as the other pages.
                        m_windowMember.ChangeLanguage(m_nLanguage);
                        document.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Member", m_dicLanguage).ToString();
                    }

                    if (document.Content.GetType() == typeof(TableManagerCtl))
                    {
                        // Unlike the member page, the table page also receives the machine type.
                        m_windowTable.ChangeLanguage(m_nLanguage, m_nMachineType);
                        document.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Table", m_dicLanguage).ToString();
                    }

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 语言文件资源初始化
        /// </summary>
        private void InitLanguageKeys()
        {
            // Every key read through GetValuesFromDictionary in this class has to appear here,
            // because GetResourceFromXML is given this list with ';' as the separator.
            m_strLanguageKeys = "WindowTitle;MenuItem_File;MenuItem_Start;MenuItem_Stop;MenuItem_Language;MenuItem_China;MenuItem_English;MenuItem_Exit;MenuItem_Mode;MenuItem_CallMode;MenuItem_QueueMode;MenuItem_Settine;MenuItem_SetComParam;MenuItem_SetDBParam;DB_lbDBFile;DB_btfind;DB_btOK;COM_groupboxCOM;COM_groupboxKey;COM_groupboxKey1;COM_groupboxKey2;COM_groupboxKey3;COM_groupboxKey4;COM_groupboxKey5;COM_groupboxKey6;COM_btOk;DF_key1_value;DF_key2_value;DF_key3_value;DF_key4_value;DF_key5_value;DF_key6_value;MenuItem_Member;MenuItem_Table;msg_ExitDlg;DB_msgSaveSuccess;COM_setparam;DB_setparam;DB_inputallinfo;COM_groupboxSpeech;COM_checkboxTextSpeech;COM_checkboxFileSpeech;COM_checkboxMute;COM_btSoundFile;MSG_opencomfail;menuHelp;menuAbout;AboutProgram;AboutBuildTime;AboutVersionInfo;SoundVolume;SoundSpeed;ComboxSpeed1;ComboxSpeed2;ComboxSpeed3;ComboxSpeed4;msg_dlgYes;msg_dlgNo;Status_USBdisconnect;Status_USBconnect;MenuItem_Image;MenuItem_BackUp;MenuItem_Restore;MenuItem_Maintain;Maintain_lbCallBegin;Maintain_lbCallEnd;Maintain_lbQueueBegin;Maintain_lbQueueEnd;Maintain_gbCall;Maintain_gbQueue;Maintain_btCallClean;Maintain_btQueueClean;Maintain_dgMonth;Maintain_dgCount;msg_CleanCallMessage;msg_CleanQueueMessage;msg_RestoreImage;msg_DBTooMuch;MenuItem_HelpBook;msg_NoSearchFile;msg_OverDay";
            // Each slot starts as an empty dictionary, so a file that fails to load leaves that
            // slot empty instead of null.
            m_dictionaryLanguage = new Dictionary<string, object>[m_nDictionaryCount];
            m_dictionaryLanguage_h = new Dictionary<string, object>[m_nDictionaryCount];
            for (int l = 0; l < m_nDictionaryCount; l++)
            {
                m_dictionaryLanguage[l] = new Dictionary<string, object>();
                m_dictionaryLanguage_h[l] = new Dictionary<string, object>();
            }
            // Index 0 is the current dictionary until the constructor calls ChangeLanguage.
            m_dicLanguage = m_dictionaryLanguage[0];
            try
            {
                // Slots are filled in a fixed order: [0] zh.cn and [1] en.us for both sets, with
                // the _h files going into m_dictionaryLanguage_h.
                string strLanguageFileName = string.Format("{0}\\language\\callmanagesys.zh.cn.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strLanguageFileName, m_strLanguageKeys, ref m_dictionaryLanguage[0], ';');
                strLanguageFileName = string.Format("{0}\\language\\callmanagesys.en.us.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strLanguageFileName, m_strLanguageKeys, ref m_dictionaryLanguage[1], ';');
                strLanguageFileName = string.Format("{0}\\language\\callmanagesys_h.zh.cn.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strLanguageFileName, m_strLanguageKeys, ref m_dictionaryLanguage_h[0], ';');
                strLanguageFileName = string.Format("{0}\\language\\callmanagesys_h.en.us.xml", CSysCfg.GetModePath());
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(strLanguageFileName, m_strLanguageKeys, ref m_dictionaryLanguage_h[1], ';');
            }
            catch (Exception e)
            {
                // If one file fails, the message is shown and loading stops. Slots filled before
                // the failure keep their data and later slots stay empty.
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// 参数初始化
        /// </summary>
        private void InitParam()
        {
            // Allocates buffers, timers, the log and the SerialPort. It must run before
            // GetComPort, which configures m_SerialPort.
            m_dicToPack = new Dictionary<string, object>();
            m_szRecvByte = new byte[BufferSIZE];
            // Accumulation buffer of 3072 bytes, three times the size of one raw read.
            m_RecvBuffer = new CBuffer(3072);  //3K
            m_szPackData = new byte[BufferSIZE]; //一包数据
            this.m_windowQueueMode = null;
            this.m_windowCallMode = null;
            this.m_windowMember = null;
            this.m_windowTable = null;
            // The timer is only created here; the constructor attaches OpenComAgain and starts it.
            this.m_dtGetDataTimer = new DispatcherTimer();
            m_log = new LogClass();
            m_SerialPort = new SerialPort();
            m_bWork = false;
            m_bConnect = false;
            m_bExit = false;
            // Absolute icon paths under the program folder, switched by connection state.
            m_strStatusDisconnect = string.Format("{0}\\res\\usb_disconnect.png",CSysCfg.GetModePath());
            m_strStatusConnect = string.Format("{0}\\res\\usb_connect.png", CSysCfg.GetModePath());
            //阻止系统进入休眠模式和关闭显示器  注意在调用完成后调用SetThreadExcutionState(ES_CONTINUOUS)  
            //恢复系统的居民状态问题
            SetThreadExecutionState(ES_CONTINUOUS| ES_DISPLAY_REQUIRED | ES_SYSTEM_REQUIRED);
            m_strBackUpPack = string.Format("{0}\\bak\\", CSysCfg.GetModePath());
            m_bCheckDBSize = true;
            // GetDBParam runs after this method in the constructor and overwrites this value with
            // the INI machine_C1 type.
            m_nMachineType = 0;
            m_dtCheckDBTimer = new DispatcherTimer();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
        {
            // Call order matters: the dictionaries are loaded before any page title lookup,
            // InitParam creates the port before GetComPort, and GetDBParam sets the database path
            // before a page is created with it.
            m_staticSysCFG = new CSysCfg();
            m_staticSoundTTS = new CSoundTTS();
            m_nLanguage = 0;
            InitializeComponent();
            InitLanguageKeys();
            InitParam();
            GetDBParam();
            GetComPort();
            // -1 opens both pages and selects the call page, 0 opens only the call page and 1 only
            // the queue page; any other stored value opens neither.
            m_nModeType = GetLastDockType();
            if (-1== m_nModeType)
            {
                ShowCallMode(null, null);
                ShowQueueMode(null, null);
                ShowModeWindow(0);
            }
            else if (m_nModeType == 0)
            {
                ShowCallMode(null, null);
                ShowModeWindow(0);
            }
            else if (m_nModeType == 1)
            {
                ShowQueueMode(null, null);
                ShowModeWindow(1);
            }
            // Sets m_dicLanguage; StartWork below uses it for its failure message.
            ChangeLanguage(m_nLanguage);
            // The first attempt to open the port; on failure a dialog is shown and the reconnect
            // timer keeps retrying.
            StartWork(null, null);
            SetWorkStatus();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.WindowState = WindowState.Maximized;
            StartTimeTick();
            // The timer starts here even if StartWork failed, so OpenComAgain retries every 2
            // seconds.
            m_dtGetDataTimer.Tick += new EventHandler(OpenComAgain);
            m_dtGetDataTimer.Interval = new TimeSpan(0, 0, 2);
            m_dtGetDataTimer.Start();
            // The reader thread is not a background thread, so it keeps the process alive until
            // m_bExit makes it return.
            Thread th = new Thread(new ParameterizedThreadStart(SynReceiveData));
            // The port object is passed as the thread argument; the loop casts it back to
            // SerialPort.
            th.Start(m_SerialPort);

        }
        /// <summary>
        /// 启动定时器，数据库容量监测
        /// </summary>
        private void StartTimeTick()
        {
            // The first tick runs the one-shot database size check; later ticks poll the call
            // page's machine type.
            m_dtCheckDBTimer.Tick += new EventHandler(TimeTickFun);
            m_dtCheckDBTimer.Interval = new TimeSpan(0, 0, 1);
            m_dtCheckDBTimer.Start();
        }

        /// <summary>
        /// 菜单-语言 中文
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChangeLanguageCH(object sender, RoutedEventArgs e)
        {
            // The index is saved to the INI so GetDBParam reads it on the next start.
            this.m_nLanguage = 0;
            ChangeLanguage(m_nLanguage);
            //保存语言参数
            WritePrivateProfileString("language", "type", m_nLanguage.ToString(), CSysCfg.GetINIPath());
        }
        /// <summary>
        /// 菜单-语言 英文
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChangeLanguageEN(object sender, RoutedEventArgs e)
        {
            // Same as the Chinese handler, but with index 1, which selects the en.us dictionaries.
            this.m_nLanguage = 1;
            ChangeLanguage(m_nLanguage);
            //保存语言参数
            WritePrivateProfileString("language", "type", m_nLanguage.ToString(), CSysCfg.GetINIPath());
        }

        /// <summary>
        /// 菜单-显示呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowCallMode(object sender, RoutedEventArgs e)
        {
            // The page is created once; later calls only select the existing document.
            if (null == m_windowCallMode)
            {
                m_windowCallMode = new CallMode.CallMode(m_dbAccessFileName);
                LayoutDocument documentAnchorable = new LayoutDocument();
                documentAnchorable.Content = m_windowCallMode;
                // The page starts with machine type 0; ChangeLanguage passes the real machine type
                // later.
                m_windowCallMode.ChangeLanguage(m_nLanguage, 0);
                // The title comes from m_dictionaryLanguage whatever the machine type; later
                // ChangeLanguage calls retitle it from m_dicLanguage.
                documentAnchorable.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_CallMode", m_dictionaryLanguage[m_nLanguage]).ToString();
                this.dockLayoutPane.Children.Add(documentAnchorable);

                // Binds the reader-thread and language delegates to this page instance;
                // dockManager_DocumentClosing clears them again.
                m_CallMessageEv = m_windowCallMode.OnHandleMsg;
                m_CallChLanguageEv = m_windowCallMode.ChangeLanguage;
                m_GetTableListDataEv = m_windowCallMode.GetTableListData;
                // Passed by reference, so the call page works with this field directly.
                m_windowCallMode.SetGetTableListDataEv(ref this.m_GetTableListDataEv);
            }
            ShowModeWindow(0);
        }
        /// <summary>
        /// 激活窗口显示
        /// </summary>
        /// <param name="nIndex"></param>
        private void ShowModeWindow(int nIndex=0)
        {
            // Selects the document whose content is the call page (0) or the queue page (1); any
            // other index selects nothing.
            for (int i = 0; i < this.dockLayoutPane.Children.Count; i++)
            {
                if (0 == nIndex)
                {
                    if (this.dockLayoutPane.Children[i].Content.GetType() == typeof(CallMode.CallMode))
                    {
                        this.dockLayoutPane.SelectedContentIndex = i;
                    }
                }
                else if(1 == nIndex)
                {
                    if (this.dockLayoutPane.Children[i].Content.GetType() == typeof(QueueMode.QueueMode))
                    {
                        this.dockLayoutPane.SelectedContentIndex = i;
                    }
                }
            }
        }
        /// <summary>
        /// 定时连接USB串口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenComAgain(object sender, EventArgs e)
        {
            // Tick handler for the reconnect timer: it opens the port if needed and sets the
            // status, icon, m_bWork and the menus. A failed Open sets m_bWork false, which pauses
            // the reader loop until a later tick succeeds.
            try
            {
                if (m_SerialPort.IsOpen == true)
                {
                    m_strStatus = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Status_USBconnect", m_dictionaryLanguage[m_nLanguage]).ToString();
                    m_bConnect = true;
                    m_strStatusImage = m_strStatusConnect;
                    m_bWork = true;
                }
                else
                {
                    // Open throws when the port is missing or busy, which leads to the catch block
                    // below.
                    m_SerialPort.Open();
                    m_strStatus = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Status_USBconnect", m_dictionaryLanguage[m_nLanguage]).ToString();
                    m_bConnect = true;
                    m_strStatusImage = m_strStatusConnect;
                    m_bWork = true;
                }
            }
            catch (Exception)
            {
                m_strStatus = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("Status_USBdisconnect", m_dictionaryLanguage[m_nLanguage]).ToString();
                m_bConnect = false;
                m_bWork = false;
                m_strStatusImage = m_strStatusDisconnect;
            }
            // The status is redrawn on every tick, whether or not anything changed.
            lbStatus.Content = m_strStatus;
            ShowStatusImage();
            SetWorkStatus();
        }
        /// <summary>
        /// 退出系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // OnApplicationExit sets m_bExit after its own prompt and cleanup, so there is nothing
            // left to confirm here.
            if (m_bExit)
            {//菜单退出已确认并清理
                return;
            }
            // Starts as true, so if the dialog throws, the error is logged and the window still
            // closes.
            bool bYesOrNo = true;
            try
            {
                CommonWindows.DialogMessageBox msgBox = new CommonWindows.DialogMessageBox();
                bYesOrNo = msgBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_ExitDlg", m_dictionaryLanguage[m_nLanguage]).ToString(),
                    XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_dictionaryLanguage[m_nLanguage]).ToString(),
                            XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgNo", m_dictionaryLanguage[m_nLanguage]).ToString());
            }
            catch (Exception ex)
            {
                string strLog = string.Format("{0}", ex.Message);
                LogClass.G_WriteLogFile(strLog);
            }
            // A "No" answer cancels the close and leaves the app running.
            if (!bYesOrNo)
            {
                e.Cancel = true;
                return;
            }
            if (bYesOrNo)
            {
                e.Cancel = false;
                OnApplicationExit();
            }
        }
        /// <summary>
        /// 初始化打包字典
        /// </summary>
        /// <param name="strDir"></param>
        /// <param name="strDirChild"></param>
        private void InitBackUpDic(string strDir, string strDirChild="")
        {
            if (Directory.Exists(strDir))
            {
                foreach (var dirorfile in Directory.GetFileSystemEntries(strDir))
                {
                    //判断是否是文件或文件夹
                    if (File.Exists(dirorfile))
                    {
                        //文件
                        string strFileName = dirorfile.Substring(dirorfile.LastIndexOf('\\') + 1);
                        // Any file whose name contains "Restore" is left out of the package.
                        if ("Restore.exe" == strFileName || strFileName.IndexOf("Restore") >= 0) continue;
                        if ("Restore.vshost.exe" == strFileName) continue;
                        // This check uses the bare file name before the folder prefix is added, so
                        // a file with this name is skipped in any subfolder.
                        if ("CallManageSYS.mdb" == strFileName) continue;
                        if ("" != strDirChild)
                        {
                            strFileName = strDirChild + strFileName;
                        }
                        // Skips keys already present, such as the database that OnBackUp added
                        // first; Dictionary.Add would throw on a duplicate.
                        if (m_dicToPack.ContainsKey(strFileName)) continue;  //已打包的数据库文件
                        AddFileToDic(strFileName, dirorfile, ref m_dicToPack);
                    }
                    else
                    {
                        //文件夹
                        string strRelativePath = strDirChild + dirorfile.Substring(dirorfile.LastIndexOf('\\') + 1) + "\\";
                        // The subfolder name plus a backslash becomes the prefix for every key
                        // below it.
                        InitBackUpDic(dirorfile, strRelativePath);
                    }
                }
            }
        }
        /// <summary>
        /// 添加文件到字典
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="strFile"></param>
        /// <param name="dicFile"></param>
        private void AddFileToDic(string strKey, string strFile, ref Dictionary<string, object> dicFile)
        {
            // Reads the whole file into memory. FileShare.ReadWrite lets this read files that
            // other code still has open, such as the database.
            MemoryStream ms = new MemoryStream();
            FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            fs.CopyTo(ms);
            fs.Close();
            // Add throws ArgumentException if strKey is already present; InitBackUpDic checks for
            // that before calling here.
            dicFile.Add(strKey, ms);
        }
        /// <summary>
        /// 菜单-镜像备份
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBackUp(object sender, System.Windows.RoutedEventArgs e)
        {
            // Packs the database and the program folder into one .bpck file chosen by the user;
            // nothing happens if the dialog is cancelled.
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "bpck|*.bpck";
            if (saveFileDialog.ShowDialog()==true)
            {
                string strFileName = saveFileDialog.FileName;
                // Drops the streams from an earlier backup so each package starts empty.
                m_dicToPack.Clear();
                // The database key is its bare file name; for example, ...\data\CallManageSYS.mdb
                // becomes "CallManageSYS.mdb".
                string strAccessFileName = m_dbAccessFileName.Substring(m_dbAccessFileName.LastIndexOf('\\') + 1);
                AddFileToDic(strAccessFileName, m_dbAccessFileName, ref m_dicToPack);
                InitBackUpDic(CSysCfg.GetModePath(), "");
                ResPacker.Pack(m_dicToPack, strFileName, true);
            }
        }
        /// <summary>
        /// 菜单-镜像还原
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRestore(object sender, System.Windows.RoutedEventArgs e)
        {
            // Restore is done by the external Restore.exe, after the user confirms and picks a
            // .bpck file.
            CommonWindows.DialogMessageBox msgBox = new CommonWindows.DialogMessageBox();
            if (!msgBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_RestoreImage", m_dictionaryLanguage[m_nLanguage]).ToString(),
                XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_dictionaryLanguage[m_nLanguage]).ToString(),
                        XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgNo", m_dictionaryLanguage[m_nLanguage]).ToString()))
            {
                return;
            }
            string strPackFile = "";
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "bpck|*.bpck";
            openFileDialog.InitialDirectory = CSysCfg.GetModePath();
            if (openFileDialog.ShowDialog() == true)
            {
                strPackFile = openFileDialog.FileName;
            }
            else
            {
                return;
            }
            ProcessStartInfo info = new ProcessStartInfo();
            string strFilePath = CSysCfg.GetModePath();
            // Sets the process working directory to the program folder before Restore.exe is
            // launched.
            System.IO.Directory.SetCurrentDirectory(strFilePath);
            // The restore folder and package are written to the INI and also passed as quoted
            // arguments, so paths with spaces stay whole.
            WritePrivateProfileString("restore", "modepath", strFilePath, CSysCfg.GetINIPath());
            WritePrivateProfileString("restore", "packfile", strPackFile, CSysCfg.GetINIPath());
            info.Arguments = "\"" + CSysCfg.GetModePath() + "\" \"" + strPackFile + "\"";
            info.FileName = CSysCfg.GetModePath() + "\\Restore.exe";

            info.UseShellExecute = true;
            // Starts Restore.exe without waiting, so this window keeps running.
            Process.Start(info);
        }
        /// <summary>
        /// 定时器-检查数据库是否超限  1G
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeTickFun(object sender, EventArgs e)
        {
            // On the first tick only, runs the database size check.
            if (m_bCheckDBSize)
            {
                m_bCheckDBSize = false;
                CheckDBSizeTooMuch();
            }
            if (null != m_windowCallMode)
            {
                // When the call page reports a different machine type, every page is re-localized
                // so the _h or the normal dictionaries apply.
                Int32 nType= m_windowCallMode.GetMachineType();
                if (nType != m_nMachineType)
                {
                    m_nMachineType = nType;
                    ChangeLanguage(m_nLanguage);
                }
            }

        }
        /// <summary>
        /// 检查数据库大小是否超过1G提示清理数据库
        /// </summary>
        private void CheckDBSizeTooMuch()
        {
            try
            {
                // The stream is opened only to read Length. The limit is 1024 * 1024 * 1024 =
                // 1,073,741,824 bytes, which still fits in an int.
                FileStream fs = new FileStream(m_dbAccessFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (fs.Length > 1024 * 1024 * 1024)
                {
                    CommonWindows.DialogMessageBox msgBox = new CommonWindows.DialogMessageBox();
                    if (msgBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_DBTooMuch", m_dictionaryLanguage[m_nLanguage]).ToString(),
                        XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_dictionaryLanguage[m_nLanguage]).ToString(),
                                XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgNo", m_dictionaryLanguage[m_nLanguage]).ToString()))
                    {
                        // The maintenance dialog is opened modeless here, unlike in OnMaintain.
                        DlgMaintain msg = new DlgMaintain(m_dbAccessFileName);
                        msg.ChangeLanguage(m_dictionaryLanguage[m_nLanguage]);
                        msg.Show();
                    }
                }
                fs.Close();

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 菜单-数据维护
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMaintain(object sender, System.Windows.RoutedEventArgs e)
        {
            // After the modal maintenance dialog closes, the pages drop their connections, the
            // file is compacted, and the pages reconnect. Compaction replaces the file, so
            // connections are closed first.
            DlgMaintain msg = new DlgMaintain(m_dbAccessFileName);
            msg.ChangeLanguage(m_dictionaryLanguage[m_nLanguage]);
            msg.ShowDialog();
            StopConnectDB();
            //压缩数据库
            CompactAccessDB();
            ChangeDBParam(m_dbAccessFileName);
        }
        /// <summary>
        /// 关闭所有数据库连接
        /// </summary>
        private void StopConnectDB()
        {
            // Asks each open page to close its database connection; pages that are not open are
            // skipped.
            if (null != this.m_windowCallMode)
            {
                m_windowCallMode.CloseConnect();
            }
            if (null != this.m_windowQueueMode)
            {
                m_windowQueueMode.CloseConnect();
            }
            if (null != this.m_windowMember)
            {
                m_windowMember.CloseConnect();
            }
            if (null != this.m_windowTable)
            {
                m_windowTable.CloseConnect();
            }
        }
        /// <summary>
        /// 压缩Access数据库
        /// </summary>
        public void CompactAccessDB()
        {
            // Compacts the Access file through the late-bound JRO.JetEngine COM object. It writes
            // a compacted copy to temp.mdb, copies that over the source and deletes the temp file.
            // Errors are logged and the source file is left as it was.
            try
            {
                string strModePath = CSysCfg.GetModePath();
                string strTempDB = string.Format("{0}\\temp.mdb", strModePath);
                object[] mdbPathArray = new object[2];
                mdbPathArray[0] =string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Jet OLEDB:Engine Type=5", m_dbAccessFileName);
                mdbPathArray[1] =string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Jet OLEDB:Engine Type=5", strTempDB);
                // File.Delete does not throw when the file does not exist, so a first run passes
                // here.
                File.Delete(strTempDB);     //上次遗留的临时文件会使压缩失败
                // If the ProgID is not registered, GetTypeFromProgID returns null, CreateInstance
                // throws, and the catch logs it.
                object oJRO = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
                oJRO.GetType().InvokeMember("CompactDatabase", System.Reflection.BindingFlags.InvokeMethod, null, oJRO, mdbPathArray);
                //拷贝临时文件覆盖源文件,然后删除临时文件
                File.Copy(strTempDB, m_dbAccessFileName, true);
                File.Delete(strTempDB);
                // Releases the COM reference; it is reached only when every step before it
                // succeeded.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oJRO);
                oJRO = null;
            }
            catch (Exception ex)
            {
                LogClass.G_WriteLogFile(string.Format("CompactAccessDB error:{0}", ex.Message));
            }
            
        }
        /// <summary>
        /// 菜单-停止工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopWork(object sender, System.Windows.RoutedEventArgs e)
        {
            // Acts only when working. It stops the reconnect timer so the port stays closed until
            // StartWork, and ChangeLanguage then redraws the status as disconnected. If a failed
            // reconnect has already cleared m_bWork, nothing happens here and the timer keeps
            // retrying.
            if (m_bWork)
            {
                m_dtGetDataTimer.Stop();
                m_bWork = false;
                m_SerialPort.Close();
                SetWorkStatus();
                m_bConnect = false;
                ChangeLanguage(m_nLanguage);
            }
        }

        /// <summary>
        /// Reader loop on its own thread. While m_bWork is true it reads whatever bytes are queued,
        /// adds them to m_RecvBuffer and unpacks frames. It returns once m_bExit is set.
        /// </summary>
        private void SynReceiveData(object serialPortobj)
        {
            string strBuffer = "";
            while (true)
            {
                if (m_bExit)
                {
                    return;
                }
                if (m_bWork)
                {
                    try
                    {
                        SerialPort serialPort = (SerialPort)serialPortobj;
                        Thread.Sleep(3);  //获取完整数据包
                        // A one-second limit on Read, in case it blocks.
                        serialPort.ReadTimeout = 1000;
                        if (false == serialPort.IsOpen)
                        {
                            continue;
                        }
                        // Reads exactly the number of bytes already queued; only a positive count
                        // is buffered and unpacked.
                        int nSize = serialPort.BytesToRead;
                        serialPort.Read(m_szRecvByte, 0, nSize);
                        if (nSize > 0)
                        {
                            m_RecvBuffer.AddBuffer(m_szRecvByte, nSize);
                            UnPackingData();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read or unpack errors are logged and the loop goes on with the next
                        // poll.
                        strBuffer = " [error]:" + ex.Message;
                        m_log.WriteLogFile(strBuffer);
                    }
                    // Zeroes the raw buffer after each poll, whether the read succeeded or not.
                    System.Array.Clear(m_szRecvByte, 0, BufferSIZE);
                }
            }
        }
        /// <summary>
        /// 解包过程
        /// </summary>
        private void UnPackingData()
        {
            // Cuts frames from the front of m_RecvBuffer. It resynchronizes by dropping one byte
            // at a time until a frame start is seen, and stops when fewer bytes remain than a
            // whole frame needs. Example: a buffer starting 39 39 gives nHeadChar 0x3939 and, once
            // 9 bytes are present, a 9-byte frame.
            try
            {
                int nPackCount = 0;
                System.Array.Clear(m_szPackData, 0, BufferSIZE);
            
                do
                {
                    // With fewer than 7 bytes buffered, the rest waits for the next read.
                    if (m_RecvBuffer.m_nSize < 7)
                    {
                        break;
                    }
                    // First two bytes combined big-endian: byte 0 shifted left by 8, then OR byte
                    // 1.
                    ushort nHeadChar = 0;
                    nHeadChar = m_RecvBuffer.m_szBuffer[0];
                    nHeadChar = (ushort)(nHeadChar << 8);
                    nHeadChar |= m_RecvBuffer.m_szBuffer[1];

                    if (HEAD_DATA_C1 != m_RecvBuffer.m_szBuffer[0] && HEAD_DATA_C1999 != m_RecvBuffer.m_szBuffer[0]&& HEAD_DATA_CHAR_C1999!= nHeadChar)
                    {
                        // No frame start here, so one byte is dropped and the loop tests again
                        // from the next byte.
                        m_RecvBuffer.OutBuffer(1);
                    }
                    else
                    {
                        nPackCount = 0;
                        // Single-byte starts are tested first and always take exactly 7 bytes,
                        // which the size check above guarantees are present.
                        if (HEAD_DATA_C1 == m_RecvBuffer.m_szBuffer[0] || HEAD_DATA_C1999 == m_RecvBuffer.m_szBuffer[0])
                        {
                            for (int i = 0; i < 7; i++)
                            {
                                m_szPackData[i] = m_RecvBuffer.m_szBuffer[i];
                                nPackCount++;
                            }
                            m_RecvBuffer.OutBuffer(7);
                        }
                        else if (HEAD_DATA_CHAR_C1999==nHeadChar )
                        {
                            if (m_RecvBuffer.m_nSize < 9)
                            {
                                break;  //包未收全，等待后续数据
                            }
                            for (int i = 0; i < 9; i++)
                            {
                                m_szPackData[i] = m_RecvBuffer.m_szBuffer[i];
                                nPackCount++;
                            }
                            m_RecvBuffer.OutBuffer(9);
                        }
                        //定义头尾，不要MID处理
                        string str = "";
                        // With log level 1, the frame is written as two hex digits per byte; for
                        // example, bytes C1 05 become "C105".
                        if (1 == this.m_nLogStatus)
                        {
                            for (int i = 0; i < nPackCount; i++)
                            {
                                str += string.Format("{0:X2}", m_szPackData[i]);
                            }
                            m_log.WriteLogFile(str);
                        }
                        // The same m_szPackData array goes to both pages. Invoke is synchronous,
                        // so each handler finishes before the next frame overwrites it.
                        object[] param = new object[] { m_szPackData, nPackCount };
                        //转发数据
                        if (null != this.m_windowQueueMode)
                        {
                            // Both sends are guarded by the page reference, so a closed page
                            // receives nothing.
                            this.Dispatcher.Invoke(m_QueueMessageEv, param);
                        }
                        if (null != this.m_windowCallMode)
                        {
                            this.Dispatcher.Invoke(m_CallMessageEv, param);
                        }
                    }

                } while (m_RecvBuffer.m_nSize > 0);              //解完包，跳出循环
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 关闭窗口释放资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dockManager_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // Clears the reference of the page being closed so dispatch and language updates skip
            // it. For the call page, its delegates are also cleared.
            if (e.Document.Content.GetType() == typeof(QueueMode.QueueMode))
            {
                this.m_windowQueueMode = null;
            }
            if (e.Document.Content.GetType() == typeof(CallMode.CallMode))
            {
                this.m_windowCallMode = null;
                this.m_CallMessageEv = null;
                this.m_CallChLanguageEv = null;
                this.m_GetTableListDataEv = null;
            }
            if (e.Document.Content.GetType() == typeof(MemberManagerCtl))
            {
                this.m_windowMember = null;
            }
            if (e.Document.Content.GetType() == typeof(TableManagerCtl))
            {
                // With the table page gone, the member page's handler is reset to the now-null
                // delegate, so it stops passing data to the closed page.
                this.m_windowTable = null;
                this.m_GetMemberListDataEv = null;
                if (null != this.m_windowMember)
                {
                    this.m_windowMember.SetGetMemberListDataEventHandler(ref this.m_GetMemberListDataEv);
                }
            }
        }
        /// <summary>
        /// 设置工作状态 是否可用
        /// </summary>
        private void SetWorkStatus()
        {
            // Start is enabled only while not working and Stop only while working.
            menuStart.IsEnabled = (false == m_bWork);
            menuStop.IsEnabled = (m_bWork == true);
        }
        /// <summary>
        /// 重新启动监听
        /// </summary>
        private void ReStartWork()
        {
            //退出线程监测重启线程
            StopWork(null, null);
            // Waits half a second between closing and reopening the port.
            Thread.Sleep(500);
            StartWork(null, null);
        }
        /// <summary>
        /// 菜单-启动工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartWork(object sender, System.Windows.RoutedEventArgs e)
        {
            // Rereads the port name from the INI first, so a new setting takes effect when the
            // port is closed. Nothing else happens if the app is already working.
            GetComPort();
            if (m_bWork == false)
            {
                try
                {
                    m_SerialPort.Open();
                    m_bWork = true;
                    m_bConnect = true;
                    // The reconnect timer is restarted only after a successful Open, since
                    // StopWork stopped it.
                    m_dtGetDataTimer.Start();
                }
                catch (Exception)
                {
                    CommonWindows.DialogMessageBox msgBox = new CommonWindows.DialogMessageBox();
                    // Uses m_dicLanguage, so the failure message respects the machine type.
                    string msg= XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MSG_opencomfail", m_dicLanguage).ToString();
                    msgBox.Show(msg,
                        XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_dicLanguage).ToString());
                    m_bConnect = false;
                    m_bWork = false;
                }
                SetWorkStatus();
            }
        }
        /// <summary>
        /// 菜单-退出系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExit(object sender, System.Windows.RoutedEventArgs e)
        {
            // Asks for confirmation before OnApplicationExit; "No" leaves everything running.
            CommonWindows.DialogMessageBox msgBox = new CommonWindows.DialogMessageBox();
            if (!msgBox.Show(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_ExitDlg", m_dictionaryLanguage[m_nLanguage]).ToString(),
                XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_dictionaryLanguage[m_nLanguage]).ToString(),
                        XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgNo", m_dictionaryLanguage[m_nLanguage]).ToString()))
            {
                return;
            }
            OnApplicationExit();
            
        }
        /// <summary>
        /// Shutdown sequence. It restores the system sleep state and sets m_bExit first, so the
        /// reader thread returns and Window_Closing skips its prompt. Then each open page's Fini
        /// runs, StopWork closes the port, and the app shuts down.
        /// </summary>
        private void OnApplicationExit()
        {
            SetThreadExecutionState(ES_CONTINUOUS);
            m_bExit = true;
            if (null != m_windowCallMode)
            {
                m_windowCallMode.Fini();
                m_windowCallMode = null;
            }
            if (null != m_windowMember)
            {
                m_windowMember.Fini();
                m_windowMember = null;
            }
            if (null != m_windowQueueMode)
            {
                m_windowQueueMode.Fini();
                m_windowQueueMode = null;
            }
            if (null != m_windowTable)
            {
                m_windowTable.Fini();
                m_windowTable = null;
            }
            StopWork(null, null);
            // A short pause before Shutdown gives the reader thread a chance to see m_bExit.
            Thread.Sleep(10);
            System.Windows.Application.Current.Shutdown();
        }
        /// <summary>
        /// 设置数据库参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetDBParam(object sender, System.Windows.RoutedEventArgs e)
        {
            // After the modal dialog closes, its m_strDBFileName replaces the current path and is
            // sent to the open pages; the path is not written to the INI here.
            AccessDBParam msgBox = new AccessDBParam();
            msgBox.ChangeLanguage(m_dictionaryLanguage[m_nLanguage]);
            msgBox.ShowDialog();
            m_dbAccessFileName = msgBox.m_strDBFileName;
            ChangeDBParam(m_dbAccessFileName);

        }
        /// <summary>
        /// 设置串口参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetComParam(object sender, System.Windows.RoutedEventArgs e)
        {
            // After the modal settings dialog, the open pages reload their key text, speech and
            // queue settings. ReStartWork then reopens the port under the name now in the INI.
            SetComParam msgBox = new SetComParam();
            msgBox.ChangeLanguage(m_dictionaryLanguage[m_nLanguage]);
            msgBox.GetParamData();
            msgBox.ShowDialog();
            //赋值新参数
            if (null != this.m_windowCallMode)
            {
                m_windowCallMode.GetKeyShowTextParam();
                m_windowCallMode.GetSpeechConfig();
            }
            if (null != this.m_windowQueueMode)
            {
                m_windowQueueMode.GetParamConfig();
            }
            //退出线程监测重启线程
            ReStartWork();
        }
        /// <summary>
        /// 操作说明书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHelpBook(object sender, RoutedEventArgs e)
        {
            // Opens the help PDF for the current language; any language index other than 0 or 1
            // returns without doing anything.
            string strFilePath = string.Format("{0}\\help", CSysCfg.GetModePath());
            string strFileName = "";
            if (m_nLanguage == 0)
            {
                strFileName = "操作说明.pdf";
            }
            else if (1 == m_nLanguage)
            {
                strFileName = "Operating instructions.pdf";
            }
            if ("" == strFileName) return;

            CommonWindows.DialogMessageBox msgBox = new CommonWindows.DialogMessageBox();
            string[] strfileNames=null;
            try
            {
                // Directory.GetFiles without a search option lists only the files directly in the
                // help folder; a missing folder throws and shows msg_NoSearchFile.
                strfileNames = Directory.GetFiles(strFilePath); //先获取指定文件包括所有子文件
            }
            catch (Exception)
            {
                msgBox.Show(
                XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_NoSearchFile", m_dicLanguage).ToString(),
                XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_dicLanguage).ToString());
                return;
            }
            if (null == strfileNames)
            {
                msgBox.Show(
                XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_NoSearchFile", m_dicLanguage).ToString(),
                XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_dicLanguage).ToString());
                return;
            }
            bool bSearch = false;
            foreach (string strfileName in strfileNames)
            {
                // The extension is replaced before comparing, so "Operating instructions.PDF"
                // still matches. The base name must match exactly, including case.
                string fileNameOnly = System.IO.Path.GetFileNameWithoutExtension(strfileName);
                fileNameOnly += ".pdf";
                if (fileNameOnly == strFileName)
                {
                    bSearch = true;
                    break;
                }
            }
            if (!bSearch)
            {
                msgBox.Show(
                XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_NoSearchFile", m_dicLanguage).ToString(),
                XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("msg_dlgYes", m_dicLanguage).ToString());
                return;
            }

            Process process = new Process();
            // Starts the PDF by its path in the help folder.
            process.StartInfo.FileName = strFilePath + "\\" + strFileName;
            process.Start();
        }
        /// <summary>
        /// 菜单-关于
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAbout(object sender, RoutedEventArgs e)
        {
            // Modal About box, localized from the plain dictionary for the current language.
            About msgBox = new About();
            msgBox.ChangeLanguage(m_dictionaryLanguage[m_nLanguage]);
            msgBox.ShowDialog();
        }

        /// <summary>
        /// 窗口-排队使用界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowQueueMode(object sender, System.Windows.RoutedEventArgs e)
        {
            // The queue page is created once and given machine type 0; later calls only select it.
            if (null == m_windowQueueMode)
            {
                m_windowQueueMode = new QueueMode.QueueMode(m_dbAccessFileName);
                m_windowQueueMode.ChangeLanguage(m_nLanguage, 0);
                LayoutDocument documentAnchorable = new LayoutDocument();
                documentAnchorable.Content = m_windowQueueMode;
                documentAnchorable.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_QueueMode", m_dictionaryLanguage[m_nLanguage]).ToString();

                this.dockLayoutPane.Children.Add(documentAnchorable);

                // The reader thread starts forwarding frames to this page once these delegates and
                // m_windowQueueMode are set.
                m_QueueMessageEv = m_windowQueueMode.OnHandleMsg;
                m_QueueChLanguageEv = m_windowQueueMode.ChangeLanguage;
            }
            ShowModeWindow(1);
        }
        /// <summary>
        /// 窗口-人员管理界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowMemberManager(object sender, System.Windows.RoutedEventArgs e)
        {
            // Creates the member page once. It gets the current member-list delegate, which stays
            // null until a table page exists.
            if (null == m_windowMember)
            {
                m_windowMember = new MemberManagerCtl(m_dbAccessFileName);
                LayoutDocument documentAnchorable = new LayoutDocument();
                documentAnchorable.Content = m_windowMember;
                m_windowMember.ChangeLanguage(m_nLanguage);
                m_windowMember.SetGetMemberListDataEventHandler(ref this.m_GetMemberListDataEv);
                // The title comes from m_dicLanguage, so it follows the machine type.
                documentAnchorable.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Member", m_dicLanguage).ToString();
                this.dockLayoutPane.Children.Add(documentAnchorable);
            }

            // Selects the member page; if more than one document matches, the last one is
            // selected.
            for (int i = 0; i < this.dockLayoutPane.Children.Count; i++)
            {
                if (this.dockLayoutPane.Children[i].Content.GetType() == typeof(MemberManagerCtl))
                {
                    this.dockLayoutPane.SelectedContentIndex = i;
                }
            }

        }
        /// <summary>
        /// 窗口-表格管理界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowTableManager(object sender, System.Windows.RoutedEventArgs e)
        {
            
            // Creates the table page once and links it in two ways: it receives the call page's
            // table-list delegate, and its member handler is handed to the member page if one is
            // open.
            if (null == m_windowTable)
            {
                m_windowTable = new TableManagerCtl(m_dbAccessFileName);
                LayoutDocument documentAnchorable = new LayoutDocument();
                documentAnchorable.Content = m_windowTable;
                m_windowTable.ChangeLanguage(m_nLanguage, m_nMachineType);
                m_windowTable.SetGetTableListDataEv(ref this.m_GetTableListDataEv);
                m_GetMemberListDataEv = m_windowTable.GetMemberDataToList;
                if (null != this.m_windowMember)
                {
                    //将人员管理获取数据注册到表格管理事件中
                    this.m_windowMember.SetGetMemberListDataEventHandler(ref this.m_GetMemberListDataEv);
                }
                documentAnchorable.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Table", m_dicLanguage).ToString();
                this.dockLayoutPane.Children.Add(documentAnchorable);
            }

            for (int i = 0; i < this.dockLayoutPane.Children.Count; i++)
            {
                if (this.dockLayoutPane.Children[i].Content.GetType() == typeof(TableManagerCtl))
                {
                    this.dockLayoutPane.SelectedContentIndex = i;
                }
            }

        }

        /// <summary>
        /// Opens the table page if it is not open, with machine type 0 rather than m_nMachineType,
        /// then calls its DelTableData.
        /// </summary>
        private void OnCreateTableData(object sender, RoutedEventArgs e)
        {
            if (null == m_windowTable)
            {
                m_windowTable = new TableManagerCtl(m_dbAccessFileName);
                LayoutDocument documentAnchorable = new LayoutDocument();
                documentAnchorable.Content = m_windowTable;
                m_windowTable.ChangeLanguage(m_nLanguage, 0);
                m_windowTable.SetGetTableListDataEv(ref this.m_GetTableListDataEv);
                m_GetMemberListDataEv = m_windowTable.GetMemberDataToList;
                if (null != this.m_windowMember)
                {
                    this.m_windowMember.SetGetMemberListDataEventHandler(ref this.m_GetMemberListDataEv);
                }
                documentAnchorable.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("MenuItem_Table", m_dictionaryLanguage[m_nLanguage]).ToString();
                this.dockLayoutPane.Children.Add(documentAnchorable);

            }
            // Runs on every call, including when the page already existed.
            m_windowTable.DelTableData();
        }

        /// <summary>
        /// Saves the selected page type to the INI on every pane property change. Any page other
        /// than the queue page is saved as 0, so selecting the member or table page also makes the
        /// next start open the call page.
        /// </summary>
        private void dockLayoutPane_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            AvalonDock.Layout.LayoutContent anchorable= this.dockLayoutPane.SelectedContent;
            if (null == anchorable) return;
            int type = 0;
            if(anchorable.Content.GetType()==typeof(CallMode.CallMode))
            {
                type = 0;
            }
            else if (anchorable.Content.GetType() == typeof(QueueMode.QueueMode))
            {
                type = 1;
            }
            //写上次打开的模式
            m_nModeType = type;
            WritePrivateProfileString("dock", "type", type.ToString(), CSysCfg.GetINIPath());
        }
        /// <summary>
        /// Returns the stored dock type, or -1 when the key is empty; a non-numeric value throws in
        /// Convert.ToInt32.
        /// </summary>
        private int GetLastDockType()
        {
            int type = -1;
            System.Text.StringBuilder temp = new System.Text.StringBuilder(100);
            GetPrivateProfileString("dock", "type", "", temp, 100, CSysCfg.GetINIPath());
            if ("" != temp.ToString())
            {
                type = Convert.ToInt32(temp.ToString());
            }
            return type;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int nWidth = (int)this.ActualWidth;
            int nHeight = (int)this.ActualHeight;
        }
    }
}
