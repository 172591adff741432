/*
 * Admin dashboard panel that re-renders when SystemState reports a year change. It also saves the
 * working year as the server's active year and downloads the data report as a browser file. The
 * year-change subscription made in OnInitializedAsync is removed again in Dispose.
 */
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Services.States;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace RRAS.Web.Client.Shared.Dashboard
{
    [Authorize(Roles = "User.Admin,User.Contractor")]
    public partial class AdminPanel : ComponentBase, IDisposable
    {
        [Inject]
        private RRASClient HttpClient { get; set; }
        [Inject]
        public SystemState SystemState { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        protected override async Task OnInitializedAsync()
        {
            SystemState.OnYearChange += StateHasChanged;

            await base.OnInitializedAsync();
        }
        /// <summary>
        /// Keeps the two years matched to the server. On success ActiveYear takes WorkingYear; on
        /// failure WorkingYear falls back. For example, with Active "2023" and Working "2024", a
        /// failed PUT sets Working back to "2023".
        /// </summary>
        private async Task DefaultYearSet()
        {
            var response = await HttpClient.SetActiveFiscalYear(SystemState.WorkingYear);
            if (response.IsSuccessStatusCode)
            {
                SystemState.ActiveYear = SystemState.WorkingYear;
            }
            else
            {
                SystemState.WorkingYear = SystemState.ActiveYear;
            }

        }

        private async Task DownloadData()
        {
            // The browser's confirm dialog returns false when the user cancels, and then no
            // request is sent.
            bool confirmed = await JSRuntime.InvokeAsync<bool>("confirm", "Do you want to Download the All Data Report?");

            if (confirmed)
            {
                var response = await HttpClient.DownloadDataReport();
                if (response.IsSuccessStatusCode)
                {
                    var fileData = await response.Content.ReadAsByteArrayAsync();
                    var filename = "DataReport.xlsx";
                    // The bytes are Base64-encoded so they cross JS interop as a string for the
                    // page's saveAsFile function. A non-success response ends here with no
                    // message.
                    await JSRuntime.InvokeAsync<object>("saveAsFile", filename, Convert.ToBase64String(fileData));
                }
            }
        }
        public void Dispose()
        {
            // Removing the handler stops a disposed panel from being asked to re-render on later
            // year changes.
            SystemState.OnYearChange -= StateHasChanged;
        }

    }
}
