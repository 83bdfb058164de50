namespace CallMode
{
    /// <summary>
    /// 桌台（tb_tabledata）及负责的人员
    /// </summary>
    public class TableItem
    {
        /// <summary>
        /// Plain public fields with no validation. One instance holds a table and its assigned
        /// member.
        /// </summary>
        public int id;                  // 编号
        public int tableno;             // 桌台号
        public string tablename;        // 桌台名称
        public int memberid;            // 人员编号
        public string membername;       // 人员姓名
    }
}
