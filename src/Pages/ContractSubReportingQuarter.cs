/*
 * Shows and saves one contract's quarterly report as a hand-built Blazor form. On initialization
 * it loads the county list and the report data for the contract and quarter held in SystemState.
 * It wraps that data in an EditContext and decides whether inputs are locked, from the user's
 * administrator status or the reporting window. Every input autosaves on blur through
 * OnSubmit(true), while the submit button calls OnSubmit(false). When the report is certified, an
 * explicit submit first opens a confirmation dialog, and only its Submit answer leads to SaveData
 * and a success dialog that can navigate to the dashboard. BoolCertifiedYN mirrors
 * QuarterData.CertifiedYN as "Y"/"N" and sets the save button text, and a separate Download button
 * exports the report through JS interop.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using RRAS.Web.Shared.Models;
using RRAS.Web.Client.Services.States;
using RRAS.Web.Client.Services;
using RRAS.Web.Client.Shared.Utility;
using System.Net.Http;
using System.Threading.Tasks;

namespace RRAS.Web.Client.Pages
{
    /// <summary>
    /// Only users in one of these two roles can reach the page, and the Route attribute serves it
    /// at /reportingquarter even though this class has no markup file.
    /// </summary>
    [Authorize(Roles = "User.Admin,User.Contractor")]
    [Route("/reportingquarter")]
    public class ContractSubReportingQuarter : ComponentBase
    {
        /// <summary>
        /// All server calls go through this injected RRASClient; the property name does not match
        /// its type.
        /// </summary>
        [Inject] private RRASClient HttpClient { get; set; }
        /// <summary>
        /// SystemState supplies the contract id, quarter, working year, agency name and contract
        /// number that every load, save and download uses, so it must already be filled in before
        /// this page opens.
        /// </summary>
        [Inject] private SystemState SystemState { get; set; }
        [Inject] private IAuthorizationService AuthorizationService { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// LockOrUnlockForm awaits this cascaded task to get the current user for the administrator
        /// check.
        /// </summary>
        [CascadingParameter] private Task<AuthenticationState> AuthenticationState { get; set; }
        /// <summary>
        /// This is the model being edited. It stays null until OnInitializedAsync loads it, and
        /// every input binds straight to its properties.
        /// </summary>
        private QuarterReportData QuarterData { get; set; }
        /// <summary>
        /// It is built over QuarterData once the data arrives. BuildRenderTree renders no form
        /// while it is null, and OnSubmit validates through it.
        /// </summary>
        private EditContext EditContext { get; set; }
        /// <summary>
        /// Checkbox state for certification. ChangeCertifiedState keeps it in step with
        /// QuarterData.CertifiedYN, where true means "Y" and false means "N".
        /// </summary>
        public bool BoolCertifiedYN { get; set; }
        /// <summary>
        /// ChangeSaveButtonText sets it. The submit button shows "Save and Submit" when certified
        /// and "Save" otherwise.
        /// </summary>
        public string SaveBtnTxt { get; set; }
        /// <summary>
        /// Text and CSS class of the status line under the form. SaveData and OnSubmit set them,
        /// and they only appear once ShowValidationWarning is true.
        /// </summary>
        public string SaveMessageTxt { get; set; }
        public string SaveMessageClass { get; set; }
        /// <summary>
        /// Component references are captured during rendering, so they are null before the first
        /// render completes, which is why every call on them uses ?.
        /// </summary>
        private Confirm Confirm { get; set; }
        private Confirm SuccessDialog { get; set; }
        private Alert Alert { get; set; }
        /// <summary>
        /// LockOrUnlockForm sets this flag. It disables every input, total box and the submit
        /// button, but not the Download button.
        /// </summary>
        private bool IsDisabled { get; set; }
        /// <summary>
        /// True only while a direct save (not a confirmed submission) is in progress; it shows the
        /// spinner next to the submit button.
        /// </summary>
        private bool ShowSpinner { get; set; }
        /// <summary>
        /// OnSubmit sets it true on the first submit or autosave attempt and nothing shown resets
        /// it, so the status line stays visible from then on.
        /// </summary>
        private bool ShowValidationWarning { get; set; }
        /// <summary>
        /// Starts as an empty list so the county options loop has something to enumerate, and is
        /// replaced with the server list first thing in OnInitializedAsync.
        /// </summary>
        private List<CountyView> _counties = new List<CountyView>();

        /// <summary>
        /// Asks for confirmation with the browser's confirm dialog, downloads the report for the
        /// current contract and quarter, and hands it to the page's saveAsFile function as base64.
        /// A declined prompt or a non-success response ends the method with no message.
        /// </summary>
        private async Task DownloadReport()
        {
            var confirmed = await JSRuntime.InvokeAsync<bool>("confirm", "Do you want to Export?");
            if (confirmed)
            {
                var httpResponse = await HttpClient.DownloadContractReport(SystemState.ContractId, SystemState.Quarter);

                if (httpResponse.IsSuccessStatusCode)
                {
                    var fileData = await httpResponse.Content.ReadAsByteArrayAsync();
                    // The file name joins agency name and quarter, so agency A and quarter 2 give
                    // "A_2_Report.xlsx".
                    string fileName = $"{SystemState.AgencyName}_{SystemState.Quarter}_Report.xlsx";
                    await JSRuntime.InvokeAsync<object>("saveAsFile", fileName, Convert.ToBase64String(fileData));
                }
            }
        }

        /// <summary>
        /// Called after initialization and after every certification toggle, so the button label
        /// always follows BoolCertifiedYN.
        /// </summary>
        protected void ChangeSaveButtonText()
        {
            if (BoolCertifiedYN)
            {
                SaveBtnTxt = "Save and Submit";
            }
            else
            {
                SaveBtnTxt = "Save";
            }
        }

        /// <summary>
        /// This is the click handler of the div around the checkbox and its certification text, so
        /// clicking the text also toggles certification. It flips the flag, writes the matching
        /// "Y"/"N" into the model so the next save carries it, then refreshes the button label.
        /// </summary>
        protected void ChangeCertifiedState()
        {
            //Set the Boolean to its Opposite
            BoolCertifiedYN = !BoolCertifiedYN;

            //Set the String Value based on the Boolean
            if (BoolCertifiedYN)
            {
                QuarterData.CertifiedYN = "Y";

            }
            else
            {
                QuarterData.CertifiedYN = "N";
            }

            //Update the Button Text
            ChangeSaveButtonText();
        }

        /// <summary>
        /// Decides whether the form is editable. Users who pass the "Administrator" policy can
        /// always edit. Everyone else can edit only when the current time is strictly after the
        /// quarter's EndDate and no later than its CutOffDate. Outside that window the form locks
        /// and a warning alert is shown.
        /// </summary>
        protected async Task LockOrUnlockForm()
        {
            var authState = await AuthenticationState;
            var user = authState.User;

            // The quarter definition is looked up by SystemState.WorkingYear and Quarter, and its
            // EndDate and CutOffDate bound the editing window.
            QuarterDefinitionView QuarterDef = await HttpClient.GetQuarterDefinitionByQuarterNumber(SystemState.WorkingYear, SystemState.Quarter);

            // DateTime.Now is the local clock of whatever machine runs this component, and it is
            // compared directly with the server-supplied dates.
            DateTime curDate = DateTime.Now;

            // This checks an authorization policy named "Administrator", not the "User.Admin" role
            // listed on the class attribute.
            if ((await AuthorizationService.AuthorizeAsync(user, "Administrator")).Succeeded)
            {
                IsDisabled = false;
            }
            else if (curDate > QuarterDef.EndDate && curDate <= QuarterDef.CutOffDate)
            {
                IsDisabled = false;
            }
            else
            {
                IsDisabled = true;
                // During initialization the Alert reference may not be captured yet, in which case
                // ?. skips the warning and the form is simply disabled.
                Alert?.Display("The reporting window for this quarter will open on the first day following the end of each fiscal quarter.", "warning");
            }
        }

        /// <summary>
        /// The order matters. Counties and data load first, the EditContext is built over the
        /// loaded model, CertifiedYN is normalised, then locking and button text are computed from
        /// the final state.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _counties = await HttpClient.GetCounties();
            QuarterData = await HttpClient.GetContractQuarterReportData(SystemState.ContractId, SystemState.Quarter);

            // The EditContext must wrap this exact QuarterData instance. Inputs and validation
            // messages bind to its properties through their expressions.
            EditContext = new EditContext(QuarterData);

            // A null or empty CertifiedYN becomes "N" on the model, so a later save sends an
            // explicit "N" rather than nothing.
            if (String.IsNullOrEmpty(QuarterData.CertifiedYN))
            {
                BoolCertifiedYN = false;
                QuarterData.CertifiedYN = "N";
            }
            else
            {
                // The comparison ignores case, so "Y" or "y" means certified and any other
                // non-empty value, such as "N", means not certified.
                BoolCertifiedYN = (QuarterData.CertifiedYN.ToLower() == "y");
            }

            await LockOrUnlockForm();

            ChangeSaveButtonText();
        }

        /// <summary>
        /// The Confirm dialog calls this with true for its Submit button and false for Cancel. The
        /// success dialog is shown only when SaveData reports that the save succeeded.
        /// </summary>
        protected async Task ConfirmSubmissionEventHandler(bool submitConfirmed)
        {
            // The Confirm dialog's Cancel button passes false, which leaves the form as it was
            // without saving.
            if (submitConfirmed)
            {
                // The save passes false so SaveData also raises the success alert. No spinner is
                // shown on this path.
                if (await SaveData(false))
                {
                    // The dialog's answer goes to SuccessDialogEventHandler through the
                    // ConfirmationChanged callback wired in BuildRenderTree.
                    SuccessDialog?.Display("Your Report has been successfully submitted.", "Submission Information", "Go to Dashboard", "Close");
                }
            }
        }

        /// <summary>
        /// "Go to Dashboard" passes true and navigates to /index without a full page reload.
        /// "Close" passes false and leaves the user on the form.
        /// </summary>
        protected async Task SuccessDialogEventHandler(bool goToDashboard)
        {
            if (goToDashboard)
            {
                NavigationManager.NavigateTo("/index", forceLoad: false, false);
            }
        }

        /// <summary>
        /// Shared entry point for explicit submits (false) and blur autosaves (true). The whole
        /// model is validated first. An invalid form only sets an error message. A valid certified
        /// form on explicit submit opens the confirmation dialog and defers the save to
        /// ConfirmSubmissionEventHandler. Every other valid case saves immediately.
        /// </summary>
        private async Task OnSubmit(bool isAutosave)
        {
            // Validate checks every field through the DataAnnotationsValidator in the form, so an
            // invalid value anywhere blocks an autosave triggered from a different field.
            if (EditContext.Validate())
            {
                // Autosaves skip the confirmation even when certified, so leaving a field on a
                // certified form saves CertifiedYN "Y" directly.
                if (BoolCertifiedYN && isAutosave == false)
                {
                    Confirm?.Display("You are about to submit your quarterly RRAS report.", "Submission Information", "Submit", "Cancel");
                }
                else
                {
                    // The event callback re-renders when the handler first yields, so the spinner
                    // becomes visible while SaveData waits on the server and disappears after the
                    // final render.
                    ShowSpinner = true;
                    await SaveData(isAutosave);
                    ShowSpinner = false;
                }
            }
            else
            {
                SaveMessageTxt = "One or more fields have invalid responses.";
                SaveMessageClass = "text-danger";
            }

            // It is set on both valid and invalid paths so the status line appears after any
            // attempt. StateHasChanged then re-renders with the new messages.
            ShowValidationWarning = true;
            StateHasChanged();
        }

        /// <summary>
        /// Sends the whole QuarterData to the server and returns whether the response was
        /// successful. On success it shows an alert only for explicit saves and always sets the
        /// green status text. On failure it alerts with the reason phrase and response body and
        /// sets the red status text.
        /// </summary>
        private async Task<bool> SaveData(bool isAutosave)
        {
            var httpResponse = await HttpClient.AddOrUpdateQuarterReportData(QuarterData);

            if (httpResponse.IsSuccessStatusCode)
            {
                if (isAutosave == false)
                {
                    Alert?.Display("Updated Quarter Report", "success");
                }

                SaveMessageTxt = "Updated Quarter Report.";
                SaveMessageClass = "text-success";
            }
            else
            {
                // The response body is read with .Result inside the interpolation so the server's
                // text follows the reason phrase, as in "Bad Request: <body>".
                Alert?.Display($"{httpResponse.ReasonPhrase}: {httpResponse.Content.ReadAsStringAsync().Result}", "warning");
                SaveMessageTxt = "Quarter Report was not updated.";
                SaveMessageClass = "text-danger";
            }
            return httpResponse.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sequence numbers here are fixed per source position and let the renderer diff
        /// efficiently. They must stay unique within this method, and the helper calls open regions
        /// so their inner numbers can restart at zero.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "RRAS - Contract Submission - Reporting Quarter")));
            builder.CloseComponent();

            builder.AddMarkupContent(3, "<h5>Resource and Referrals Program Service</h5>\r\n");
            builder.AddMarkupContent(4, "<h6>Data Report</h6>\r\n\r\n");

            builder.OpenComponent<Alert>(5);
            // The captured reference is what LockOrUnlockForm and SaveData call through Alert.
            builder.AddComponentReferenceCapture(6, value => Alert = (Alert)value);
            builder.CloseComponent();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row mb-3");
            // Each info column gets its own region sequence, 9 through 12, so the helper's inner
            // sequences 0 to 3 do not collide between calls.
            AddInfoColumn(builder, 9, "Contract Number: ", SystemState.ContractNumber);
            AddInfoColumn(builder, 10, "Contracting Agency Name: ", SystemState.AgencyName);
            AddInfoColumn(builder, 11, "Fiscal Year: ", SystemState.WorkingYear);
            AddInfoColumn(builder, 12, "Quarter: ", SystemState.Quarter);
            builder.CloseElement();

            builder.OpenComponent<Confirm>(13);
            // The first Confirm asks for submission confirmation and the second is the success
            // dialog. Each routes its bool answer to a different handler.
            builder.AddAttribute(14, "ConfirmationChanged", EventCallback.Factory.Create<bool>(this, ConfirmSubmissionEventHandler));
            builder.AddComponentReferenceCapture(15, value => Confirm = (Confirm)value);
            builder.CloseComponent();

            builder.OpenComponent<Confirm>(16);
            builder.AddAttribute(17, "ConfirmationChanged", EventCallback.Factory.Create<bool>(this, SuccessDialogEventHandler));
            builder.AddComponentReferenceCapture(18, value => SuccessDialog = (Confirm)value);
            builder.CloseComponent();

            builder.OpenElement(19, "span");
            builder.AddAttribute(20, "class", "d-md-flex justify-content-md-end pull-right");
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "class", "btn btn-sm btn-primary me-md-2");
            // The Download button sits outside the EditForm, so it never submits the form and
            // IsDisabled does not affect it.
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadReport));
            builder.AddContent(24, "Download");
            builder.CloseElement();
            builder.CloseElement();

            // The first render happens while OnInitializedAsync still awaits the data, so the form
            // waits until EditContext has been built over the loaded QuarterData.
            if (EditContext != null)
            {
                builder.OpenComponent<EditForm>(25);
                builder.AddAttribute(26, "EditContext", EditContext);
                // With OnSubmit rather than OnValidSubmit, EditForm does not validate by itself,
                // so OnSubmit runs EditContext.Validate explicitly.
                builder.AddAttribute(27, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, () => OnSubmit(false)));
                // The EditContext argument of the child content is ignored, and BuildFormContent
                // reads QuarterData and the component's fields directly.
                builder.AddAttribute(28, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Builds the form body: the county select, the service and office number rows with
        /// computed totals, the certifier and contact details, the certification checkbox and date,
        /// the status line, and the submit button with an optional spinner.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // The validator goes first inside the form so the model's data annotation rules apply
            // when OnSubmit calls Validate.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "form-group row");
            AddLabel(builder, 3, "ServiceCountyNumber", "Service County:", "col-4");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-8");
            // The select is bound by hand. Value shows the current county number, the onchange
            // binder parses the chosen option into an int? on the model, and
            // SetUpdatesAttributeName tells the renderer that the binder updates the value
            // attribute.
            builder.OpenElement(6, "select");
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "id", "ServiceCountyNumber");
            builder.AddAttribute(9, "disabled", IsDisabled);
            builder.AddAttribute(10, "onblur", CreateAutosaveCallback());
            builder.AddAttribute(11, "value", BindConverter.FormatValue(QuarterData.ServiceCountyNumber));
            builder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, (int? value) => QuarterData.ServiceCountyNumber = value, QuarterData.ServiceCountyNumber));
            builder.SetUpdatesAttributeName("value");
            // This disabled option with an empty value is what the select shows while
            // ServiceCountyNumber is null, and it cannot be chosen again.
            builder.OpenElement(13, "option");
            builder.AddAttribute(14, "disabled");
            builder.AddAttribute(15, "selected");
            builder.AddAttribute(16, "value");
            builder.AddContent(17, " -- select an option -- ");
            builder.CloseElement();
            foreach (var county in _counties)
            {
                builder.OpenElement(18, "option");
                // County codes are parsed to int so the options match the integer
                // ServiceCountyNumber, so a code of "07" becomes option value 7. A code that is
                // not an integer makes int.Parse throw during rendering.
                builder.AddAttribute(19, "value", int.Parse(county.CountyCode));
                builder.AddContent(20, county.CountyName);
                builder.CloseElement();
            }
            builder.CloseElement();
            // The validation message for the county is rendered right after the select, inside the
            // same column.
            AddValidationMessage(builder, 21, () => QuarterData.ServiceCountyNumber);
            builder.CloseElement();
            builder.CloseElement();

            // Section 1 - Service Data
            builder.AddMarkupContent(30, "<h5><strong>Section 1 - Service Data</strong></h5>\r\n    <hr>\r\n");
            // Sequences jump to 30 so the row helpers below, each wrapped in its own region, get
            // distinct outer numbers.
            builder.AddMarkupContent(31, "<div class=\"mb-2\"><strong>Number of Requests for Referrals and Other Child Care Information</strong></div>\r\n");
            // Each number row receives the current value for display, a setter the input calls on
            // change, and an expression that names the field for EditContext tracking and its
            // validation message.
            AddNumberRow(builder, 32, "ChildCareReferralRequests", "A1. Requests for child care referrals:",
                QuarterData.ChildCareReferralRequests, value => QuarterData.ChildCareReferralRequests = value, () => QuarterData.ChildCareReferralRequests);
            AddNumberRow(builder, 33, "ChildCareInfoRequests", "A2. Requests for other child care information:",
                QuarterData.ChildCareInfoRequests, value => QuarterData.ChildCareInfoRequests = value, () => QuarterData.ChildCareInfoRequests);
            builder.AddMarkupContent(34, "<hr>\r\n");

            builder.AddMarkupContent(35, "<div class=\"mb-2\"><strong>Age Category of Child Care Requests for Referrels</strong></div>\r\n");
            AddNumberRow(builder, 36, "Infants", "B1. Infants (under 2 years old):",
                QuarterData.Infants, value => QuarterData.Infants = value, () => QuarterData.Infants);
            AddNumberRow(builder, 37, "PreSchool", "B2. Preschool (2 years old):",
                QuarterData.PreSchool, value => QuarterData.PreSchool = value, () => QuarterData.PreSchool);
            AddNumberRow(builder, 38, "SchoolAge", "B3. School Age (6 years and older):",
                QuarterData.SchoolAge, value => QuarterData.SchoolAge = value, () => QuarterData.SchoolAge);
            // Totals are worked out on every render from nullable ints, so one empty field makes
            // the whole sum null and the box blank. For example, 3, 2 and 4 show 9, but 3, empty
            // and 4 show nothing. The totals are never stored on the model.
            AddTotalRow(builder, 39, "TtlAge", "Age Category Total:",
                QuarterData.Infants + QuarterData.PreSchool + QuarterData.SchoolAge);
            builder.AddMarkupContent(40, "<hr>\r\n");

            builder.AddMarkupContent(41, "<div class=\"mb-2\"><strong>Time Category of Child Care Requests for Referrals</strong></div>\r\n");
            AddNumberRow(builder, 42, "FullTime", "C1. Full time child care (35 hours or more per week):",
                QuarterData.FullTime, value => QuarterData.FullTime = value, () => QuarterData.FullTime);
            AddNumberRow(builder, 43, "PartTime", "C2. Part time child care (less than 35 hours per week):",
                QuarterData.PartTime, value => QuarterData.PartTime = value, () => QuarterData.PartTime);
            // Same lifted sum: FullTime 10 and PartTime 5 show 15, and an empty part blanks the
            // total.
            AddTotalRow(builder, 44, "TtlTime", "Time Category Total:",
                QuarterData.FullTime + QuarterData.PartTime);
            builder.AddMarkupContent(45, "<hr>\r\n");

            builder.AddMarkupContent(46, "<div class=\"mb-2\"><strong>Number of Children Needing</strong></div>\r\n");
            AddNumberRow(builder, 47, "Before_AfterSchool", "D1. Before and/or after school child care:",
                QuarterData.Before_AfterSchool, value => QuarterData.Before_AfterSchool = value, () => QuarterData.Before_AfterSchool);
            AddNumberRow(builder, 48, "SummerSchool", "D2. Summer only child care:",
                QuarterData.SummerSchool, value => QuarterData.SummerSchool = value, () => QuarterData.SummerSchool);
            AddNumberRow(builder, 49, "OtherChildCare", "D3. Other child care (evening/no sleep over, overnight/sleepover, weekends, rotating schedule, drop-in):",
                QuarterData.OtherChildCare, value => QuarterData.OtherChildCare = value, () => QuarterData.OtherChildCare);
            // Sum of the three need categories, blank if any of them is empty.
            AddTotalRow(builder, 50, "TtlNeed", "Need Category Total:",
                QuarterData.Before_AfterSchool + QuarterData.SummerSchool + QuarterData.OtherChildCare);
            builder.AddMarkupContent(51, "<hr>\r\n");

            builder.AddMarkupContent(52, "<div class=\"mb-2\"><strong>Reasons for Child Care Requests for Referral</strong></div>\r\n");
            AddNumberRow(builder, 53, "Employed", "E1. Employed:",
                QuarterData.Employed, value => QuarterData.Employed = value, () => QuarterData.Employed);
            AddNumberRow(builder, 54, "Lookingforwork", "E2. Looking for Work:",
                QuarterData.Lookingforwork, value => QuarterData.Lookingforwork = value, () => QuarterData.Lookingforwork);
            AddNumberRow(builder, 55, "Inschool_training", "E3. In school/training:",
                QuarterData.Inschool_training, value => QuarterData.Inschool_training = value, () => QuarterData.Inschool_training);
            AddNumberRow(builder, 56, "OtherParentalNeeds", "E4. Other parental needs:",
                QuarterData.OtherParentalNeeds, value => QuarterData.OtherParentalNeeds = value, () => QuarterData.OtherParentalNeeds);
            AddNumberRow(builder, 57, "CPS", "E5. Child Protective Services (CPS/respite referral):",
                QuarterData.CPS, value => QuarterData.CPS = value, () => QuarterData.CPS);
            AddNumberRow(builder, 58, "Alternativecare", "E6. Alternative/back-up care:",
                QuarterData.Alternativecare, value => QuarterData.Alternativecare = value, () => QuarterData.Alternativecare);
            AddNumberRow(builder, 59, "MildlyillChild", "E7. Mildly ill child:",
                QuarterData.MildlyillChild, value => QuarterData.MildlyillChild = value, () => QuarterData.MildlyillChild);
            AddNumberRow(builder, 60, "Enrichment", "E8. Enrichment and/or development:",
                QuarterData.Enrichment, value => QuarterData.Enrichment = value, () => QuarterData.Enrichment);
            // Sum of all eight reason fields, which is blank as soon as any one of them is null.
            AddTotalRow(builder, 61, "TtlReasons", "Reasons Category Total:",
                QuarterData.Employed + QuarterData.Lookingforwork + QuarterData.Inschool_training + QuarterData.OtherParentalNeeds
                + QuarterData.CPS + QuarterData.Alternativecare + QuarterData.MildlyillChild + QuarterData.Enrichment);
            builder.AddMarkupContent(62, "<hr>\r\n");

            // Section 2 - Office Procedures Data
            builder.AddMarkupContent(63, "<h5><strong>Section 2 - Office Procedures Data</strong></h5>\r\n    <hr>\r\n");
            // The short ids such as "LCCC" serve only as the element id and the label's for
            // target; binding goes through the setter and expression, not the id.
            AddNumberRow(builder, 64, "LCCC", "Number of licensed child care centers:",
                QuarterData.NumberofLicensedChildCareCenters, value => QuarterData.NumberofLicensedChildCareCenters = value, () => QuarterData.NumberofLicensedChildCareCenters);
            AddNumberRow(builder, 65, "LFCCH", "Number of licensed family child care homes:",
                QuarterData.NumberofLicensedFamilyChildCareHomes, value => QuarterData.NumberofLicensedFamilyChildCareHomes = value, () => QuarterData.NumberofLicensedFamilyChildCareHomes);
            AddNumberRow(builder, 66, "LECCC", "Number of license-exempt child care centers:",
                QuarterData.NumberofLicenseExemptChildCareCenters, value => QuarterData.NumberofLicenseExemptChildCareCenters = value, () => QuarterData.NumberofLicenseExemptChildCareCenters);
            AddNumberRow(builder, 67, "LEProviders", "Number of license-exempt providers (optional):",
                QuarterData.NumberofLicenseExemptProviders, value => QuarterData.NumberofLicenseExemptProviders = value, () => QuarterData.NumberofLicenseExemptProviders);
            builder.AddMarkupContent(68, "<hr>\r\n");

            // Certification & Contact
            builder.AddMarkupContent(69, "<h5><strong>Certification & Contact</strong></h5>\r\n    <hr>\r\n");
            builder.AddMarkupContent(70, "<div class=\"mb-2\"><strong>Certification by Superintendent or Executive Office:</strong></div>\r\n");
            // The certifier's name and title rows pass true so a validation message is shown under
            // each, while the contact rows further down pass false.
            AddTextRow(builder, 71, "CertifyingPersonFirstName", "First Name:",
                QuarterData.CertifyingPersonFirstName, value => QuarterData.CertifyingPersonFirstName = value, () => QuarterData.CertifyingPersonFirstName, true);
            AddTextRow(builder, 72, "CertifyingPersonLastName", "Last Name:",
                QuarterData.CertifyingPersonLastName, value => QuarterData.CertifyingPersonLastName = value, () => QuarterData.CertifyingPersonLastName, true);
            AddTextRow(builder, 73, "CertifyingPersonTitle", "Title:",
                QuarterData.CertifyingPersonTitle, value => QuarterData.CertifyingPersonTitle = value, () => QuarterData.CertifyingPersonTitle, true);
            // Phone and extension share one row region, with sequence 74 leaving room before the
            // certification block at 80.
            AddPhoneRow(builder, 74,
                "CertifyingPersonPhone", QuarterData.CertifyingPersonPhone, value => QuarterData.CertifyingPersonPhone = value, () => QuarterData.CertifyingPersonPhone,
                "CertifyingPersonPhoneExtension", QuarterData.CertifyingPersonPhoneExtension, value => QuarterData.CertifyingPersonPhoneExtension = value, () => QuarterData.CertifyingPersonPhoneExtension);

            // Clicks anywhere in this div, including on the certification text, go to
            // ChangeCertifiedState.
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "form-group row");
            AddLabel(builder, 82, "CertifiedYN", "Certified:", "col-4");
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "col-8 cursor-pointer");
            builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeCertifiedState));
            builder.OpenComponent<InputCheckbox>(86);
            builder.AddAttribute(87, "id", "CertifiedYN");
            builder.AddAttribute(88, "disabled", IsDisabled);
            builder.AddAttribute(89, "onblur", CreateAutosaveCallback());
            // The checkbox is bound to the component's BoolCertifiedYN rather than a model
            // property, so the model's "Y"/"N" value is written only by ChangeCertifiedState.
            builder.AddAttribute(90, "Value", BoolCertifiedYN);
            builder.AddAttribute(91, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => BoolCertifiedYN = value));
            builder.AddAttribute(92, "ValueExpression", (Expression<Func<bool>>)(() => BoolCertifiedYN));
            builder.CloseComponent();
            builder.AddMarkupContent(93, "<span>I hereby certify that to the best of my knowledge and belief, the information contained in this report is correct and complete: and that the confidentiality rights of the parents have been maintained during the collection of information in Section 1, Reason Category for Child Care Requests for Referrals.</span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "form-group row");
            AddLabel(builder, 102, "CertifyingDate", "Date:", "col-4");
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "col-8");
            // InputDate with DateTime? allows the certifying date to stay empty. An empty input
            // sets the model value to null.
            builder.OpenComponent<InputDate<DateTime?>>(105);
            builder.AddAttribute(106, "class", "form-control");
            builder.AddAttribute(107, "id", "CertifyingDate");
            builder.AddAttribute(108, "disabled", IsDisabled);
            builder.AddAttribute(109, "onblur", CreateAutosaveCallback());
            builder.AddAttribute(110, "Value", QuarterData.CertifyingDate);
            builder.AddAttribute(111, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => QuarterData.CertifyingDate = value));
            builder.AddAttribute(112, "ValueExpression", (Expression<Func<DateTime?>>)(() => QuarterData.CertifyingDate));
            builder.CloseComponent();
            // The date's validation message sits inside the same column as the date input.
            AddValidationMessage(builder, 113, () => QuarterData.CertifyingDate);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(120, "<hr>\r\n");
            builder.AddMarkupContent(121, "<div class=\"mb-2\"><strong>Person Responsible for completing Form if different from above:</strong></div>\r\n");
            // Contact rows pass false, so no per-field message appears under them. Their rules
            // still count in Validate and can produce the form-level error text.
            AddTextRow(builder, 122, "ContactFirstName", "First Name:",
                QuarterData.ContactFirstName, value => QuarterData.ContactFirstName = value, () => QuarterData.ContactFirstName, false);
            AddTextRow(builder, 123, "ContactLastName", "Last Name:",
                QuarterData.ContactLastName, value => QuarterData.ContactLastName = value, () => QuarterData.ContactLastName, false);
            AddTextRow(builder, 124, "ContactTitle", "Title:",
                QuarterData.ContactTitle, value => QuarterData.ContactTitle = value, () => QuarterData.ContactTitle, false);
            AddPhoneRow(builder, 125,
                "ContactPhone", QuarterData.ContactPhone, value => QuarterData.ContactPhone = value, () => QuarterData.ContactPhone,
                "ContactPhoneExtension", QuarterData.ContactPhoneExtension, value => QuarterData.ContactPhoneExtension = value, () => QuarterData.ContactPhoneExtension);

            // The status line shows whatever SaveData or OnSubmit last wrote, styled green or red
            // through SaveMessageClass.
            if (ShowValidationWarning)
            {
                builder.OpenElement(130, "div");
                builder.AddAttribute(131, "class", SaveMessageClass);
                builder.AddContent(132, SaveMessageTxt);
                builder.CloseElement();
            }

            builder.OpenElement(140, "div");
            builder.AddAttribute(141, "class", "d-flex");
            builder.OpenElement(142, "button");
            builder.AddAttribute(143, "class", "btn btn-primary m-1");
            // Because this button submits the form, clicking it raises EditForm's OnSubmit, which
            // runs OnSubmit(false).
            builder.AddAttribute(144, "type", "submit");
            builder.AddAttribute(145, "disabled", IsDisabled);
            builder.AddContent(146, SaveBtnTxt);
            builder.CloseElement();
            // ShowSpinner is only true during a direct save in OnSubmit, not during a save started
            // from the confirmation dialog.
            if (ShowSpinner)
            {
                builder.AddMarkupContent(147, "<div class=\"spinner-border m-1\" role=\"status\"><span class=\"sr-only\">Saving...</span></div>");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Each render builds a new callback for every input's onblur. Leaving any field runs
        /// OnSubmit(true), which validates the whole form and saves without confirmation when it is
        /// valid.
        /// </summary>
        private EventCallback<FocusEventArgs> CreateAutosaveCallback()
        {
            return EventCallback.Factory.Create<FocusEventArgs>(this, () => OnSubmit(true));
        }

        /// <summary>
        /// Static helper that writes a caption and value in an auto-width column. The region lets
        /// its inner sequences start at zero, and AddContent renders the object value as text.
        /// </summary>
        private static void AddInfoColumn(RenderTreeBuilder builder, int sequence, string caption, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-sm-auto");
            builder.AddContent(2, caption);
            builder.AddContent(3, value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private static void AddLabel(RenderTreeBuilder builder, int sequence, string id, string label, string columnClass)
        {
            // The label is emitted as one markup string. The for attribute ties it to the input
            // with the same id, and columnClass sets its grid width, such as col-4 or col-1.
            builder.AddMarkupContent(sequence, $"<label class=\"form-control-label {columnClass}\" for=\"{id}\">{label}</label>\r\n");
        }

        /// <summary>
        /// Generic over the field type so ValidationMessage&lt;TValue&gt; gets a For expression of
        /// matching type; the region keeps its inner sequences independent of the caller's.
        /// </summary>
        private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ValidationMessage<TValue>>(0);
            builder.AddAttribute(1, "For", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a labelled InputNumber&lt;int?&gt; row with its validation message. An empty box
        /// sets the field to null. Text that cannot be parsed shows the ParsingErrorMessage through
        /// validation and leaves the model value unchanged.
        /// </summary>
        private void AddNumberRow(RenderTreeBuilder builder, int sequence, string id, string label, int? value, Action<int?> setter, Expression<Func<int?>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group row");
            AddLabel(builder, 2, id, label, "col-4");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-8");
            builder.OpenComponent<InputNumber<int?>>(5);
            builder.AddAttribute(6, "class", "form-control");
            builder.AddAttribute(7, "id", id);
            builder.AddAttribute(8, "disabled", IsDisabled);
            builder.AddAttribute(9, "ParsingErrorMessage", "This response must be a number");
            builder.AddAttribute(10, "onblur", CreateAutosaveCallback());
            builder.AddAttribute(11, "Value", value);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<int?>(this, setter));
            builder.AddAttribute(13, "ValueExpression", field);
            builder.CloseComponent();
            AddValidationMessage(builder, 14, field);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// A total row is a plain read-only input that only displays the passed sum. It has no
        /// binding or validation, and greys out with the rest of the form when IsDisabled is set.
        /// </summary>
        private void AddTotalRow(RenderTreeBuilder builder, int sequence, string id, string label, int? total)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group row");
            AddLabel(builder, 2, id, label, "col-4");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-8");
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "value", total);
            builder.AddAttribute(7, "id", id);
            builder.AddAttribute(8, "class", "form-control");
            builder.AddAttribute(9, "disabled", IsDisabled);
            builder.AddAttribute(10, "readonly");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared InputText builder for text and phone rows. The placeholder attribute is only
        /// added when one is given, which the region permits without disturbing the other sequence
        /// numbers.
        /// </summary>
        private void AddTextInput(RenderTreeBuilder builder, int sequence, string id, string placeholder, string value, Action<string> setter, Expression<Func<string>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<InputText>(0);
            builder.AddAttribute(1, "class", "form-control");
            builder.AddAttribute(2, "id", id);
            if (placeholder != null)
            {
                builder.AddAttribute(3, "placeholder", placeholder);
            }
            builder.AddAttribute(4, "disabled", IsDisabled);
            builder.AddAttribute(5, "onblur", CreateAutosaveCallback());
            builder.AddAttribute(6, "Value", value);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddAttribute(8, "ValueExpression", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps AddTextInput in a labelled row. The showValidation flag decides whether a
        /// per-field validation message is rendered below the input.
        /// </summary>
        private void AddTextRow(RenderTreeBuilder builder, int sequence, string id, string label, string value, Action<string> setter, Expression<Func<string>> field, bool showValidation)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group row");
            AddLabel(builder, 2, id, label, "col-4");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-8");
            AddTextInput(builder, 5, id, null, value, setter, field);
            if (showValidation)
            {
                AddValidationMessage(builder, 6, field);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Lays out phone and extension on one grid row as a col-4 label, a col-4 phone input, a
        /// col-1 "Ext." label and a col-3 extension input, filling 4+4+1+3 = 12 columns. Both
        /// inputs always show their validation messages.
        /// </summary>
        private void AddPhoneRow(RenderTreeBuilder builder, int sequence,
            string phoneId, string phone, Action<string> phoneSetter, Expression<Func<string>> phoneField,
            string extensionId, string extension, Action<string> extensionSetter, Expression<Func<string>> extensionField)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group row");
            AddLabel(builder, 2, phoneId, "Phone:", "col-4");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-4");
            // The placeholder only shows the expected phone format; the format is enforced only by
            // whatever validation rules the model declares.
            AddTextInput(builder, 5, phoneId, "xxx-xxx-xxxx", phone, phoneSetter, phoneField);
            AddValidationMessage(builder, 6, phoneField);
            builder.CloseElement();
            AddLabel(builder, 7, extensionId, "Ext.", "col-1");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-3");
            AddTextInput(builder, 10, extensionId, null, extension, extensionSetter, extensionField);
            AddValidationMessage(builder, 11, extensionField);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
