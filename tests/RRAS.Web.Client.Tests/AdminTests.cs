using Bunit;
using MiniExcelLibs;
using RRAS.Web.Client.Pages;
using RRAS.Web.Client.Shared.Dashboard;
using Xunit;

namespace RRAS.Web.Client.Tests
{
    public class AdminTests : StandInContext
    {
        [Fact]
        public async Task SetDefaultYearMakesTheWorkingYearActive()
        {
            await SignIn("admin-1", "User.Admin");
            var cut = Render<AdminPanel>();
            // The year is set through the renderer's dispatcher so the panel re-renders on the
            // same thread a click would use.
            await cut.InvokeAsync(() => State.WorkingYear = "2025-26");
            await Click(cut, "h5 button");
            cut.WaitForAssertion(() => Assert.Equal("2025-26", State.ActiveYear));
            Assert.Equal("2025-26", await Client.GetActiveFiscalYear());
            // Once the working year is the active year, the set-default button is no longer
            // rendered.
            Assert.Empty(cut.FindAll("h5 button"));
        }

        [Fact]
        public async Task RefusedDefaultYearFallsBackToTheActiveYear()
        {
            await SignIn("admin-1", "User.Admin");
            var cut = Render<AdminPanel>();
            await cut.InvokeAsync(() => State.WorkingYear = "1999-00");
            await Click(cut, "h5 button");
            cut.WaitForAssertion(() => Assert.Equal("2026-27", State.WorkingYear));
            Assert.Equal("2026-27", await Client.GetActiveFiscalYear());
        }

        [Fact]
        public async Task DataReportDownloadHoldsSavedValues()
        {
            await SignIn("admin-1", "User.Admin");
            var cut = Render<AdminPanel>();
            // The click is not awaited, so the save is awaited through the saveAsFile call
            // instead.
            cut.Find("button").Click();
            cut.WaitForAssertion(() => Assert.Single(JSInterop.Invocations["saveAsFile"]));
            var rows = new MemoryStream(SavedFile()).Query(useHeaderRow: true).Cast<IDictionary<string, object>>().ToList();
            // Cells come back untyped, so numbers go through Convert rather than a cast.
            var row = rows.Single(r => (string)r["ContractNumber"] == "CRRP-6002" && Convert.ToInt32(r["Quarter"]) == 1);
            Assert.Equal(80, Convert.ToInt32(row["ChildCareReferralRequests"]));
            Assert.Equal("Valley Family Services", row["AgencyName"]);
        }

        [Fact]
        public async Task AgencyStatusReportShowsEachContractsQuartersAndDownloads()
        {
            await SignIn("admin-1", "User.Admin");
            var cut = Render<AgencyStatusReport>();
            // One row for each contract of the active year.
            cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
            // Columns are the contract number, the agency and then the status of quarters 1 to 4
            // in order.
            Assert.Equal(new[] { "CRRP-6001", "Bay Area Child Care Resources", "In Progress", "Not Started", "Not Started", "Not Started" },
                cut.FindAll("tbody tr")[0].QuerySelectorAll("td").Select(td => td.TextContent));
            Assert.Contains("Submitted", cut.FindAll("tbody tr")[1].TextContent);
            await Click(cut, "button");
            cut.WaitForAssertion(() => Assert.Single(JSInterop.Invocations["saveAsFile"]));
            var rows = new MemoryStream(SavedFile()).Query(useHeaderRow: true).Cast<IDictionary<string, object>>().ToList();
            // The header row is consumed by useHeaderRow, so rows[1] is the second table row.
            Assert.Equal("Submitted", rows[1]["Quarter1Status"]);
        }

        [Fact]
        public async Task AgencyTotalsSumTheYearsContracts()
        {
            await SignIn("admin-1", "User.Admin");
            var cut = Render<AgencyTotalsAllQuartersReport>();
            cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("tbody tr")));
            // A1 of contracts 1 (120) and 2 (80) in quarter 1; C1 is blank in contract 1 and adds nothing.
            Assert.Equal(new[] { "200", "", "", "", "200" }, Cells(cut, "A1."));
            // Quarters 2 to 4 hold nothing and show blank rather than 0; the last cell is the year
            // total.
            Assert.Equal(new[] { "60", "", "", "", "60" }, Cells(cut, "C1."));
        }

        [Fact]
        public async Task ImportMovesTheYearsContractsIn()
        {
            await SignIn("admin-1", "User.Admin");
            var cut = Render<ImportContracts>();
            cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
            await Click(cut, "button.btn-primary");
            cut.WaitForAssertion(() => Assert.Contains("Imported 2 contracts", cut.Find(".alert-success").TextContent));
            // Imported contracts leave the pending list, so it empties.
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("tbody tr")));
            var contracts = await Client.GetAllContracts("2026-27");
            Assert.Contains(contracts, c => c.ContractNumber == "CRRP-6003");
        }
    }
}
