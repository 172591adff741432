using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using RRAS.Web.Client.Pages;
using RRAS.Web.Shared.Models;
using Xunit;

namespace RRAS.Web.Client.Tests
{
    public class ReportingQuarterTests : StandInContext
    {
        /// <summary>
        /// Signs in, opens or closes quarter 1 of the active year around now, and opens the page on
        /// the given contract.
        /// </summary>
        private async Task<IRenderedComponent<ContractSubReportingQuarter>> Open(string userId, string role, bool windowOpen, int contractId = 1)
        {
            await SignIn(userId, role);
            // The window counts as open when the end date has passed and the cut-off has not. Open
            // gives an end of yesterday and a cut-off of tomorrow. Closed gives an end of tomorrow
            // and a cut-off 30 days out.
            var definition = Store.QuarterDefinitions.Single(d => d.FiscalYear == "2026-27" && d.Quarter == 1);
            definition.EndDate = DateTime.Now.AddDays(windowOpen ? -1 : 1);
            definition.CutOffDate = DateTime.Now.AddDays(windowOpen ? 1 : 30);
            // The contract is chosen before rendering, so the page loads that contract's report.
            State.ContractChanged(new ContractView { ContractId = contractId, ContractNumber = "CRRP-6001", AgencyName = "Bay Area Child Care Resources" });
            var cut = Render<ContractSubReportingQuarter>();
            cut.WaitForElement("#FullTime");
            // Lets the renders that end the load finish before the test acts on the form.
            await cut.InvokeAsync(() => { });
            return cut;
        }

        [Fact]
        public async Task BlurSavesWhatWasTyped()
        {
            var cut = await Open("contractor-1", "User.Contractor", windowOpen: true);
            Assert.Equal("120", cut.Find("#ChildCareReferralRequests").GetAttribute("value"));
            cut.Find("#FullTime").Change("12");
            // Change alone does not save; the save runs on blur.
            cut.Find("#FullTime").Blur();
            cut.WaitForAssertion(() => Assert.Equal("Updated Quarter Report.", cut.Find(".text-success").TextContent));
            Assert.Equal(12, (await Client.GetContractQuarterReportData(1, 1)).FullTime);
        }

        [Fact]
        public async Task InvalidValueBlocksTheSave()
        {
            var cut = await Open("contractor-1", "User.Contractor", windowOpen: true);
            cut.Find("#FullTime").Change("-3");
            cut.Find("#FullTime").Blur();
            cut.WaitForAssertion(() => Assert.Contains("One or more fields have invalid responses.", cut.Markup));
            Assert.Contains("This response must be a whole number of 0 or more", cut.Find(".validation-message").TextContent);
            // The refused value never reaches the store, so FullTime stays unset.
            Assert.Null((await Client.GetContractQuarterReportData(1, 1)).FullTime);
        }

        [Fact]
        public async Task CertifiedSubmitSavesOnlyAfterConfirmThenShowsSuccess()
        {
            var cut = await Open("contractor-1", "User.Contractor", windowOpen: true);
            // Ticking the certification turns the submit button into Save and Submit.
            cut.Find("div.cursor-pointer").Click();
            Assert.Equal("Save and Submit", cut.Find("button[type=submit]").TextContent);
            cut.Find("form").Submit();
            cut.WaitForAssertion(() => Assert.Contains("You are about to submit your quarterly RRAS report.", cut.Markup));
            // Until the dialog is confirmed, the stored report stays uncertified.
            Assert.Equal("N", (await Client.GetContractQuarterReportData(1, 1)).CertifiedYN);
            await Click(cut, ".modal-footer button", "Submit");
            cut.WaitForAssertion(() => Assert.Contains("Your Report has been successfully submitted.", cut.Markup));
            Assert.Equal("Y", (await Client.GetContractQuarterReportData(1, 1)).CertifiedYN);
            await Click(cut, ".modal-footer button", "Go to Dashboard");
            Assert.Equal("http://localhost/index", Services.GetRequiredService<NavigationManager>().Uri);
        }

        [Fact]
        public async Task RefusedSaveShowsTheWarningAndNoSuccess()
        {
            // Contract 99 is not in the store, so the server refuses the save.
            var cut = await Open("contractor-1", "User.Contractor", windowOpen: true, contractId: 99);
            cut.Find("div.cursor-pointer").Click();
            cut.Find("form").Submit();
            await Click(cut, ".modal-footer button", "Submit");
            cut.WaitForAssertion(() => Assert.Contains("Contract 99 does not exist", cut.Find(".alert-warning").TextContent));
            Assert.DoesNotContain("successfully submitted", cut.Markup);
        }

        [Fact]
        public async Task ContractorOutsideTheWindowGetsADisabledForm()
        {
            var cut = await Open("contractor-1", "User.Contractor", windowOpen: false);
            Assert.True(cut.Find("#FullTime").HasAttribute("disabled"));
            Assert.Contains("The reporting window for this quarter will open", cut.Find(".alert-warning").TextContent);
        }

        [Fact]
        public async Task AdminOutsideTheWindowCanStillEdit()
        {
            var cut = await Open("admin-1", "User.Admin", windowOpen: false);
            Assert.False(cut.Find("#FullTime").HasAttribute("disabled"));
            // Admins get no window warning at all.
            Assert.Empty(cut.FindAll(".alert-warning"));
        }

        [Fact]
        public async Task DownloadSavesTheQuartersFile()
        {
            var cut = await Open("contractor-1", "User.Contractor", windowOpen: true);
            cut.Find("span button").Click();
            // The file name is the agency name, the quarter and _Report.xlsx.
            cut.WaitForAssertion(() => Assert.Equal("Bay Area Child Care Resources_1_Report.xlsx", JSInterop.Invocations["saveAsFile"].Single().Arguments[0]));
            // An xlsx file is a zip archive, so it starts with PK.
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(SavedFile(), 0, 2));
        }

        [Fact]
        public async Task AllQuarterReportShowsTheContractsQuartersAndDownloads()
        {
            await SignIn("contractor-1", "User.Contractor");
            State.ContractChanged(new ContractView { ContractId = 3, ContractNumber = "CRRP-5001", AgencyName = "Bay Area Child Care Resources" });
            var cut = Render<ContractSubAllQuarterReport>();
            cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("tbody tr")));
            // Quarters 1 and 2 hold 100 and 90, and the last cell is the total, 190.
            Assert.Equal(new[] { "100", "90", "", "", "190" }, Cells(cut, "A1."));
            await Click(cut, "button");
            cut.WaitForAssertion(() => Assert.Single(JSInterop.Invocations["saveAsFile"]));
            Assert.Equal("Bay Area Child Care Resources_Report.xlsx", JSInterop.Invocations["saveAsFile"].Single().Arguments[0]);
        }
    }
}
