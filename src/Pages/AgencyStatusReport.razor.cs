/*
 * Shows admins and contractors the per-contract quarter statuses of the working year, and exports
 * that year as an .xlsx file. The list is fetched once, when the page initializes. Export first
 * asks the browser's confirm dialog. It then downloads the file's bytes and passes them,
 * base64-encoded with a year-stamped file name, to a saveAsFile script function.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Services.States;
using RRAS.Web.Shared.Models;

namespace RRAS.Web.Client.Pages
{
    [Authorize(Roles = "User.Admin,User.Contractor")]
    [Route("/statusreport")]
    public partial class AgencyStatusReport
    {
        [Inject] private RRASClient HttpClient { get; set; }
        [Inject] private SystemState SystemState { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        private List<AgencyStatus> Statuses { get; set; }
        protected override async Task OnInitializedAsync()
        {
            Statuses = await HttpClient.GetAgencyStatusReport(SystemState.WorkingYear);
            await base.OnInitializedAsync();
        }
        private async Task DownloadReport()
        {
            var confirmed = await JSRuntime.InvokeAsync<bool>("confirm", "Do you want to Export?");
            if (confirmed)
            {
                var result = await HttpClient.DownloadStatusReport(SystemState.WorkingYear);
                // A non-success status ends the export with no message to the user.
                if (result.IsSuccessStatusCode)
                {
                    var fileData = await result.Content.ReadAsByteArrayAsync();
                    await JSRuntime.InvokeAsync<object>(
                        "saveAsFile",
                        $"AgencyStatusReport_{SystemState.WorkingYear}.xlsx",
                        Convert.ToBase64String(fileData));
                }
            }
        }
    }
}
