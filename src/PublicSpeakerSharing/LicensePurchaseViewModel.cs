/*
 * Drives the license purchase screens. From the registration kind, expiry date and congregation
 * country code in the shared context, it decides which individual, silver and gold options can be
 * bought, their prices, their new expiry dates and their display text. RefreshPurchaseOptions
 * recomputes plan levels, descriptions, year choices and prices in that order;
 * InitializeFinancialMeansEligibility settles the discount flag and then calls it. Accepting a
 * purchase converts the stored price to the chosen currency, adds a tip, posts an order to the
 * purchase service and opens the returned payment link. The same object backs a diagnostics window
 * that checks five hosts in turn.
 */
using Flurl.Http;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// View model used as the DataContext of the purchase, limited-financial-means, confirmation,
    /// error and diagnostics windows it opens, so every binding in those dialogs reads and writes
    /// this one instance's state.
    /// </summary>
    internal sealed class LicensePurchaseViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Supplies the registration kind, expiry date, country code, UI strings, user settings and
        /// service configuration. Every price, eligibility check and description reads it live, so
        /// results follow the registration held there once RefreshPurchaseOptions runs again.
        /// </summary>
        private readonly CongregationDataViewModel context;

        /// <summary>
        /// Only stores the context. Prices, plan levels and texts stay at their defaults until
        /// InitializeFinancialMeansEligibility or one of the commands calls RefreshPurchaseOptions.
        /// </summary>
        public LicensePurchaseViewModel(CongregationDataViewModel congregationData)
        {
            context = congregationData;
        }

        /// <summary>
        /// True while a license refresh or a payment-link request is in flight. The refresh
        /// command's can-execute test reads it, and PurchaseAsync sets and clears it around the
        /// network call.
        /// </summary>
        private bool isRefreshing;
        public bool IsRefreshing
        {
            get
            {
                return isRefreshing;
            }
            set
            {
                if (isRefreshing != value)
                {
                    isRefreshing = value;
                    base.RaisePropertyChanged("IsRefreshing");
                }
            }
        }

        private string refreshErrorMessage;
        public string RefreshErrorMessage
        {
            get
            {
                return refreshErrorMessage;
            }
            set
            {
                if (refreshErrorMessage != value)
                {
                    refreshErrorMessage = value;
                    base.RaisePropertyChanged("RefreshErrorMessage");
                }
            }
        }

        /// <summary>
        /// True for the three limited-finance registration kinds. It has no backing field and
        /// raises nothing itself, so RefreshPurchaseOptions raises its change notice after the
        /// registration may have changed.
        /// </summary>
        public bool IsCurrentLicenseLimitedFinancialMeans
        {
            get
            {
                return context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGoldLimitedFinance;
            }
        }

        /// <summary>
        /// Candidate new expiry dates: index 0 is one more year and index 1 is two more years. They
        /// count from today for new buyers and from the current expiry for renewals.
        /// UpdateDescriptions empties the list and refills it only when a renewal or new purchase
        /// is possible, so an empty list means no term choice.
        /// </summary>
        private List<DateTime> yearsList = new List<DateTime>();
        public List<DateTime> YearsList
        {
            get
            {
                return yearsList;
            }
            set
            {
                if (yearsList != value)
                {
                    yearsList = value;
                    base.RaisePropertyChanged("YearsList");
                }
            }
        }

        /// <summary>
        /// Index into YearsList for the silver option: 0 for one year, 1 for two years. A change
        /// reruns UpdatePlanLevels before UpdateCosts, because the silver and gold price methods
        /// branch on the plan levels.
        /// </summary>
        private int selectedSilverYearIndex;
        public int SelectedSilverYearIndex
        {
            get
            {
                return selectedSilverYearIndex;
            }
            set
            {
                if (selectedSilverYearIndex != value)
                {
                    selectedSilverYearIndex = value;
                    base.RaisePropertyChanged("SelectedSilverYearIndex");
                    UpdatePlanLevels();
                    UpdateCosts();
                }
            }
        }

        /// <summary>
        /// Gold counterpart of SelectedSilverYearIndex. A change recomputes all three prices, not
        /// only gold.
        /// </summary>
        private int selectedGoldYearIndex;
        public int SelectedGoldYearIndex
        {
            get
            {
                return selectedGoldYearIndex;
            }
            set
            {
                if (selectedGoldYearIndex != value)
                {
                    selectedGoldYearIndex = value;
                    base.RaisePropertyChanged("SelectedGoldYearIndex");
                    UpdatePlanLevels();
                    UpdateCosts();
                }
            }
        }

        /// <summary>
        /// Tier of the purchase in progress. The Execute methods set it just before
        /// UpdateConfirmationAmount reads it, and its setter raises no change notice.
        /// </summary>
        private ProgramStatusTypes selectedPurchaseType;
        public ProgramStatusTypes SelectedPurchaseType
        {
            get
            {
                return selectedPurchaseType;
            }
            set
            {
                selectedPurchaseType = value;
            }
        }

        /// <summary>
        /// True for every value other than Individual, including the enum default before any
        /// purchase is started.
        /// </summary>
        public bool IsPurchasingCongregationLicense
        {
            get
            {
                return SelectedPurchaseType != ProgramStatusTypes.Individual;
            }
        }

        /// <summary>
        /// Whole days from now to the current expiry, refreshed at the start of UpdateCosts and
        /// used by GetProratedUpgradeCost. UpdateConfirmationAmount calls the price methods without
        /// refreshing it, so they use the value from the last UpdateCosts.
        /// </summary>
        private int daysToUpgrade;
        public int DaysToUpgrade
        {
            get
            {
                return daysToUpgrade;
            }
            set
            {
                daysToUpgrade = value;
            }
        }

        /// <summary>
        /// Set in InitializeFinancialMeansEligibility when the congregation's country code is not
        /// in StringTable.FirstStringList. It only signals that the discount may be offered and
        /// does not change prices.
        /// </summary>
        private bool mightQualifyForLimitedFinancialMeans;
        public bool MightQualifyForLimitedFinancialMeans
        {
            get
            {
                return mightQualifyForLimitedFinancialMeans;
            }
            set
            {
                if (mightQualifyForLimitedFinancialMeans != value)
                {
                    mightQualifyForLimitedFinancialMeans = value;
                    base.RaisePropertyChanged("MightQualifyForLimitedFinancialMeans");
                }
            }
        }

        /// <summary>
        /// First of the two confirmations the limited-financial-means dialog requires. Each change
        /// also raises CanEnableLimitedFinancialMeans so the enabling control re-evaluates, and
        /// OpenLimitedFinancialMeans resets it to false each time.
        /// </summary>
        private bool confirmCountry;
        public bool ConfirmCountry
        {
            get
            {
                return confirmCountry;
            }
            set
            {
                if (confirmCountry != value)
                {
                    confirmCountry = value;
                    base.RaisePropertyChanged("ConfirmCountry");
                    base.RaisePropertyChanged("CanEnableLimitedFinancialMeans");
                }
            }
        }

        /// <summary>
        /// Second confirmation, handled the same way as ConfirmCountry.
        /// </summary>
        private bool confirmQualifyForLimitedFinancialMeans;
        public bool ConfirmQualifyForLimitedFinancialMeans
        {
            get
            {
                return confirmQualifyForLimitedFinancialMeans;
            }
            set
            {
                if (confirmQualifyForLimitedFinancialMeans != value)
                {
                    confirmQualifyForLimitedFinancialMeans = value;
                    base.RaisePropertyChanged("ConfirmQualifyForLimitedFinancialMeans");
                    base.RaisePropertyChanged("CanEnableLimitedFinancialMeans");
                }
            }
        }

        /// <summary>
        /// True only when both confirmations are ticked.
        /// </summary>
        public bool CanEnableLimitedFinancialMeans
        {
            get
            {
                return ConfirmCountry && ConfirmQualifyForLimitedFinancialMeans;
            }
        }

        /// <summary>
        /// Whether discounted prices apply. Changing it refreshes only the discount text; prices,
        /// descriptions and year lists are rebuilt only when the caller then runs
        /// RefreshPurchaseOptions, as each method that sets it does.
        /// </summary>
        private bool limitedFinancialMeansEnabled;
        public bool LimitedFinancialMeansEnabled
        {
            get
            {
                return limitedFinancialMeansEnabled;
            }
            set
            {
                if (limitedFinancialMeansEnabled != value)
                {
                    limitedFinancialMeansEnabled = value;
                    base.RaisePropertyChanged("LimitedFinancialMeansEnabled");
                    base.RaisePropertyChanged("LimitedFinancialMeansDiscountText");
                }
            }
        }

        /// <summary>
        /// Builds the discount note shown after the option text. The country code is checked
        /// against the second, third and fourth lists in that order, and the first match chooses
        /// the percentage. A code in none of them, or a disabled discount, gives an empty string.
        /// The text starts with a full stop and a space so it can follow an existing sentence. P0
        /// multiplies by 100 and drops decimals, so a constant of 0.25 shows as 25 percent in the
        /// current culture's layout.
        /// </summary>
        public string LimitedFinancialMeansDiscountText
        {
            get
            {
                if (!LimitedFinancialMeansEnabled)
                {
                    return string.Empty;
                }

                if (StringTable.SecondStringList.Contains(context.Congregation.CountryCode))
                {
                    return ". " + ProgramConstants.LFM_CATEGORY2_DISCOUNT.ToString("P0") + " " + context.ProgramUI.Discount + ".";
                }
                else if (StringTable.ThirdStringList.Contains(context.Congregation.CountryCode))
                {
                    return ". " + ProgramConstants.LFM_CATEGORY3_DISCOUNT.ToString("P0") + " " + context.ProgramUI.Discount + ".";
                }
                else if (StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
                {
                    // The one-year-free note is added only when UpdateDescriptions has filled both
                    // year dates, which happens only for new purchases and for renewals inside the
                    // renewal window.
                    if (YearsList.Count > 1)
                    {
                        return ". " + ProgramConstants.LFM_CATEGORY4_DISCOUNT.ToString("P0") + " " + context.ProgramUI.Discount + ". " + context.ProgramUI.OneYearFree + ".";
                    }
                    else
                    {
                        return ". " + ProgramConstants.LFM_CATEGORY4_DISCOUNT.ToString("P0") + " " + context.ProgramUI.Discount + ".";
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// UpdateDescriptions and UpdateCosts write the description, cost text and button text for
        /// each tier, and the purchase view binds them; each setter notifies only on a real change.
        /// </summary>
        private string individualPurchaseDescription;
        public string IndividualPurchaseDescription
        {
            get
            {
                return individualPurchaseDescription;
            }
            set
            {
                if (individualPurchaseDescription != value)
                {
                    individualPurchaseDescription = value;
                    base.RaisePropertyChanged("IndividualPurchaseDescription");
                }
            }
        }

        private string individualPurchaseCostText;
        public string IndividualPurchaseCostText
        {
            get
            {
                return individualPurchaseCostText;
            }
            set
            {
                if (individualPurchaseCostText != value)
                {
                    individualPurchaseCostText = value;
                    base.RaisePropertyChanged("IndividualPurchaseCostText");
                }
            }
        }

        private string individualPurchaseButtonText;
        public string IndividualPurchaseButtonText
        {
            get
            {
                return individualPurchaseButtonText;
            }
            set
            {
                if (individualPurchaseButtonText != value)
                {
                    individualPurchaseButtonText = value;
                    base.RaisePropertyChanged("IndividualPurchaseButtonText");
                }
            }
        }

        private string congregationSilverPurchaseDescription;
        public string CongregationSilverPurchaseDescription
        {
            get
            {
                return congregationSilverPurchaseDescription;
            }
            set
            {
                if (congregationSilverPurchaseDescription != value)
                {
                    congregationSilverPurchaseDescription = value;
                    base.RaisePropertyChanged("CongregationSilverPurchaseDescription");
                }
            }
        }

        private string congregationSilverPurchaseCostText;
        public string CongregationSilverPurchaseCostText
        {
            get
            {
                return congregationSilverPurchaseCostText;
            }
            set
            {
                if (congregationSilverPurchaseCostText != value)
                {
                    congregationSilverPurchaseCostText = value;
                    base.RaisePropertyChanged("CongregationSilverPurchaseCostText");
                }
            }
        }

        private string congregationSilverPurchaseButtonText;
        public string CongregationSilverPurchaseButtonText
        {
            get
            {
                return congregationSilverPurchaseButtonText;
            }
            set
            {
                if (congregationSilverPurchaseButtonText != value)
                {
                    congregationSilverPurchaseButtonText = value;
                    base.RaisePropertyChanged("CongregationSilverPurchaseButtonText");
                }
            }
        }

        private string congregationGoldPurchaseDescription;
        public string CongregationGoldPurchaseDescription
        {
            get
            {
                return congregationGoldPurchaseDescription;
            }
            set
            {
                if (congregationGoldPurchaseDescription != value)
                {
                    congregationGoldPurchaseDescription = value;
                    base.RaisePropertyChanged("CongregationGoldPurchaseDescription");
                }
            }
        }

        private string congregationGoldPurchaseCostText;
        public string CongregationGoldPurchaseCostText
        {
            get
            {
                return congregationGoldPurchaseCostText;
            }
            set
            {
                if (congregationGoldPurchaseCostText != value)
                {
                    congregationGoldPurchaseCostText = value;
                    base.RaisePropertyChanged("CongregationGoldPurchaseCostText");
                }
            }
        }

        private string congregationGoldPurchaseButtonText;
        public string CongregationGoldPurchaseButtonText
        {
            get
            {
                return congregationGoldPurchaseButtonText;
            }
            set
            {
                if (congregationGoldPurchaseButtonText != value)
                {
                    congregationGoldPurchaseButtonText = value;
                    base.RaisePropertyChanged("CongregationGoldPurchaseButtonText");
                }
            }
        }

        /// <summary>
        /// Selects the pricing path the silver and gold price methods take: a plain tier price, an
        /// upgrade from individual or from silver, or None, which makes the price zero. Only
        /// UpdatePlanLevels sets these values.
        /// </summary>
        private enum PlanLevel { None, Silver, IndividualToSilver, Gold, IndividualToGold, SilverToGold }
        private PlanLevel silverPlanLevel;
        private PlanLevel GetSilverPlanLevel()
        {
            return silverPlanLevel;
        }
        private void SetSilverPlanLevel(PlanLevel level)
        {
            silverPlanLevel = level;
        }

        private PlanLevel goldPlanLevel;
        private PlanLevel GetGoldPlanLevel()
        {
            return goldPlanLevel;
        }
        private void SetGoldPlanLevel(PlanLevel level)
        {
            goldPlanLevel = level;
        }

        /// <summary>
        /// Snapshots of the three prices taken by UpdateCosts. GetBaseCost reads these, so the
        /// amount sent to the purchase service is the price as of the last UpdateCosts, not a fresh
        /// calculation.
        /// </summary>
        private double individualCost;
        private double GetIndividualCost()
        {
            return individualCost;
        }
        private void SetIndividualCost(double cost)
        {
            individualCost = cost;
        }

        private double silverCost;
        private double GetSilverCost()
        {
            return silverCost;
        }
        private void SetSilverCost(double cost)
        {
            silverCost = cost;
        }

        private double goldCost;
        private double GetGoldCost()
        {
            return goldCost;
        }
        private void SetGoldCost(double cost)
        {
            goldCost = cost;
        }

        /// <summary>
        /// Individual purchase is open when there is no active license, or when the expiry is
        /// within RENEW_WITHIN_DAYS days. TimeSpan.Days truncates toward zero, so an expiry 10.9
        /// days away counts as 10. A past expiry gives a negative count, which also passes.
        /// </summary>
        public bool CanPurchaseIndividual
        {
            get
            {
                if (context.RegistrationProcessor.RegistrationType == RegistrationKind.NotRegistered || context.RegistrationProcessor.RegistrationType == RegistrationKind.Expired || context.RegistrationProcessor.RegistrationType == RegistrationKind.Cancelled)
                {
                    return true;
                }
                else if ((context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Silver is also open to the individual kinds as an upgrade at any time. Silver and gold
        /// holders qualify only inside the renewal window.
        /// </summary>
        public bool CanPurchaseCongregationSilver
        {
            get
            {
                if (context.RegistrationProcessor.RegistrationType == RegistrationKind.NotRegistered || context.RegistrationProcessor.RegistrationType == RegistrationKind.Expired || context.RegistrationProcessor.RegistrationType == RegistrationKind.Cancelled || context.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance || context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
                {
                    return true;
                }
                else if ((context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gold is open to the unregistered, expired, cancelled, individual and silver kinds at any
        /// time. Gold holders qualify only inside the renewal window.
        /// </summary>
        public bool CanPurchaseCongregationGold
        {
            get
            {
                if (context.RegistrationProcessor.RegistrationType == RegistrationKind.NotRegistered || context.RegistrationProcessor.RegistrationType == RegistrationKind.Expired || context.RegistrationProcessor.RegistrationType == RegistrationKind.Cancelled || context.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance || context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance)
                {
                    return true;
                }
                else if ((context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Two-year terms are offered only when YearsList holds both dates and the fourth-list
        /// discount is not active, since that discount already sets a two-year expiry.
        /// </summary>
        public bool CanRenew2Years
        {
            get
            {
                return YearsList.Count() > 1 && (!LimitedFinancialMeansEnabled || !StringTable.FourthStringList.Contains(context.Congregation.CountryCode));
            }
        }

        /// <summary>
        /// Expiry the purchase would give. UpdateDescriptions sets it for each case, and the silver
        /// and gold Execute methods overwrite it with the chosen YearsList date;
        /// BuildPurchaseDescription prints it in the order text.
        /// </summary>
        private DateTime newExpiryDate;
        public DateTime NewExpiryDate
        {
            get
            {
                return newExpiryDate;
            }
            set
            {
                newExpiryDate = value;
            }
        }

        /// <summary>
        /// The confirmation fields are plain properties without change notices. The Execute methods
        /// set them before PurchaseAsync opens the dialog, so the dialog reads them when it binds.
        /// </summary>
        private string confirmationType;
        public string ConfirmationType
        {
            get
            {
                return confirmationType;
            }
            set
            {
                confirmationType = value;
            }
        }

        private string confirmationDescription;
        public string ConfirmationDescription
        {
            get
            {
                return confirmationDescription;
            }
            set
            {
                confirmationDescription = value;
            }
        }

        private string confirmationLicensedTo;
        public string ConfirmationLicensedTo
        {
            get
            {
                return confirmationLicensedTo;
            }
            set
            {
                confirmationLicensedTo = value;
            }
        }

        /// <summary>
        /// Unlike the other confirmation fields this one notifies, because tip changes rewrite it
        /// while the confirmation dialog is open.
        /// </summary>
        private string confirmationAmountText;
        public string ConfirmationAmountText
        {
            get
            {
                return confirmationAmountText;
            }
            set
            {
                if (confirmationAmountText != value)
                {
                    confirmationAmountText = value;
                    base.RaisePropertyChanged("ConfirmationAmountText");
                }
            }
        }

        /// <summary>
        /// Policy agreement checkbox in the confirmation dialog. PurchaseAsync clears it before
        /// every dialog, so agreement has to be given again each time.
        /// </summary>
        private bool purchaseConfirmationAgreePolicies;
        public bool PurchaseConfirmationAgreePolicies
        {
            get
            {
                return purchaseConfirmationAgreePolicies;
            }
            set
            {
                if (purchaseConfirmationAgreePolicies != value)
                {
                    purchaseConfirmationAgreePolicies = value;
                    base.RaisePropertyChanged("PurchaseConfirmationAgreePolicies");
                }
            }
        }

        /// <summary>
        /// Moving the tip choice away from Other clears the custom amount. When that amount
        /// actually changes, its own setter recomputes the dialog amount, and this setter
        /// recomputes it once more afterwards.
        /// </summary>
        private PercentageOptions selectedTipType;
        public PercentageOptions SelectedTipType
        {
            get
            {
                return selectedTipType;
            }
            set
            {
                if (selectedTipType != value)
                {
                    selectedTipType = value;
                    base.RaisePropertyChanged("SelectedTipType");
                    base.RaisePropertyChanged("TipTypeOtherSelected");
                    if (value != PercentageOptions.Other)
                    {
                        TipOtherAmount = null;
                    }

                    UpdateConfirmationAmount();
                }
            }
        }

        public bool TipTypeOtherSelected
        {
            get
            {
                return SelectedTipType == PercentageOptions.Other;
            }
        }

        /// <summary>
        /// Custom tip in whole US dollars. Null means none was entered, and both tip calculations
        /// then add nothing for Other.
        /// </summary>
        private int? tipOtherAmount;
        public int? TipOtherAmount
        {
            get
            {
                return tipOtherAmount;
            }
            set
            {
                if (tipOtherAmount != value)
                {
                    tipOtherAmount = value;
                    base.RaisePropertyChanged("TipOtherAmount");
                    UpdateConfirmationAmount();
                }
            }
        }

        /// <summary>
        /// Currency for payment; None means nothing is chosen, which IsCurrencySelected reports to
        /// the dialog. USD, AUD, GBP, EUR and CAD each have their own rate handling and payment
        /// page ID.
        /// </summary>
        private CurrencyCodes selectedCurrency;
        public CurrencyCodes SelectedCurrency
        {
            get
            {
                return selectedCurrency;
            }
            set
            {
                if (selectedCurrency != value)
                {
                    selectedCurrency = value;
                    base.RaisePropertyChanged("SelectedCurrency");
                    base.RaisePropertyChanged("IsCurrencySelected");
                }
            }
        }

        public bool IsCurrencySelected
        {
            get
            {
                return SelectedCurrency != CurrencyCodes.None;
            }
        }

        private int selectedOtherCurrencyIndex;
        public int SelectedOtherCurrencyIndex
        {
            get
            {
                return selectedOtherCurrencyIndex;
            }
            set
            {
                if (selectedOtherCurrencyIndex != value)
                {
                    selectedOtherCurrencyIndex = value;
                    base.RaisePropertyChanged("SelectedOtherCurrencyIndex");
                }
            }
        }

        /// <summary>
        /// Central recompute. Plan levels come first because the price methods branch on them,
        /// descriptions second because they rebuild YearsList, then costs, and then the computed
        /// properties are announced. Last, both year indexes go back to 0. The chained assignment
        /// sets gold first, then silver, and each setter reruns plan levels and costs only if its
        /// index was 1, so a two-year selection is cleared and repriced as one year.
        /// </summary>
        private void RefreshPurchaseOptions()
        {
            UpdatePlanLevels();
            UpdateDescriptions();
            UpdateCosts();
            base.RaisePropertyChanged("IsCurrentLicenseLimitedFinancialMeans");
            base.RaisePropertyChanged("CanPurchaseIndividual");
            base.RaisePropertyChanged("CanPurchaseCongregationSilver");
            base.RaisePropertyChanged("CanPurchaseCongregationGold");
            base.RaisePropertyChanged("LimitedFinancialMeansDiscountText");
            SelectedSilverYearIndex = SelectedGoldYearIndex = 0;
        }

        /// <summary>
        /// Maps the registration kind to the silver and gold pricing paths. Unregistered, expired
        /// or cancelled gives Silver and Gold. The individual kinds give IndividualToSilver and
        /// IndividualToGold, and the silver kinds give Silver and SilverToGold. The gold kinds give
        /// Silver and Gold. Any other kind gives None, so both congregation prices come out as
        /// zero.
        /// </summary>
        private void UpdatePlanLevels()
        {
            if (context.RegistrationProcessor.RegistrationType == RegistrationKind.NotRegistered || context.RegistrationProcessor.RegistrationType == RegistrationKind.Expired || context.RegistrationProcessor.RegistrationType == RegistrationKind.Cancelled)
            {
                SetSilverPlanLevel(PlanLevel.Silver);
            }
            else if (context.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
            {
                SetSilverPlanLevel(PlanLevel.IndividualToSilver);
            }
            else if (context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGold || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGoldLimitedFinance)
            {
                SetSilverPlanLevel(PlanLevel.Silver);
            }
            else
            {
                SetSilverPlanLevel(PlanLevel.None);
            }

            if (context.RegistrationProcessor.RegistrationType == RegistrationKind.NotRegistered || context.RegistrationProcessor.RegistrationType == RegistrationKind.Expired || context.RegistrationProcessor.RegistrationType == RegistrationKind.Cancelled)
            {
                SetGoldPlanLevel(PlanLevel.Gold);
            }
            else if (context.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
            {
                SetGoldPlanLevel(PlanLevel.IndividualToGold);
            }
            else if (context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance)
            {
                SetGoldPlanLevel(PlanLevel.SilverToGold);
            }
            else if (context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGold || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGoldLimitedFinance)
            {
                SetGoldPlanLevel(PlanLevel.Gold);
            }
            else
            {
                SetGoldPlanLevel(PlanLevel.None);
            }
        }

        /// <summary>
        /// Rebuilds YearsList, NewExpiryDate and the description and button texts for the current
        /// program status and registration kind. The renewal branches test whether the expiry is
        /// within RENEW_WITHIN_DAYS. Inside that window they offer dates one or two years past the
        /// current expiry; outside it they show when renewal opens and leave YearsList empty.
        /// </summary>
        private void UpdateDescriptions()
        {
            YearsList.Clear();

            // For the CO version only three of the texts are cleared. YearsList stays empty, and
            // the other texts and NewExpiryDate keep their previous values.
            if (context.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.COVersion)
            {
                CongregationSilverPurchaseDescription = CongregationGoldPurchaseButtonText = IndividualPurchaseDescription = string.Empty;
            }
            else if (context.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial || context.RegistrationProcessor.RegistrationType == RegistrationKind.NotRegistered || context.RegistrationProcessor.RegistrationType == RegistrationKind.Expired || context.RegistrationProcessor.RegistrationType == RegistrationKind.Cancelled)
            {
                NewExpiryDate = DateTime.Now.AddYears(1);
                IndividualPurchaseDescription = context.ProgramUI.LicenseFor + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                CongregationGoldPurchaseDescription = CongregationSilverPurchaseDescription = context.ProgramUI.LicenseFor;

                YearsList = new List<DateTime> { DateTime.Now.AddYears(1), DateTime.Now.AddYears(2) };
                // For a fourth-list country with the discount on, the term is two years from
                // today, and all three descriptions show that date.
                if(LimitedFinancialMeansEnabled && StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
                {
                    NewExpiryDate = DateTime.Now.AddYears(2);
                    CongregationSilverPurchaseDescription = CongregationGoldPurchaseDescription = context.ProgramUI.LicenseFor + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                    IndividualPurchaseDescription = CongregationGoldPurchaseDescription;
                }
                CongregationSilverPurchaseButtonText = CongregationGoldPurchaseButtonText = IndividualPurchaseButtonText = context.ProgramUI.Purchase;
            }
            else if (context.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
            {
                IndividualPurchaseButtonText = context.ProgramUI.Renew;
                // Inside the renewal window the new term runs from the current expiry, so the days
                // left are kept. For example, if RENEW_WITHIN_DAYS were 30 and the expiry were 20
                // days away, the individual renewal would end one year after that expiry.
                if ((context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    IndividualPurchaseDescription = context.ProgramUI.RenewUntil + context.ProgramUI.SPACECHAR + context.RegistrationProcessor.RegistrationExpiryDate.AddYears(1).ToString(context.Settings.ShortDateFormat);
                    NewExpiryDate = context.RegistrationProcessor.RegistrationExpiryDate.AddYears(1);

                    CongregationGoldPurchaseDescription = CongregationSilverPurchaseDescription = context.ProgramUI.UpgradeUntil;
                    CongregationGoldPurchaseButtonText = CongregationSilverPurchaseButtonText = context.ProgramUI.Upgrade;
                    YearsList = new List<DateTime> { context.RegistrationProcessor.RegistrationExpiryDate.AddYears(1), context.RegistrationProcessor.RegistrationExpiryDate.AddYears(2) };
                    if (LimitedFinancialMeansEnabled && StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
                    {
                        // This two-year date counts from today, not from the current expiry.
                        NewExpiryDate = DateTime.Now.AddYears(2);
                        CongregationSilverPurchaseDescription = CongregationGoldPurchaseDescription = context.ProgramUI.LicenseFor + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                        IndividualPurchaseDescription = CongregationGoldPurchaseDescription;
                    }
                }
                else
                {
                    // Outside the window the individual option only explains when renewal becomes
                    // possible, with the bolded day count in place of the [DAYS] token. Upgrades
                    // run only to the existing expiry, so NewExpiryDate stays at that expiry.
                    IndividualPurchaseDescription = context.ProgramUI.RenewAvailableWithinXDaysExpiry.Replace("[DAYS]", "<b>" + ProgramConstants.RENEW_WITHIN_DAYS.ToString() + "</b>");
                    NewExpiryDate = context.RegistrationProcessor.RegistrationExpiryDate;

                    CongregationGoldPurchaseDescription = CongregationSilverPurchaseDescription = context.ProgramUI.UpgradeUntil + context.ProgramUI.SPACECHAR + context.RegistrationProcessor.RegistrationExpiryDate.ToString(context.Settings.ShortDateFormat);
                    CongregationGoldPurchaseButtonText = CongregationSilverPurchaseButtonText = context.ProgramUI.Upgrade;
                }
            }
            else if (context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance)
            {
                // Silver holders can renew silver, move down to individual or upgrade to gold.
                IndividualPurchaseButtonText = context.ProgramUI.DowngradeRenew;
                CongregationSilverPurchaseButtonText = context.ProgramUI.Renew;

                if ((context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    NewExpiryDate = context.RegistrationProcessor.RegistrationExpiryDate.AddYears(1);
                    IndividualPurchaseDescription = context.ProgramUI.DowngradeRenewUntil + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                    CongregationSilverPurchaseDescription = context.ProgramUI.RenewUntil;
                    CongregationGoldPurchaseDescription = context.ProgramUI.UpgradeUntil;
                    CongregationGoldPurchaseButtonText = context.ProgramUI.Upgrade;

                    YearsList = new List<DateTime> { context.RegistrationProcessor.RegistrationExpiryDate.AddYears(1), context.RegistrationProcessor.RegistrationExpiryDate.AddYears(2) };
                    // With the fourth-list discount the renewal adds two years to the current
                    // expiry, and every description shows that date.
                    if (LimitedFinancialMeansEnabled && StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
                    {
                        NewExpiryDate = context.RegistrationProcessor.RegistrationExpiryDate.AddYears(2);
                        IndividualPurchaseDescription = context.ProgramUI.DowngradeRenewUntil + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                        CongregationSilverPurchaseDescription = context.ProgramUI.RenewUntil + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                        CongregationGoldPurchaseDescription = context.ProgramUI.UpgradeUntil + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                    }
                }
                else
                {
                    // Outside the window, silver renewal and the individual downgrade share the
                    // same wait message, and the gold upgrade still runs only to the current
                    // expiry.
                    CongregationSilverPurchaseDescription = context.ProgramUI.RenewAvailableWithinXDaysExpiry.Replace("[DAYS]", "<b>" + ProgramConstants.RENEW_WITHIN_DAYS.ToString() + "</b>");
                    IndividualPurchaseDescription = CongregationSilverPurchaseDescription;
                    CongregationGoldPurchaseDescription = context.ProgramUI.UpgradeUntil + context.ProgramUI.SPACECHAR + context.RegistrationProcessor.RegistrationExpiryDate.ToString(context.Settings.ShortDateFormat);
                    CongregationGoldPurchaseButtonText = context.ProgramUI.Upgrade;
                    NewExpiryDate = context.RegistrationProcessor.RegistrationExpiryDate;
                }
            }
            else if (context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGold || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationGoldLimitedFinance)
            {
                // Gold holders can renew gold or move down to silver or individual; none of the
                // options is an upgrade.
                IndividualPurchaseButtonText = context.ProgramUI.DowngradeRenew;
                CongregationSilverPurchaseButtonText = context.ProgramUI.DowngradeRenew;
                CongregationGoldPurchaseButtonText = context.ProgramUI.Renew;
                if ((context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    NewExpiryDate = context.RegistrationProcessor.RegistrationExpiryDate.AddYears(1);
                    IndividualPurchaseDescription = context.ProgramUI.DowngradeRenewUntil + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                    CongregationSilverPurchaseDescription = context.ProgramUI.DowngradeRenewUntil;
                    CongregationGoldPurchaseDescription = context.ProgramUI.RenewUntil;

                    YearsList = new List<DateTime> { context.RegistrationProcessor.RegistrationExpiryDate.AddYears(1), context.RegistrationProcessor.RegistrationExpiryDate.AddYears(2) };
                    if(LimitedFinancialMeansEnabled && StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
                    {
                        NewExpiryDate = context.RegistrationProcessor.RegistrationExpiryDate.AddYears(2);
                        IndividualPurchaseDescription = context.ProgramUI.DowngradeRenewUntil + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                        CongregationSilverPurchaseDescription = context.ProgramUI.DowngradeRenewUntil + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                        CongregationGoldPurchaseDescription = context.ProgramUI.RenewUntil + context.ProgramUI.SPACECHAR + NewExpiryDate.ToString(context.Settings.ShortDateFormat);
                    }
                }
                else
                {
                    // Outside the window all three options show the wait message. YearsList stays
                    // empty and NewExpiryDate keeps its previous value.
                    CongregationSilverPurchaseDescription = CongregationGoldPurchaseDescription = context.ProgramUI.RenewAvailableWithinXDaysExpiry.Replace("[DAYS]", "<b>" + ProgramConstants.RENEW_WITHIN_DAYS.ToString() + "</b>");
                    IndividualPurchaseDescription = CongregationSilverPurchaseDescription;
                }
            }

            // CanRenew2Years depends on YearsList and the discount flag, so it is announced after
            // the list has been rebuilt.
            base.RaisePropertyChanged("CanRenew2Years");
        }

        /// <summary>
        /// Computes and stores the three prices and their display text. DaysToUpgrade is refreshed
        /// first because the prorated upgrade prices read it. The text is the number in the current
        /// culture followed by DOLLAR_SIGN, then a second line naming the term. A price of 45.5
        /// reads 45.5 plus the sign, with the one-year label below. Each price method runs twice
        /// here: once for the snapshot and once for the text.
        /// </summary>
        private void UpdateCosts()
        {
            DaysToUpgrade = GetDaysUntilExpiry();
            SetIndividualCost(GetIndividualPrice());
            SetSilverCost(GetCongregationSilverPrice());
            SetGoldCost(GetCongregationGoldPrice());
            IndividualPurchaseCostText = GetIndividualPrice().ToString() + ProgramConstants.DOLLAR_SIGN;
            CongregationSilverPurchaseCostText = GetCongregationSilverPrice().ToString() + ProgramConstants.DOLLAR_SIGN;
            CongregationGoldPurchaseCostText = GetCongregationGoldPrice().ToString() + ProgramConstants.DOLLAR_SIGN;

            // The individual term label follows the fourth-list discount, which doubles the term.
            if (LimitedFinancialMeansEnabled && StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
            {
                IndividualPurchaseCostText = IndividualPurchaseCostText + Environment.NewLine + "(" + context.ProgramUI.TwoYears + ")";
            }
            else
            {
                IndividualPurchaseCostText = IndividualPurchaseCostText + Environment.NewLine + "(" + context.ProgramUI.OneYear + ")";
            }

            // A two-year choice gets the saving label. With one year, only the plain Silver level
            // gets a term line; the upgrade levels show the price alone.
            if (SelectedSilverYearIndex == 1)
            {
                CongregationSilverPurchaseCostText = CongregationSilverPurchaseCostText + Environment.NewLine + "(" + context.ProgramUI.TwoYears + " " + context.ProgramUI.Save10Percent + ")";
            }
            else if (GetSilverPlanLevel() == PlanLevel.Silver)
            {
                if (LimitedFinancialMeansEnabled && StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
                {
                    CongregationSilverPurchaseCostText = CongregationSilverPurchaseCostText + Environment.NewLine + "(" + context.ProgramUI.TwoYears + ")";
                }
                else
                {
                    CongregationSilverPurchaseCostText = CongregationSilverPurchaseCostText + Environment.NewLine + "(" + context.ProgramUI.OneYear + ")";
                }
            }

            // Gold follows the same labelling rule.
            if (SelectedGoldYearIndex == 1)
            {
                CongregationGoldPurchaseCostText = CongregationGoldPurchaseCostText + Environment.NewLine + "(" + context.ProgramUI.TwoYears + " " + context.ProgramUI.Save10Percent + ")";
            }
            else if (GetGoldPlanLevel() == PlanLevel.Gold)
            {
                if (LimitedFinancialMeansEnabled && StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
                {
                    CongregationGoldPurchaseCostText = CongregationGoldPurchaseCostText + Environment.NewLine + "(" + context.ProgramUI.TwoYears + ")";
                }
                else
                {
                    CongregationGoldPurchaseCostText = CongregationGoldPurchaseCostText + Environment.NewLine + "(" + context.ProgramUI.OneYear + ")";
                }
            }
        }

        /// <summary>
        /// Applies the country's discount category, checking the second, third and fourth lists in
        /// that order; a country in none of them keeps the full price. The result is rounded up to
        /// the next 0.5. For example, a price of 33 with a discount of 0.25 gives 24.75, and
        /// ceil(49.5) × 0.5 gives 25.
        /// </summary>
        private double ApplyLimitedFinancialMeansDiscount(double price)
        {
            double discounted = 0;
            if (StringTable.SecondStringList.Contains(context.Congregation.CountryCode))
            {
                discounted = price * (1 - ProgramConstants.LFM_CATEGORY2_DISCOUNT);
            }
            else if (StringTable.ThirdStringList.Contains(context.Congregation.CountryCode))
            {
                discounted = price * (1 - ProgramConstants.LFM_CATEGORY3_DISCOUNT);
            }
            else if (StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
            {
                discounted = price * (1 - ProgramConstants.LFM_CATEGORY4_DISCOUNT);
            }
            else
            {
                discounted = price;
            }

            return Math.Ceiling(discounted / 0.5) * 0.5;
        }

        /// <summary>
        /// The individual price ignores plan levels and the year choice, and only the discount flag
        /// changes it.
        /// </summary>
        private double GetIndividualPrice()
        {
            if (LimitedFinancialMeansEnabled)
            {
                return ApplyLimitedFinancialMeansDiscount(ProgramConstants.INDIVIDUAL_COST_USD);
            }
            return ProgramConstants.INDIVIDUAL_COST_USD;
        }

        /// <summary>
        /// Silver price by plan level. Silver charges one year or the discounted two-year rate.
        /// IndividualToSilver inside the renewal window charges a new silver term plus the prorated
        /// upgrade; outside it, only the prorated upgrade for the days left. Any other level costs
        /// zero. When the discount is on, it is applied to each list price before any term or
        /// upgrade arithmetic.
        /// </summary>
        private double GetCongregationSilverPrice()
        {
            if (GetSilverPlanLevel() == PlanLevel.Silver)
            {
                if (SelectedSilverYearIndex == 0)
                {
                    if (LimitedFinancialMeansEnabled)
                    {
                        return ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD);
                    }
                    return ProgramConstants.CONGREGATION_SILVER_COST_USD;
                }
                else
                {
                    if (LimitedFinancialMeansEnabled)
                    {
                        return GetTwoYearCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD));
                    }
                    return GetTwoYearCost(ProgramConstants.CONGREGATION_SILVER_COST_USD);
                }
            }
            else if (GetSilverPlanLevel() == PlanLevel.IndividualToSilver)
            {
                // Inside the renewal window the upgrade comes with a new term. This includes the
                // time after expiry, when the day count is negative.
                if ((context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    if (SelectedSilverYearIndex == 0)
                    {
                        if (LimitedFinancialMeansEnabled)
                        {
                            return ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD) + GetProratedUpgradeCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD), ApplyLimitedFinancialMeansDiscount(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE);
                        }
                        return ProgramConstants.CONGREGATION_SILVER_COST_USD + GetProratedUpgradeCost(ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                    }
                    else
                    {
                        if (LimitedFinancialMeansEnabled)
                        {
                            return GetTwoYearCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD)) + GetProratedUpgradeCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD), ApplyLimitedFinancialMeansDiscount(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE);
                        }
                        return GetTwoYearCost(ProgramConstants.CONGREGATION_SILVER_COST_USD) + GetProratedUpgradeCost(ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                    }
                }
                else
                {
                    if (LimitedFinancialMeansEnabled)
                    {
                        return GetProratedUpgradeCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD), ApplyLimitedFinancialMeansDiscount(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE);
                    }
                    return GetProratedUpgradeCost(ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                }
            }
            return 0;
        }

        /// <summary>
        /// Gold price by plan level, following the silver rules. SilverToGold prorates the
        /// difference between gold and silver rather than between gold and individual.
        /// </summary>
        private double GetCongregationGoldPrice()
        {
            if (GetGoldPlanLevel() == PlanLevel.Gold)
            {
                if (SelectedGoldYearIndex == 0)
                {
                    if (LimitedFinancialMeansEnabled)
                    {
                        return ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD);
                    }
                    return ProgramConstants.CONGREGATION_GOLD_COST_USD;
                }
                else
                {
                    if (LimitedFinancialMeansEnabled)
                    {
                        return GetTwoYearCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD));
                    }
                    return GetTwoYearCost(ProgramConstants.CONGREGATION_GOLD_COST_USD);
                }
            }
            else if (GetGoldPlanLevel() == PlanLevel.IndividualToGold)
            {
                if ((context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    if (SelectedGoldYearIndex == 0)
                    {
                        if (LimitedFinancialMeansEnabled)
                        {
                            return ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD) + GetProratedUpgradeCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD), ApplyLimitedFinancialMeansDiscount(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE);
                        }
                        return ProgramConstants.CONGREGATION_GOLD_COST_USD + GetProratedUpgradeCost(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                    }
                    else
                    {
                        if (LimitedFinancialMeansEnabled)
                        {
                            return GetTwoYearCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD)) + GetProratedUpgradeCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD), ApplyLimitedFinancialMeansDiscount(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE);
                        }
                        return GetTwoYearCost(ProgramConstants.CONGREGATION_GOLD_COST_USD) + GetProratedUpgradeCost(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                    }
                }
                else
                {
                    if (LimitedFinancialMeansEnabled)
                    {
                        return GetProratedUpgradeCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD), ApplyLimitedFinancialMeansDiscount(ProgramConstants.INDIVIDUAL_COST_USD), ProgramConstants.USD_UPGRADE_FEE);
                    }
                    return GetProratedUpgradeCost(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.INDIVIDUAL_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                }
            }
            else if (GetGoldPlanLevel() == PlanLevel.SilverToGold)
            {
                // From silver, the prorated part is the gold-minus-silver difference for the days
                // left, plus the upgrade fee.
                if ((context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days <= ProgramConstants.RENEW_WITHIN_DAYS)
                {
                    if (SelectedGoldYearIndex == 0)
                    {
                        if (LimitedFinancialMeansEnabled)
                        {
                            return ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD) + GetProratedUpgradeCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD), ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD), ProgramConstants.USD_UPGRADE_FEE);
                        }
                        return ProgramConstants.CONGREGATION_GOLD_COST_USD + GetProratedUpgradeCost(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                    }
                    else
                    {
                        if (LimitedFinancialMeansEnabled)
                        {
                            return GetTwoYearCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD)) + GetProratedUpgradeCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD), ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD), ProgramConstants.USD_UPGRADE_FEE);
                        }
                        return GetTwoYearCost(ProgramConstants.CONGREGATION_GOLD_COST_USD) + GetProratedUpgradeCost(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                    }
                }
                else
                {
                    if (LimitedFinancialMeansEnabled)
                    {
                        return GetProratedUpgradeCost(ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_GOLD_COST_USD), ApplyLimitedFinancialMeansDiscount(ProgramConstants.CONGREGATION_SILVER_COST_USD), ProgramConstants.USD_UPGRADE_FEE);
                    }
                    return GetProratedUpgradeCost(ProgramConstants.CONGREGATION_GOLD_COST_USD, ProgramConstants.CONGREGATION_SILVER_COST_USD, ProgramConstants.USD_UPGRADE_FEE);
                }
            }
            return 0;
        }

        /// <summary>
        /// Charges the price difference for the share of a year left, plus a fixed fee, rounded up
        /// to 0.5. For example, with new 100, current 40, 100 days left and fee 5: 60 × 100 / 365 ≈
        /// 16.44, plus 5 gives 21.44, which rounds up to 21.5. The 365d divisor keeps the day ratio
        /// in floating point; integer division would give zero for any stretch under a year.
        /// </summary>
        private double GetProratedUpgradeCost(double newPrice, double currentPrice, double upgradeFee)
        {
            return Math.Ceiling(((newPrice - currentPrice) * (DaysToUpgrade / 365d) + upgradeFee) / 0.5) * 0.5;
        }

        /// <summary>
        /// Doubles a yearly price, takes off TWO_YEAR_DISCOUNT and rounds up to 0.5. With a
        /// discount of 0.1, a yearly price of 47.5 gives 95 × 0.9 = 85.5.
        /// </summary>
        private double GetTwoYearCost(double price)
        {
            return Math.Ceiling((price * 2 * (1 - ProgramConstants.TWO_YEAR_DISCOUNT)) / 0.5) * 0.5;
        }

        /// <summary>
        /// TimeSpan.Days is already a whole number truncated toward zero, so the result is that
        /// count; it is negative once the expiry has passed.
        /// </summary>
        private int GetDaysUntilExpiry()
        {
            return (int)Math.Ceiling((double)(context.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days);
        }

        /// <summary>
        /// Returns the converted price and the tip separately. The base price is the UpdateCosts
        /// snapshot multiplied by the exchange rate. Percentage tips are taken on that converted
        /// amount, and a custom tip is multiplied by the same rate. For example, a base of 45.5 at
        /// rate 1.52 gives 69.16, and a 10 percent tip of 6.916 rounds to 6.9.
        /// </summary>
        private async Task<(double, double)> CalculateTotalWithTipAsync(RegistrationKind kind, CurrencyCodes currency)
        {
            double amount = GetBaseCost(kind);
            double tip = 0;
            // The rate is fetched on every call, so each purchase uses the current fetched rate or
            // the fallback.
            double rate = await GetExchangeRateAsync(currency);
            amount = amount * rate;

            // The converted amount is rounded to one decimal only when a custom tip is used;
            // otherwise it keeps full precision.
            if (SelectedTipType == PercentageOptions.Other && TipOtherAmount != null)
            {
                amount = Math.Round(amount, 1, MidpointRounding.AwayFromZero);
            }

            if (SelectedTipType == PercentageOptions.Percent10)
            {
                tip = amount * .10;
            }
            else if (SelectedTipType == PercentageOptions.Percent20)
            {
                tip = amount * .20;
            }
            else if (SelectedTipType == PercentageOptions.Other && TipOtherAmount != null)
            {
                // Custom tips are entered in dollars, so they are converted with the same rate as
                // the price.
                tip = Convert.ToDouble(TipOtherAmount) * rate;
            }

            // Tips are rounded to one decimal, with halves rounded away from zero.
            tip = Math.Round(tip, 1, MidpointRounding.AwayFromZero);

            return (amount, tip);
        }

        /// <summary>
        /// Only the Individual, CongregationSilver and CongregationGold kinds map to a stored
        /// price; any other kind returns zero.
        /// </summary>
        private double GetBaseCost(RegistrationKind kind)
        {
            double cost = 0;

            if (kind == RegistrationKind.Individual)
            {
                cost = GetIndividualCost();
            }
            else if (kind == RegistrationKind.CongregationSilver)
            {
                cost = GetSilverCost();
            }
            else if (kind == RegistrationKind.CongregationGold)
            {
                cost = GetGoldCost();
            }

            return cost;
        }

        /// <summary>
        /// Builds the order text for the purchase service and the payment page. The full form adds
        /// the LicenseFor prefix and the congregation's country line. Both forms carry a tier label
        /// chosen from the kind and the current registration. They also get a two-year suffix when
        /// that term is chosen without the discount, a limited-financial-means marker when the
        /// discount is on, and an expiry line.
        /// </summary>
        private string BuildPurchaseDescription(RegistrationKind kind, bool includeLicenseFor, bool includeCountry)
        {
            string description = string.Empty;

            if (includeLicenseFor)
            {
                description += context.ProgramUI.LicenseFor + " ";
            }

            if (kind == RegistrationKind.Individual)
            {
                description += context.ProgramUI.CongregationSilver;
            }
            else if (kind == RegistrationKind.CongregationSilver)
            {
                if (context.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
                {
                    description += context.ProgramUI.UpgradeToCongregationGold;
                }
                else
                {
                    description += context.ProgramUI.CongregationGold;
                }

                if (!LimitedFinancialMeansEnabled && SelectedSilverYearIndex == 1)
                {
                    description += " - 2 " + context.ProgramUI.Years;
                }
            }
            else if (kind == RegistrationKind.CongregationGold)
            {
                if (context.RegistrationProcessor.RegistrationType == RegistrationKind.Individual || context.RegistrationProcessor.RegistrationType == RegistrationKind.IndividualLimitedFinance)
                {
                    description += context.ProgramUI.ServiceSupervisor;
                }
                else if (context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilver || context.RegistrationProcessor.RegistrationType == RegistrationKind.CongregationSilverLimitedFinance)
                {
                    description += context.ProgramUI.DowngradeToServiceSupervisor;
                }
                else
                {
                    description += context.ProgramUI.UpgradeToServiceSupervisor;
                }

                if (!LimitedFinancialMeansEnabled && SelectedGoldYearIndex == 1)
                {
                    description += " - 2 " + context.ProgramUI.Years;
                }
            }

            if (LimitedFinancialMeansEnabled)
            {
                description += " (" + context.ProgramUI.LimitedFinancialMeans + ")";
            }

            // The expiry line uses a full month name and a four-digit year formatted with the
            // invariant culture, so the text does not change with the user's regional settings.
            description = description + "\r\n" + context.ProgramUI.ExpiryDate + " " + NewExpiryDate.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + ".";

            if (includeCountry)
            {
                description = description + "\r\n" + context.GetCongregationCountryEnglish;
            }

            return description;
        }

        /// <summary>
        /// Recomputes the dialog amount in US dollars from the live price methods, not the
        /// snapshot, and adds the tip. The tip is 10 or 20 percent of the price, or the custom
        /// whole-dollar amount. For example, a price of 45 with a 20 percent tip shows 54. Currency
        /// conversion and rounding happen only in CalculateTotalWithTipAsync.
        /// </summary>
        private void UpdateConfirmationAmount()
        {
            double amount;
            if (SelectedPurchaseType == ProgramStatusTypes.Individual)
            {
                amount = GetIndividualPrice();
            }
            else if (SelectedPurchaseType == ProgramStatusTypes.CongregationSilver)
            {
                amount = GetCongregationSilverPrice();
            }
            else
            {
                amount = GetCongregationGoldPrice();
            }

            if (SelectedTipType == PercentageOptions.Percent10)
            {
                amount = amount + amount * 0.1;
            }
            else if (SelectedTipType == PercentageOptions.Percent20)
            {
                amount = amount + amount * 0.2;
            }
            else if (SelectedTipType == PercentageOptions.Other && TipOtherAmount != null)
            {
                // The nullable cast runs only inside the branch that has checked for a value.
                amount = amount + (int)TipOtherAmount;
            }

            ConfirmationAmountText = amount.ToString() + ProgramConstants.DOLLAR_SIGN;
        }

        /// <summary>
        /// Resets the discount state from the congregation's country, then refreshes all options. A
        /// blank code leaves both flags false. A code outside the first list may qualify, and a
        /// code in the fourth list turns the discount on without the dialog. Clearing both flags
        /// first means a choice made earlier in this object's life does not carry over.
        /// </summary>
        public void InitializeFinancialMeansEligibility()
        {
            MightQualifyForLimitedFinancialMeans = false;
            LimitedFinancialMeansEnabled = false;

            if (!string.IsNullOrWhiteSpace(context.Congregation.CountryCode))
            {
                if (!StringTable.FirstStringList.Contains(context.Congregation.CountryCode))
                {
                    MightQualifyForLimitedFinancialMeans = true;
                }

                if (StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
                {
                    LimitedFinancialMeansEnabled = true;
                }
            }

            RefreshPurchaseOptions();
        }

        /// <summary>
        /// Creates a new command on each read. It marks the view busy, refreshes the license from
        /// the server and rebuilds all options. When the refresh returns an empty string, it writes
        /// a not-found, updated or completed message to the processor; a non-empty result leaves
        /// that message as it is. Can-execute is false while busy.
        /// </summary>
        public ICommand RefreshRegisterationKey
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    IsRefreshing = true;

                    string result = await context.RegistrationProcessor.RefreshLicenseAsync(false);
                    // Options are rebuilt even when the refresh returned error text, so the screen
                    // reflects whatever registration the processor now holds.
                    RefreshPurchaseOptions();

                    if (string.IsNullOrWhiteSpace(result))
                    {
                        if (!context.RegistrationProcessor.LastRefreshFoundLicense)
                        {
                            context.RegistrationProcessor.ErrorMessage = context.ProgramUI.LicenseServerNoKeyMessage;
                        }
                        else if (context.RegistrationProcessor.LastRefreshUpdatedLicense)
                        {
                            context.RegistrationProcessor.ErrorMessage = context.ProgramUI.Updated;
                        }
                        else
                        {
                            context.RegistrationProcessor.ErrorMessage = context.ProgramUI.Completed;
                        }
                    }

                    IsRefreshing = false;
                }, () => !IsRefreshing);
            }
        }

        /// <summary>
        /// Clears both confirmations, then opens the dialog only when the discount is currently on.
        /// Accepting keeps it on, and any other result turns it off. Options are refreshed in every
        /// case so prices follow the flag.
        /// </summary>
        public ICommand OpenLimitedFinancialMeans
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ConfirmCountry = false;
                    ConfirmQualifyForLimitedFinancialMeans = false;

                    if (LimitedFinancialMeansEnabled)
                    {
                        LimitedFinancialMeansWindow limitedFinancialMeansWindow = new LimitedFinancialMeansWindow();
                        limitedFinancialMeansWindow.Owner = System.Windows.Application.Current.MainWindow;
                        limitedFinancialMeansWindow.DataContext = this;
                        if (limitedFinancialMeansWindow.ShowDialog() == true)
                        {
                            LimitedFinancialMeansEnabled = true;
                        }
                        else
                        {
                            LimitedFinancialMeansEnabled = false;
                        }
                    }

                    RefreshPurchaseOptions();
                });
            }
        }

        /// <summary>
        /// Turns the discount off and reprices everything.
        /// </summary>
        public ICommand DisableLimitedFinancialMeans
        {
            get
            {
                return new RelayCommand(() =>
                {
                    LimitedFinancialMeansEnabled = false;
                    RefreshPurchaseOptions();
                });
            }
        }

        /// <summary>
        /// Dispatcher.Invoke creates and shows the window on the UI thread, which WPF windows
        /// require.
        /// </summary>
        public ICommand OpenRegistrationTypes
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        var registrationTypesWindow = new NWS_Desktop.Views.MeViews.RegistrationFeaturesView();
                        registrationTypesWindow.Owner = System.Windows.Application.Current.MainWindow;
                        registrationTypesWindow.DataContext = this;
                        registrationTypesWindow.ShowDialog();
                    }));
                });
            }
        }

        /// <summary>
        /// Reached from the Execute methods after the confirmation fields are set. It clears the
        /// agreement box, shows the confirmation dialog modally and stops if the dialog is not
        /// accepted. Otherwise it marks the view busy while the payment link is requested, then
        /// opens the link, trying the shell first and explorer.exe second. If both fail, it shows
        /// the site and support address.
        /// </summary>
        private async Task PurchaseAsync(RegistrationKind kind)
        {
            PurchaseConfirmationAgreePolicies = false;
            var confirmationWindow = new RoundedInputDialogWindow();
            confirmationWindow.Owner = System.Windows.Application.Current.MainWindow;
            confirmationWindow.DataContext = this;
            if (confirmationWindow.ShowDialog() == true)
            {
                IsRefreshing = true;

                string paymentUrl = await GetPaymentUrlAsync(SelectedCurrency, kind);

                IsRefreshing = false;

                // GetPaymentUrlAsync reports failure with a string starting with ERROR instead of
                // throwing, so this prefix test is how a failed request is recognised.
                if (paymentUrl.StartsWith("ERROR"))
                {
                    Application.Current.Dispatcher.Invoke((Action)ShowPurchaseErrorDialog);
                    return;
                }

                try
                {
                    // Starting the URL directly relies on the shell opening it in the default
                    // browser; if that throws, explorer.exe is given the URL instead.
                    Process.Start(paymentUrl);
                }
                catch (Exception)
                {
                    try
                    {
                        Process.Start("explorer.exe", paymentUrl);
                    }
                    catch (Exception)
                    {
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            // Last fallback: tells the user the link could not be opened and shows
                            // the site and support address.
                            TwoLineMessageWindow messageWindow = new TwoLineMessageWindow(context.ProgramUI.ComputerCannotOpenLink, "www.vendor-website.example" + Environment.NewLine + ProgramConstants.EMAIL_TECH);
                            messageWindow.Owner = Application.Current.MainWindow;
                            messageWindow.DataContext = this;
                            messageWindow.ShowDialog();
                        }));
                    }
                }
            }
        }

        public ICommand IndividualPurchase
        {
            get
            {
                // Can-execute requires the tier to be purchasable and the congregation not to be
                // flagged as Sample.
                return new RelayCommand(ExecuteIndividualPurchase, CanExecuteIndividualPurchase);
            }
        }

        private bool CanExecuteIndividualPurchase()
        {
            return CanPurchaseIndividual && !context.Congregation.Sample;
        }

        /// <summary>
        /// Fills the confirmation fields for an individual license, licensed to the user's email.
        /// The amount text is first copied from the cost text, then replaced by
        /// UpdateConfirmationAmount with the price plus tip. PurchaseAsync is not awaited, but its
        /// modal dialog still opens before the call returns, because the dialog comes before the
        /// first await.
        /// </summary>
        private void ExecuteIndividualPurchase()
        {
            SelectedPurchaseType = ProgramStatusTypes.Individual;
            ConfirmationType = context.ProgramUI.Individual;
            ConfirmationDescription = IndividualPurchaseDescription;
            ConfirmationLicensedTo = context.Settings.Email;
            ConfirmationAmountText = IndividualPurchaseCostText;
            UpdateConfirmationAmount();
            PurchaseAsync(RegistrationKind.Individual);
        }

        public ICommand CongregationSilverPurchase
        {
            get
            {
                return new RelayCommand(ExecuteCongregationSilverPurchase, CanExecuteCongregationSilverPurchase);
            }
        }

        private bool CanExecuteCongregationSilverPurchase()
        {
            return CanPurchaseCongregationSilver && !context.Congregation.Sample;
        }

        private void ExecuteCongregationSilverPurchase()
        {
            SelectedPurchaseType = ProgramStatusTypes.CongregationSilver;
            ConfirmationType = context.ProgramUI.CongregationSilver;
            ConfirmationDescription = CongregationSilverPurchaseDescription;

            // Except in the fourth-list discount case, where the term is already set, the chosen
            // year date is appended to the description and becomes NewExpiryDate for the order
            // text. ElementAtOrDefault returns the default DateTime instead of throwing when the
            // index is past the end.
            if (!LimitedFinancialMeansEnabled || !StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
            {
                if (YearsList.Count > 0)
                {
                    ConfirmationDescription = ConfirmationDescription + " " + YearsList.ElementAtOrDefault(SelectedSilverYearIndex).ToString(context.Settings.ShortDateFormat);
                    NewExpiryDate = YearsList.ElementAtOrDefault(SelectedSilverYearIndex);
                }
            }

            // Congregation licenses are issued to the congregation ID rather than to an email.
            ConfirmationLicensedTo = context.Congregation.ID;
            UpdateConfirmationAmount();
            PurchaseAsync(RegistrationKind.CongregationSilver);
        }

        public ICommand CongregationGoldPurchase
        {
            get
            {
                return new RelayCommand(ExecuteCongregationGoldPurchase, CanExecuteCongregationGoldPurchase);
            }
        }

        private bool CanExecuteCongregationGoldPurchase()
        {
            return CanPurchaseCongregationGold && !context.Congregation.Sample;
        }

        /// <summary>
        /// Gold counterpart of ExecuteCongregationSilverPurchase, using the gold year index.
        /// </summary>
        private void ExecuteCongregationGoldPurchase()
        {
            SelectedPurchaseType = ProgramStatusTypes.CongregationGold;
            ConfirmationType = context.ProgramUI.CongregationGold;
            ConfirmationDescription = CongregationGoldPurchaseDescription;

            if (!LimitedFinancialMeansEnabled || !StringTable.FourthStringList.Contains(context.Congregation.CountryCode))
            {
                if (YearsList.Count > 0)
                {
                    ConfirmationDescription = ConfirmationDescription + " " + YearsList.ElementAtOrDefault(SelectedGoldYearIndex).ToString(context.Settings.ShortDateFormat);
                    NewExpiryDate = YearsList.ElementAtOrDefault(SelectedGoldYearIndex);
                }
            }

            ConfirmationLicensedTo = context.Congregation.ID;
            UpdateConfirmationAmount();
            PurchaseAsync(RegistrationKind.CongregationGold);
        }

        public ICommand ShowRefundPolicy
        {
            get
            {
                return new RelayCommand(OpenRefundPolicy);
            }
        }

        /// <summary>
        /// Opens the refund policy file with its associated program and falls back to explorer.exe.
        /// If that also throws, it shows the site and support contact on the UI thread.
        /// </summary>
        private void OpenRefundPolicy()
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
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        ShowRefundPolicyLinkError();
                    }));
                }
            }
        }

        /// <summary>
        /// Uses the same open-with-fallback sequence as OpenRefundPolicy, for the license agreement
        /// file.
        /// </summary>
        public ICommand ShowLicenseAgreement
        {
            get
            {
                return new RelayCommand(() =>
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
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                ShowLicenseAgreementLinkError();
                            }));
                        }
                    }
                });
            }
        }

        public ICommand ShowPrivacyPolicy
        {
            get
            {
                return new RelayCommand(OpenPrivacyPolicy);
            }
        }

        /// <summary>
        /// Uses the same sequence for the privacy policy, with the message window built inline.
        /// </summary>
        private void OpenPrivacyPolicy()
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
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        TwoLineMessageWindow messageWindow = new TwoLineMessageWindow(context.ProgramUI.ComputerCannotOpenLink, "www.vendor-website.example" + Environment.NewLine + ProgramConstants.EMAIL_TECH);
                        messageWindow.Owner = Application.Current.MainWindow;
                        messageWindow.DataContext = this;
                        messageWindow.ShowDialog();
                    }));
                }
            }
        }

        /// <summary>
        /// Returns units of the chosen currency per US dollar; USD returns 1 without a network
        /// call. For the other four it starts from a fixed fallback rate, fetches the latest
        /// USD-based rates and accepts the fetched value only within 15 percent of the fallback.
        /// With a fallback of 1.5, anything from 1.275 to 1.725 is used; otherwise 1.5 is. Any
        /// failure returns the fallback, and a currency with no fallback, such as None, gets 0.
        /// </summary>
        private async Task<double> GetExchangeRateAsync(CurrencyCodes currency)
        {
            double defaultRate = 0;
            if (currency == CurrencyCodes.USD)
            {
                return 1;
            }

            if (currency == CurrencyCodes.AUD)
            {
                defaultRate = ProgramConstants.USD_TO_AUD_RATE;
            }

            if (currency == CurrencyCodes.GBP)
            {
                defaultRate = ProgramConstants.USD_TO_GBP_RATE;
            }

            if (currency == CurrencyCodes.EUR)
            {
                defaultRate = ProgramConstants.USD_TO_EUR_RATE;
            }

            if (currency == CurrencyCodes.CAD)
            {
                defaultRate = ProgramConstants.USD_TO_CAD_RATE;
            }

            // A key is picked at random from the configured list. This line is outside the try, so
            // an empty or null list throws to the caller, where GetPaymentUrlAsync turns it into
            // its error string.
            string apiKey = context.Config.ExchangeRateApiKeys.ElementAt(CongregationDataViewModel.RandomSource.Next(context.Config.ExchangeRateApiKeys.Count));

            try
            {
                string baseUrl = "https://api.exchangeratesapi.io/latest";
                string url = $"{baseUrl}?access_key={apiKey}&base=USD";

                string json;

                // The WebClient is disposed after the download, and the response is read as UTF-8
                // text.
                using (WebClient client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                {
                    json = await client.DownloadStringTaskAsync(url);
                }

                // The JSON is read dynamically. Each branch casts the entry for its currency code
                // under rates, and a missing entry throws into the catch below.
                dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject(json);

                double rate = 0;
                if (currency == CurrencyCodes.AUD)
                {
                    rate = (double)data["rates"]["AUD"];
                    if (rate > defaultRate * 1.15 || rate < defaultRate * 0.85)
                    {
                        return defaultRate;
                    }
                    return rate;
                }

                if (currency == CurrencyCodes.GBP)
                {
                    rate = (double)data["rates"]["GBP"];
                    if (rate > defaultRate * 1.15 || rate < defaultRate * 0.85)
                    {
                        return defaultRate;
                    }
                    return rate;
                }

                if (currency == CurrencyCodes.EUR)
                {
                    rate = (double)data["rates"]["EUR"];
                    if (rate > defaultRate * 1.15 || rate < defaultRate * 0.85)
                    {
                        return defaultRate;
                    }
                    return rate;
                }

                if (currency == CurrencyCodes.CAD)
                {
                    rate = (double)data["rates"]["CAD"];
                    if (rate > defaultRate * 1.15 || rate < defaultRate * 0.85)
                    {
                        return defaultRate;
                    }
                    return rate;
                }

                return defaultRate;
            }
            catch (Exception)
            {
                return defaultRate;
            }
        }

        /// <summary>
        /// Produces the browser link for payment. It builds full and short order texts, picks the
        /// payment page ID for the currency with USD as the default, and converts the price and
        /// tip. It encrypts the first name and trimmed email with the configured key and fixed
        /// salts. It then posts the order with the email digest and three country names stripped of
        /// strong tags. Any exception is logged and returned as ERROR followed by the localised
        /// error text.
        /// </summary>
        private async Task<string> GetPaymentUrlAsync(CurrencyCodes currency, RegistrationKind kind)
        {
            try
            {
                string fullDescription = BuildPurchaseDescription(kind, true, true);
                string shortDescription = BuildPurchaseDescription(kind, false, false);
                string paymentPageId = ProgramConstants.PIN_PAYMENTS_USD_ID;
                if (currency == CurrencyCodes.AUD)
                {
                    paymentPageId = ProgramConstants.PIN_PAYMENTS_AUD_ID;
                }
                if (currency == CurrencyCodes.GBP)
                {
                    paymentPageId = ProgramConstants.PIN_PAYMENTS_GBP_ID;
                }
                if (currency == CurrencyCodes.EUR)
                {
                    paymentPageId = ProgramConstants.PIN_PAYMENTS_EUR_ID;
                }
                if (currency == CurrencyCodes.CAD)
                {
                    paymentPageId = ProgramConstants.PIN_PAYMENTS_CAD_ID;
                }

                (double amount, double tip) = await CalculateTotalWithTipAsync(kind, currency);
                // The posted and linked total includes the tip; the tip is also sent on its own.
                double total = amount + tip;

                // The first name is encrypted as stored, while the email is trimmed first; the
                // same trimmed email feeds the Md5Hex digest.
                string encryptedFirstName = EncryptionHelper.EncryptV2Argon2idGcm(context.Settings.FirstName, context.Config.EncryptionKey, "<FIRST_NAME_SALT>");
                string encryptedEmail = EncryptionHelper.EncryptV2Argon2idGcm(context.Settings.Email.Trim(), context.Config.EncryptionKey, "<EMAIL_SALT>");
                string emailHash = EncryptionHelper.Md5Hex(context.Settings.Email.Trim());

                // Flurl posts the anonymous object as JSON with the API key header and reads the
                // reply as AuthResponse. A non-success HTTP status throws into the catch.
                var response = await context.Config.PurchaseServiceUrl
            .WithHeader("x-api-key", "<API_KEY>")
            .PostJsonAsync(new
            {
                token = fullDescription,
                amount = total,
                tip = tip,
                currency = currency.ToString(),
                crid = context.Congregation.ID,
                fne = encryptedFirstName,
                ee = encryptedEmail,
                pgfhgfhsdgrw = emailHash,
                cc = context.GetCongregationCountryEnglish.Replace("<strong>", string.Empty).Replace("</strong>", string.Empty),
                calc = context.Settings.CountryInternet.Replace("<strong>", string.Empty).Replace("</strong>", string.Empty),
                cwsd = context.Settings.CountryWindows.Replace("<strong>", string.Empty).Replace("</strong>", string.Empty)
            })
            .ReceiveJson<AuthResponse>();

                // The order counts only when the service reports success and returns an order
                // reference; anything else is thrown into the catch so the caller gets the error
                // string.
                if (response == null || response.result != "success" || string.IsNullOrWhiteSpace(response.orderReference))
                {
                    throw new InvalidOperationException("Completed must be true and orderReference must be populated.");
                }

                // The amount uses two decimals and the invariant culture, so 75.5 is written 75.50
                // with a dot whatever the user's locale; every other value is URL-escaped.
                return $"https://www.pinpayments.com/bps/order-summary.aspx?b={paymentPageId}&amount={total.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}&ref={Uri.EscapeDataString(shortDescription)}&email={Uri.EscapeDataString(context.Settings.Email)}&designation={Uri.EscapeDataString(response.orderReference)}&crid={Uri.EscapeDataString(context.Congregation.ID)}";
            }
            catch (Exception ex)
            {
                global::DiagnosticLogger.WriteErrorLog("Error retrieving purchase link: " + ex.Message, null, nameof(GetPaymentUrlAsync), false);
                return "ERROR " + context.ProgramUI.Error;
            }
        }

        /// <summary>
        /// True while TestInternetConnection runs, so the diagnostics window can show progress.
        /// </summary>
        private bool testing;
        public bool Testing
        {
            get
            {
                return testing;
            }
            set
            {
                if (testing != value)
                {
                    testing = value;
                    base.RaisePropertyChanged("Testing");
                }
            }
        }

        /// <summary>
        /// Each DNS and connection result has three states: null means not run yet, true means
        /// passed and false means failed. The numbers 1 to 5 in the names match the TestHost
        /// methods and inline checks.
        /// </summary>
        private bool? test1Dns = null;
        public bool? Test1DNS
        {
            get
            {
                return test1Dns;
            }
            set
            {
                if (test1Dns != value)
                {
                    test1Dns = value;
                    base.RaisePropertyChanged("Test1DNS");
                }
            }
        }

        private bool? test2Dns = null;
        public bool? Test2DNS
        {
            get
            {
                return test2Dns;
            }
            set
            {
                if (test2Dns != value)
                {
                    test2Dns = value;
                    base.RaisePropertyChanged("Test2DNS");
                }
            }
        }

        private bool? test3Dns = null;
        public bool? Test3DNS
        {
            get
            {
                return test3Dns;
            }
            set
            {
                if (test3Dns != value)
                {
                    test3Dns = value;
                    base.RaisePropertyChanged("Test3DNS");
                }
            }
        }

        private bool? test4Dns = null;
        public bool? Test4DNS
        {
            get
            {
                return test4Dns;
            }
            set
            {
                if (test4Dns != value)
                {
                    test4Dns = value;
                    base.RaisePropertyChanged("Test4DNS");
                }
            }
        }

        private bool? test5Dns = null;
        public bool? Test5DNS
        {
            get
            {
                return test5Dns;
            }
            set
            {
                if (test5Dns != value)
                {
                    test5Dns = value;
                    base.RaisePropertyChanged("Test5DNS");
                }
            }
        }

        /// <summary>
        /// Connection results use the same null, true and false states as the DNS results.
        /// </summary>
        private bool? test1Connect = null;
        public bool? Test1Connect
        {
            get
            {
                return test1Connect;
            }
            set
            {
                if (test1Connect != value)
                {
                    test1Connect = value;
                    base.RaisePropertyChanged("Test1Connect");
                }
            }
        }

        private bool? test2Connect = null;
        public bool? Test2Connect
        {
            get
            {
                return test2Connect;
            }
            set
            {
                if (test2Connect != value)
                {
                    test2Connect = value;
                    base.RaisePropertyChanged("Test2Connect");
                }
            }
        }

        private bool? test3Connect = null;
        public bool? Test3Connect
        {
            get
            {
                return test3Connect;
            }
            set
            {
                if (test3Connect != value)
                {
                    test3Connect = value;
                    base.RaisePropertyChanged("Test3Connect");
                }
            }
        }

        private bool? test4Connect = null;
        public bool? Test4Connect
        {
            get
            {
                return test4Connect;
            }
            set
            {
                if (test4Connect != value)
                {
                    test4Connect = value;
                    base.RaisePropertyChanged("Test4Connect");
                }
            }
        }

        private bool? test5Connect = null;
        public bool? Test5Connect
        {
            get
            {
                return test5Connect;
            }
            set
            {
                if (test5Connect != value)
                {
                    test5Connect = value;
                    base.RaisePropertyChanged("Test5Connect");
                }
            }
        }

        public ICommand ShowTestInternetConnection
        {
            get
            {
                // Opens the diagnostics window modally with this object as its DataContext, so it
                // binds to the test results and the test command.
                return new RelayCommand(OpenTestInternetConnectionWindow);
            }
        }

        private void OpenTestInternetConnectionWindow()
        {
            DraggableWindow3 testConnectionWindow = new DraggableWindow3();
            testConnectionWindow.Owner = System.Windows.Application.Current.MainWindow;
            testConnectionWindow.DataContext = this;
            testConnectionWindow.ShowDialog();
        }

        public ICommand TestInternetConnection
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // All ten results go back to null first, so a rerun shows no stale outcomes.
                    Test1DNS = Test2DNS = Test3DNS = Test4DNS = Test5DNS = Test1Connect = Test2Connect = Test3Connect = Test4Connect = Test5Connect = null;
                    Testing = true;

                    // Each test runs on the thread pool and is awaited before the next, so the UI
                    // thread stays free and results fill in one at a time. Every test catches its
                    // own exceptions, so one failed host does not stop the rest. The second and
                    // fourth DNS checks are written inline.
                    await Task.Run(TestHost1Dns);
                    await Task.Run(() =>
                    {
                        try
                        {
                            Dns.GetHostEntry("publisher.app-host.example");
                            Test2DNS = true;
                        }
                        catch(Exception)
                        {
                            Test2DNS = false;
                        }
                    });
                    await Task.Run(TestHost3Dns);
                    await Task.Run(() =>
                    {
                        try
                        {
                            Dns.GetHostEntry("www.pinpayments.com");
                            Test4DNS = true;
                        }
                        catch (Exception)
                        {
                            Test4DNS = false;
                        }
                    });
                    await Task.Run(TestHost5Dns);
                    await Task.Run(TestHost1Connection);
                    await Task.Run(TestHost2Connection);
                    await Task.Run(TestHost3Connection);
                    await Task.Run(TestHost4Connection);
                    await Task.Run(TestHost5Connection);

                    Testing = false;
                });
            }
        }

        private void ShowPurchaseErrorDialog()
        {
            // Modal error window bound to this object; PurchaseAsync reaches it through
            // Dispatcher.Invoke.
            CloseDialogWindow errorWindow = new CloseDialogWindow();
            errorWindow.Owner = System.Windows.Application.Current.MainWindow;
            errorWindow.DataContext = this;
            errorWindow.ShowDialog();
        }

        private void ShowRefundPolicyLinkError()
        {
            // Shows the site and support address so the policy can be found another way.
            TwoLineMessageWindow messageWindow = new TwoLineMessageWindow(context.ProgramUI.ComputerCannotOpenLink, "www.vendor-website.example" + Environment.NewLine + ProgramConstants.EMAIL_TECH);
            messageWindow.Owner = System.Windows.Application.Current.MainWindow;
            messageWindow.DataContext = this;
            messageWindow.ShowDialog();
        }

        private void ShowLicenseAgreementLinkError()
        {
            TwoLineMessageWindow messageWindow = new TwoLineMessageWindow(context.ProgramUI.ComputerCannotOpenLink, "www.vendor-website.example" + Environment.NewLine + ProgramConstants.EMAIL_TECH);
            messageWindow.Owner = System.Windows.Application.Current.MainWindow;
            messageWindow.DataContext = this;
            messageWindow.ShowDialog();
        }

        /// <summary>
        /// Resolves the first host name; any exception, including a failed lookup, records false.
        /// </summary>
        private void TestHost1Dns()
        {
            try
            {
                Dns.GetHostEntry("vendor-website.example");
                Test1DNS = true;
            }
            catch (Exception)
            {
                Test1DNS = false;
            }
        }

        private void TestHost3Dns()
        {
            try
            {
                // The host comes from the sharing region whose ID matches the user's setting. If
                // none matches, FirstOrDefault gives null and the property access throws into the
                // catch. TrimStart treats the characters of its argument as a set and strips any
                // leading run of them, not the prefix as a unit.
                string host = context.SharingRegions.FirstOrDefault(region => region.ID == context.Settings.SharingServerRegion).CloudFunction.TrimStart("https://".ToCharArray());
                Dns.GetHostEntry(host);
                Test3DNS = true;
            }
            catch (Exception)
            {
                Test3DNS = false;
            }
        }

        private void TestHost5Dns()
        {
            try
            {
                // Resolves the fifth host name, recording false on any exception.
                Dns.GetHostEntry("mobile.nowtv.com");
                Test5DNS = true;
            }
            catch (Exception)
            {
                Test5DNS = false;
            }
        }

        private void TestHost1Connection()
        {
            try
            {
                // Sends a single request with keep-alive off and a three-second timeout.
                // GetResponse throws a WebException for error status codes as well as network
                // failures, so a host that answers with an error status is recorded as false.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://vendor-website.example");
                request.KeepAlive = false;
                request.Timeout = 3000;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Test1Connect = true;
                }
            }
            catch (Exception)
            {
                Test1Connect = false;
            }
        }

        private void TestHost2Connection()
        {
            try
            {
                // Runs the same check as TestHost1Connection against the second host.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://publisher.app-host.example");
                request.KeepAlive = false;
                request.Timeout = 3000;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Test2Connect = true;
                }
            }
            catch (Exception)
            {
                Test2Connect = false;
            }
        }

        private void TestHost3Connection()
        {
            try
            {
                // Requests the Test path under the selected region's cloud function address. A
                // region that does not match throws into the catch and records false.
                string url = $"{context.SharingRegions.FirstOrDefault(region => region.ID == context.Settings.SharingServerRegion).CloudFunction}/Test";

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.KeepAlive = false;
                request.Timeout = 3000;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Test3Connect = true;
                }
            }
            catch (Exception)
            {
                Test3Connect = false;
            }
        }

        private void TestHost4Connection()
        {
            try
            {
                // Runs the same check against the payment site.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://www.pinpayments.com");
                request.KeepAlive = false;
                request.Timeout = 3000;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Test4Connect = true;
                }
            }
            catch (Exception)
            {
                Test4Connect = false;
            }
        }

        private void TestHost5Connection()
        {
            try
            {
                // Runs the same check against the fifth host.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://mobile.nowtv.com");
                request.KeepAlive = false;
                request.Timeout = 3000;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Test5Connect = true;
                }
            }
            catch (Exception)
            {
                Test5Connect = false;
            }
        }
    }
}
