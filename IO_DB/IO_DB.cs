/*
 * Chooses AccessDB, SqlServerDB or OracleDB from a type string and forwards each call to it
 * through reflection, looking up the method by name on every call. The constructor that takes a
 * connection string creates the backend and invokes its Init. The parameterless constructor leaves
 * no backend at all. Boxed return values are converted with Convert.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.OleDb;

namespace IO_DB
{
    public class io_db
    {
        public io_db()
        {

        }

        /// <summary>
        /// The type string must match exactly and is case-sensitive: "access", "sqlserver" (the
        /// default) or "oracle".
        /// </summary>
        public io_db(string strConnection, string strDBType = "sqlserver")
        {

            m_assembly = Assembly.GetExecutingAssembly();
            if ("access" == strDBType)
            {

                m_obj = m_assembly.CreateInstance("IO_DB.AccessDB");
                m_type = m_assembly.GetType("IO_DB.AccessDB");
            }
            else if ("sqlserver" == strDBType)
            {
                m_obj = m_assembly.CreateInstance("IO_DB.SqlServerDB");
                m_type = m_assembly.GetType("IO_DB.SqlServerDB");
            }
            else if ("oracle" == strDBType)
            {
                m_obj = m_assembly.CreateInstance("IO_DB.OracleDB");
                m_type = m_assembly.GetType("IO_DB.OracleDB");
            }

            Object[] parameters = new Object[] { strConnection };
            m_method = m_type.GetMethod("Init");
            m_method.Invoke(m_obj, parameters);
        }

        public Boolean ChangeDBParam(String strConnection)
        {


            Object[] parameters = new Object[] { strConnection };
            m_method = m_type.GetMethod("ChangeDBParam");
            return Convert.ToBoolean(m_method.Invoke(m_obj, parameters));

        }


        public int exec_sql(ref System.Data.DataTable datatable, String strSql)
        {
            // The DataTable is passed inside the argument array, and the backend fills that same
            // object, so the caller's table receives the rows.
            Object[] parameters = new Object[] { datatable, strSql };
            m_method = m_type.GetMethod("exec_sql");
            return Convert.ToInt32(m_method.Invoke(m_obj, parameters));
        }

        public Boolean exec_command(String strSql)
        {
            Object[] parameters = new Object[] { strSql };
            m_method = m_type.GetMethod("exec_command");
            return Convert.ToBoolean(m_method.Invoke(m_obj, parameters));
        }

        public void CloseConnect()
        {
            // AccessDB's CloseConnect takes a string while the other backends take none, so the
            // argument array becomes null when the method found declares no parameters.
            Object[] parameters = new Object[] { "" };
            m_method = m_type.GetMethod("CloseConnect");
            if (m_method.GetParameters().Length == 0)
                parameters = null;
            m_method.Invoke(m_obj, parameters);
        }


        private Assembly m_assembly;
        private Object m_obj;
        private MethodInfo m_method;
        private Type m_type;
    }
}
