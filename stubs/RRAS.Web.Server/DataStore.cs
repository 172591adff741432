// Stand-in data of the RRAS web API server: read from the JSON data file at start and kept in
// memory while the server runs, so a restart starts over.
using System.Text.Json;
using RRAS.Web.Shared.Models;

namespace RRAS.Web.Server
{
    public class StoredContract : ContractView
    {
        public string FiscalYear { get; set; }
        public string VendorNumber { get; set; }
    }

    public class StoredUser : UserView
    {
        public string Role { get; set; }
    }

    public class QuarterDefinition : QuarterDefinitionView
    {
        public string FiscalYear { get; set; }
        public int Quarter { get; set; }
    }

    public class DataStore
    {
        public string ActiveYear { get; set; }
        public List<KeyValuePair<string, string>> Years { get; set; }
        public List<KeyValuePair<string, string>> Quarters { get; set; }
        public List<QuarterDefinition> QuarterDefinitions { get; set; }
        public List<CountyView> Counties { get; set; }
        public List<KeyValuePair<string, string>> Agencies { get; set; }
        public List<StoredContract> Contracts { get; set; }
        public List<StoredContract> ImportContracts { get; set; }
        public List<QuarterReportData> Reports { get; set; }
        public List<StoredUser> Users { get; set; }
        public List<UserView> Registrations { get; set; }

        public static DataStore Load(string path)
        {
            return JsonSerializer.Deserialize<DataStore>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web) { ReadCommentHandling = JsonCommentHandling.Skip });
        }
    }
}
