/*
 * Shows totals across all quarters for the contract selected in the shared system state, and lets
 * the user export them as a spreadsheet. On start the page loads the report for that contract.
 * DownloadReport asks the browser to confirm, then fetches the file and hands it to a script
 * function that saves it.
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
    [Route("/allquarterreport")]
    public partial class ContractSubAllQuarterReport : IDisposable
    {
        [Inject] private RRASClient HttpClient { get; set; }
        [Inject] private SystemState SystemState { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        private AllQuarterReport QuarterTotals { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // ContractId is 0 until a contract has been chosen through ContractChanged.
            QuarterTotals = await HttpClient.GetContractAllQuartersReport(SystemState.ContractId);
            await base.OnInitializedAsync();
        }
        private async Task DownloadReport()
        {
            // The browser's confirm dialog returns false when the user cancels, and then nothing
            // is requested.
            var confirmed = await JSRuntime.InvokeAsync<bool>("confirm", "Do you want to Export?");
            if (confirmed)
            {
                var result = await HttpClient.DownloadContractorAllQuarterReport(SystemState.ContractId);
                // A failed response is dropped with no message to the user.
                if (result.IsSuccessStatusCode)
                {
                    var fileData = await result.Content.ReadAsByteArrayAsync();
                    // With no contract chosen, AgencyName is empty and the name becomes
                    // "_Report.xlsx".
                    var fileName = $"{SystemState.AgencyName}_Report.xlsx";
                    // The bytes go to the page's saveAsFile script function as a Base64 string,
                    // along with the file name.
                    await JSRuntime.InvokeAsync<object>(
                        "saveAsFile",
                        fileName,
                        Convert.ToBase64String(fileData));
                }
            }
        }
        public void Dispose()
        {
        }
    }
}
