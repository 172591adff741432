/*
 * Selector panel that writes the contract, year and quarter chosen in its markup into SystemState.
 * When SystemState reports a year change, it reloads the contract list for the user's role and
 * selects the first contract. Contract changes only trigger a re-render. Both subscriptions are
 * made in OnInitializedAsync and removed in Dispose.
 */
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Services.States;
using RRAS.Web.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;

namespace RRAS.Web.Client.Shared.Dashboard
{
    [Authorize(Roles = "User.Admin,User.Contractor")]
    public partial class SystemPanel : ComponentBase, IDisposable
    {

        [Inject]
        private RRASClient HttpClient { get; set; }
        [Inject]
        public SystemState SystemState { get; set; }
        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }

        protected override async Task OnInitializedAsync()
        {
            SystemState.OnContractChange += StateHasChanged;
            SystemState.OnYearChange += YearHasChanged;

            await base.OnInitializedAsync();
        }
        /// <summary>
        /// async void lets this match the event's handler shape, but SystemState cannot await it,
        /// and an exception thrown after the first await is not returned to the raiser.
        /// </summary>
        protected async void YearHasChanged()
        {
            SystemState.Contracts = await GetContractsAsync();
            ContractView newcontract;
            if (SystemState.Contracts.Count != 0)
            {
                newcontract = SystemState.Contracts.First();      
            }
            else
            {
                // With an empty list, a placeholder with ContractId 0 is added so the selector
                // still shows one entry and a current contract exists.
                newcontract = new ContractView() { ContractId = 0, ContractNumber = "----", AgencyName = "No Contracts Available"};
                SystemState.Contracts.Add(newcontract);
            }
            SystemState.ContractChanged(newcontract);
            StateHasChanged();
        }
        private async Task<List<ContractView>> GetContractsAsync()
        {
     
            // The cascading value is null when no authentication state is supplied above this
            // component. Then, or when there is no user, the current list is returned unchanged.
            if (authenticationState != null)
            {
                AuthenticationState authState = await authenticationState;
                ClaimsPrincipal user = authState?.User;
                if (user != null)
                {
                    // Admins load every contract for the working year; any other signed-in user
                    // gets the vendor list.
                    if (user.IsInRole("User.Admin"))
                    {
                        return await HttpClient.GetAllContracts(SystemState.WorkingYear);
                    }
                    else
                    {
                        return await HttpClient.GetVendorContracts(SystemState.WorkingYear);
                    }
                }
            }
       
            return SystemState.Contracts;
        }
        private async Task ContractNumberChanged(ChangeEventArgs e)
        {
            if (e.Value != null)
            {
                // The select value is the contract id as a string, for example "0" for the
                // placeholder. int.Parse throws on non-numeric text, and Single throws if no
                // contract, or more than one, has that id.
                var contract = SystemState.Contracts.Single(c => c.ContractId == int.Parse((string)e.Value));
                SystemState.ContractChanged(contract);
            }
        }

        private async Task FiscalYearChanged(ChangeEventArgs e)
        {
            if (e.Value != null)
            {
                // The cast assumes the select sends a string; any other value type throws
                // InvalidCastException.
                SystemState.WorkingYear = (string)e.Value;
            }
        }

        private async Task QuarterChanged(ChangeEventArgs e)
        {
            if (e.Value != null)
            {
                // For example, "3" becomes quarter 3; text that is not an integer makes int.Parse
                // throw.
                SystemState.Quarter = int.Parse((string)e.Value);
            }
        }

        public void Dispose()
        {
            // Both handlers must be removed; otherwise a year change would still run
            // YearHasChanged on a disposed panel and reload contracts.
            SystemState.OnContractChange -= StateHasChanged;
            SystemState.OnYearChange -= YearHasChanged;
       
        }

    }
}
