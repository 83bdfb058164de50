/***************************************************/
// About.cs
// 日期：2015/5/5
// 功能：界面按钮转入关于
/***************************************************/

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using System.IO;
using System.Diagnostics;

using SYS_Library;

namespace CallManageSYS
{
	public partial class About : Window
	{
		// 构造函数
		public About()
		{
			//加载初始化
			Init();
		}


		/// <summary>
		/// 改变主窗口语言
		/// </summary>
		/// <param name="dictionary"></param>
		public void ChangeLanguage( Dictionary<string, Object> dictionary )
		{
			// Any exception from a dictionary lookup or a ToString call is swallowed. Labels set
			// before the failing key keep their new text, and the later ones keep their old text.
			try
			{
				//组建创建时间字符
				string strBuildTime = String.Format( "{0}{1:D4}-{2:D2}-{3:D2} {4:D2}:{5:D2}:{6:D2}",
													 XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "AboutBuildTime", dictionary ).ToString(),
													 m_datetime.Year,
													 m_datetime.Month,
													 m_datetime.Day,
													 m_datetime.Hour,
													 m_datetime.Minute,
													 m_datetime.Second
													 );

				// The localized prefix is followed by m_datetime, which Init takes from the
				// assembly file's last write time. D2 padding turns month 7, hour 9, minute 5 and
				// second 3 into "07" and "09:05:03".
				lbBuildTime.Content = strBuildTime;
				lbProgramInfo.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "AboutProgram", dictionary ).ToString();

				// Only the prefix changes with the language; the version text after it is fixed.
				lbVersionInfo.Content = String.Format( "{0}V1.0.1.125",
													   XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "AboutVersionInfo", dictionary ).ToString()
													   );
				// This label shows the same address that Init stores separately in m_strUrl, so
				// the two must be kept in step.
				lbUrlInfo.Content = "http://www.vendor-site.example/";


				this.Title = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "menuAbout", dictionary ).ToString();
			}
			catch ( Exception )
			{
			}
		}

		//打开网站
		private void OnMouseDown( object sender, MouseEventArgs e )
		{
			// The address is passed as FileName, so opening it depends on the process being
			// started through the shell's default handler.
			Process url = new Process();
			url.StartInfo.FileName = m_strUrl;
			url.Start();
		}


		//离开网站
		private void OnMouseLeave( object sender, MouseEventArgs e )
		{
			// Leaving the link restores the black text that OnMouseEnter turned blue.
			lbUrlInfo.Foreground = new SolidColorBrush( Colors.Black );
		}

		//进入网站
		private void OnMouseEnter( object sender, MouseEventArgs e )
		{
			lbUrlInfo.Foreground = new SolidColorBrush( Colors.Blue );
		}

		//加载初始化
		private void Init()
		{
			// This must run first, because the steps below assign imagePic and window properties
			// that the XAML creates.
			InitializeComponent();

			//获得自身构建日期
			m_datetime = System.IO.File.GetLastWriteTime( this.GetType().Assembly.Location );

			m_strUrl = "http://www.vendor-site.example/";

			//加载标志图片
			try
			{
				// The logo path is the module path followed by res\logo_64.jpg. If the file is
				// missing or unreadable, the exception is swallowed and the window opens without
				// an image.
				string strFile = string.Format( "{0}\\res\\logo_64.jpg", CSysCfg.GetModePath() );
				BitmapImage bImg = new BitmapImage();
				StreamResourceInfo info = new StreamResourceInfo( System.IO.File.OpenRead( strFile ), null );
				bImg.BeginInit();
				bImg.StreamSource = info.Stream;
				bImg.EndInit();
				imagePic.Source = bImg;
			}
			catch ( Exception )
			{
			}
			//对话框显示到屏幕中间
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		//创建时间
		private DateTime m_datetime;

		/// <summary>
		/// This is the address that OnMouseDown opens; it is set in Init.
		/// </summary>
		private string m_strUrl;
	}	//About
}	//CallManageSYS
