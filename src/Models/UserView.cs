/*
 * Holds a user's profile, vendor number and status, and can copy itself.
 */
namespace RRAS.Web.Shared.Models
{
    public class UserView
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Title { get; set; }
        public string VendorNumber { get; set; }
        /// <summary>
        /// "Active" or "Inactive".
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// A shallow copy; since every property is a string, setting the copy's properties leaves
        /// the original as it was.
        /// </summary>
        public UserView Copy()
        {
            return (UserView)MemberwiseClone();
        }
    }
}
