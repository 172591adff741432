/*
 * Defines one quarter's report record: contract id, quarter number, county number, twenty-two
 * nullable counts, a certifying date, and the certifying person's and contact's names, titles,
 * phones and extensions. All checking is declared with data annotations: each count must be 0 or
 * more when set, and both phones and both extensions must match fixed patterns. The private
 * constants give every annotated field of a kind the same pattern and the same error text, so a
 * change to one constant reaches all of them.
 */
using System.ComponentModel.DataAnnotations;

namespace RRAS.Web.Shared.Models
{
    /// <summary>
    /// One contract's report for one quarter. No field is required, because the form autosaves a
    /// partly filled report on every blur.
    /// </summary>
    public class QuarterReportData
    {
        /// <summary>
        /// Used by all twenty-two Range attributes, so editing it changes the message of every
        /// count at once.
        /// </summary>
        private const string CountMessage = "This response must be a whole number of 0 or more";
        private const string PhoneMessage = "Phone must be in the format xxx-xxx-xxxx";
        private const string ExtensionMessage = "Extension must be digits only";
        /// <summary>
        /// Anchored at both ends: "555-123-4567" matches, while "5551234567", "(555) 123-4567" or a
        /// value with a trailing space does not.
        /// </summary>
        private const string PhonePattern = @"^\d{3}-\d{3}-\d{4}$";
        /// <summary>
        /// Digits only, at least one: "12" matches, while "x12" and "12 " do not.
        /// </summary>
        private const string ExtensionPattern = @"^\d+$";

        public int ContractId { get; set; }
        public int Quarter { get; set; }
        /// <summary>
        /// Unlike the counts below, it has no Range attribute, so a negative value passes
        /// validation.
        /// </summary>
        public int? ServiceCountyNumber { get; set; }
        /// <summary>
        /// RangeAttribute treats null as valid, so a blank count passes and only a set value below
        /// 0, such as -1, fails.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? ChildCareReferralRequests { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? ChildCareInfoRequests { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? Infants { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? PreSchool { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? SchoolAge { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? FullTime { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? PartTime { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? Before_AfterSchool { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? SummerSchool { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? OtherChildCare { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? Employed { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? Lookingforwork { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? Inschool_training { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? OtherParentalNeeds { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? CPS { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? Alternativecare { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? MildlyillChild { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? Enrichment { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? NumberofLicensedChildCareCenters { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? NumberofLicensedFamilyChildCareHomes { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? NumberofLicenseExemptChildCareCenters { get; set; }
        [Range(0, int.MaxValue, ErrorMessage = CountMessage)]
        public int? NumberofLicenseExemptProviders { get; set; }
        /// <summary>
        /// No attribute restricts this string, so any value passes validation.
        /// </summary>
        public string CertifiedYN { get; set; }
        public string CertifyingPersonFirstName { get; set; }
        public string CertifyingPersonLastName { get; set; }
        public string CertifyingPersonTitle { get; set; }
        /// <summary>
        /// RegularExpressionAttribute accepts null and empty strings, so a blank phone passes,
        /// while a partial one such as "555-123" fails.
        /// </summary>
        [RegularExpression(PhonePattern, ErrorMessage = PhoneMessage)]
        public string CertifyingPersonPhone { get; set; }
        [RegularExpression(ExtensionPattern, ErrorMessage = ExtensionMessage)]
        public string CertifyingPersonPhoneExtension { get; set; }
        public DateTime? CertifyingDate { get; set; }
        public string ContactFirstName { get; set; }
        public string ContactLastName { get; set; }
        public string ContactTitle { get; set; }
        [RegularExpression(PhonePattern, ErrorMessage = PhoneMessage)]
        public string ContactPhone { get; set; }
        [RegularExpression(ExtensionPattern, ErrorMessage = ExtensionMessage)]
        public string ContactPhoneExtension { get; set; }
    }
}
