namespace RRAS.Web.Client.Shared.Utility
{
    /// <summary>
    /// A dismissible message; the type ("success", "warning") picks its style.
    /// </summary>
    public partial class Alert
    {
        private string? Message { get; set; }
        private string? Type { get; set; }

        public void Display(string message, string type)
        {
            Message = message;
            Type = type;
            // Callers show messages after awaited requests, outside this component's own events.
            InvokeAsync(StateHasChanged);
        }

        private void Dismiss()
        {
            Message = null;
        }
    }
}
