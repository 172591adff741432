using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using RRAS.Web.Shared.Models;
using Xunit;

namespace RRAS.Web.Client.Tests
{
    public class QuarterReportDataTests
    {
        /// <summary>
        /// Validates as the reporting form does: an EditContext with the DataAnnotations validator.
        /// </summary>
        private static IEnumerable<string> Messages(QuarterReportData data)
        {
            var context = new EditContext(data);
            // The validator needs a service provider, so an empty one is passed.
            context.EnableDataAnnotationsValidation(new ServiceCollection().BuildServiceProvider());
            context.Validate();
            return context.GetValidationMessages();
        }

        [Fact]
        public void NegativeCountMalformedPhoneAndLetteredExtensionAreInvalid()
        {
            // Each case sets one bad field and expects exactly one message, so fields left null
            // must not add messages.
            Assert.Equal(new[] { "This response must be a whole number of 0 or more" }, Messages(new QuarterReportData { Infants = -1 }));
            Assert.Equal(new[] { "Phone must be in the format xxx-xxx-xxxx" }, Messages(new QuarterReportData { ContactPhone = "9165550100" }));
            Assert.Equal(new[] { "Extension must be digits only" }, Messages(new QuarterReportData { CertifyingPersonPhoneExtension = "x12" }));
        }

        [Fact]
        public void PartlyFilledReportIsValid()
        {
            // Counts left null and an uncertified report are still valid, so a report can be saved
            // part-filled.
            Assert.Empty(Messages(new QuarterReportData { ContractId = 1, Quarter = 2, Infants = 0, CertifyingPersonPhone = "916-555-0100", CertifiedYN = "N" }));
        }
    }
}
