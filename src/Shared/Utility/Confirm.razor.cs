/*
 * Display fills the dialog's texts, sets Show and asks for a render; the user's choice goes back
 * to the parent through OnConfirmationChange.
 */
using Microsoft.AspNetCore.Components;

namespace RRAS.Web.Client.Shared.Utility
{
    /// <summary>
    /// A dialog with two buttons; either one hides it and raises ConfirmationChanged, true for ok.
    /// </summary>
    public partial class Confirm
    {
        [Parameter]
        public EventCallback<bool> ConfirmationChanged { get; set; }
        private bool Show { get; set; }
        private string Message { get; set; }
        private string Title { get; set; }
        private string OkText { get; set; }
        private string CancelText { get; set; }

        public void Display(string message, string title, string okText, string cancelText)
        {
            Message = message;
            Title = title;
            OkText = okText;
            CancelText = cancelText;
            Show = true;
            // InvokeAsync runs the render request on the renderer's context, since Display is
            // called from outside this component's own events.
            InvokeAsync(StateHasChanged);
        }

        private async Task OnConfirmationChange(bool value)
        {
            // Set before awaiting, so a handler that calls Display again leaves the dialog open.
            Show = false;
            await ConfirmationChanged.InvokeAsync(value);
        }
    }
}
