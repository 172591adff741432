/*
 * Loads users and agency pairs at start and drives the user table, an edit modal working on a copy
 * of a user, and update and deactivate calls through the injected client. After either server call
 * the list is fetched again and re-rendered, and a failed response shows as a warning.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Shared.Utility;
using RRAS.Web.Shared.Models;
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace RRAS.Web.Client.Shared.Users
{
    [Authorize(Roles = "User.Admin,User.Contractor")]
    public partial class ManageUsers
    {
        private List<UserView> Users { get; set; } = new List<UserView>();

        private Boolean ShowEditModal = false;

        /// <summary>
        /// Edits go into the value returned by Copy, not the listed item, so closing the modal
        /// leaves the row as loaded.
        /// </summary>
        private UserView objEditUser = new UserView();

        [Inject]
        private RRASClient HttpClient { get; set; }

        List<KeyValuePair<string, string>> _vendors = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// May be null, so each display call uses ?. and is skipped in that case.
        /// </summary>
        private Alert? Alert { get; set; }
        protected override async Task OnInitializedAsync()
        {
            await UpdateUsers();

            //GET Vendors
            _vendors = await HttpClient.GetAgencies();

            await base.OnInitializedAsync();
        }

        public string rowClass(UserView user)
        {
            var rowClass = "";
            // Only the exact text "Inactive" gets the table-active class; any other status,
            // including null, yields an empty string.
            if (user.Status == "Inactive")
            {
                rowClass = "table-active";
            }
            return rowClass;
        }

        public async Task UpdateUsers()
        {
            Users = await HttpClient.GetUsers();
            StateHasChanged();
        }

        private void EditUser(UserView user)
        {
            objEditUser = user.Copy();
            ShowEditModal = true;
        }

        private async void DeactivateUser(UserView user)
        {
            var response = await HttpClient.DeactivateUser(user);
            if(response.IsSuccessStatusCode == false)
            {
                // The message joins the reason phrase and the response body, which is read by
                // blocking on Result.
                this.Alert?.Display(response.ReasonPhrase + ": " + response.Content.ReadAsStringAsync().Result, "warning");
            }
            await UpdateUsers();
        }

        private async void OnSubmit()
        {
            // The modal closes before the request, so it stays closed whether the update succeeds
            // or fails.
            ShowEditModal = false;
            var response = await HttpClient.UpdateUser(objEditUser);
            if (response.IsSuccessStatusCode)
            {
                this.Alert?.Display("User successfully updated", "success");
            }
            else
            {
                this.Alert?.Display(response.ReasonPhrase + ": " + response.Content.ReadAsStringAsync().Result, "warning");
            }
            await UpdateUsers();
        }

        private void OnClose()
        {
            ShowEditModal = false;
        }
    }
}
