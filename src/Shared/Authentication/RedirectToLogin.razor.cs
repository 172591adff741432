/*
 * On initialization, sends the browser to the login route with the current address escaped as
 * returnUrl.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using RRAS.Web.Shared.Models;
using System;

namespace RRAS.Web.Client.Shared.Authentication
{
    [Authorize(Roles = "User.Admin,User.Contractor")]
    public partial class RedirectToLogin
    {
        [Inject]
        private NavigationManager Navigation { get; set; } = null!;


        protected override void OnInitialized()
        {
            Navigation.NavigateTo("authentication/login?returnUrl=" + Uri.EscapeDataString(Navigation.Uri));
        }
    }
}
