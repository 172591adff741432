using Bunit;
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Shared.Users;
using RRAS.Web.Shared.Models;
using Xunit;

namespace RRAS.Web.Client.Tests
{
    public class UsersTests : StandInContext
    {
        private async Task<IRenderedComponent<ManageUsers>> Open()
        {
            await SignIn("admin-1", "User.Admin");
            var cut = Render<ManageUsers>();
            // The store starts with four users.
            cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("tbody tr").Count));
            return cut;
        }

        [Fact]
        public async Task EditedUserIsStoredAndShown()
        {
            var cut = await Open();
            await Click(cut, "[aria-label='Edit User for Casey Baker']");
            // The edit dialog appears only after the click completes, so the field is waited for.
            cut.WaitForElement("#editVendor", TimeSpan.FromSeconds(5)).Change("V2002");
            cut.Find("#editTitle").Change("Lead Manager");
            await Click(cut, ".modal-footer button", "Save");
            // Row 1 is Casey Baker's, the user being edited.
            cut.WaitForAssertion(() => Assert.Contains("Lead Manager", cut.FindAll("tbody tr")[1].TextContent));
            Assert.Equal("User successfully updated", cut.Find(".alert-success").TextContent.Trim());
            Assert.Contains("V2002", cut.FindAll("tbody tr")[1].TextContent);
            Assert.Equal("V2002", Store.Users.Single(u => u.Id == "contractor-1").VendorNumber);
        }

        [Fact]
        public async Task DeactivatedUserTurnsInactiveAndCannotSignIn()
        {
            var cut = await Open();
            await Click(cut, "[aria-label='Delete User for Jordan Valdez']");
            // Deactivation keeps the row and marks it as inactive rather than removing it.
            cut.WaitForAssertion(() => Assert.Equal("table-active", cut.FindAll("tbody tr")[2].ClassName));
            Assert.Contains("Inactive", cut.FindAll("tbody tr")[2].TextContent);
            // An inactive user can no longer get a signed-in client.
            Assert.Null(await SignedInHttpClient("contractor-2"));
        }

        [Fact]
        public async Task RefusedDeactivationShowsTheReason()
        {
            var cut = await Open();
            // The user is removed after the list has rendered, so the deactivation targets a user
            // the server no longer has.
            Store.Users.RemoveAll(u => u.Id == "contractor-2");
            await Click(cut, "[aria-label='Delete User for Jordan Valdez']");
            cut.WaitForAssertion(() => Assert.Contains("Not Found: User contractor-2 not found", cut.Find(".alert-warning").TextContent));
        }

        [Fact]
        public async Task RegistrationApprovedBecomesAnActiveUserAndDeniedLeavesNone()
        {
            await SignIn("admin-1", "User.Admin");
            // This client is not signed in, since registration is open to the public.
            var open = new RRASPublicClient(Server.CreateClient());
            Assert.Contains(await open.GetAgencies(), a => a.Key == "V3003");
            Assert.True((await open.RegisterUser(new UserView { FirstName = "Riley", LastName = "Stone", VendorNumber = "V3003" })).IsSuccessStatusCode);
            await open.RegisterUser(new UserView { FirstName = "Sam", LastName = "Hart", VendorNumber = "V3003" });
            var registrations = await Client.GetRegistrations();
            Assert.True((await Client.ApproveRegistration(registrations.Single(r => r.FirstName == "Riley"))).IsSuccessStatusCode);
            Assert.True((await Client.DenyRegistration(registrations.Single(r => r.FirstName == "Sam"))).IsSuccessStatusCode);
            // Approving and denying both take a registration off the pending list.
            Assert.Empty(await Client.GetRegistrations());
            var users = await Client.GetUsers();
            var riley = Assert.Single(users, u => u.FirstName == "Riley");
            Assert.Equal("Active", riley.Status);
            Assert.DoesNotContain(users, u => u.FirstName == "Sam");
            Assert.Equal("Riley", Assert.Single(await Client.GetUser(riley.Id)).FirstName);
            // An approved registration can sign in straight away.
            Assert.NotNull(await SignedInHttpClient(riley.Id));
        }
    }
}
