/*
 * Gives a report table its AllQuarterReport parameter and a static, ordered list of rows, each a
 * label with an accessor that reads one count from a QuarterReportData. The same accessor can be
 * applied to each of the report's five QuarterReportData objects to fill a row's cells. Because
 * every accessor uses ?., a quarter that is null yields a blank value instead of an exception.
 */
using Microsoft.AspNetCore.Components;
using RRAS.Web.Shared.Models;

namespace RRAS.Web.Client.Shared.Reports
{
    /// <summary>
    /// A row per count of the reporting-quarter form, with its label there, and a column per
    /// quarter and for the year's total.
    /// </summary>
    public partial class QuarterReport
    {
        [Parameter]
        public AllQuarterReport? Report { get; set; }

        /// <summary>
        /// All twenty-two counts of QuarterReportData appear here in the model's own order, and
        /// ServiceCountyNumber does not; a new count shows in the table only once a pair for it is
        /// added.
        /// </summary>
        private static readonly (string Label, Func<QuarterReportData, int?> Value)[] Rows =
        {
            ("A1. Requests for child care referrals:", q => q?.ChildCareReferralRequests),
            ("A2. Requests for other child care information:", q => q?.ChildCareInfoRequests),
            ("B1. Infants (under 2 years old):", q => q?.Infants),
            ("B2. Preschool (2 years old):", q => q?.PreSchool),
            ("B3. School Age (6 years and older):", q => q?.SchoolAge),
            ("C1. Full time child care (35 hours or more per week):", q => q?.FullTime),
            ("C2. Part time child care (less than 35 hours per week):", q => q?.PartTime),
            ("D1. Before and/or after school child care:", q => q?.Before_AfterSchool),
            ("D2. Summer only child care:", q => q?.SummerSchool),
            ("D3. Other child care (evening/no sleep over, overnight/sleepover, weekends, rotating schedule, drop-in):", q => q?.OtherChildCare),
            ("E1. Employed:", q => q?.Employed),
            ("E2. Looking for Work:", q => q?.Lookingforwork),
            ("E3. In school/training:", q => q?.Inschool_training),
            ("E4. Other parental needs:", q => q?.OtherParentalNeeds),
            ("E5. Child Protective Services (CPS/respite referral):", q => q?.CPS),
            ("E6. Alternative/back-up care:", q => q?.Alternativecare),
            ("E7. Mildly ill child:", q => q?.MildlyillChild),
            ("E8. Enrichment and/or development:", q => q?.Enrichment),
            ("Number of licensed child care centers:", q => q?.NumberofLicensedChildCareCenters),
            ("Number of licensed family child care homes:", q => q?.NumberofLicensedFamilyChildCareHomes),
            ("Number of license-exempt child care centers:", q => q?.NumberofLicenseExemptChildCareCenters),
            ("Number of license-exempt providers (optional):", q => q?.NumberofLicenseExemptProviders),
        };
    }
}
