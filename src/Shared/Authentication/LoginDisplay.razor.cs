/*
 * Logs the user out: the click handler first records sign-out state through the injected manager,
 * then navigates to the logout route, which relies on that stored state.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using RRAS.Web.Shared.Models;

namespace RRAS.Web.Client.Shared.Authentication
{
    [Authorize(Roles = "User.Admin,User.Contractor")]
    public partial class LoginDisplay
    {
        [Inject]
        private SignOutSessionStateManager SignOutManager { get; set; } = null!;
        [Inject]
        private NavigationManager Navigation { get; set; } = null!;

        private async Task BeginLogout(MouseEventArgs args)
        {
            // Awaited before navigating so the state exists when the logout page loads.
            await SignOutManager.SetSignOutState();
            Navigation.NavigateTo("authentication/logout");
        }
    }
}
