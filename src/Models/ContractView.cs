/*
 * Pairs a contract's numeric id with its contract number and agency name.
 */
namespace RRAS.Web.Shared.Models
{
    public class ContractView
    {
        public int ContractId { get; set; }
        public string ContractNumber { get; set; }
        public string AgencyName { get; set; }
    }
}
