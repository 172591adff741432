/*
 * Carries one contract's number and agency name with a status string for each of the four
 * quarters.
 */
namespace RRAS.Web.Shared.Models
{
    public class AgencyStatus
    {
        public string ContractNumber { get; set; }
        public string AgencyName { get; set; }
        public string Quarter1Status { get; set; }
        public string Quarter2Status { get; set; }
        public string Quarter3Status { get; set; }
        public string Quarter4Status { get; set; }
    }
}
