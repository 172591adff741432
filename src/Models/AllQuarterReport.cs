namespace RRAS.Web.Shared.Models
{
    /// <summary>
    /// The counts of the four quarters, of one contract or of all contracts of a year summed, and
    /// their total for the year.
    /// </summary>
    public class AllQuarterReport
    {
        public QuarterReportData Quarter1 { get; set; }
        public QuarterReportData Quarter2 { get; set; }
        public QuarterReportData Quarter3 { get; set; }
        public QuarterReportData Quarter4 { get; set; }
        public QuarterReportData Total { get; set; }
    }
}
