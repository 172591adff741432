/*
 * Loads agency totals across all quarters for the working year, for users in the admin or
 * contractor role. When the page starts, it asks the injected client for the report using the year
 * kept in the shared system state, and stores the result for the markup to render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Services.States;
using RRAS.Web.Shared.Models;

namespace RRAS.Web.Client.Pages
{
    [Authorize(Roles = "User.Admin,User.Contractor")]
    [Route("/agencytotalsallquartersreport")]
    public partial class AgencyTotalsAllQuartersReport : IDisposable
    {
        [Inject] private RRASClient HttpClient { get; set; }
        [Inject] private SystemState SystemState { get; set; }
        private AllQuarterReport AgencyTotals { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // WorkingYear falls back to ActiveYear, which is an empty string until the state's
            // start-up load has finished.
            AgencyTotals = await HttpClient.GetAgencyTotalsAllQuartersReport(SystemState.WorkingYear);
            await base.OnInitializedAsync();
        }
        public void Dispose()
        {
        }
    }
}
