/*
 * One summary row, bound by the grid and written by the export; the call count and average start
 * at 0.
 */
namespace ReportSummary
{
    public class ReportSummaryItem
    {
        public string jobnumber { set; get; }
        public string membername { set; get; }
        public string begintime { set; get; }
        public string overtime { set; get; }
        public int servicetimes { set; get; }
        public double average { set; get; }

        public ReportSummaryItem()
        {
            servicetimes = 0;
            average = 0;
        }
    }
}
