using Microsoft.AspNetCore.Components;
using RRAS.Web.Shared.Models;

namespace RRAS.Web.Client.Shared.Users
{
    /// <summary>
    /// While Show, a dialog that edits the given user in place; Save raises Submit, Cancel raises
    /// Close.
    /// </summary>
    public partial class EditUser
    {
        [Parameter]
        public bool Show { get; set; }
        [Parameter]
        public UserView User { get; set; }
        [Parameter]
        public List<KeyValuePair<string, string>> Vendors { get; set; } = new List<KeyValuePair<string, string>>();
        [Parameter]
        public EventCallback Close { get; set; }
        [Parameter]
        public EventCallback Submit { get; set; }
    }
}
