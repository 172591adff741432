/*
 * Lists the import contracts of the working year for admins and contractors, and imports them on
 * request. Import posts for the year and shows the response body as a success alert or, prefixed
 * with the reason phrase, as a warning. It then reloads the list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Services.States;
using RRAS.Web.Client.Shared.Utility;
using RRAS.Web.Shared.Models;

namespace RRAS.Web.Client.Pages
{
    [Authorize(Roles = "User.Admin,User.Contractor")]
    [Route("/importcontracts")]
    public partial class ImportContracts
    {
        [Inject] private RRASClient HttpClient { get; set; }
        [Inject] private SystemState SystemState { get; set; }
        private List<ContractView> Contracts { get; set; }
        private Alert Alert { get; set; }
        protected override async Task OnInitializedAsync()
        {
            Contracts = await HttpClient.GetImportContracts(SystemState.WorkingYear);
            await base.OnInitializedAsync();
        }
        private async Task Import()
        {
            var response = await HttpClient.ImportContracts(SystemState.WorkingYear);
            var message = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                // Alert?. skips the message while the Alert reference is still null.
                Alert?.Display(message, "success");
            }
            else
            {
                Alert?.Display($"{response.ReasonPhrase}: {message}", "warning");
            }
            // Reloaded after success and failure alike, so the list comes from the latest request.
            Contracts = await HttpClient.GetImportContracts(SystemState.WorkingYear);
        }
    }
}
