/*
 * Contractor dashboard panel that only injects SystemState for its markup; it subscribes to
 * nothing, so Dispose has no handler to remove.
 */
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Services.States;
using RRAS.Web.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace RRAS.Web.Client.Shared.Dashboard
{
    [Authorize(Roles = "User.Admin,User.Contractor")]
    public partial class ContractorPanel : ComponentBase, IDisposable
    {
        [Inject]
        public SystemState SystemState { get; set; }
        protected override async Task OnInitializedAsync()
        {

            await base.OnInitializedAsync();
        }
        public void Dispose()
        {

        }
    }
}
