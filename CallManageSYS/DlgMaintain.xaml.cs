/***************************************************/
// DlgMaintain.cs
// 日期：2015/5/7
// 功能：数据库维护
/***************************************************/
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Data;

using SYS_Library;
using CommonWindows;
using IO_DB;

namespace CallManageSYS
{
	public partial class DlgMaintain : Window
	{
		/// <summary>
		/// With this constructor, m_strConnection and m_strDBType stay null, yet Init still builds
		/// io_db from them and runs the first query.
		/// </summary>
		public DlgMaintain()
		{
			Init();
		}

		//访问数据库
		public DlgMaintain( string strDBFile )
		{
			// Both fields must be set before Init, because Init passes them to the io_db
			// constructor and then queries at once.
			m_strDBType = "access";
			// The Jet OLE DB 4.0 provider opens Access .mdb files, and the given path becomes the
			// Data Source.
			m_strConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strDBFile + ";Persist Security Info=False";

			Init();
		}

		/// <summary>
		/// 改变主窗口语言
		/// </summary>
		/// <param name="dictionary"></param>
		public void ChangeLanguage( Dictionary<string, Object> dictionary )
		{
			try
			{
				lbCallBegin.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_lbCallBegin", dictionary ).ToString();
				lbCallEnd.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_lbCallEnd", dictionary ).ToString();

				lbQueueBegin.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_lbQueueBegin", dictionary ).ToString();
				lbQueueEnd.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_lbQueueEnd", dictionary ).ToString();

				gbCallMessage.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_gbCall", dictionary ).ToString();
				gbQueueMessage.Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_gbQueue", dictionary ).ToString();

				btCallClean.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_btCallClean", dictionary ).ToString();
				btQueueClean.Content = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_btQueueClean", dictionary ).ToString();

				// Columns 0 and 1 of both grids are the month and count columns, and both grids
				// share the same header keys.
				dgCallMessage.Columns[0].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_dgMonth", dictionary ).ToString();
				dgCallMessage.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_dgCount", dictionary ).ToString();

				dgQueueMessage.Columns[0].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_dgMonth", dictionary ).ToString();
				dgQueueMessage.Columns[1].Header = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "Maintain_dgCount", dictionary ).ToString();

				m_strCallDlgMsg = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "msg_CleanCallMessage", dictionary ).ToString();
				m_strQueueDlgMsg = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "msg_CleanQueueMessage", dictionary ).ToString();

				m_strYES = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "msg_dlgYes", dictionary ).ToString();
				m_strNO = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "msg_dlgNo", dictionary ).ToString();
				m_strOverDay = XmlToDictionary.XmlToDictionary.GetValuesFromDictionary( "msg_OverDay", dictionary ).ToString();
			}
			catch ( Exception )
			{
			}
		}


		/// <summary>
		/// 查询数据库的历史记录情况
		/// </summary>
		public void GetHistoryData()
		{
			// Each database method first re-applies m_strConnection to the shared io_db and ends
			// with CloseConnect.
			m_io_db.ChangeDBParam( m_strConnection );

			DataTable callresult = new DataTable();
			DataTable queueresult = new DataTable();

			// The lists are cleared so that a refresh after a delete does not append rows to the
			// old ones.
			m_listCall.Clear();
			m_listQueue.Clear();
			int nRow = 0;

			//查询咨询接待
			m_strSql = "select Format(begintime,'yyyy-mm') as strMonth,count(1) as nCount from tb_callmessage group by Format(begintime,'yyyy-mm')";
			// The Access Format call groups rows by a yyyy-mm string, so each result row holds one
			// month and its record count. The returned row count is used as the loop bound.
			nRow = m_io_db.exec_sql( ref callresult, m_strSql );
			// A zero or negative row count skips the loop and leaves the grid empty.
			if ( nRow > 0 )
			{
				for ( int i = 0; i < nRow; i++ )
				{
					CMonthRecord_Item item = new CMonthRecord_Item();

					item.strMonth = callresult.Rows[i][0].ToString();
					// An empty count cell leaves nCount at whatever CMonthRecord_Item initialises
					// it to.
					if ( "" != callresult.Rows[i][1].ToString() )
					{
						item.nCount = Convert.ToInt32( callresult.Rows[i][1].ToString() );
					}
					m_listCall.Add( item );
				}
			}

			//查看质量评价
			m_strSql = "select Format(msgtime,'yyyy-mm') as strMonth,count(1) as nCount from tb_queuemessage group by Format(msgtime,'yyyy-mm')";
			// This builds the same per-month statistics from tb_queuemessage, grouped by msgtime.
			nRow = m_io_db.exec_sql( ref queueresult, m_strSql );
			if ( nRow > 0 )
			{
				for ( int i = 0; i < nRow; i++ )
				{
					CMonthRecord_Item item = new CMonthRecord_Item();

					item.strMonth = queueresult.Rows[i][0].ToString();
					if ( "" != queueresult.Rows[i][1].ToString() )
					{
						item.nCount = Convert.ToInt32( queueresult.Rows[i][1].ToString() );
					}
					m_listQueue.Add( item );
				}
			}

			//数据绑定
			dgCallMessage.ItemsSource = null;
			// List raises no change events, so the grid is first set to null and then given the
			// same list again to force a redraw.
			dgCallMessage.ItemsSource = m_listCall;

			dgQueueMessage.ItemsSource = null;
			dgQueueMessage.ItemsSource = m_listQueue;

			m_io_db.CloseConnect();
		}

		/// <summary>
		/// 初始化
		/// </summary>
		private void Init()
		{
			// Components must exist before the date pickers and grids are touched below.
			InitializeComponent();

			//对话框显示到屏幕中间
			WindowStartupLocation = WindowStartupLocation.CenterScreen;

			// The lists must exist before GetHistoryData clears them.
			m_listCall = new List<CMonthRecord_Item>();
			m_listQueue = new List<CMonthRecord_Item>();
			// All four pickers start at today, so a delete tried at once fails the 30-day check in
			// the clean handlers.
			dpCallBegin.Text = System.DateTime.Today.ToString();
			dpCallEnd.Text = System.DateTime.Today.ToString();
			dpQueueBegin.Text = System.DateTime.Today.ToString();
			dpQueueEnd.Text = System.DateTime.Today.ToString();

			m_io_db = new io_db( m_strConnection, m_strDBType );

			// The monthly counts are loaded as soon as the window is built.
			GetHistoryData();
		}

		/// <summary>
		/// 删除咨询接待数据
		/// </summary>
		private void OnBtCallClean( object sender, RoutedEventArgs e )
		{
			m_io_db.ChangeDBParam( m_strConnection );

			string strBegin, strEnd;
			strBegin = dpCallBegin.ToString();
			strEnd = dpCallEnd.ToString();

			DateTime dtBegin = Convert.ToDateTime( strBegin );
			DateTime dtEnd = Convert.ToDateTime( strEnd );

			// The range is widened to whole days: from 00:00:00 on the begin date to 23:59:59 on
			// the end date. For example, month 3 day 9 becomes "-03-09 23:59:59".
			strBegin = String.Format( "{0:D4}-{1:D2}-{2:D2} 00:00:00", dtBegin.Year, dtBegin.Month, dtBegin.Day );
			strEnd = String.Format( "{0:D4}-{1:D2}-{2:D2} 23:59:59", dtEnd.Year, dtEnd.Month, dtEnd.Day );

			// The parsed end date is midnight, so the age is counted from the start of that day.
			// An end date 31 days back gives about 31.x and passes; 29.5 is refused.
			TimeSpan ts1 = DateTime.Now - dtEnd;
			double nOverDay = ts1.TotalDays;

			// Only ranges ending at least 30 days before now may be deleted; the begin date is not
			// checked.
			if ( 30 > nOverDay )
			{
				DialogMessageBox dlgMsg = new DialogMessageBox();
				dlgMsg.Show( m_strOverDay, m_strYES );
				return;
			}

			DialogMessageBox dlg = new DialogMessageBox();
			// The two-button dialog returns true only when the user confirms; anything else aborts
			// without deleting.
			bool bRet = dlg.Show( m_strCallDlgMsg, m_strYES, m_strNO );
			if ( false == bRet )
			{
				return;
			}

			// Access date literals are wrapped in #. Call rows are removed by begintime, and the
			// matching tb_treatmessage rows by calltime over the same range.
			m_strSql = "delete from tb_callmessage where (begintime  >= #" + strBegin + "#) and (begintime <= #" + strEnd + "#)";
			m_io_db.exec_command( m_strSql );

            m_strSql = "delete from tb_treatmessage where (calltime  >= #" + strBegin + "#) and (calltime <= #" + strEnd + "#)";
			m_io_db.exec_command( m_strSql );
			
			// The grids are reloaded so that the counts reflect the deletion.
			GetHistoryData();

			// GetHistoryData has already closed the connection before this call.
			m_io_db.CloseConnect();
		}

		/// <summary>
		/// 删除质量评价数据
		/// </summary>
		private void OnBtQueueClean( object sender, RoutedEventArgs e )
		{
			// This follows the same flow as OnBtCallClean but only touches tb_queuemessage,
			// filtered by msgtime.
			m_io_db.ChangeDBParam( m_strConnection );

			string strBegin, strEnd;
			strBegin = dpQueueBegin.ToString();
			strEnd = dpQueueEnd.ToString();

			DateTime dtBegin = Convert.ToDateTime( strBegin );
			DateTime dtEnd = Convert.ToDateTime( strEnd );

			TimeSpan ts1 = DateTime.Now - dtEnd;
			double nOverDay = ts1.TotalDays;

			if ( 30 > nOverDay )
			{
				DialogMessageBox dlgMsg = new DialogMessageBox();
				dlgMsg.Show( m_strOverDay, m_strYES );
				return;
			}

			DialogMessageBox dlg = new DialogMessageBox();
			bool bRet = dlg.Show( m_strQueueDlgMsg, m_strYES, m_strNO );
			if ( false == bRet )
			{
				return;
			}

			// The same whole-day widening is applied, here only after the user has confirmed.
			strBegin = String.Format( "{0:D4}-{1:D2}-{2:D2} 00:00:00", dtBegin.Year, dtBegin.Month, dtBegin.Day );
			strEnd = String.Format( "{0:D4}-{1:D2}-{2:D2} 23:59:59", dtEnd.Year, dtEnd.Month, dtEnd.Day );

			m_strSql = "delete from tb_queuemessage where (msgtime  >= #" + strBegin + "#) and (msgtime <= #" + strEnd + "#)";
			m_io_db.exec_command( m_strSql );

			GetHistoryData();

			m_io_db.CloseConnect();
		}


		//访问数据库
		string m_strConnection;
		/// <summary>
		/// This single io_db instance is shared by the refresh and both delete handlers.
		/// </summary>
		io_db m_io_db;
		string m_strDBType;
		/// <summary>
		/// This holds the last statement sent; each method overwrites it before every call.
		/// </summary>
		string m_strSql;

		//咨询接待统计
		List<CMonthRecord_Item> m_listCall;

		//质量评价统计
		List<CMonthRecord_Item> m_listQueue;

		//对话框的提示
		private string m_strCallDlgMsg;
		private string m_strQueueDlgMsg;

		//公共参数
		private string m_strYES;		//是
		private string m_strNO;		//否
		/// <summary>
		/// This message is shown when the chosen end date is less than 30 days before now.
		/// </summary>
		private string m_strOverDay;	//超出1个月
	}	//DlgMaintain
}	//CallManageSYS
