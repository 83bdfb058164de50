/*
 * Wraps a SQL Server connection for io_db, which calls these members by name. Init creates and
 * opens the connection, command and adapter that exec_sql and exec_command then share. Errors are
 * logged through LogClass and returned as 0 or false.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SYS_Library;

namespace IO_DB
{
	class SqlServerDB
	{
		private SqlConnection m_con;
		private SqlCommand m_cmd;
		private SqlDataAdapter m_dap;

		public SqlServerDB()
		{

		}

		public Boolean ChangeDBParam(String strConnection)
		{ 
			return true;
		}


		public void Init(String strConnection)
		{
			m_con = new SqlConnection();
			m_cmd = new SqlCommand();
			m_dap = new SqlDataAdapter();
			try
			{
				m_con.ConnectionString = strConnection;
			    m_con.Open();
			    m_cmd.Connection = m_con;
			}
			catch (Exception ex)
			{
				string strErr = string.Format("error:{0}", ex.Message);
				LogClass.G_WriteLogFile(strErr);
			}
		}

		public  int  exec_sql(ref System.Data.DataTable datatable,String strSql)
		{
			int retvalue = 0;
			try
			{
			   m_cmd.CommandText = strSql;
			   m_dap.SelectCommand= m_cmd; 
			   
			   // Fill adds rows to the caller's table, so the returned count also covers any rows
			   // the table held before the call.
			   m_dap.Fill(datatable);
			   retvalue = datatable.Rows.Count;
			   
			}
			catch(Exception ex)
			{
				string strErr = string.Format("error:{0} {1}", ex.Message, strSql);
				LogClass.G_WriteLogFile(strErr);
				retvalue = 0;
			}
    		return retvalue;
		}		
		   
		public  Boolean exec_command(String strSql)
		{
			try
			{
               m_cmd.CommandText=strSql;
			   m_cmd.ExecuteNonQuery();  
			}
            catch(Exception ex)
			{
                string strErr = string.Format("error:{0} {1}", ex.Message, strSql);
                LogClass.G_WriteLogFile(strErr);
                return false;
            }
            return true;
		}
		
		public void Fini()
		{
			// Closes without checking the connection state. Init must have run first, since m_con
			// is only created there.
			m_con.Close();
		}
		
		public void CloseConnect()
		{
            Fini();
        }	
			
	}
}
