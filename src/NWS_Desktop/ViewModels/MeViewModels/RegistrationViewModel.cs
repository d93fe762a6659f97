/*
 * Drives a licence purchase screen. It reads the current licence state from the shared data object
 * and works out which individual, silver and gold purchases are offered, with their descriptions,
 * expiry dates and USD prices. A confirmed choice becomes a payment page address that is opened in
 * the browser. UpdatePaymentData is the central rebuild: it sets payment types, then descriptions
 * and year options, then prices, because the prices branch on the payment types and on
 * DaysToUpgrade. Limited-financial-means state, tip and currency feed both the displayed totals
 * and the order request. A separate group of members runs DNS and HTTP checks for a diagnostics
 * dialog.
 */
using Flurl.Http;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.MeViews;
using NWS_Desktop.Views.OtherViews;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    /// <summary>
    /// One instance is the DataContext of every dialog opened from this class: limited financial
    /// means, features, purchase confirmation, connection problem, error and connection test. Those
    /// dialogs therefore read and change this same state, and values set before a dialog opens are
    /// what it shows.
    /// </summary>
    class RegistrationViewModel : ObservableObject
    {
        /// <summary>
        /// Shared application state: the registration processor (licence type, program status,
        /// expiry), the congregation (ID, country code, sample flag), localised UI strings, user
        /// settings and configuration. The getters below read it live, so a derived property
        /// changes on screen only when its change notification is raised.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        private bool _isRefreshing;
        /// <summary>
        /// True while a licence refresh or a payment link request is running.
        /// CanRefreshRegisterationKeyExecute returns its negation, so the refresh command is
        /// unavailable during either one.
        /// </summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing != value)
                {
                    _isRefreshing = value;
                    RaisePropertyChanged("IsRefreshing");
                }
            }
        }

        private string _refreshErrorMessage;
        public string RefreshErrorMessage
        {
            get { return _refreshErrorMessage; }
            set
            {
                if (_refreshErrorMessage != value)
                {
                    _refreshErrorMessage = value;
                    RaisePropertyChanged("RefreshErrorMessage");
                }
            }
        }

        /// <summary>
        /// Computed on each read from the registration type, so it does not notify by itself.
        /// UpdatePaymentData raises its change notification after the registration data may have
        /// changed.
        /// </summary>
        public bool IsCurrentLicenseLimitedFinancialMeans
        {
            get
            {
                return _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance ||
                       _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance ||
                       _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGoldLimitedFinance;
            }
        }

        private List<DateTime> _yearsList = new List<DateTime>();
        /// <summary>
        /// Expiry dates offered for congregation purchases: index 0 is the one-year date and index
        /// 1 the two-year date. SetPurchaseDescriptions rebuilds it. Its Count decides
        /// CanRenew2Years and whether the discount text mentions a free year.
        /// </summary>
        public List<DateTime> YearsList
        {
            get { return _yearsList; }
            set
            {
                if (_yearsList != value)
                {
                    _yearsList = value;
                    RaisePropertyChanged("YearsList");
                }
            }
        }

        private int _selectedSilverYearIndex;
        /// <summary>
        /// 0 selects a one-year silver purchase and 1 a two-year one. A change re-derives the
        /// payment types and prices, because GetCongregationSilverPrice and the silver cost text
        /// both branch on this index.
        /// </summary>
        public int SelectedSilverYearIndex
        {
            get { return _selectedSilverYearIndex; }
            set
            {
                if (_selectedSilverYearIndex != value)
                {
                    _selectedSilverYearIndex = value;
                    RaisePropertyChanged("SelectedSilverYearIndex");
                    SetPaymentTypes();
                    SetPrices();
                    
                }
            }
        }

        private int _selectedGoldYearIndex;
        /// <summary>
        /// Gold counterpart of SelectedSilverYearIndex: 0 is one year and 1 is two years. A change
        /// re-runs SetPaymentTypes and SetPrices so the gold price and cost text follow the choice.
        /// </summary>
        public int SelectedGoldYearIndex
        {
            get { return _selectedGoldYearIndex; }
            set
            {
                if (_selectedGoldYearIndex != value)
                {
                    _selectedGoldYearIndex = value;
                    RaisePropertyChanged("SelectedGoldYearIndex");
                    SetPaymentTypes();
                    SetPrices();
                }
            }
        }

        /// <summary>
        /// Set by the three purchase commands before the confirmation dialog opens, and read by
        /// SetConfirmationAmountText to pick the price to total. It raises no change notification.
        /// </summary>
        public PurchaseTypes SelectedPurchaseType { get; set; }
        /// <summary>
        /// Any value other than Individual counts as a congregation purchase.
        /// </summary>
        public bool IsPurchasingCongregationLicense
        {
            get
            {
                return SelectedPurchaseType != PurchaseTypes.Individual;
            }
        }
        /// <summary>
        /// Whole days from now until the current expiry. SetPrices refreshes it before any price is
        /// computed, and GetUpgradePrice prorates by it. A price computed outside SetPrices uses
        /// the value from the last SetPrices run.
        /// </summary>
        public int DaysToUpgrade { get; set; }


        private bool _mightQualifyForLimitedFinancialMeans;
        /// <summary>
        /// Set by SetLimitedFinancialMeans when the congregation has a non-blank country code that
        /// is not in StringTable.FirstStringList.
        /// </summary>
        public bool MightQualifyForLimitedFinancialMeans
        {
            get { return _mightQualifyForLimitedFinancialMeans; }
            set
            {
                if (_mightQualifyForLimitedFinancialMeans != value)
                {
                    _mightQualifyForLimitedFinancialMeans = value;
                    RaisePropertyChanged("MightQualifyForLimitedFinancialMeans");
                }
            }
        }

        private bool _confirmCountry;
        /// <summary>
        /// One of the two confirmations used for limited financial means. A change also raises
        /// CanEnableLimitedFinancialMeans, which needs both confirmations to be true.
        /// </summary>
        public bool ConfirmCountry
        {
            get { return _confirmCountry; }
            set
            {
                if (_confirmCountry != value)
                {
                    _confirmCountry = value;
                    RaisePropertyChanged("ConfirmCountry");
                    RaisePropertyChanged("CanEnableLimitedFinancialMeans");
                }
            }
        }

        private bool _confirmQualifyForLimitedFinancialMeans;
        /// <summary>
        /// The second confirmation, paired with ConfirmCountry. Like that one, a change
        /// re-announces CanEnableLimitedFinancialMeans.
        /// </summary>
        public bool ConfirmQualifyForLimitedFinancialMeans
        {
            get { return _confirmQualifyForLimitedFinancialMeans; }
            set
            {
                if (_confirmQualifyForLimitedFinancialMeans != value)
                {
                    _confirmQualifyForLimitedFinancialMeans = value;
                    RaisePropertyChanged("ConfirmQualifyForLimitedFinancialMeans");
                    RaisePropertyChanged("CanEnableLimitedFinancialMeans");
                }
            }
        }

        /// <summary>
        /// True only when ConfirmCountry and ConfirmQualifyForLimitedFinancialMeans are both true.
        /// </summary>
        public bool CanEnableLimitedFinancialMeans
        {
            get
            {
                if (ConfirmCountry == false || ConfirmQualifyForLimitedFinancialMeans == false)
                    return false;
                else
                    return true;
            }
        }


        private bool _limitedFinancialMeansEnabled;
        /// <summary>
        /// Switches every price method to GetLFMPrice and changes which descriptions and year
        /// options are built. The setter only refreshes the discount text. Callers must then call
        /// UpdatePaymentData to rebuild prices and descriptions, as the commands below do.
        /// </summary>
        public bool LimitedFinancialMeansEnabled
        {
            get { return _limitedFinancialMeansEnabled; }
            set
            {
                if (_limitedFinancialMeansEnabled != value)
                {
                    _limitedFinancialMeansEnabled = value;
                    RaisePropertyChanged("LimitedFinancialMeansEnabled");
                    RaisePropertyChanged("LimitedFinancialMeansDiscountText");
                }
            }
        }

        /// <summary>
        /// Picks the label by which StringTable list holds the congregation's country code, checked
        /// second, third, then fourth. LFM being off, or a code in none of those lists, gives an
        /// empty string. The percentages are fixed in this text and are separate from the
        /// LFM_CATEGORY discount constants that GetLFMPrice applies.
        /// </summary>
        public string LimitedFinancialMeansDiscountText
        {
            get
            {
                if (LimitedFinancialMeansEnabled == false)
                    return "";
                else if (StringTable.SecondStringList.Contains(_nwsDataObject.Congregation.CountryCode) == true)
                    return "(25% " + _nwsDataObject.ProgramUI.Discount + ")";
                else if (StringTable.ThirdStringList.Contains(_nwsDataObject.Congregation.CountryCode) == true)
                    return "(75% " + _nwsDataObject.ProgramUI.Discount + ")";
                else if (StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode) == true)
                {
                    // For the fourth list, the free-year note is added only when YearsList has two
                    // entries. SetPurchaseDescriptions creates two entries only for unlicensed
                    // states or inside the renewal window.
                    if (YearsList.Count > 1)
                        return "(80% " + _nwsDataObject.ProgramUI.Discount + " + " + _nwsDataObject.ProgramUI.OneYearFree + ")";
                    else
                        return "(80% " + _nwsDataObject.ProgramUI.Discount + ")";
                }
                else
                    return "";
            }
        }

        private string _individualPurchaseDescription;
        /// <summary>
        /// The Individual, CongregationSilver and CongregationGold description, cost and button
        /// texts below are display strings. Descriptions and buttons come from
        /// SetPurchaseDescriptions and costs from SetPrices. Each setter raises a notification only
        /// when the string actually changes.
        /// </summary>
        public string IndividualPurchaseDescription
        {
            get { return _individualPurchaseDescription; }
            set
            {
                if (_individualPurchaseDescription != value)
                {
                    _individualPurchaseDescription = value;
                    RaisePropertyChanged("IndividualPurchaseDescription");
                }
            }
        }

        private string _individualPurchaseCostText;
        public string IndividualPurchaseCostText
        {
            get { return _individualPurchaseCostText; }
            set
            {
                if (_individualPurchaseCostText != value)
                {
                    _individualPurchaseCostText = value;
                    RaisePropertyChanged("IndividualPurchaseCostText");
                }
            }
        }

        private string _individualPurchaseButtonText;
        public string IndividualPurchaseButtonText
        {
            get { return _individualPurchaseButtonText; }
            set
            {
                if (_individualPurchaseButtonText != value)
                {
                    _individualPurchaseButtonText = value;
                    RaisePropertyChanged("IndividualPurchaseButtonText");
                }
            }
        }

        private string _congregationSilverPurchaseDescription;
        public string CongregationSilverPurchaseDescription
        {
            get { return _congregationSilverPurchaseDescription; }
            set
            {
                if (_congregationSilverPurchaseDescription != value)
                {
                    _congregationSilverPurchaseDescription = value;
                    RaisePropertyChanged("CongregationSilverPurchaseDescription");
                }
            }
        }

        private string _congregationSilverPurchaseCostText;
        public string CongregationSilverPurchaseCostText
        {
            get { return _congregationSilverPurchaseCostText; }
            set
            {
                if (_congregationSilverPurchaseCostText != value)
                {
                    _congregationSilverPurchaseCostText = value;
                    RaisePropertyChanged("CongregationSilverPurchaseCostText");
                }
            }
        }

        private string _congregationSilverPurchaseButtonText;
        public string CongregationSilverPurchaseButtonText
        {
            get { return _congregationSilverPurchaseButtonText; }
            set
            {
                if (_congregationSilverPurchaseButtonText != value)
                {
                    _congregationSilverPurchaseButtonText = value;
                    RaisePropertyChanged("CongregationSilverPurchaseButtonText");
                }
            }
        }

        private string _congregationGoldPurchaseDescription;
        public string CongregationGoldPurchaseDescription
        {
            get { return _congregationGoldPurchaseDescription; }
            set
            {
                if (_congregationGoldPurchaseDescription != value)
                {
                    _congregationGoldPurchaseDescription = value;
                    RaisePropertyChanged("CongregationGoldPurchaseDescription");
                }
            }
        }

        private string _congregationGoldPurchaseCostText;
        public string CongregationGoldPurchaseCostText
        {
            get { return _congregationGoldPurchaseCostText; }
            set
            {
                if (_congregationGoldPurchaseCostText != value)
                {
                    _congregationGoldPurchaseCostText = value;
                    RaisePropertyChanged("CongregationGoldPurchaseCostText");
                }
            }
        }

        private string _congregationGoldPurchaseButtonText;
        public string CongregationGoldPurchaseButtonText
        {
            get { return _congregationGoldPurchaseButtonText; }
            set
            {
                if (_congregationGoldPurchaseButtonText != value)
                {
                    _congregationGoldPurchaseButtonText = value;
                    RaisePropertyChanged("CongregationGoldPurchaseButtonText");
                }
            }
        }

        /// <summary>
        /// The kind of transaction silver and gold would be for the current licence, set by
        /// SetPaymentTypes. The price methods switch on these values, and PaymentTypes.None makes
        /// them return 0.
        /// </summary>
        private PaymentTypes CongregationSilverPaymentType { get; set; }
        private PaymentTypes CongregationGoldPaymentType { get; set; }

        /// <summary>
        /// Prices in USD cached by the last SetPrices run. GetPurchaseLinkAmount takes the payment
        /// link amount from here, while SetConfirmationAmountText recomputes the price instead of
        /// reading the cache.
        /// </summary>
        private double IndividualPurchaseCost { get; set; }
        private double CongregationSilverPurchaseCost { get; set; }
        private double CongregationGoldPurchaseCost { get; set; }

        /// <summary>
        /// Offered when there is no paid licence yet (None, FreeTrial or Expired), or when the paid
        /// licence is within RENEW_WITHIN_DAYS of expiry. TimeSpan.Days truncates toward zero, so
        /// 2.9 days left counts as 2. A past expiry gives a negative number, which also passes the
        /// check.
        /// </summary>
        public bool CanPurchaseIndividual
        {
            get
            {
                if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.None || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.FreeTrial || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Expired)
                    return true;
                else if ((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Silver is offered at any time to an individual licence holder as an upgrade. Current
        /// silver or gold licences get it only inside the renewal window.
        /// </summary>
        public bool CanPurchaseCongregationSilver
        {
            get
            {
                if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.None
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.FreeTrial
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Expired
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Individual
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
                    return true;
                else if ((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Gold is offered at any time as an upgrade to individual and silver holders. Gold holders
        /// get it only inside the renewal window.
        /// </summary>
        public bool CanPurchaseCongregationGold
        {
            get
            {
                if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.None
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.FreeTrial
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Expired
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Individual
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver
                    || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance)
                    return true;
                else if ((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// A two-year choice needs two dates in YearsList. With LFM on in a fourth-list country the
        /// single purchase already spans two years, so the choice is turned off.
        /// </summary>
        public bool CanRenew2Years
        {
            get
            {
                if (YearsList.Count() <= 1) return false;
                if (LimitedFinancialMeansEnabled == true && StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode)) return false;
                return true;
            }
        }

        /// <summary>
        /// Expiry date the purchase will give. SetPurchaseDescriptions sets it, and the
        /// congregation purchase commands may replace it with the selected YearsList date.
        /// GetPurchaseLinkDescription writes it into both the order description and the payment
        /// page description.
        /// </summary>
        public DateTime NewExpiryDate { get; set; }

        /// <summary>
        /// Plain values read by the purchase confirmation dialog. They are assigned just before the
        /// dialog opens and raise no notifications.
        /// </summary>
        public string ConfirmationType { get; set; }
        public string ConfirmationDescription { get; set; }
        public string ConfirmationLicensedTo { get; set; }

        private string _confirmationAmountText;
        /// <summary>
        /// Total shown in the confirmation dialog: price plus tip, in USD.
        /// SetConfirmationAmountText rewrites it whenever the tip option or the custom tip changes.
        /// </summary>
        public string ConfirmationAmountText
        {
            get { return _confirmationAmountText; }
            set
            {
                if (_confirmationAmountText != value)
                {
                    _confirmationAmountText = value;
                    RaisePropertyChanged("ConfirmationAmountText");
                }
            }
        }

        private bool _purchaseConfirmationAgreePolicies;
        /// <summary>
        /// Reset to false each time the confirmation dialog opens, so agreement must be given again
        /// for every purchase.
        /// </summary>
        public bool PurchaseConfirmationAgreePolicies
        {
            get { return _purchaseConfirmationAgreePolicies; }
            set
            {
                if (_purchaseConfirmationAgreePolicies != value)
                {
                    _purchaseConfirmationAgreePolicies = value;
                    RaisePropertyChanged("PurchaseConfirmationAgreePolicies");
                }
            }
        }


        private PercentageOptions _selectedTipType = PercentageOptions.None;
        /// <summary>
        /// Changing the tip option recomputes the confirmation total. Leaving Other clears
        /// TipOtherAmount, so an old custom tip is not added if Other is picked again later.
        /// </summary>
        public PercentageOptions SelectedTipType
        {
            get { return _selectedTipType; }
            set
            {
                if (_selectedTipType != value)
                {
                    _selectedTipType = value;
                    RaisePropertyChanged("SelectedTipType");
                    RaisePropertyChanged("TipTypeOtherSelected");
                    if(value != PercentageOptions.Other)
                        TipOtherAmount = null;
                    SetConfirmationAmountText();
                }
            }
        }
        public bool TipTypeOtherSelected
        {
            get { return SelectedTipType == PercentageOptions.Other; }
        }

        /// <summary>
        /// Custom tip as a whole USD amount, used only while SelectedTipType is Other. Null adds
        /// nothing to either the displayed total or the payment amount.
        /// </summary>
        private int? _tipOtherAmount;
        public int? TipOtherAmount
        {
            get { return _tipOtherAmount; }
            set
            {
                if (_tipOtherAmount != value)
                {
                    _tipOtherAmount = value;
                    RaisePropertyChanged("TipOtherAmount");
                    SetConfirmationAmountText();
                }
            }
        }


        private PaymentMethods _selectedPaymentMethod = PaymentMethods.None;
        /// <summary>
        /// Picking a payment method always resets SelectedCurrency to None, so the currency must be
        /// chosen again. CanSelectOtherCurrency allows a non-USD choice only for Visa and
        /// Mastercard.
        /// </summary>
        public PaymentMethods SelectedPaymentMethod
        {
            get { return _selectedPaymentMethod; }
            set
            {
                if (_selectedPaymentMethod != value)
                {
                    _selectedPaymentMethod = value;
                    RaisePropertyChanged("SelectedPaymentMethod");
                    RaisePropertyChanged("PaymentMethodSelected");
                    RaisePropertyChanged("CanSelectOtherCurrency");

                    // always reset currency
                    SelectedCurrency = CurrencyCodes.None;
                }
            }
        }
        public bool PaymentMethodSelected
        {
            get { return SelectedPaymentMethod != PaymentMethods.None; }
        }
        public bool CanSelectOtherCurrency
        {
            get { return SelectedPaymentMethod == PaymentMethods.Visa || SelectedPaymentMethod == PaymentMethods.Mastercard; }
        }


        private CurrencyCodes _selectedCurrency = CurrencyCodes.None;
        /// <summary>
        /// The currency chosen here sets the exchange rate, the payment account and the currency
        /// code sent with the order. None means nothing is picked yet, which IsCurrencySelected
        /// reports as false.
        /// </summary>
        public CurrencyCodes SelectedCurrency
        {
            get { return _selectedCurrency; }
            set
            {
                if (_selectedCurrency != value)
                {
                    _selectedCurrency = value;
                    RaisePropertyChanged("SelectedCurrency");
                    RaisePropertyChanged("IsCurrencySelected");
                }
            }
        }
        public bool IsCurrencySelected
        {
            get { return SelectedCurrency != CurrencyCodes.None; }
        }

        
        private int _selectedOtherCurrencyIndex;
        public int SelectedOtherCurrencyIndex
        {
            get { return _selectedOtherCurrencyIndex; }
            set
            {
                if (_selectedOtherCurrencyIndex != value)
                {
                    _selectedOtherCurrencyIndex = value;
                    RaisePropertyChanged("SelectedOtherCurrencyIndex");
                }
            }
        }


        /// <summary>
        /// Only stores the shared data object. Nothing is computed until SetLimitedFinancialMeans
        /// or a command calls UpdatePaymentData.
        /// </summary>
        public RegistrationViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }
        
        /// <summary>
        /// Rebuilds the purchase data in a fixed order. Payment types come first because SetPrices
        /// branches on them. Descriptions come next because they rebuild YearsList and
        /// NewExpiryDate. Prices come last. The computed properties that read registration state
        /// are then re-announced so bindings pick up the new state.
        /// </summary>
        private void UpdatePaymentData()
        {
            SetPaymentTypes();
            SetPurchaseDescriptions();
            SetPrices();

            RaisePropertyChanged("CanPurchaseIndividual");
            RaisePropertyChanged("CanPurchaseCongregationSilver");
            RaisePropertyChanged("CanPurchaseCongregationGold");
            RaisePropertyChanged("IsCurrentLicenseLimitedFinancialMeans");
            RaisePropertyChanged("LimitedFinancialMeansDiscountText");
            // Both year choices go back to one year. The setters recompute only when the index
            // actually changes. If both were already 0, the SetPrices call above has already
            // produced the one-year figures.
            SelectedSilverYearIndex = SelectedGoldYearIndex = 0;
        }

        /// <summary>
        /// Maps the current licence kind to the transaction each congregation tier would be. No,
        /// trial or expired licences get a plain purchase. An individual holder gets an upgrade to
        /// either tier, and a silver holder gets an upgrade to gold. A holder of the same or a
        /// higher tier gets a plain congregation purchase, and any other kind gives None.
        /// </summary>
        private void SetPaymentTypes()
        {
            // congregation silver
            if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.None
                || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.FreeTrial
                || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Expired)
            {
                CongregationSilverPaymentType = PaymentTypes.CongregationSilver;
            }
            else if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
            {
                CongregationSilverPaymentType = PaymentTypes.IndividualToCongregationSilver;
            }
            else if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance
                  || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGold || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGoldLimitedFinance)
            {
                CongregationSilverPaymentType = PaymentTypes.CongregationSilver;
            }
            else
            {
                CongregationSilverPaymentType = PaymentTypes.None;
            }


            // congregation gold
            if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.None
                || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.FreeTrial
                || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Expired)
            {
                CongregationGoldPaymentType = PaymentTypes.CongregationGold;
            }
            else if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
            {
                CongregationGoldPaymentType = PaymentTypes.IndividualToCongregationGold;
            }
            else if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance)
            {
                CongregationGoldPaymentType = PaymentTypes.CongregationSilverToGold;
            }
            else if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGold || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGoldLimitedFinance)
            {
                CongregationGoldPaymentType = PaymentTypes.CongregationGold;
            }
            else
            {
                CongregationGoldPaymentType = PaymentTypes.None;
            }
        }
        /// <summary>
        /// Sets descriptions, button labels, NewExpiryDate and YearsList from the licence state.
        /// The cases are checked in order: COVersion program status, then no paid licence, then
        /// individual, silver and gold. For paid licences, inside the renewal window renewals
        /// extend from the current expiry. Outside it, the descriptions show the window message and
        /// NewExpiryDate stays at the current expiry.
        /// </summary>
        private void SetPurchaseDescriptions()
        {
            // Branches that do not assign a new list keep this same instance, now empty. For them
            // YearsList.Count is 0, so CanRenew2Years turns false and the congregation purchase
            // commands leave NewExpiryDate as set here.
            YearsList.Clear();

            if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.COVersion)
            {
                CongregationSilverPurchaseDescription = CongregationGoldPurchaseButtonText = IndividualPurchaseDescription = "";
            }
            // license free trial
            else if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial
                     || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.None
                     || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.FreeTrial
                     || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Expired)
            {
                // A new licence runs from today rather than from any old expiry: one year here, or
                // two years in the fourth-list LFM case below.
                NewExpiryDate = DateTime.Now.AddYears(1);
                IndividualPurchaseDescription = _nwsDataObject.ProgramUI.LicenseFor + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                CongregationSilverPurchaseDescription = CongregationGoldPurchaseDescription = _nwsDataObject.ProgramUI.LicenseFor;

                // Both dates are counted from today, offering a one-year or a two-year
                // congregation licence.
                YearsList = new List<DateTime>() { DateTime.Now.AddYears(1), DateTime.Now.AddYears(2) };

                // With LFM on in a fourth-list country one purchase covers two years, so every
                // tier's description shows the two-year date.
                if (LimitedFinancialMeansEnabled == true && StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode))
                {
                    NewExpiryDate = DateTime.Now.AddYears(2);
                    CongregationSilverPurchaseDescription = CongregationGoldPurchaseDescription = _nwsDataObject.ProgramUI.LicenseFor + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    IndividualPurchaseDescription = CongregationSilverPurchaseDescription;
                }

                IndividualPurchaseButtonText = CongregationSilverPurchaseButtonText = CongregationGoldPurchaseButtonText = _nwsDataObject.ProgramUI.Purchase;
            }
            // individual
            else if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
            {
                IndividualPurchaseButtonText = _nwsDataObject.ProgramUI.Renew;

                // Inside the renewal window the individual renewal adds one year to the current
                // expiry. The upgrade year options are also counted from the current expiry.
                if ((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    IndividualPurchaseDescription = _nwsDataObject.ProgramUI.RenewUntil + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(1).ToString(_nwsDataObject.Settings.ShortDateFormat);

                    NewExpiryDate = _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(1);
                    CongregationGoldPurchaseDescription = CongregationSilverPurchaseDescription = _nwsDataObject.ProgramUI.UpgradeUntil;
                    CongregationGoldPurchaseButtonText = CongregationSilverPurchaseButtonText = _nwsDataObject.ProgramUI.Upgrade;

                    YearsList = new List<DateTime>() { _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(1), _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(2) };

                    if (LimitedFinancialMeansEnabled == true && StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode))
                    {
                        NewExpiryDate = DateTime.Now.AddYears(2);
                        CongregationSilverPurchaseDescription = CongregationGoldPurchaseDescription = _nwsDataObject.ProgramUI.LicenseFor + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        IndividualPurchaseDescription = CongregationSilverPurchaseDescription;
                    }
                }
                else
                {
                    // Outside the window only upgrades are possible. The message template has its
                    // " X " token, spaces included, replaced by RENEW_WITHIN_DAYS.
                    IndividualPurchaseDescription = _nwsDataObject.ProgramUI.RenewAvailableWithinXDaysExpiry.Replace(" X ", " " + ProgramConstants.RENEW_WITHIN_DAYS.ToString() + " ");

                    // An upgrade outside the window keeps the current expiry date, so its price
                    // covers only the remaining days through GetUpgradePrice.
                    NewExpiryDate = _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate;
                    CongregationGoldPurchaseDescription = CongregationSilverPurchaseDescription = _nwsDataObject.ProgramUI.UpgradeUntil + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    CongregationGoldPurchaseButtonText = CongregationSilverPurchaseButtonText = _nwsDataObject.ProgramUI.Upgrade;
                }
            }
            // congregation silver
            else if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance)
            {
                // A silver holder can renew silver, upgrade to gold, or renew at individual level
                // instead.
                IndividualPurchaseButtonText = _nwsDataObject.ProgramUI.DowngradeRenew;
                CongregationSilverPurchaseButtonText = _nwsDataObject.ProgramUI.Renew;

                if ((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    NewExpiryDate = _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(1);
                    IndividualPurchaseDescription = _nwsDataObject.ProgramUI.DowngradeRenewUntil + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    CongregationSilverPurchaseDescription = _nwsDataObject.ProgramUI.RenewUntil;
                    CongregationGoldPurchaseDescription = _nwsDataObject.ProgramUI.UpgradeUntil;
                    CongregationGoldPurchaseButtonText = _nwsDataObject.ProgramUI.Upgrade;

                    YearsList = new List<DateTime>() { _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(1), _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(2) };

                    if (LimitedFinancialMeansEnabled == true && StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode))
                    {
                        // In the two-year LFM case the new expiry is two years past the current
                        // one, and each description carries that date.
                        NewExpiryDate = _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(2);
                        IndividualPurchaseDescription = _nwsDataObject.ProgramUI.DowngradeRenewUntil + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        CongregationSilverPurchaseDescription = _nwsDataObject.ProgramUI.RenewUntil + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        CongregationGoldPurchaseDescription = _nwsDataObject.ProgramUI.UpgradeUntil + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }
                }
                else
                {
                    // Outside the window silver and individual show the window message, while gold
                    // stays an upgrade running to the current expiry.
                    CongregationSilverPurchaseDescription = IndividualPurchaseDescription = _nwsDataObject.ProgramUI.RenewAvailableWithinXDaysExpiry.Replace(" X ", " " + ProgramConstants.RENEW_WITHIN_DAYS.ToString() + " ");
                    CongregationGoldPurchaseDescription = _nwsDataObject.ProgramUI.UpgradeUntil + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    CongregationGoldPurchaseButtonText = _nwsDataObject.ProgramUI.Upgrade;
                    NewExpiryDate = _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate;
                }
            }
            // congregation gold
            else if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGold || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGoldLimitedFinance)
            {
                // A gold holder can renew gold or renew at a lower tier. Outside the window all
                // three descriptions show the window message.
                IndividualPurchaseButtonText = CongregationSilverPurchaseButtonText = _nwsDataObject.ProgramUI.DowngradeRenew;
                CongregationGoldPurchaseButtonText = _nwsDataObject.ProgramUI.Renew;

                if ((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    NewExpiryDate = _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(1);
                    IndividualPurchaseDescription = _nwsDataObject.ProgramUI.DowngradeRenewUntil + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    CongregationSilverPurchaseDescription = _nwsDataObject.ProgramUI.DowngradeRenewUntil;
                    CongregationGoldPurchaseDescription = _nwsDataObject.ProgramUI.RenewUntil;

                    YearsList = new List<DateTime>() { _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(1), _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(2) };

                    if (LimitedFinancialMeansEnabled == true && StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode))
                    {
                        NewExpiryDate = _nwsDataObject.RegistrationProcessor.RegistrationExpiryDate.AddYears(2);
                        IndividualPurchaseDescription = _nwsDataObject.ProgramUI.DowngradeRenewUntil + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        CongregationSilverPurchaseDescription = _nwsDataObject.ProgramUI.DowngradeRenewUntil + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                        CongregationGoldPurchaseDescription = _nwsDataObject.ProgramUI.RenewUntil + _nwsDataObject.ProgramUI.SPACECHAR + NewExpiryDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }
                }
                else
                {
                    // NewExpiryDate is not assigned on this path and keeps its previous value.
                    CongregationSilverPurchaseDescription = CongregationGoldPurchaseDescription = IndividualPurchaseDescription = _nwsDataObject.ProgramUI.RenewAvailableWithinXDaysExpiry.Replace(" X ", " " + ProgramConstants.RENEW_WITHIN_DAYS.ToString() + " ");
                }
            }

            // CanRenew2Years depends on the YearsList just rebuilt, so it is re-announced here.
            RaisePropertyChanged("CanRenew2Years");
        }

        /// <summary>
        /// Refreshes DaysToUpgrade first, because the upgrade prices prorate by it. It then caches
        /// each tier's price and builds a cost text of the form "$" price " USD", with a second
        /// line naming the period.
        /// </summary>
        private void SetPrices()
        {
            DaysToUpgrade = GetDaysToUpgrade();

            IndividualPurchaseCost = GetIndividualPrice();
            CongregationSilverPurchaseCost = GetCongregationSilverPrice();
            CongregationGoldPurchaseCost = GetCongregationGoldPrice();

            // The prices are recomputed here instead of reusing the values cached just above. Both
            // calls see the same state, so they give the same numbers.
            IndividualPurchaseCostText = "$" + GetIndividualPrice().ToString() + " USD";
            CongregationSilverPurchaseCostText = "$" + GetCongregationSilverPrice().ToString() + " USD";
            CongregationGoldPurchaseCostText = "$" + GetCongregationGoldPrice().ToString() + " USD";

            // individual
            if (LimitedFinancialMeansEnabled == true && StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode))
                IndividualPurchaseCostText = IndividualPurchaseCostText + Environment.NewLine + "(" + _nwsDataObject.ProgramUI.TwoYears + ")";
            else
                IndividualPurchaseCostText = IndividualPurchaseCostText + Environment.NewLine + "(" + _nwsDataObject.ProgramUI.OneYear + ")";

            // congregation silver
            if (SelectedSilverYearIndex == 1)
                CongregationSilverPurchaseCostText = CongregationSilverPurchaseCostText + Environment.NewLine + "(" + _nwsDataObject.ProgramUI.TwoYears + " " + _nwsDataObject.ProgramUI.Save10Percent + ")";
            else if (CongregationSilverPaymentType == PaymentTypes.CongregationSilver)
            {
                // A one-year plain silver purchase is labelled as one year, or as two years in the
                // fourth-list LFM case. The two-year choice above gets the saving label instead. A
                // one-year upgrade gets no period line because it covers only the remaining days.
                if (LimitedFinancialMeansEnabled == true && StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode))
                    CongregationSilverPurchaseCostText = CongregationSilverPurchaseCostText + Environment.NewLine + "(" + _nwsDataObject.ProgramUI.TwoYears + ")";
                else
                    CongregationSilverPurchaseCostText = CongregationSilverPurchaseCostText + Environment.NewLine + "(" + _nwsDataObject.ProgramUI.OneYear + ")";
            }

            // congregation gold
            if (SelectedGoldYearIndex == 1)
                CongregationGoldPurchaseCostText = CongregationGoldPurchaseCostText + Environment.NewLine + "(" + _nwsDataObject.ProgramUI.TwoYears + " " + _nwsDataObject.ProgramUI.Save10Percent + ")";
            else if (CongregationGoldPaymentType == PaymentTypes.CongregationGold)
            {
                // Same labelling rule as silver: a plain one-year gold purchase shows its period,
                // and a one-year upgrade shows none.
                if (LimitedFinancialMeansEnabled == true && StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode))
                    CongregationGoldPurchaseCostText = CongregationGoldPurchaseCostText + Environment.NewLine + "(" + _nwsDataObject.ProgramUI.TwoYears + ")";
                else
                    CongregationGoldPurchaseCostText = CongregationGoldPurchaseCostText + Environment.NewLine + "(" + _nwsDataObject.ProgramUI.OneYear + ")";
            }
        }
        /// <summary>
        /// Applies the discount constant of whichever StringTable list holds the country code,
        /// checked second, third, then fourth. A code in none of them keeps the price unchanged.
        /// The result is rounded up to the next 0.50: a discounted 37.2 gives 37.2 / 0.5 = 74.4,
        /// ceiling 75, times 0.5 = 37.5, while an exact 37.5 stays 37.5.
        /// </summary>
        private double GetLFMPrice(double originalPrice)
        {
            double price = 0.0;

            if (StringTable.SecondStringList.Contains(_nwsDataObject.Congregation.CountryCode))
            {
                price = originalPrice * (1.0 - ProgramConstants.LFM_CATEGORY2_DISCOUNT);
            }
            else if (StringTable.ThirdStringList.Contains(_nwsDataObject.Congregation.CountryCode))
            {
                price = originalPrice * (1.0 - ProgramConstants.LFM_CATEGORY3_DISCOUNT);
            }
            else if (StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode))
            {
                price = originalPrice * (1.0 - ProgramConstants.LFM_CATEGORY4_DISCOUNT);
            }
            else
            {
                price = originalPrice;
            }

            // round up to nearest .50
            return Math.Ceiling(price / 0.5) * 0.5;
        }

        /// <summary>
        /// One-year individual price. It is discounted and rounded only when LFM is enabled.
        /// </summary>
        private double GetIndividualPrice()
        {
            double price = LimitedFinancialMeansEnabled ? GetLFMPrice(ProgramConstants.INDIVIDUAL_COST_USD) : ProgramConstants.INDIVIDUAL_COST_USD;
            return price;
        }
        /// <summary>
        /// Prices silver by payment type and year index. A plain purchase is the one-year price, or
        /// Get2YearPrice of it. An individual upgrade outside the renewal window pays only
        /// GetUpgradePrice for the remaining days. Inside the window it pays a new one- or two-year
        /// silver price plus that same prorated difference. Under LFM every input price first
        /// passes through GetLFMPrice.
        /// </summary>
        private double GetCongregationSilverPrice()
        {
            if (CongregationSilverPaymentType == PaymentTypes.CongregationSilver)
            {
                // 1 YEAR
                if (SelectedSilverYearIndex == 0)
                {
                    double price = LimitedFinancialMeansEnabled ? GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD) : ProgramConstants.CONGREGATION_SILVER_COST_USD;
                    return price;
                }
                // 2 YEARS
                else
                {
                    double price = LimitedFinancialMeansEnabled ? Get2YearPrice(GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD)) : Get2YearPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD);
                    return price;
                }
            }
            else if (CongregationSilverPaymentType == PaymentTypes.IndividualToCongregationSilver)
            {
                // within renewal period
                if ((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    // 1YEAR
                    if (SelectedSilverYearIndex == 0)
                    {
                        double price = LimitedFinancialMeansEnabled ?
                            // regular price minus lfm, lfm price user already has
                            GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD) + GetUpgradePrice(GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD), GetLFMPrice(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE) :
                            // regular price 
                            ProgramConstants.CONGREGATION_SILVER_COST_USD + GetUpgradePrice(ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                        return price;
                    }
                    // 2YEARS
                    else
                    {
                        double price = LimitedFinancialMeansEnabled ?
                            // regular price minus lfm, lfm price user already has
                            Get2YearPrice(GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD)) + GetUpgradePrice(GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD), GetLFMPrice(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE) :
                            // regular price 
                            Get2YearPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD) + GetUpgradePrice(ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                        return price;
                    }
                }
                // regular, 1 YEAR license only
                else
                {
                    double price = LimitedFinancialMeansEnabled ?
                        // regular price minus lfm, lfm price user already has
                        GetUpgradePrice(GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD), GetLFMPrice(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE) :
                        // regular price 
                        GetUpgradePrice(ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                    return price;
                }
            }
            else
            {
                // Payment type None, which SetPaymentTypes gives for any unlisted licence kind,
                // prices at 0.
                return 0.0;
            }
        }
        /// <summary>
        /// Same structure as the silver price, with two upgrade sources. From individual, the
        /// individual price is the base of the difference. From silver, the silver price is the
        /// base. A gold holder falls under the plain CongregationGold case.
        /// </summary>
        private double GetCongregationGoldPrice()
        {
            if (CongregationGoldPaymentType == PaymentTypes.CongregationGold)
            {
                // regular, 1 YEAR license only
                if (SelectedGoldYearIndex == 0)
                {
                    double price = LimitedFinancialMeansEnabled ? GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD) : ProgramConstants.CONGREGATION_GOLD_COST_USD;
                    return price;
                }
                // 2YEARS
                else
                {
                    double price = LimitedFinancialMeansEnabled ? Get2YearPrice(GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD)) : Get2YearPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD);
                    return price;
                }
            }
            else if (CongregationGoldPaymentType == PaymentTypes.IndividualToCongregationGold)
            {
                // within renewal period
                if ((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    // 1YEAR
                    if (SelectedGoldYearIndex == 0)
                    {
                        double price = LimitedFinancialMeansEnabled ?
                            // regular price minus lfm, lfm price user already has
                            GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD) + GetUpgradePrice(GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD), GetLFMPrice(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE) :
                            // regular price 
                            ProgramConstants.CONGREGATION_GOLD_COST_USD + GetUpgradePrice(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                        return price;
                    }
                    // 2YEARS
                    else
                    {
                        double price = LimitedFinancialMeansEnabled ?
                            // regular price minus lfm, lfm price user already has
                            Get2YearPrice(GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD)) + GetUpgradePrice(GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD), GetLFMPrice(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE) :
                            // regular price 
                            Get2YearPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD) + GetUpgradePrice(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                        return price;
                    }
                }
                // regular, 1 YEAR license only
                else
                {
                    double price = LimitedFinancialMeansEnabled ?
                        // regular price minus lfm, lfm price user already has
                        GetUpgradePrice(GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD), GetLFMPrice(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE) :
                        // regular price 
                        GetUpgradePrice(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                    return price;
                }
            }
            else if (CongregationGoldPaymentType == PaymentTypes.CongregationSilverToGold)
            {
                // within renewal period
                if ((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    // 1YEAR
                    if (SelectedGoldYearIndex == 0)
                    {
                        double price = LimitedFinancialMeansEnabled ?
                            // regular price minus lfm, lfm price user already has
                            GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD) + GetUpgradePrice(GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD), GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD), ProgramConstants.USD_UPGRADE_FEE) :
                            // regular price 
                            ProgramConstants.CONGREGATION_GOLD_COST_USD + GetUpgradePrice(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                        return price;
                    }
                    // 2YEARS
                    else
                    {
                        double price = LimitedFinancialMeansEnabled ?
                            // regular price minus lfm, lfm price user already has
                            Get2YearPrice(GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD)) + GetUpgradePrice(GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD), GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD), ProgramConstants.USD_UPGRADE_FEE) :
                            // regular price 
                            Get2YearPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD) + GetUpgradePrice(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                        return price;
                    }
                }
                // regular, 1 YEAR license only
                else
                {
                    double price = LimitedFinancialMeansEnabled ?
                        // regular price minus lfm, lfm price user already has
                        GetUpgradePrice(GetLFMPrice(ProgramConstants.CONGREGATION_GOLD_COST_USD), GetLFMPrice(ProgramConstants.CONGREGATION_SILVER_COST_USD), ProgramConstants.USD_UPGRADE_FEE) :
                        // regular price 
                        GetUpgradePrice(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                    return price;
                }
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Prorates the price difference by remaining days over 365, adds the fixed fee, and rounds
        /// up to the next 0.50. With prices 100 and 40, 73 days and a fee of 5: 60 * 0.2 + 5 = 17,
        /// and 17 / 0.5 = 34 with ceiling 34, giving 17.0. With a difference of 61 instead: 12.2 +
        /// 5 = 17.2, 34.4 with ceiling 35, giving 17.5.
        /// </summary>
        private double GetUpgradePrice(double upgradeToPrice, double upgradeFromPrice, double fee)
        {
            // round up to nearest .50
            return Math.Ceiling((((upgradeToPrice - upgradeFromPrice) * (DaysToUpgrade / 365.0)) + fee) / 0.5) * 0.5;
        }
        /// <summary>
        /// Doubles the yearly price, applies TWO_YEAR_DISCOUNT once, and rounds up to 0.50. With a
        /// discount of 0.1 and a price of 33: 33 * 2 * 0.9 = 59.4, then 118.8 with ceiling 119,
        /// giving 59.5.
        /// </summary>
        private double Get2YearPrice(double price)
        {
            // round up to nearest .50 (2 year price)
            return Math.Ceiling((price * 2 * (1.0 - ProgramConstants.TWO_YEAR_DISCOUNT)) / 0.5) * 0.5;
        }

        /// <summary>
        /// TimeSpan.Days already drops the fractional day, so 100.9 days left gives 100, and the
        /// ceiling of that whole number changes nothing. A past expiry gives a negative count.
        /// </summary>
        private int GetDaysToUpgrade()
        {
            return (int)Math.Ceiling((double)((_nwsDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days));
        }


        /// <summary>
        /// Thin wrapper: the link is always built for the currency currently held in
        /// SelectedCurrency.
        /// </summary>
        private async Task<string> GetPaymentLinkAsync(RegistrationKind registrationTypeToPurchase)
        {
            string strLink = await CreatePinPaymentsPaymentLinkAsync(SelectedCurrency, registrationTypeToPurchase);
            return strLink;
        }

        /// <summary>
        /// Converts the cached USD price into the target currency, then works out the tip in that
        /// currency. A 10% or 20% tip is taken from the converted amount, and a custom tip is its
        /// USD value times the same rate. For example, 50 USD at a rate of 1.5 with a 10% tip gives
        /// an amount of 75 and a tip of 7.5, and a custom 5 USD tip also gives 7.5.
        /// </summary>
        private async Task<(double amount, double tipAmount)> GetAmountAndTipAsync(RegistrationKind registrationTypeToPurchase, CurrencyCodes currency)
        {
            double amount = GetPurchaseLinkAmount(registrationTypeToPurchase);
            double tipAmount = 0;

            double exchangeRate = await GetUSDtoCurrencyExchangeRateAsync(currency);
            amount = amount * exchangeRate;

            if (SelectedTipType == PercentageOptions.Other)
            {
                // A set custom tip rounds the converted amount to one decimal as well. Percentage
                // tips and no tip leave the amount unrounded.
                if (TipOtherAmount != null)
                    amount = Math.Round(amount, 1, MidpointRounding.AwayFromZero);
            }

            if(SelectedTipType == PercentageOptions.Percent10)
            {
                tipAmount = amount * 0.1;
            }
            else if (SelectedTipType == PercentageOptions.Percent20)
            {
                tipAmount = amount * 0.2;
            }
            else if (SelectedTipType == PercentageOptions.Other)
            {
                if (TipOtherAmount != null)
                    tipAmount = (double)TipOtherAmount * exchangeRate;
            }

            // The tip is always rounded to one decimal with halves away from zero, so 7.25 becomes
            // 7.3.
            tipAmount = Math.Round(tipAmount, 1, MidpointRounding.AwayFromZero);
            return (amount, tipAmount);
        }
        
        /// <summary>
        /// Builds the hosted payment page address. It first posts the order, with encrypted
        /// personal fields, to the configured order endpoint. A usable reply supplies an order
        /// reference that goes into the page query string. Otherwise the reason is logged and an
        /// address carrying the country and congregation ID is returned instead. Any exception
        /// returns a string starting with "_", which the caller treats as a connection problem.
        /// </summary>
        private async Task<string> CreatePinPaymentsPaymentLinkAsync(CurrencyCodes currency, RegistrationKind registrationTypeToPurchase)
        {
            try
            {
                // The server copy includes the prefix and the country. The user copy drops both
                // and turns spaces into '+' for use in the query string.
                string descriptionServer = GetPurchaseLinkDescription(registrationTypeToPurchase, true, true);
                string descriptionUser = GetPurchaseLinkDescription(registrationTypeToPurchase, false, false).Replace(" ", "+");

                // The USD account applies unless the currency is one of the four with its own
                // account; None also ends up on the USD account.
                string pinPaymentsAccountID = ProgramConstants.PIN_PAYMENTS_USD_ID;
                if (currency == CurrencyCodes.AUD)
                    pinPaymentsAccountID = ProgramConstants.PIN_PAYMENTS_AUD_ID;
                if (currency == CurrencyCodes.GBP)
                    pinPaymentsAccountID = ProgramConstants.PIN_PAYMENTS_GBP_ID;
                if (currency == CurrencyCodes.EUR)
                    pinPaymentsAccountID = ProgramConstants.PIN_PAYMENTS_EUR_ID;
                if (currency == CurrencyCodes.CAD)
                    pinPaymentsAccountID = ProgramConstants.PIN_PAYMENTS_CAD_ID;

                // The amount sent to the server and written into the page is the converted price
                // plus the tip, and tipAmount is also sent on its own.
                var (amount, tipAmount) = await GetAmountAndTipAsync(registrationTypeToPurchase, currency);

                //add tip into amount
                amount += tipAmount;

                // encryption
                string firstName = EncryptionHelper.EncryptV2Argon2idGcm(_nwsDataObject.Settings.FirstName, _nwsDataObject.Config.REGISTRATION_PI_KEY, "firstName");
                // First name and email are each passed to EncryptionHelper.EncryptV2Argon2idGcm
                // with REGISTRATION_PI_KEY and the field name as third argument. The email is
                // trimmed first, and an MD5 hash of the same trimmed text is sent alongside.
                string email = EncryptionHelper.EncryptV2Argon2idGcm(_nwsDataObject.Settings.Email.Trim(), _nwsDataObject.Config.REGISTRATION_PI_KEY, "email");
                string emailHash = EncryptionHelper.GetMD5Hash(_nwsDataObject.Settings.Email.Trim());

                // INTERNET
                ResponseModel response = await _nwsDataObject.Config.PINPAYMENTS_CREATE_ORDER_LINK
                    .WithHeader("Content-Type", "application/json; charset=utf-8")
                    .PostJsonAsync(new
                    {
                        description = descriptionServer,
                        amount = amount,
                        tipAmount = tipAmount,
                        currencyCode = currency.ToString(),
                        congregationID = _nwsDataObject.Congregation.ID,
                        firstName = firstName,
                        email = email,
                        emailHash = emailHash,
                        countryCode = _nwsDataObject.GetCongregationCountryEnglish.Replace("(", "").Replace(")", ""),
                        countryCodeInternet = _nwsDataObject.Settings.CountryInternet.Replace("(", "").Replace(")", ""),
                        countryCodeWindows = _nwsDataObject.Settings.CountryWindows.Replace("(", "").Replace(")", "")
                    }).ReceiveJson<ResponseModel>().ConfigureAwait(continueOnCapturedContext: false);

                // Any reply that is not null and whose result is not "ERROR" is accepted. Its
                // orderReference goes into the second custom field of the payment page.
                if (response != null && response.result != "ERROR")
                {
                    string orderReference = (string)response.orderReference;
                    return $"https://pay.pinpayments.com/{pinPaymentsAccountID}/sc?amount={amount}&amount_editable=false&description={descriptionUser}&email={_nwsDataObject.Settings.Email}&field2label=Order%20Reference%20(DO%20NOT%20CHANGE)&amp;field2value={orderReference}&amp;field1label=Congregation%20ID&amp;field1value={_nwsDataObject.Congregation.ID}&amp;";
                }
                else
                {
                    if (response != null)
                    {
                        LogWriter.WriteErrorLog("CreateUSDPinPaymentsPaymentLinkAsync() Error. response: " + response.result);
                    }
                    else
                    {
                        LogWriter.WriteErrorLog("CreateUSDPinPaymentsPaymentLinkAsync() Error. response is null");
                    }

                    // Without an order reference the page fields carry the country name and the
                    // congregation ID instead, so payment can still go ahead.
                    return $"https://pay.pinpayments.com/{pinPaymentsAccountID}/sc?amount={amount}&amount_editable=false&description={descriptionUser}&email={_nwsDataObject.Settings.Email}&field1label=Country&amp;field1value={_nwsDataObject.GetCongregationCountryEnglish}&amp;field2label=Congregation%20ID&amp;field2value={_nwsDataObject.Congregation.ID}&amp;";
                }
            }
            catch (Exception ex)
            {
                // The leading underscore marks this value as an error text, not an address.
                // ShowRegistrationPurchaseConfirmView checks for it.
                return "_" + _nwsDataObject.ProgramUI.Error + ": " + ex.ToString();
            }
        }
        
        /// <summary>
        /// Returns the price cached by the last SetPrices run. Any other registration kind gives 0.
        /// </summary>
        private double GetPurchaseLinkAmount(RegistrationKind registrationTypeToPurchase)
        {
            double amount = 0.0;

            if (registrationTypeToPurchase == RegistrationKind.Individual)
            {
                amount = IndividualPurchaseCost;
            }
            else if (registrationTypeToPurchase == RegistrationKind.CongregationSilver)
            {
                amount = CongregationSilverPurchaseCost;
            }
            else if (registrationTypeToPurchase == RegistrationKind.CongregationGold)
            {
                amount = CongregationGoldPurchaseCost;
            }

            return amount;
        }
        
        /// <summary>
        /// Builds a description from several parts in order: an optional fixed prefix, the purchase
        /// kind (named as an upgrade when the current licence is a lower tier), " (2 Years)" for a
        /// two-year choice when LFM is off, and " (Limited Financial Means)" when LFM is on. Then
        /// come the new expiry as yyyy-MM-dd and, optionally, the congregation's country in
        /// English.
        /// </summary>
        private string GetPurchaseLinkDescription(RegistrationKind registrationTypeToPurchase, bool includeHeader, bool includeCountry)
        {
            string descriptionServer = "";
            if (includeHeader)
                descriptionServer = "New World Scheduler - ";

            if (registrationTypeToPurchase == RegistrationKind.Individual)
            {
                descriptionServer = descriptionServer + "Individual";
            }
            else if (registrationTypeToPurchase == RegistrationKind.CongregationSilver)
            {
                if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
                {
                    descriptionServer = descriptionServer + "Upgrade Individual to Congregation Silver";
                }
                else
                {
                    descriptionServer = descriptionServer + "Congregation Silver";
                }

                if(LimitedFinancialMeansEnabled == false)
                {
                    if (SelectedSilverYearIndex == 1)
                        descriptionServer = descriptionServer + " (2 Years)";
                }
            }
            else if (registrationTypeToPurchase == RegistrationKind.CongregationGold)
            {
                if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
                {
                    descriptionServer = descriptionServer + "Upgrade Individual to Congregation Gold";
                }
                else if (_nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver || _nwsDataObject.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance)
                {
                    descriptionServer = descriptionServer + "Upgrade Congregation Silver to Gold";
                }
                else
                {
                    descriptionServer = descriptionServer + "Congregation Gold";
                }

                if (LimitedFinancialMeansEnabled == false)
                {
                    if (SelectedGoldYearIndex == 1)
                        descriptionServer = descriptionServer + " (2 Years)";
                }
            }

            if (LimitedFinancialMeansEnabled == true)
                descriptionServer = descriptionServer + " (Limited Financial Means)";

            // The invariant culture keeps the date text the same whatever the user's regional
            // settings.
            descriptionServer = descriptionServer + " (" + NewExpiryDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ")";

            if (includeCountry == true)
                descriptionServer = descriptionServer + " " + _nwsDataObject.GetCongregationCountryEnglish;

            return descriptionServer;
        }

        /// <summary>
        /// Recomputes the selected tier's USD price and adds the tip: 10% or 20% of the price, or
        /// the custom amount. A price of 40 with 20% shows "$48 USD", and with a custom tip of 5 it
        /// shows "$45 USD". No currency conversion or rounding is applied here, unlike the payment
        /// link amount.
        /// </summary>
        private void SetConfirmationAmountText()
        {
            double amount;

            if (SelectedPurchaseType == PurchaseTypes.Individual)
            {
                amount = GetIndividualPrice();
            }
            else if (SelectedPurchaseType == PurchaseTypes.CongregationSilver)
            {
                amount = GetCongregationSilverPrice();
            }
            else
            {
                amount = GetCongregationGoldPrice();
            }

            // add tip amount
            if (SelectedTipType == PercentageOptions.Percent10)
            {
                amount = amount + (amount * 0.1);
            }
            else if (SelectedTipType == PercentageOptions.Percent20)
            {
                amount = amount + (amount * 0.2);
            }
            else if (SelectedTipType == PercentageOptions.Other)
            {
                if(TipOtherAmount != null)
                    amount = amount + (double)TipOtherAmount;
            }

            ConfirmationAmountText = "$" + amount.ToString() + " USD";
        }

        /// <summary>
        /// Sets the LFM state from the country code. Both flags start false. A non-blank code
        /// outside StringTable.FirstStringList marks the user as possibly qualifying, and a code in
        /// FourthStringList switches LFM on without asking. All purchase data is then rebuilt so
        /// the screen matches the new flags.
        /// </summary>
        public void SetLimitedFinancialMeans()
        {
            MightQualifyForLimitedFinancialMeans = false;
            LimitedFinancialMeansEnabled = false;

            if (string.IsNullOrWhiteSpace(_nwsDataObject.Congregation.CountryCode) == false)
            {
                // either category 2,3,4
                if (StringTable.FirstStringList.Contains(_nwsDataObject.Congregation.CountryCode) == false)
                {
                    MightQualifyForLimitedFinancialMeans = true;
                }

                // category 4
                if (StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode) == true)
                {
                    LimitedFinancialMeansEnabled = true;
                }
            }
            
            UpdatePaymentData();
        }
        


        /// <summary>
        /// A new RelayCommand is built on each read. Its CanExecute blocks a second refresh while
        /// IsRefreshing is true.
        /// </summary>
        public ICommand RefreshRegisterationKey
        {
            get { return new RelayCommand(RefreshRegisterationKeyExecute, CanRefreshRegisterationKeyExecute); }
        }
        private bool CanRefreshRegisterationKeyExecute()
        {
            return !IsRefreshing;
        }
        /// <summary>
        /// Refreshes the licence from the server, then rebuilds the purchase data, since the
        /// licence type and expiry may have changed.
        /// </summary>
        private async void RefreshRegisterationKeyExecute()
        {
            IsRefreshing = true;
            await _nwsDataObject.RegistrationProcessor.RefreshLicenseAsync(false);
            
            UpdatePaymentData();
            IsRefreshing = false;
        }

        public ICommand OpenLimitedFinancialMeans
        {
            get { return new RelayCommand(OpenLimitedFinancialMeansExecute); }
        }
        /// <summary>
        /// Clears both confirmations so they start unchecked. The dialog is shown only while LFM is
        /// already on, and its result then keeps or clears the flag. The purchase data is rebuilt
        /// in every case.
        /// </summary>
        private void OpenLimitedFinancialMeansExecute()
        {
            ConfirmCountry = false;
            ConfirmQualifyForLimitedFinancialMeans = false;

            if (LimitedFinancialMeansEnabled == true)
            {
                // With the main window as Owner, ShowDialog blocks here until the dialog closes; a
                // result of true keeps LFM on, and false or null turns it off.
                bool? enableLimitedFinancialMeansDialogResult = new RegistrationLimitedFinancialMeansView() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                if (enableLimitedFinancialMeansDialogResult == true)
                    LimitedFinancialMeansEnabled = true;
                else
                    LimitedFinancialMeansEnabled = false;
            }

            UpdatePaymentData();
        }

        public ICommand DisableLimitedFinancialMeans
        {
            get { return new RelayCommand(DisableLimitedFinancialMeansExecute); }
        }
        /// <summary>
        /// Turning LFM off needs a full rebuild, because every price, the year options and the
        /// two-year descriptions depend on it.
        /// </summary>
        private void DisableLimitedFinancialMeansExecute()
        {
            LimitedFinancialMeansEnabled = false;

            UpdatePaymentData();
        }

        public ICommand OpenRegistrationTypes
        {
            get { return new RelayCommand(OpenRegistrationTypesExecute); }
        }
        /// <summary>
        /// Shows the features dialog modally through the application dispatcher, with this view
        /// model as its DataContext.
        /// </summary>
        private void OpenRegistrationTypesExecute()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                new RegistrationFeaturesView { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }));
        }

        /// <summary>
        /// Opens the confirmation dialog modally, and only an OK result continues. The payment link
        /// is then fetched while IsRefreshing is set. A link starting with "_" shows the connection
        /// problem dialog. Otherwise the link opens in the default browser, falling back to
        /// explorer.exe and then to an error dialog telling the user how to set a default browser.
        /// </summary>
        private async Task ShowRegistrationPurchaseConfirmView(RegistrationKind registrationKeyType)
        {
            PurchaseConfirmationAgreePolicies = false;
            bool? registrationPurchaseConfirmDialogResult = new RegistrationPurchaseConfirmView { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

            if (registrationPurchaseConfirmDialogResult == true)
            {
                // IsRefreshing serves as the busy flag here too, which also disables the refresh
                // command during the request.
                IsRefreshing = true;
                string strLink = await GetPaymentLinkAsync(registrationKeyType);
                IsRefreshing = false;

                // The "_" prefix is the only error signal returned by link creation.
                if (strLink.StartsWith("_"))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        new InternetConnectionProblemView { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }));
                    return;
                }

                // OPEN PAYMENT PROCESSOR
                try
                {
                    // Process.Start with a single string hands the address to the shell's default
                    // handler.
                    Process.Start(strLink);
                }
                catch (Exception)
                {
                    try
                    {
                        Process.Start("explorer.exe", strLink);
                    }
                    catch (Exception)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            new CustomErrorMediumView(_nwsDataObject.ProgramUI.ComputerCannotOpenLink, "1) Click Start > Settings > Apps > Default apps" + Environment.NewLine + "2) Under Web browser, change to Google Chrome or Microsoft Edge") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        }));
                    }
                }
            }
        }

        public ICommand IndividualPurchase
        {
            get { return new RelayCommand(IndividualPurchaseExecute, CanIndividualPurchaseExecute); }
        }
        /// <summary>
        /// The purchase commands are unavailable for a sample congregation as well as when the tier
        /// cannot be bought.
        /// </summary>
        private bool CanIndividualPurchaseExecute()
        {
            return CanPurchaseIndividual && !_nwsDataObject.Congregation.Sample;
        }
        /// <summary>
        /// Fills the confirmation values for an individual licence, licensed to the user's email.
        /// It then starts the confirmation flow without waiting for it to finish.
        /// </summary>
        private void IndividualPurchaseExecute()
        {
            SelectedPurchaseType = PurchaseTypes.Individual;
            ConfirmationType = _nwsDataObject.ProgramUI.Individual;
            ConfirmationDescription = IndividualPurchaseDescription;
            ConfirmationLicensedTo = _nwsDataObject.Settings.Email;
            ConfirmationAmountText = IndividualPurchaseCostText;
            SetConfirmationAmountText();

            ShowRegistrationPurchaseConfirmView(RegistrationKind.Individual);
        }


        public ICommand CongregationSilverPurchase
        {
            get { return new RelayCommand(CongregationSilverPurchaseExecute, CanCongregationSilverPurchaseExecute); }
        }
        private bool CanCongregationSilverPurchaseExecute()
        {
            return CanPurchaseCongregationSilver && !_nwsDataObject.Congregation.Sample;
        }
        private void CongregationSilverPurchaseExecute()
        {
            SelectedPurchaseType = PurchaseTypes.CongregationSilver;
            ConfirmationType = _nwsDataObject.ProgramUI.CongregationSilver;
            ConfirmationDescription = CongregationSilverPurchaseDescription;
            // Unless the single-option fourth-list LFM case applies, the selected year's date is
            // appended to the description and becomes NewExpiryDate. This makes the order
            // description match the one- or two-year choice. ElementAtOrDefault gives DateTime's
            // default value if the index is past the end of the list.
            if (LimitedFinancialMeansEnabled == false || StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode) == false)
            {
                if(YearsList.Count > 0)
                {
                    ConfirmationDescription = ConfirmationDescription + " " + YearsList.ElementAtOrDefault(SelectedSilverYearIndex).ToString(_nwsDataObject.Settings.ShortDateFormat);
                    NewExpiryDate = YearsList.ElementAtOrDefault(SelectedSilverYearIndex);
                }
            }
            // Congregation licences are confirmed against the congregation ID instead of the
            // user's email.
            ConfirmationLicensedTo = _nwsDataObject.Congregation.ID;
            SetConfirmationAmountText();

            ShowRegistrationPurchaseConfirmView(RegistrationKind.CongregationSilver);
        }


        public ICommand CongregationGoldPurchase
        {
            get { return new RelayCommand(CongregationGoldPurchaseExecute, CanCongregationGoldPurchaseExecute); }
        }
        private bool CanCongregationGoldPurchaseExecute()
        {
            return CanPurchaseCongregationGold && !_nwsDataObject.Congregation.Sample;
        }
        /// <summary>
        /// Mirrors the silver purchase, using the gold description and SelectedGoldYearIndex.
        /// </summary>
        private void CongregationGoldPurchaseExecute()
        {
            SelectedPurchaseType = PurchaseTypes.CongregationGold;
            ConfirmationType = _nwsDataObject.ProgramUI.CongregationGold;
            ConfirmationDescription = CongregationGoldPurchaseDescription;
            if (LimitedFinancialMeansEnabled == false || StringTable.FourthStringList.Contains(_nwsDataObject.Congregation.CountryCode) == false)
            {
                if (YearsList.Count > 0)
                {
                    ConfirmationDescription = ConfirmationDescription + " " + YearsList.ElementAtOrDefault(SelectedGoldYearIndex).ToString(_nwsDataObject.Settings.ShortDateFormat);
                    NewExpiryDate = YearsList.ElementAtOrDefault(SelectedGoldYearIndex);
                }
            }
            ConfirmationLicensedTo = _nwsDataObject.Congregation.ID;
            SetConfirmationAmountText();

            ShowRegistrationPurchaseConfirmView(RegistrationKind.CongregationGold);
        }

        public ICommand ShowRefundPolicy
        {
            get { return new RelayCommand(ShowRefundPolicyExecute); }
        }
        /// <summary>
        /// Opens the refund policy target with the same chain as the payment link: the shell first,
        /// then explorer.exe, then the error dialog.
        /// </summary>
        private void ShowRefundPolicyExecute()
        {
            try
            {
                Process.Start(ProgramConstants.REFUND_POLICY_FILENAME);
            }
            catch (Exception)
            {
                try
                {
                    Process.Start("explorer.exe", ProgramConstants.REFUND_POLICY_FILENAME);
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        new CustomErrorMediumView(_nwsDataObject.ProgramUI.ComputerCannotOpenLink, "1) Click Start > Settings > Apps > Default apps" + Environment.NewLine + "2) Under Web browser, change to Google Chrome or Microsoft Edge") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }));
                }
            }
        }

        public ICommand ShowLicenseAgreement
        {
            get { return new RelayCommand(ShowLicenseAgreementExecute); }
        }
        /// <summary>
        /// Opens the licence agreement with the same shell, explorer.exe and error dialog fallback
        /// chain.
        /// </summary>
        private void ShowLicenseAgreementExecute()
        {
            try
            {
                Process.Start(ProgramConstants.LICENSE_AGREEMENT_FILENAME);
            }
            catch (Exception)
            {
                try
                {
                    Process.Start("explorer.exe", ProgramConstants.LICENSE_AGREEMENT_FILENAME);
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        new CustomErrorMediumView(_nwsDataObject.ProgramUI.ComputerCannotOpenLink, "1) Click Start > Settings > Apps > Default apps" + Environment.NewLine + "2) Under Web browser, change to Google Chrome or Microsoft Edge") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }));
                }
            }
        }

        public ICommand ShowPrivacyPolicy
        {
            get { return new RelayCommand(ShowPrivacyPolicyExecute); }
        }
        /// <summary>
        /// Opens the privacy policy with the same shell, explorer.exe and error dialog fallback
        /// chain.
        /// </summary>
        private void ShowPrivacyPolicyExecute()
        {
            try
            {
                Process.Start(ProgramConstants.PRIVACY_POLICY_FILENAME);
            }
            catch (Exception)
            {
                try
                {
                    Process.Start("explorer.exe", ProgramConstants.PRIVACY_POLICY_FILENAME);
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        new CustomErrorMediumView(_nwsDataObject.ProgramUI.ComputerCannotOpenLink, "1) Click Start > Settings > Apps > Default apps" + Environment.NewLine + "2) Under Web browser, change to Google Chrome or Microsoft Edge") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }));
                }
            }
        }



        /// <summary>
        /// Returns 1 for USD. Otherwise it reads the rate for the currency from the exchange-rate
        /// service and accepts it only within 15% of the built-in default. A rate outside that
        /// band, or a failed download or parse, gives the default. With a default of 1.5 the
        /// accepted range is 1.275 to 1.725, so a fetched 1.8 returns 1.5.
        /// </summary>
        private async Task<double> GetUSDtoCurrencyExchangeRateAsync(CurrencyCodes currency)
        {
            double defaultExchangeRate = 0;

            if (currency == CurrencyCodes.USD)
                return 1.0;
            
            if (currency == CurrencyCodes.AUD)
                defaultExchangeRate = ProgramConstants.USD_TO_AUD_RATE;

            if (currency == CurrencyCodes.GBP)
                defaultExchangeRate = ProgramConstants.USD_TO_GBP_RATE;

            if (currency == CurrencyCodes.EUR)
                defaultExchangeRate = ProgramConstants.USD_TO_EUR_RATE;

            if (currency == CurrencyCodes.CAD)
                defaultExchangeRate = ProgramConstants.USD_TO_CAD_RATE;


            // Random.Next(Count) gives an index from 0 to Count - 1, so each request uses one key
            // picked at random from the configured list.
            string apiKey = _nwsDataObject.Config.FREE_CURRENCY_API_KEYS.ElementAt(NWSDataObject.Random.Next(_nwsDataObject.Config.FREE_CURRENCY_API_KEYS.Count));

            try
            {
                var webClient = new WebClient() { Encoding = System.Text.Encoding.UTF8 };
                // One request fetches all four rates, and only the one for the requested currency
                // is read from the reply.
                string url = "https://api.freecurrencyapi.com/v1/latest?apikey=" + apiKey + "&currencies=AUD,GBP,EUR,CAD";
                var jsonData = await webClient.DownloadStringTaskAsync(url);
                // The reply is read dynamically as data followed by the currency code. A missing
                // entry or a non-numeric value throws, and the catch below returns the default.
                dynamic jsonObject = JsonConvert.DeserializeObject(jsonData);

                if (currency == CurrencyCodes.AUD)
                {
                    double rawAUDtoUSD = (double)jsonObject["data"]["AUD"];
                    double rate = rawAUDtoUSD;
                    // A rate above 115% or below 85% of the default is replaced by the default.
                    if (rate > (defaultExchangeRate * 1.15) || rate < (defaultExchangeRate * 0.85))
                        return defaultExchangeRate;
                    else
                        return rate;
                }
                else if (currency == CurrencyCodes.GBP)
                {
                    double rawGBPtoUSD = (double)jsonObject["data"]["GBP"];
                    double rate = rawGBPtoUSD;
                    if (rate > (defaultExchangeRate * 1.15) || rate < (defaultExchangeRate * 0.85))
                        return defaultExchangeRate;
                    else
                        return rate;
                }
                else if (currency == CurrencyCodes.EUR)
                {
                    double rawEURtoUSD = (double)jsonObject["data"]["EUR"];
                    double rate = rawEURtoUSD;
                    if (rate > (defaultExchangeRate * 1.15) || rate < (defaultExchangeRate * 0.85))
                        return defaultExchangeRate;
                    else
                        return rate;
                }
                else if (currency == CurrencyCodes.CAD)
                {
                    double rawCADtoUSD = (double)jsonObject["data"]["CAD"];
                    double rate = rawCADtoUSD;
                    if (rate > (defaultExchangeRate * 1.15) || rate < (defaultExchangeRate * 0.85))
                        return defaultExchangeRate;
                    else
                        return rate;
                }
                else
                {
                    return defaultExchangeRate;
                }
            }
            catch (Exception)
            {
                return defaultExchangeRate;
            }
        }


        /// <summary>
        /// True from the start of TestInternetConnectionExecute until its last check finishes.
        /// </summary>
        public bool Testing
        {
            get { return _testing; }
            set
            {
                if(_testing != value)
                {
                    _testing = value;
                    RaisePropertyChanged("Testing");
                }
            }
        }
        private bool _testing;

        /// <summary>
        /// Each DNS and connect result has three states: null before its check finishes, true when
        /// the check succeeded, and false when it threw.
        /// </summary>
        public bool? Test1DNS
        {
            get { return _test1DNS; }
            set
            {
                if (_test1DNS != value)
                {
                    _test1DNS = value;
                    RaisePropertyChanged("Test1DNS");
                }
            }
        }
        private bool? _test1DNS = null;

        public bool? Test2DNS
        {
            get { return _test2DNS; }
            set
            {
                if (_test2DNS != value)
                {
                    _test2DNS = value;
                    RaisePropertyChanged("Test2DNS");
                }
            }
        }
        private bool? _test2DNS = null;

        public bool? Test3DNS
        {
            get { return _test3DNS; }
            set
            {
                if (_test3DNS != value)
                {
                    _test3DNS = value;
                    RaisePropertyChanged("Test3DNS");
                }
            }
        }
        private bool? _test3DNS = null;

        public bool? Test4DNS
        {
            get { return _test4DNS; }
            set
            {
                if (_test4DNS != value)
                {
                    _test4DNS = value;
                    RaisePropertyChanged("Test4DNS");
                }
            }
        }
        private bool? _test4DNS = null;

        public bool? Test5DNS
        {
            get { return _test5DNS; }
            set
            {
                if (_test5DNS != value)
                {
                    _test5DNS = value;
                    RaisePropertyChanged("Test5DNS");
                }
            }
        }
        private bool? _test5DNS = null;

        public bool? Test1Connect
        {
            get { return _test1Connect; }
            set
            {
                if (_test1Connect != value)
                {
                    _test1Connect = value;
                    RaisePropertyChanged("Test1Connect");
                }
            }
        }
        private bool? _test1Connect = null;

        public bool? Test2Connect
        {
            get { return _test2Connect; }
            set
            {
                if (_test2Connect != value)
                {
                    _test2Connect = value;
                    RaisePropertyChanged("Test2Connect");
                }
            }
        }
        private bool? _test2Connect = null;

        public bool? Test3Connect
        {
            get { return _test3Connect; }
            set
            {
                if (_test3Connect != value)
                {
                    _test3Connect = value;
                    RaisePropertyChanged("Test3Connect");
                }
            }
        }
        private bool? _test3Connect = null;

        public bool? Test4Connect
        {
            get { return _test4Connect; }
            set
            {
                if (_test4Connect != value)
                {
                    _test4Connect = value;
                    RaisePropertyChanged("Test4Connect");
                }
            }
        }
        private bool? _test4Connect = null;

        public bool? Test5Connect
        {
            get { return _test5Connect; }
            set
            {
                if (_test5Connect != value)
                {
                    _test5Connect = value;
                    RaisePropertyChanged("Test5Connect");
                }
            }
        }
        private bool? _test5Connect = null;

        public ICommand ShowTestInternetConnection
        {
            get { return new RelayCommand(ShowTestInternetConnectionExecute); }
        }
        /// <summary>
        /// Opens the diagnostics dialog bound to this view model. The checks themselves run from
        /// the TestInternetConnection command.
        /// </summary>
        private void ShowTestInternetConnectionExecute()
        {
            new TestInternetConnectionView() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        public ICommand TestInternetConnection
        {
            get { return new RelayCommand(TestInternetConnectionExecute); }
        }
        /// <summary>
        /// Clears all ten results to null and sets Testing. It then runs five DNS lookups and five
        /// HTTPS requests one after another, each on a thread-pool thread. Each result is set as
        /// its check finishes, so the dialog fills in step by step. Testing returns to false only
        /// after the last check.
        /// </summary>
        private async void TestInternetConnectionExecute()
        {
            Test1DNS = Test2DNS = Test3DNS = Test4DNS = Test5DNS = Test1Connect = Test2Connect = Test3Connect = Test4Connect = Test5Connect = null;
            Testing = true;

            // DNS TESTS
            await Task.Run(() =>
            {
                try
                {
                    // Dns.GetHostEntry throws when the name cannot be resolved, and the catch
                    // records that as false.
                    Dns.GetHostEntry("microsoft.com");
                    Test1DNS = true;
                }
                catch (Exception)
                {
                    Test1DNS = false;
                }
            });
            await Task.Run(() =>
            {
                try
                {
                    Dns.GetHostEntry("google.com");
                    Test2DNS = true;
                }
                catch (Exception)
                {
                    Test2DNS = false;
                }
            });
            await Task.Run(() =>
            {
                try
                {
                    // The third host comes from the sharing region whose ID matches the user's
                    // setting. If none matches, FirstOrDefault gives null, and the resulting
                    // exception is recorded as false.
                    Dns.GetHostEntry((_nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion).CloudFunction + ".cloudfunctions.net").TrimStart("https://".ToCharArray()));
                    Test3DNS = true;
                }
                catch (Exception)
                {
                    Test3DNS = false;
                }
            });
            await Task.Run(() =>
            {
                try
                {
                    Dns.GetHostEntry("functions-main.example");
                    Test4DNS = true;
                }
                catch (Exception)
                {
                    Test4DNS = false;
                }
            });
            await Task.Run(() =>
            {
                try
                {
                    Dns.GetHostEntry("functions-license.example");
                    Test5DNS = true;
                }
                catch (Exception)
                {
                    Test5DNS = false;
                }
            });

            // CONNECT TESTS
            await Task.Run(() =>
            {
                try
                {
                    // Any response that GetResponse returns counts as success. HttpWebRequest
                    // throws WebException for error status codes and for timeouts, and both are
                    // recorded as false. The 3000 ms timeout bounds each check, and KeepAlive is
                    // off so the connection closes after its response.
                    HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create("https://www.microsoft.com");
                    webReq.KeepAlive = false;
                    webReq.Timeout = 3000;
                    using (HttpWebResponse webRes = (HttpWebResponse)webReq.GetResponse())
                    {
                        Test1Connect = true;
                    }
                }
                catch (Exception)
                {
                    Test1Connect = false;
                }
            });
            await Task.Run(() =>
            {
                try
                {
                    HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create("https://www.google.com");
                    webReq.KeepAlive = false;
                    webReq.Timeout = 3000;
                    using (HttpWebResponse webRes = (HttpWebResponse)webReq.GetResponse())
                    {
                        Test2Connect = true;
                    }
                }
                catch (Exception)
                {
                    Test2Connect = false;
                }
            });
            await Task.Run(() =>
            {
                try
                {
                    // Uses the same region lookup as the third DNS check, and a missing region is
                    // recorded as false in the same way.
                    HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create(_nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion).CloudFunction + ".cloudfunctions.net");
                    webReq.KeepAlive = false;
                    webReq.Timeout = 3000;
                    using (HttpWebResponse webRes = (HttpWebResponse)webReq.GetResponse())
                    {
                        Test3Connect = true;
                    }
                }
                catch (Exception)
                {
                    Test3Connect = false;
                }
            });
            await Task.Run(() =>
            {
                try
                {
                    HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create("https://functions-main.example");
                    webReq.KeepAlive = false;
                    webReq.Timeout = 3000;
                    using (HttpWebResponse webRes = (HttpWebResponse)webReq.GetResponse())
                    {
                        Test4Connect = true;
                    }
                }
                catch (Exception)
                {
                    Test4Connect = false;
                }
            });
            await Task.Run(() =>
            {
                try
                {
                    HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create("https://functions-license.example");
                    webReq.KeepAlive = false;
                    webReq.Timeout = 3000;
                    using (HttpWebResponse webRes = (HttpWebResponse)webReq.GetResponse())
                    {
                        Test5Connect = true;
                    }
                }
                catch (Exception)
                {
                    Test5Connect = false;
                }
            });

            // Cleared only here, after all ten awaited checks, since each check catches its own
            // exceptions.
            Testing = false;
        }
    }
}
