/*
 * Checks that an io_db created with the name "sqlserver" writes failures to CallManageSYS.log in
 * the mode path. A failed connect logs "error:", and failed statements log their SQL text.
 */
using System.Data;
using System.IO;
using IO_DB;
using SYS_Library;
using Xunit;

namespace CallManageSYS.Tests
{
    // io_db 按名称创建 SqlServerDB：连接或语句失败时写日志，不当作空结果悄悄丢掉
    public class SqlServerDBTests
    {
        [Fact]
        public void FailedConnectAndQuery_AreWrittenToTheLog()
        {
            string strLogFile = string.Format("{0}\\CallManageSYS.log", CSysCfg.GetModePath());
            // Starts from an empty log, so every line checked comes from this run.
            File.Delete(strLogFile);

            io_db db = new io_db("Data Source=localhost,1;Initial Catalog=CallManageSYS;Connect Timeout=2", "sqlserver");
            Assert.Contains("error:", File.ReadAllText(strLogFile));

            DataTable dt = new DataTable();
            // A failed query returns 0 rows and a failed command returns false, yet both must
            // still appear in the log.
            Assert.Equal(0, db.exec_sql(ref dt, "select jobnumber from tb_member"));
            Assert.False(db.exec_command("delete from tb_grade"));

            string strLog = File.ReadAllText(strLogFile);
            Assert.Contains("select jobnumber from tb_member", strLog);
            Assert.Contains("delete from tb_grade", strLog);
        }
    }
}
