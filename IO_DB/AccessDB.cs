/*
 * Wraps an OLE DB connection for io_db, which calls these public methods by name through
 * reflection. Init must run first, because it creates the connection, command and adapter that
 * every later call reuses. The single command object carries each query or statement in turn.
 * Failures are logged through LogClass and come back as 0 or false rather than as exceptions.
 */
using System;
using System.Data;
using System.Data.OleDb;
using SYS_Library;


namespace IO_DB
{
    class AccessDB
    {
        private OleDbConnection m_con;
        private OleDbCommand m_cmd;
        private OleDbDataAdapter m_dap;

        public AccessDB()
        {

        }

        /// <summary>
        /// If opening fails, the error is logged and swallowed. The objects still exist but are not
        /// connected, so later calls fail inside their own try blocks and return 0 or false.
        /// </summary>
        public void Init(String strConnection)
        {
            m_con = new OleDbConnection();
            m_cmd = new OleDbCommand();
            m_dap = new OleDbDataAdapter();
            try
            {
                m_con.ConnectionString = strConnection;
                m_con.Open();
                m_cmd.Connection = m_con;
            }
            catch(Exception ex)
            {
                string strErr = string.Format("error:{0}", ex.Message);
                LogClass.G_WriteLogFile(strErr);
            }
        }

        public Boolean ChangeDBParam(String strConnection)
        {
            try
            {
                // The connection is closed first because ConnectionString cannot be changed while
                // the connection is open.
                m_con.Close();
                m_con.ConnectionString = strConnection;
                m_con.Open();
                m_cmd.Connection = m_con;
            }
            catch(Exception)
            {
                return false;
            }

            return true;
        }

        public  int exec_sql(ref System.Data.DataTable datatable, String strSql)
        {
            int retvalue = 0;
            try
            {
                m_cmd.CommandText = strSql;
                m_dap.SelectCommand = m_cmd;

                m_dap.Fill(datatable);
                // Fill appends to the given table, so the count includes rows it already held; for
                // example, a table with 3 rows that receives 2 more returns 5. A result of 0 can
                // mean either no rows or an error.
                retvalue = datatable.Rows.Count;

            }
            catch (Exception ex)
            {
                string strErr = string.Format("error:{0} {1}", ex.Message, strSql);
                LogClass.G_WriteLogFile(strErr);
                retvalue = 0;
            }
            return retvalue;
        }

        public Boolean exec_command(String strSql)
        {
            try
            {
                m_cmd.CommandText = strSql;
                m_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                string strErr = string.Format("error:{0} {1}", ex.Message, strSql);
                LogClass.G_WriteLogFile(strErr);
                return false;
            }
            return true;
        }

        private void Fini()
        {
            try
            {
                if (m_con.State != ConnectionState.Closed)
                {
                    m_con.Close();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The argument is ignored; io_db passes an empty string here because this method declares
        /// a parameter.
        /// </summary>
        public void CloseConnect(string strData)
        {
            Fini();
        }		
    }
}
