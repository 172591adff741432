using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;
using RRAS.Web.Client.Shared.Authentication;
using RRAS.Web.Client.Shared.Dashboard;
using Xunit;

namespace RRAS.Web.Client.Tests
{
    public class DashboardTests : StandInContext
    {
        /// <summary>
        /// AddAuthorization without SetAuthorized leaves the visitor unauthenticated.
        /// </summary>
        [Fact]
        public void SignedOutVisitGoesToLoginWithReturnAddress()
        {
            AddAuthorization();
            // The login page itself needs the browser's authentication script.
            ComponentFactories.AddStub<RemoteAuthenticatorView>();
            var navigation = Services.GetRequiredService<NavigationManager>();
            // Navigation happens before App renders, so the router starts on the protected
            // address.
            navigation.NavigateTo("allquarterreport");
            Render<App>();
            // The whole return address, scheme and host included, is escaped into the query.
            Assert.Equal("http://localhost/authentication/login?returnUrl=" + Uri.EscapeDataString("http://localhost/allquarterreport"), navigation.Uri);
        }

        [Fact]
        public void LogOutGoesToTheLogoutPage()
        {
            // LoginDisplay needs this service to render its log-out link.
            Services.AddScoped<SignOutSessionStateManager>();
            AddAuthorization().SetAuthorized("Casey Baker");
            // Loose mode lets JavaScript calls made on sign-out return defaults instead of failing
            // the test.
            JSInterop.Mode = JSRuntimeMode.Loose;
            var cut = Render<LoginDisplay>();
            Assert.Contains("Hello, Casey Baker!", cut.Markup);
            cut.Find("a").Click();
            Assert.Equal("http://localhost/authentication/logout", Services.GetRequiredService<NavigationManager>().Uri);
        }

        [Fact]
        public async Task AdminSeesAdminPartsAndContractorDoesNot()
        {
            await SignIn("admin-1", "User.Admin");
            var cut = Render<Pages.Index>();
            cut.WaitForAssertion(() => Assert.Contains("casey.baker@example.org", cut.Markup));
            Assert.Contains("Download Data Report", cut.Markup);
            Assert.Contains("Reporting Quarter", cut.Markup);

            // A second context is needed because the signed-in user belongs to a context; using
            // disposes it.
            using var contractor = new ContractorDashboard();
            await contractor.SignInAsContractor();
            var contractorView = contractor.Render<Pages.Index>();
            Assert.Contains("Reporting Quarter", contractorView.Markup);
            Assert.DoesNotContain("Download Data Report", contractorView.Markup);
            Assert.DoesNotContain("Manage Users", contractorView.Markup);
        }

        [Fact]
        public async Task YearChangeReloadsAllContractsForAdmin()
        {
            await SignIn("admin-1", "User.Admin");
            var cut = Render<SystemPanel>();
            cut.Find("#contractYear").Change("2025-26");
            cut.WaitForAssertion(() => Assert.Equal(new[] { "CRRP-5001", "CRRP-5002" }, cut.FindAll("#contractNumber option").Select(o => o.TextContent)));
            Assert.Equal("Bay Area Child Care Resources", cut.Find("#contractAgencyName").GetAttribute("value"));
        }

        [Fact]
        public async Task YearChangeReloadsOnlyTheVendorsContractsForContractor()
        {
            await SignIn("contractor-2", "User.Contractor");
            var cut = Render<SystemPanel>();
            cut.Find("#contractYear").Change("2026-27");
            // contractor-2 sees only its own vendor's contract, not every contract of the year.
            cut.WaitForAssertion(() => Assert.Equal(new[] { "CRRP-6002" }, cut.FindAll("#contractNumber option").Select(o => o.TextContent)));
        }

        [Fact]
        public async Task StandInRefusesInactiveUsersAndUnsignedCalls()
        {
            // contractor-3 is inactive, so no signed-in client is issued.
            Assert.Null(await SignedInHttpClient("contractor-3"));
            var anonymous = Server.CreateClient();
            // An unsigned call gets 401, while a signed contractor on an admin route gets 403.
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, (await anonymous.GetAsync("Contractor/GetContracts/2026-27")).StatusCode);
            var contractor = await SignedInHttpClient("contractor-1");
            Assert.Equal(System.Net.HttpStatusCode.Forbidden, (await contractor.GetAsync("Admin/GetAllContracts/2026-27")).StatusCode);
        }

        private class ContractorDashboard : StandInContext
        {
            public Task SignInAsContractor() => SignIn("contractor-1", "User.Contractor");
        }
    }
}
