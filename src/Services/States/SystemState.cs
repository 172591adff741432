/*
 * Holds selection state shared across the client: the current contract, the working year and the
 * quarter, plus lookup lists of contracts, quarters and years. Each setter, and ContractChanged,
 * stores the new value and then raises OnContractChange, OnYearChange or OnQuarterChange so that
 * subscribers can refresh. The constructor starts loading quarters, years and the active fiscal
 * year without waiting for them. Until those loads finish, the lists stay empty and ActiveYear
 * reads as an empty string.
 */
using RRAS.Web.Shared;
using RRAS.Web.Shared.Models;

namespace RRAS.Web.Client.Services.States
{
    public class SystemState
    {
        private int? _agencyContractId;
        private string _contractNumber;
        private string _agencyName;
        /// <summary>
        /// Unset values read as 0 or an empty string, so callers never get null.
        /// </summary>
        public int ContractId { get { return _agencyContractId ?? 0; } }
        public string ContractNumber { get { return _contractNumber ?? string.Empty; } }
        public string AgencyName { get { return _agencyName ?? string.Empty; } }
        public event Action? OnContractChange;
        private void NotifyContractChanged() => OnContractChange?.Invoke();
        /// <summary>
        /// All three fields are copied before the event fires, so handlers read the new contract.
        /// </summary>
        public void ContractChanged(ContractView contract)
        {
            _agencyContractId = contract.ContractId;
            _contractNumber = contract.ContractNumber;
            _agencyName = contract.AgencyName;
            NotifyContractChanged();
        }
        private RRASClient HttpClient { get; set; }
        /// <summary>
        /// Starts with a single placeholder whose ContractId 0 matches the ContractId default.
        /// </summary>
        public List<ContractView> Contracts { get; set; } = new List<ContractView> { new ContractView { ContractId = 0, ContractNumber = "----", AgencyName = "No Contracts Available" } };
        private int _quarter = 1;
        public List<KeyValuePair<string, string>> Quarters { get; set; } = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<string, string>> Years { get; set; } = new List<KeyValuePair<string, string>>();

        public SystemState(RRASClient client)
        {
            HttpClient = client;
            Initialize();
        }
        /// <summary>
        /// The three loads run one after another, and the constructor returns before any of them
        /// completes.
        /// </summary>
        private async void Initialize()
        {
            Quarters = await HttpClient.GetQuarters();
            Years = await HttpClient.GetYears();
            // Assigning through the setter raises OnYearChange, so listeners learn when the active
            // year arrives.
            ActiveYear = await HttpClient.GetActiveFiscalYear();
        }
        private string? _workingYear;
        public string WorkingYear
        {
            get
            {
                // Until a year is assigned, this follows ActiveYear; assigning null returns it to
                // that fallback.
                if (_workingYear == null) { return ActiveYear; }
                return _workingYear;
            }
            set { _workingYear = value; NotifyYearChanged(); }
        }
        private string? _activeYear;
        public string ActiveYear
        {
            get { return _activeYear ?? string.Empty; }
            set { _activeYear = value; NotifyYearChanged(); }
        }
        /// <summary>
        /// Defaults to 1 and is not range-checked; every assignment raises OnQuarterChange, even
        /// when the value is unchanged.
        /// </summary>
        public int Quarter { get { return _quarter; } set { _quarter = value; NotifyQuarterChanged(); } }
        public event Action? OnYearChange;
        public event Action? OnQuarterChange;
        private void NotifyYearChanged() => OnYearChange?.Invoke();
        private void NotifyQuarterChanged() => OnQuarterChange?.Invoke();

    }
}
