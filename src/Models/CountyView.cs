namespace RRAS.Web.Shared.Models
{
    public class CountyView
    {
        /// <summary>
        /// Digits only; the reporting form parses it as the county number.
        /// </summary>
        public string CountyCode { get; set; }
        public string CountyName { get; set; }
    }
}
