/*
 * A smaller client on its own HttpClient, offering only the agency list and registration, and
 * leaving that client's default headers untouched.
 */
using RRAS.Web.Shared.Models;
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace RRAS.Web.Client.Services
{
    public class RRASPublicClient
    {
        private readonly HttpClient Http;
        public RRASPublicClient(HttpClient http)
        {
            Http = http;
        }

        public async Task<List<KeyValuePair<string, string>>> GetAgencies()
        {
          
            return await Http.GetFromJsonAsync<List<KeyValuePair<string, string>>>("Users/GetAgencies");

        }

        /// <summary>
        /// Unlike RRASClient.RegisterUser, this returns the response without checking its status.
        /// </summary>
        public async Task<HttpResponseMessage> RegisterUser(UserView userInfo)
        {
            return await Http.PostAsJsonAsync("Users/RegisterUser", userInfo);
        }

        
    }
}
