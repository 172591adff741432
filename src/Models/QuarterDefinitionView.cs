/*
 * Holds a quarter's end date and its separate cut-off date.
 */
namespace RRAS.Web.Shared.Models
{
    public class QuarterDefinitionView
    {
        public DateTime EndDate { get; set; }
        public DateTime CutOffDate { get; set; }
    }
}
