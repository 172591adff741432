/*
 * Wraps one injected HttpClient with an async method per server endpoint, building each relative
 * URL from a fiscal year, contract id, quarter or user id. Read methods deserialize JSON through
 * GetFromJsonAsync, which throws on a non-success status. Write and download methods hand back the
 * raw HttpResponseMessage, so the caller checks the status itself. RegisterUser is the one write
 * that throws instead. The only state is the HttpClient, whose default headers the constructor
 * changes once.
 */
using RRAS.Web.Shared.Models;
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace RRAS.Web.Client.Services
{
    public class RRASClient
    {
        private readonly HttpClient _http;
        public RRASClient(HttpClient http)
        {
            _http = http;
            // This changes the passed-in HttpClient itself, so every later request through that
            // instance asks caches for a fresh response, including requests from other holders of
            // the same instance.
            _http.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue
            {
                NoCache = true
            };
        }

        /// <summary>
        /// fiscalYear is interpolated into the path without escaping, so it must be a single path
        /// segment; a value containing '/' would change the route. The same holds for every
        /// fiscalYear below.
        /// </summary>
        public async Task<List<ContractView>> GetAllContracts(string fiscalYear)
        {
            return await _http.GetFromJsonAsync<List<ContractView>>($"Admin/GetAllContracts/{fiscalYear}");
        }

        public async Task<List<KeyValuePair<string, string>>> GetQuarters()
        {
            return await _http.GetFromJsonAsync<List<KeyValuePair<string, string>>>("System/GetQuarters");
        }

        public async Task<List<KeyValuePair<string, string>>> GetYears()
        {
            return await _http.GetFromJsonAsync<List<KeyValuePair<string, string>>>("System/GetYears");
        }
        public async Task<List<KeyValuePair<string, string>>> GetAgencies()
        {
            return await _http.GetFromJsonAsync<List<KeyValuePair<string, string>>>("Users/GetAgencies");
        }

        /// <summary>
        /// GetStringAsync returns the body text as sent, with no JSON parsing, and throws on a
        /// non-success status.
        /// </summary>
        public async Task<string> GetActiveFiscalYear()
        {
            return await _http.GetStringAsync("System/GetActiveFiscalYear");
        }

        /// <summary>
        /// The PUT has no body; the year travels only in the path. The response is returned
        /// unchecked, so the caller decides what a failure means.
        /// </summary>
        public async Task<HttpResponseMessage> SetActiveFiscalYear(string fiscalYear)
        {
            return await _http.PutAsync($"Admin/SetDefaultYear/{fiscalYear}", null);
        }

        public async Task<List<ContractView>> GetVendorContracts(string fiscalYear)
        {
            return await _http.GetFromJsonAsync<List<ContractView>>($"Contractor/GetContracts/{fiscalYear}");
        }

        public async Task<List<AgencyStatus>> GetAgencyStatusReport(string fiscalYear)
        {
            return await _http.GetFromJsonAsync<List<AgencyStatus>>($"Admin/GetAgencyStatusReport/{fiscalYear}");
        }

        /// <summary>
        /// Returns the raw response rather than deserializing it, so the caller can read the file
        /// bytes from the content. An error status does not throw here.
        /// </summary>
        public async Task<HttpResponseMessage> DownloadStatusReport(string fiscalYear)
        {
            return await _http.GetAsync($"Admin/DownloadAgencyStatusReport/{fiscalYear}");
        }

        public async Task<HttpResponseMessage> DownloadDataReport()
        {
            return await _http.GetAsync($"Admin/DownloadDataReport");
        }

        public async Task <AllQuarterReport> GetAgencyTotalsAllQuartersReport(string fiscalYear)
        {
            return await _http.GetFromJsonAsync<AllQuarterReport>($"Admin/GetAgencyTotalsAllQuartersReport/{fiscalYear}");
        }

        public async Task<AllQuarterReport> GetContractAllQuartersReport(int agencyContractId)
        {
            return await _http.GetFromJsonAsync<AllQuarterReport>($"Contractor/GetContractAllQuartersReport/{agencyContractId}");
        }

        public async Task<QuarterReportData> GetContractQuarterReportData(int agencyContractId, int quarter)
        {
            return await _http.GetFromJsonAsync<QuarterReportData>($"Contractor/GetContractQuarterReportData/{agencyContractId}/{quarter}");
        }

        public async Task<List<UserView>> GetRegistrations()
        {
            return await _http.GetFromJsonAsync<List<UserView>>($"Users/GetRegistrations");
        }


        public async Task<List<UserView>> GetUsers()
        {
            return await _http.GetFromJsonAsync<List<UserView>>($"Users");
        }

        /// <summary>
        /// The body is deserialized as a list even for a single id, so the caller picks the entry
        /// it needs.
        /// </summary>
        public async Task<List<UserView>> GetUser(string id)
        {
            return await _http.GetFromJsonAsync<List<UserView>>($"Users/{id}");
        }

        public async Task RegisterUser(UserView userInfo)
        {
            // A refused registration throws, so the caller does not take it for a success.
            (await _http.PostAsJsonAsync("Users/RegisterUser", userInfo)).EnsureSuccessStatusCode();
            

        }

        public async  Task<HttpResponseMessage> ApproveRegistration(UserView userInfo){
            return await _http.PostAsJsonAsync("Users/ApproveRegistration", userInfo);
        }

        public async Task<HttpResponseMessage> DenyRegistration(UserView userInfo)
        {
            return await _http.PostAsJsonAsync("Users/DenyRegistration", userInfo);
        }

        public async Task<HttpResponseMessage> UpdateUser(UserView userInfo)
        {
            return await _http.PutAsJsonAsync("Users/UpdateUser", userInfo);
        }

        /// <summary>
        /// Only userInfo.Id is sent, in the path; the other fields are not used, and a null
        /// userInfo throws before any request is made.
        /// </summary>
        public async Task<HttpResponseMessage> DeactivateUser(UserView userInfo)
        {
            return await _http.DeleteAsync($"Users/DeactivateUser/{userInfo.Id}");
        }

        public async Task<List<ContractView>> GetImportContracts(string fiscalYear)
        {
            return await _http.GetFromJsonAsync<List<ContractView>>($"Admin/GetImportContracts/{fiscalYear}");
        }

        public async Task<HttpResponseMessage> ImportContracts(string fiscalYear)
        {
            // The POST carries no body; the server works from the fiscal year in the path alone.
            return await _http.PostAsync($"Admin/Import/{fiscalYear}", null);
        }

        /// <summary>
        /// The same POST serves both insert and update, so the server decides which one applies
        /// from the posted data.
        /// </summary>
        public async Task<HttpResponseMessage> AddOrUpdateQuarterReportData(QuarterReportData QuarterData)
        {


            return await _http.PostAsJsonAsync($"Contractor/AddOrUpdateQuarterReportData", QuarterData);

        }

        public async Task<QuarterDefinitionView> GetQuarterDefinitionByQuarterNumber(string fiscalYear, int quarter)
        {
            // quarter is an int here, so it always forms a numeric path segment, for example
            // ".../2024/3".
            return await _http.GetFromJsonAsync<QuarterDefinitionView>($"System/GetQuarterDefinitionByQuarterNumber/{fiscalYear}/{quarter}");
        }
        public async Task<List<CountyView>> GetCounties()
        {
            return await _http.GetFromJsonAsync<List<CountyView>>($"System/GetCounties");
        }
        /// <summary>
        /// Like the other download methods, this returns the unchecked response so the caller can
        /// save its content as a file.
        /// </summary>
        public async Task<HttpResponseMessage> DownloadContractorAllQuarterReport(int agencyContractId)
        {
            return await _http.GetAsync($"Contractor/DownloadContractAllQuartersReport/{agencyContractId}");
        }

        public async Task<HttpResponseMessage> DownloadContractReport(int agencyContractId, int quarter)
        {
            return await _http.GetAsync($"Contractor/DownloadContractReport/{agencyContractId}/{quarter}");
        }
    }


}
