/*
 * Edits the "db" section of the INI file at CSysCfg.GetINIPath(), which holds the server, dbname,
 * user and password keys, through the Win32 profile-string calls. The constructor loads the
 * current values into the text boxes. The OK handler writes the boxes back, shows a confirmation
 * and closes the window. Nothing is written if the window is closed any other way.
 */
namespace CallManageSYS
{
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using SYS_Library;

    public partial class SqlDBParam : Window
    {
        /// <summary>
        /// These hold the values as read at load time; saving reads the controls, not these fields.
        /// </summary>
        private string m_strServer;
        private string m_strDBName;
        private string m_strUser;
        private string m_strPassword;

        [DllImport("kernel32", EntryPoint="WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string settingIniPath);
        [DllImport("kernel32", EntryPoint="GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string settingIniPath);


        public SqlDBParam()
        {
            InitializeComponent();
            GetParamData();
        }

        private void GetParamData()
        {
            // One 50-character buffer is reused for every read, and each call overwrites it, so a
            // longer value comes back cut to 49 characters.
            StringBuilder temp = new StringBuilder(50);

            GetPrivateProfileString("db", "server", "", temp, 50, CSysCfg.GetINIPath());
            m_strServer = temp.ToString();

            GetPrivateProfileString("db", "dbname", "", temp, 50, CSysCfg.GetINIPath());
            m_strDBName = temp.ToString();

            // A missing user or password key defaults to "sa", while a missing server or dbname
            // key gives an empty string.
            GetPrivateProfileString("db", "user", "sa", temp, 50, CSysCfg.GetINIPath());
            m_strUser = temp.ToString();

            GetPrivateProfileString("db", "password", "sa", temp, 50, CSysCfg.GetINIPath());
            m_strPassword = temp.ToString();

            textBoxServer.Text		= m_strServer;
            textBoxDBName.Text		= m_strDBName;
            textBoxUser.Text		= m_strUser;
            textBoxPassword.Password		= m_strPassword;
            
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            SaveParamData();
            MessageBox.Show("保存成功!");
            this.Close();
        }

        private void SaveParamData()
        {
            // Each key is written straight away, exactly as entered, so an empty box stores an
            // empty value.
            string strTemp = textBoxServer.Text;
            WritePrivateProfileString("db", "server", strTemp, CSysCfg.GetINIPath());

            strTemp = textBoxDBName.Text;
            WritePrivateProfileString("db", "dbname", strTemp, CSysCfg.GetINIPath());

            strTemp = textBoxUser.Text;
            WritePrivateProfileString("db", "user", strTemp, CSysCfg.GetINIPath());

            strTemp = textBoxPassword.Password;
            WritePrivateProfileString("db", "password", strTemp, CSysCfg.GetINIPath());
 
        }

    }
}
