/*
 * Has the same member names that io_db looks up by reflection, but each method returns a fixed
 * value (0, true or nothing) without opening any connection.
 */
using System;
using System.Data;

namespace IO_DB
{
	class OracleDB
	{
		public OracleDB()
		{

		}

		public void Init(String strConnection)
		{
           
		}

		public Boolean  ChangeDBParam(String strConnection)
		{ 

			return true;
		}
		public  int  exec_sql(ref System.Data.DataTable datatable,String strSql)
		{
			int retvalue = 0;
            
    		return retvalue;
		}
		public  Boolean exec_command(String strSql)
		{
            return true;
		}
		
		public void Fini()
		{
		}
		
		public void CloseConnect()
		{
            Fini();
        }
	}
}
