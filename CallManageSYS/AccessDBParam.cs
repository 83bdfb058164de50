/***************************************************/
// AccessDBParam.cs
// 日期：2015/6/19
// 功能：提示用户重设Acess数据库参数
/***************************************************/


using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;

using SYS_Library;
using CommonWindows;
using IO_DB;

namespace CallManageSYS
{
	/// <summary>
	/// Interaction logic for AccessDBParam.xaml
	/// </summary>
	public partial class AccessDBParam : Window
	{
		/// <summary>
		/// The prompt texts used by OnOKClick are only filled by ChangeLanguage, so it needs to run
		/// before the user presses OK.
		/// </summary>
		public AccessDBParam()
		{
			//加载初始化组件
			InitializeComponent();

            //显示上次设置的参数
            GetDBParam();

			//对话框显示到屏幕中间
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		/// <summary>
		/// 弹出选择目录
		/// </summary>
		private void OnFindClick( object sender, RoutedEventArgs e )
		{
			// 打开文件浏览对话框
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.InitialDirectory = CSysCfg.GetModePath();
			// ShowDialog returns a nullable bool, and only an explicit true (a file was chosen)
			// replaces the text. Cancelling keeps the previous path.
			Nullable<bool> result = dlg.ShowDialog();

			if ( result == true )
			{
				textBoxfilename.Text = dlg.FileName;
			}
		}

		/// <summary>
		/// 判断输入
		/// </summary>
		private void OnOKClick( object sender, RoutedEventArgs e )
		{
			// Only an exactly empty name is rejected; text made of spaces passes on to
			// SaveDBParam.
			if ( "" == textBoxfilename.Text )
			{
				DialogMessageBox dlgMsg = new DialogMessageBox();
				// The dialog stays open after this single-button message, so the user can correct
				// the name.
				dlgMsg.Show( m_strDlgAllInfo, m_strYES );
			}
			else
			{
				//保存数据库名称参数
				SaveDBParam();
				//继续启动
				Close();
			}
		}

		/// <summary>
		/// 保存数据库名称设置
		/// </summary>
		private void SaveDBParam()
		{
			string strIni = "";
			//数据库文件名
			strIni = textBoxfilename.Text;
			// The public field is updated so that code holding this dialog can read the chosen
			// file after Close.
			m_strDBFileName = strIni;
			// The name goes to key accessfilename in section db of the INI file, the same key
			// GetDBParam reads back on the next open.
			WritePrivateProfileString( "db", "accessfilename", strIni, CSysCfg.GetINIPath() );
			//数据库类型access
			strIni = "access";
			// Every save also forces the database type to access.
			WritePrivateProfileString( "db", "dbtype", strIni, CSysCfg.GetINIPath() );
		}
		/// <summary>
		/// 改变显示的语言
		/// </summary>
		/// <param name="dictionary"></param>
		public void ChangeLanguage( Dictionary<string, Object> dictionary )
		{
			// A failing lookup is swallowed, so texts after the failing key keep their previous
			// values.
			try
			{
				m_strDlgAllInfo = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "DB_inputallinfo", dictionary ).ToString();
				m_strDlgMsg = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "DB_msgSaveSuccess", dictionary ).ToString();

				lbdb.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "DB_lbDBFile", dictionary ).ToString();
				btfind.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "DB_btfind", dictionary ).ToString();
				btOK.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "DB_btOK", dictionary ).ToString();

				this.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "DB_setparam", dictionary ).ToString();

				// These are the button captions passed to DialogMessageBox in OnOKClick.
				m_strYES = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "msg_dlgYes", dictionary ).ToString();
				m_strNO = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "msg_dlgNo", dictionary ).ToString();
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// 获取数据库名称设置
		/// </summary>
		private void GetDBParam()
		{
			// This is the default used when the INI file has no accessfilename key:
			// CallManageSYS.mdb in the module folder.
			string strDefault = string.Format( "{0}\\CallManageSYS.mdb", CSysCfg.GetModePath() );
			System.Text.StringBuilder temp = new System.Text.StringBuilder( 256 );

			// Win32 copies at most size minus one characters plus a terminator into temp, so a
			// stored path longer than 255 characters comes back cut short.
			GetPrivateProfileString( "db", "accessfilename", strDefault, temp, 256, CSysCfg.GetINIPath() );
			m_strDBFileName = temp.ToString();

			textBoxfilename.Text = m_strDBFileName;
		}

		/// <summary>
		/// These are the Win32 profile-string functions that read and write single key values in an
		/// INI file.
		/// </summary>
		[DllImport( "kernel32" )]
		private static extern long WritePrivateProfileString( string section, string key, string val, string settingIniPath );
		[DllImport( "kernel32" )]
		private static extern int GetPrivateProfileString( string section, string key, string def, System.Text.StringBuilder retVal, int size, string settingIniPath );

		//对话框的提示
		private string m_strDlgMsg;			//保存成功
		private string m_strDlgAllInfo;		//输入全部信息

		//应用参数
		public string m_strDBFileName;		//数据库文件名

		//公共参数
		private string m_strYES;		//是
		private string m_strNO;		//否
	}		//AccessDBParam
}	//CallManageSYS
