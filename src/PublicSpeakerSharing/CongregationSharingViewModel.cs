/*
 * Backs the congregation sharing screens of a WPF window: consent and password inputs,
 * verification codes, region choice, connection tests and the commands that set up, change or end
 * sharing. Status changes raised by `_model.SharingConnector1` reach
 * `OnSharingConnectorPropertyChanged`, which calls `RefreshSharingViewState`. That method maps the
 * connector's `SharingStatus` to one `SharingViews` value, and from it the step colours and the
 * result message are derived. `ConnectToSharingAsync` connects, then receives, pushes or syncs
 * data, and finally starts Firestore change listeners. Each listener is tagged with a generation
 * number, so faults from listeners that were stopped or replaced are ignored. `_isEnablingSharing`
 * and `PendingConnectionPurpose` carry the setup flow across several commands, and most flows end
 * by calling `ConnectToSharingAsync` again.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
  internal sealed class CongregationSharingViewModel : ObservableObject
  {
    /// <summary>
    /// Holds the delegate that the constructor subscribes to the connector's `PropertyChanged`; it
    /// stays null when the model has no connector at construction time, and in that case no status
    /// changes reach this view model.
    /// </summary>
    private readonly PropertyChangedEventHandler _sharingConnectorPropertyChangedHandler;
    /// <summary>
    /// True while a setup flow runs (enable sharing, set password, change region). While it is set,
    /// `RefreshSharingViewState` does not fall back to `EnableSharingView`, and a missing or
    /// deleted congregation leads to the password view. `ConnectWithPasswordAsync` also passes it
    /// as `pushLocalData`. It is cleared after a successful connect, by `ClearPendingConnection`
    /// and by `ResetSharingState`.
    /// </summary>
    private bool _isEnablingSharing;
    /// <summary>
    /// Set by `ConfirmChangePassword`. While it is true, `SetCongregationPasswordAsync` emails the
    /// elders, clears `HasSharedDataToSend` and passes true to `SendCongregation`. It is cleared
    /// only after a password send succeeds while the connector reports `Connected`.
    /// </summary>
    private bool _isChangingPassword;
    /// <summary>
    /// Set when the user presses Connect and cleared at the end of every `RefreshSharingViewState`.
    /// If it is still set when `ConnectToSharingAsync` finishes, no refresh ran during the connect,
    /// so one is forced there.
    /// </summary>
    private bool _connectRequestedByUser;
    private bool _listenersStopped;
    /// <summary>
    /// Bumped on every start and every stop of the listeners. Each listener's fault handler
    /// captures the value current at its start. For example, a start makes it 1 and a stop makes it
    /// 2; a later fault from a generation-1 listener is then only logged.
    /// </summary>
    private int _listenerGeneration;
    private NWS_Desktop.UI_Objects.Enums.ConnectionPurpose _pendingConnectionPurpose;
    /// <summary>
    /// Ticks once a second to count `ResendVerificationCodeCounter` down. The countdown starts at
    /// 120, so resending is blocked for about two minutes.
    /// </summary>
    private readonly System.Windows.Threading.DispatcherTimer _resendCodeTimer;
    private readonly CongregationDataViewModel _model;

    public CongregationSharingViewModel(CongregationDataViewModel model)
    {
      _model = model;
      if (_model.SharingConnector1 != null)
      {
        // The subscription is made only if the connector exists now; a connector assigned to the
        // model later is not observed.
        _sharingConnectorPropertyChangedHandler = new PropertyChangedEventHandler(OnSharingConnectorPropertyChanged);
        _model.SharingConnector1.PropertyChanged += _sharingConnectorPropertyChangedHandler;
      }

      _resendCodeTimer = new System.Windows.Threading.DispatcherTimer { Interval = new TimeSpan(0,0,1) };
      // The timer stops itself when the counter reaches exactly 0, which is the value that makes
      // `CanResendVerificationEmail` true.
      _resendCodeTimer.Tick += (sender, args) => { ResendVerificationCodeCounter--; if (ResendVerificationCodeCounter == 0) _resendCodeTimer.Stop(); };
    }

    /// <summary>
    /// Holds the purpose that the Connect button passes on, with no change notification. The setup
    /// flows set it to `CheckIsNotCongregationAdminAndConnect`; a successful connect,
    /// `ClearPendingConnection` and `ResetSharingState` set it back to `Optional`.
    /// </summary>
    public NWS_Desktop.UI_Objects.Enums.ConnectionPurpose PendingConnectionPurpose
    {
      get { return _pendingConnectionPurpose; }
      set { _pendingConnectionPurpose = value; }
    }

    /// <summary>
    /// The value -1 means no answer yet. Index 0 needs only the first consent, while index 1 (and
    /// -1 here) also needs the second. Both `HasConsent` and the `EnableSharing` command depend on
    /// this index.
    /// </summary>
    private int _congregationInEuropeanUnionIndex = -1;
    public int CongregationInEuropeanUnionIndex
    {
      get
      {
        return _congregationInEuropeanUnionIndex;
      }
      set
      {
        if (_congregationInEuropeanUnionIndex != value)
        {
          _congregationInEuropeanUnionIndex = value;
          RaisePropertyChanged(nameof(CongregationInEuropeanUnionIndex));
          RaisePropertyChanged(nameof(HasConsent));
        }
      }
    }

    private bool _enableSharingConsent1 = false;
    public bool EnableSharingConsent1
    {
      get
      {
        return _enableSharingConsent1;
      }
      set
      {
        if (_enableSharingConsent1 != value)
        {
          _enableSharingConsent1 = value;
          RaisePropertyChanged(nameof(EnableSharingConsent1));
          RaisePropertyChanged(nameof(HasConsent));
        }
      }
    }

    private bool _enableSharingConsent2 = false;
    public bool EnableSharingConsent2
    {
      get
      {
        return _enableSharingConsent2;
      }
      set
      {
        if (_enableSharingConsent2 != value)
        {
          _enableSharingConsent2 = value;
          RaisePropertyChanged(nameof(EnableSharingConsent2));
          RaisePropertyChanged(nameof(HasConsent));
        }
      }
    }

    /// <summary>
    /// Index 0 excuses the second consent; any other index, -1 included, requires both. For
    /// example, index 1 with only the first consent given yields false.
    /// </summary>
    public bool HasConsent { get { return EnableSharingConsent1 && (CongregationInEuropeanUnionIndex == 0 || EnableSharingConsent2) ; } }

    #region Filter By Person
    private NWS_Desktop.Models.Person _selectedFilterPerson;
    public NWS_Desktop.Models.Person SelectedFilterPerson
    {
      get
      {
        return _selectedFilterPerson;
      }
      set
      {
        if (_selectedFilterPerson != value)
        {
          _selectedFilterPerson = value;
          RaisePropertyChanged(nameof(SelectedFilterPerson));
          RaisePropertyChanged(nameof(IsFilterPersonSelected));
        }
      }
    }

    public bool IsFilterPersonSelected => SelectedFilterPerson != null;

    /// <summary>
    /// Builds a new list on every read. It returns the model's appointed persons, or, with
    /// `ShowEveryone` set, everyone here except `Privilege.No` and `Privilege.UBP`. The
    /// `ShowEveryone` setter raises this name so that bound lists re-read it.
    /// </summary>
    public List<NWS_Desktop.Models.Person> PersonsList
    {
      get
      {
        if (!ShowEveryone)
          return _model.PersonsListAppointed;
        else
        {
          return _model.PersonsListHere.Where(person => person.Privilege != NWS_Desktop.UI_Objects.Enums.Privilege.No && person.Privilege != NWS_Desktop.UI_Objects.Enums.Privilege.UBP).ToList();
        }
      }
    }

    private bool _showEveryone = false;
    public bool ShowEveryone
    {
      get
      {
        return _showEveryone;
      }
      set
      {
        if (_showEveryone != value)
        {
          _showEveryone = value;
          RaisePropertyChanged(nameof(ShowEveryone));
          RaisePropertyChanged(nameof(PersonsList));
        }
      }
    }
    #endregion

    private NWS_Desktop.UI_Objects.Enums.SharingViews _congregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectView;
    public NWS_Desktop.UI_Objects.Enums.SharingViews CongregationSharingView
    {
      get
      {
        return _congregationSharingView;
      }
      set
      {
        if (_congregationSharingView != value)
        {
          _congregationSharingView = value;
          RaisePropertyChanged(nameof(CongregationSharingView));
          RaiseStepColorsChanged();
        }
      }
    }

    private string _congregationID = string.Empty;
    public string CongregationID
    {
      get
      {
        return _congregationID;
      }
      set
      {
        if (_congregationID != value)
        {
          _congregationID = value;
          RaisePropertyChanged(nameof(CongregationID));
          RaisePropertyChanged(nameof(DisplayCongregationID));
        }
      }
    }

    private string _createSharingPassword = string.Empty;
    public string CreateSharingPassword
    {
      get
      {
        return _createSharingPassword;
      }
      set
      {
        if (_createSharingPassword != value)
        {
          _createSharingPassword = value;
          RaisePropertyChanged(nameof(CreateSharingPassword));
          RaisePropertyChanged(nameof(CreateCongregationMessage));
        }
      }
    }

    private string _createSharingReEnterPassword = string.Empty;
    public string CreateSharingReEnterPassword
    {
      get
      {
        return _createSharingReEnterPassword;
      }
      set
      {
        if (_createSharingReEnterPassword != value)
        {
          _createSharingReEnterPassword = value;
          RaisePropertyChanged(nameof(CreateSharingReEnterPassword));
          RaisePropertyChanged(nameof(CreateCongregationMessage));
        }
      }
    }

    private string _congregationPassword = string.Empty;
    public string CongregationPassword
    {
      get
      {
        return _congregationPassword;
      }
      set
      {
        if (_congregationPassword != value)
        {
          _congregationPassword = value;
          RaisePropertyChanged(nameof(CongregationPassword));
          RaisePropertyChanged(nameof(CanConnect));
        }
      }
    }

    public bool CanConnect => !string.IsNullOrWhiteSpace(CongregationPassword);

    /// <summary>
    /// A non-empty typed `CongregationID` wins; while it is empty, the stored congregation ID is
    /// shown.
    /// </summary>
    public string DisplayCongregationID
    {
      get
      {
        if (CongregationID != string.Empty)
        {
          return CongregationID;
        }

        return _model.Congregation.ID;
      }
    }

    /// <summary>
    /// The ID can be edited only while the stored congregation ID fails `IsValidCongregationId`.
    /// </summary>
    public bool CanEditCongregationID
    {
      get
      {
        return !NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(_model?.Congregation?.ID);
      }
    }

    public string SharingPasswordLastChangedMessage
    {
      get
      {
        // The text is built from the last-changed label, the date in the user's short-date format
        // and the person label; it is empty when no change date is stored.
        if (_model.Congregation.SharingPasswordLastChangedDate.HasValue)
        {
          return _model.ProgramUI.LastChanged + ": " + _model.Congregation.SharingPasswordLastChangedDate.Value.ToString(_model.Settings.ShortDateFormat) + " by " + _model.GetPersonLabel(_model.Congregation.SharingPasswordLastChangedByPersonID, NWS_Desktop.UI_Objects.Enums.NameFormat.DisplayName, false) + ".";
        }
        else
        {
          return string.Empty;
        }
      }
    }

    private string _verificationCode = string.Empty;
    public string VerificationCode
    {
      get
      {
        return _verificationCode;
      }
      set
      {
        if (_verificationCode != value)
        {
          _verificationCode = value;
          RaisePropertyChanged(nameof(VerificationCode));
          RaisePropertyChanged(nameof(CanVerify));
        }
      }
    }

    /// <summary>
    /// Dashes and spaces are stripped before counting, so "123-456" and "123 456" both give 6
    /// characters and pass, while "12345" fails. The characters themselves are not checked.
    /// </summary>
    public bool CanVerify { get { return !string.IsNullOrEmpty(VerificationCode) && VerificationCode.Replace("-", string.Empty).Replace(" ", string.Empty).Length == 6; } }

    private int _resendVerificationCodeCounter;
    public int ResendVerificationCodeCounter
    {
      get
      {
        return _resendVerificationCodeCounter;
      }
      set
      {
        if (_resendVerificationCodeCounter != value)
        {
          _resendVerificationCodeCounter = value;
          RaisePropertyChanged(nameof(ResendVerificationCodeCounter));
          RaisePropertyChanged(nameof(CanResendVerificationEmail));
        }
      }
    }

    private bool _verificationCodeReSent = false;
    public bool VerificationCodeReSent
    {
      get
      {
        return _verificationCodeReSent;
      }
      set
      {
        if (_verificationCodeReSent != value)
        {
          _verificationCodeReSent = value;
          RaisePropertyChanged(nameof(VerificationCodeReSent));
          UpdateConnectResultMessage();
        }
      }
    }

    public string ConnectedToMessage
    {
      get
      {
        // The congregation ID is appended to the status label only when the status is `Connected`.
        if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected)
          return UiLabelResolver.GetSharingStatusLabel(_model.ProgramUI, _model.SharingConnector1.SharingStatus) + " " + _model.Congregation.ID;
        else
          return UiLabelResolver.GetSharingStatusLabel(_model.ProgramUI, _model.SharingConnector1.SharingStatus);
      }
    }

    public string ConnectedToRegion
    {
      get
      {
        // The result is empty unless connected; when connected it is null if no region matches the
        // configured region ID.
        if (_model.SharingConnector1.SharingStatus != NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected)
          return string.Empty;
        else
          return _model.SharingRegions.FirstOrDefault(region => region.ID == _model.Settings.SharingServerRegion)?.DisplayName;
      }
    }

    private string _connectResultMessage = string.Empty;
    public string ConnectResultMessage
    {
      get
      {
        return _connectResultMessage;
      }
      set
      {
        if (_connectResultMessage != value)
        {
          _connectResultMessage = value;
          RaisePropertyChanged(nameof(ConnectResultMessage));
        }
      }
    }

    public string CreateCongregationMessage
    {
      get
      {
        // Strength is checked first, so a weak password shows `PasswordNotValid2` even if the two
        // entries differ. The mismatch is checked only once something is typed, and an empty
        // password yields no message. Both password setters raise this property.
        if (!string.IsNullOrWhiteSpace(CreateSharingPassword) && !NWS_Desktop.Helpers.EncryptionHelper.IsStrongPassword(CreateSharingPassword))
          return _model.ProgramUI.PasswordNotValid2;
        else if (CreateSharingPassword.Length > 0 && CreateSharingPassword != CreateSharingReEnterPassword)
          return _model.ProgramUI.PasswordsNotMatch;
        else
          return string.Empty;
      }
    }

    #region Colors

    /// <summary>
    /// The three step markers read `CongregationSharingView`: red marks the current step, the
    /// `#a8c686` brush marks a passed step, and gray or white marks a step not yet reached. For
    /// example, `VerifyView` gives Connect and Identify the passed brush and Verify red. Each read
    /// builds a new brush.
    /// </summary>
    public System.Windows.Media.Brush ConnectColor
    {
      get
      {
        if (CongregationSharingView != NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectView)
          return (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#a8c686");
        else
          return System.Windows.Media.Brushes.Red;
      }
    }

    public System.Windows.Media.Brush ConnectTickColor
    {
      get
      {
        if (CongregationSharingView != NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectView)
          return (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#a8c686");
        else
          return System.Windows.Media.Brushes.White;
      }
    }

    public System.Windows.Media.Brush ConnectLineColor
    {
      get
      {
        if (CongregationSharingView != NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectView)
          return (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#a8c686");
        else
          return System.Windows.Media.Brushes.Gray;
      }
    }

    public System.Windows.Media.Brush IdentifyColor
    {
      get
      {
        if (CongregationSharingView == NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectView)
          return System.Windows.Media.Brushes.Gray;
        else if (CongregationSharingView == NWS_Desktop.UI_Objects.Enums.SharingViews.IdentifyView)
          return System.Windows.Media.Brushes.Red;
        else
          return (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#a8c686");
      }
    }

    public System.Windows.Media.Brush IdentifyTickColor
    {
      get
      {
        // The Identify tick and line take the passed brush only in `VerifyView`; in every other
        // view, `OverviewView` included, they stay white and gray.
        if (CongregationSharingView != NWS_Desktop.UI_Objects.Enums.SharingViews.VerifyView)
          return System.Windows.Media.Brushes.White;
        else
          return (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#a8c686");
      }
    }

    public System.Windows.Media.Brush IdentifyLineColor
    {
      get
      {
        if (CongregationSharingView != NWS_Desktop.UI_Objects.Enums.SharingViews.VerifyView)
          return System.Windows.Media.Brushes.Gray;
        else
          return (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#a8c686");
      }
    }

    public System.Windows.Media.Brush VerifyColor
    {
      get
      {
        if (CongregationSharingView == NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectView || CongregationSharingView == NWS_Desktop.UI_Objects.Enums.SharingViews.IdentifyView)
          return System.Windows.Media.Brushes.Gray;
        else if (CongregationSharingView == NWS_Desktop.UI_Objects.Enums.SharingViews.VerifyView)
          return System.Windows.Media.Brushes.Red;
        else
          return (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#a8c686");
      }
    }

    public System.Windows.Media.Brush ConnectedToMessageColor
    {
      get
      {
        // Dark green means `Connected` and dark orange `Connecting`; every other status, `Syncing`
        // included, is red.
        if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected)
          return System.Windows.Media.Brushes.DarkGreen;
        else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connecting)
          return System.Windows.Media.Brushes.DarkOrange;
        else
          return System.Windows.Media.Brushes.Red;
      }
    }

    public int SelectedSharingServerRegionIndex
    {
      get
      {
        // Returns -1 when no region in `SharingRegions` has the configured ID.
        return _model.SharingRegions.FindIndex(region => region.ID == _model.Settings.SharingServerRegion);
      }

      set
      {
        // Out-of-range indexes and picks of the already configured region are ignored. Only the
        // local setting changes here; moving the congregation on the server is done by
        // `ChangeSharingRegionAsync`.
        if (value >= 0 && value < _model.SharingRegions.Count && _model.SharingRegions.ElementAt(value).ID != _model.Settings.SharingServerRegion)
        {
          _model.Settings.SharingServerRegion = _model.SharingRegions.ElementAt(value).ID;
          RaisePropertyChanged("Settings");
          RaisePropertyChanged(nameof(SharingRegionName));
        }
      }
    }

    /// <summary>
    /// Holds the pending pick on the change-region view. `ChangeSharingServer` seeds it and
    /// `ChangeSharingRegionAsync` reads it; -1 means nothing is picked.
    /// </summary>
    private int _selectedChangeSharingServerRegionIndex = -1;
    public int SelectedChangeSharingServerRegionIndex
    {
      get
      {
        return _selectedChangeSharingServerRegionIndex;
      }

      set
      {
        if (_selectedChangeSharingServerRegionIndex != value)
        {
          _selectedChangeSharingServerRegionIndex = value;
          RaisePropertyChanged(nameof(SelectedChangeSharingServerRegionIndex));
        }
      }
    }

    public bool EnableNWSMobile
    {
      get
      {
        // Reads false when the model or congregation is missing.
        return (_model?.Congregation?.EnableNWSMobile).GetValueOrDefault();
      }
      set
      {
        var congregation = _model?.Congregation;
        // A missing congregation or an unchanged value makes the setter do nothing.
        if (congregation == null || value == congregation.EnableNWSMobile)
          return;

        if (value)
        {
          // Turning the option on requires the `CongregationGold` program status and a
          // confirmation; declining leaves the flag unchanged.
          if (_model.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.CongregationGold)
          {
            new MessageDialog2(_model.ProgramUI.FeatureAvailableInCongregationGold) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            return;
          }

          if (!new MessageDialog7(_model.ProgramUI.NWSMobileEnableMessage1, _model.ProgramUI.NWSMobileEnableMessage2, _model.ProgramUI.AreYouAbsolutelySure, string.Empty, string.Empty, true) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
            return;
        }
        else
        {
          // Turning it off also drops the PIN lock, so the lock is never left on without the
          // option.
          congregation.EnforceNWSMobilePINLock = false;
        }

        congregation.EnableNWSMobile = value;
        RaisePropertyChanged(StringResolver.GetString(-280762304));
        // The sync is started without being awaited, so the setter returns before it finishes.
        _model.SharingConnector1.RunSyncAsync(value, true);
      }
    }

    public bool EnforceNWSMobilePINLock
    {
      get
      {
        return (_model?.Congregation?.EnforceNWSMobilePINLock).GetValueOrDefault();
      }
      set
      {
        var congregation = _model?.Congregation;
        if (congregation == null || value == congregation.EnforceNWSMobilePINLock)
          return;

        // Only enabling the lock asks for confirmation; disabling it takes effect at once. No sync
        // is started here.
        if (value && !new MessageDialog5(_model.ProgramUI.EnforceNWSMobilePINLockMessage, _model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
          return;

        congregation.EnforceNWSMobilePINLock = value;
        RaisePropertyChanged(StringResolver.GetString(-280762304));
      }
    }

    public bool DisablePublisherReportsSharing
    {
      get
      {
        return (_model?.Congregation?.DisablePublisherReportsSharing).GetValueOrDefault();
      }
      set
      {
        // The setter uses `_model.Congregation` without `?.`, and the first test skips every case
        // where it is null.
        if (_model.Congregation != null && value != _model.Congregation.DisablePublisherReportsSharing)
        {
          if (value)
          {
            // Disabling report sharing takes effect only after confirmation. Either way,
            // `PublisherReport` data is pushed with the new flag value as `PushSharedData`'s
            // second argument.
            if (new MessageDialog7(_model.ProgramUI.WarningSharingDisablePublisherReportsMessage1, _model.ProgramUI.SharingDisablePublisherReportsMessage2, _model.ProgramUI.SharingDisablePublisherReportsMessage3, _model.ProgramUI.AreYouAbsolutelySure, string.Empty, true) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
            {
              _model.Congregation.DisablePublisherReportsSharing = value;
              RaisePropertyChanged(StringResolver.GetString(-280761458));
              _model.SharingConnector1.PushSharedData(new List<NWS_Desktop.UI_Objects.Enums.DataTypes> { NWS_Desktop.UI_Objects.Enums.DataTypes.PublisherReport }, true, false);
            }
          }
          else
          {
            _model.Congregation.DisablePublisherReportsSharing = value;
            RaisePropertyChanged(StringResolver.GetString(-280761458));
            _model.SharingConnector1.PushSharedData(new List<NWS_Desktop.UI_Objects.Enums.DataTypes> { NWS_Desktop.UI_Objects.Enums.DataTypes.PublisherReport }, false, false);
          }
        }
      }
    }

    public string SharingRegionName => _model.SharingRegions.FirstOrDefault(region => region.ID == _model.Settings.SharingServerRegion)?.DisplayName;

    /// <summary>
    /// The counter starts at 0, so resending is allowed until a countdown has begun.
    /// </summary>
    public bool CanResendVerificationEmail => ResendVerificationCodeCounter == 0;

    private string _resetUserAccessCode = string.Empty;
    /// <summary>
    /// The setter raises no change notification. The reset dialog gets this view model as
    /// `DataContext`, and `ConfirmResetUserAccess` reads the value after the dialog closes.
    /// </summary>
    public string ResetUserAccessCode
    {
      get { return _resetUserAccessCode; }
      set { _resetUserAccessCode = value; }
    }

    /// <summary>
    /// True while `TestInternetConnection` runs its checks.
    /// </summary>
    private bool _testing = false;
    public bool Testing
    {
      get
      {
        return _testing;
      }
      set
      {
        if (_testing != value)
        {
          _testing = value;
          RaisePropertyChanged(nameof(Testing));
        }
      }
    }

    /// <summary>
    /// Each test result is null when the check has not run, true when it passed and false when it
    /// failed.
    /// </summary>
    private bool? _test1DNS = null;
    public bool? Test1DNS
    {
      get
      {
        return _test1DNS;
      }
      set
      {
        if (_test1DNS != value)
        {
          _test1DNS = value;
          RaisePropertyChanged(nameof(Test1DNS));
        }
      }
    }

    private bool? _test2DNS = null;
    public bool? Test2DNS
    {
      get
      {
        return _test2DNS;
      }
      set
      {
        if (_test2DNS != value)
        {
          _test2DNS = value;
          RaisePropertyChanged(nameof(Test2DNS));
        }
      }
    }

    private bool? _test3DNS = null;
    public bool? Test3DNS
    {
      get
      {
        return _test3DNS;
      }
      set
      {
        if (_test3DNS != value)
        {
          _test3DNS = value;
          RaisePropertyChanged(nameof(Test3DNS));
        }
      }
    }

    private bool? _test4DNS = null;
    public bool? Test4DNS
    {
      get
      {
        return _test4DNS;
      }
      set
      {
        if (_test4DNS != value)
        {
          _test4DNS = value;
          RaisePropertyChanged(nameof(Test4DNS));
        }
      }
    }

    private bool? _test1Connect = null;
    public bool? Test1Connect
    {
      get
      {
        return _test1Connect;
      }
      set
      {
        if (_test1Connect != value)
        {
          _test1Connect = value;
          RaisePropertyChanged(nameof(Test1Connect));
        }
      }
    }

    private bool? _test2Connect = null;
    public bool? Test2Connect
    {
      get
      {
        return _test2Connect;
      }
      set
      {
        if (_test2Connect != value)
        {
          _test2Connect = value;
          RaisePropertyChanged(nameof(Test2Connect));
        }
      }
    }

    private bool? _test3Connect = null;
    public bool? Test3Connect
    {
      get
      {
        return _test3Connect;
      }
      set
      {
        if (_test3Connect != value)
        {
          _test3Connect = value;
          RaisePropertyChanged(nameof(Test3Connect));
        }
      }
    }

    private bool? _test4Connect = null;
    public bool? Test4Connect
    {
      get
      {
        return _test4Connect;
      }
      set
      {
        if (_test4Connect != value)
        {
          _test4Connect = value;
          RaisePropertyChanged(nameof(Test4Connect));
        }
      }
    }
    #endregion

    //Update Values Preferences From Sharing Connector
    private void UpdateConnectResultMessage()
    {
      // The order of the checks sets precedence. Server-side failures (missing or deleted
      // congregation, wrong key, old version, unknown person) outrank the resend notice, and a
      // resent code hides the incorrect-code text. A wrong key is reported only when a key is
      // stored locally.
      if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.CongregationNotExist)
      {
        ConnectResultMessage = _model.ProgramUI.CongregationNotExist1 + System.Environment.NewLine + System.Environment.NewLine + _model.ProgramUI.CongregationNotExist2 + System.Environment.NewLine + System.Environment.NewLine + _model.ProgramUI.CongregationNotExist3;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.CongregationDeleted)
      {
        ConnectResultMessage = _model.ProgramUI.CongregationRecentlyDeletedFromSharing1;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.CongregationKeyIncorrect && !string.IsNullOrWhiteSpace(_model.Settings.AuthenticationKey))
      {
        ConnectResultMessage = _model.ProgramUI.CongregationSharingPasswordIncorrectMessage1;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.OldVersion)
      {
        // The text names the server version that the connector reports.
        ConnectResultMessage = _model.ProgramUI.CongregationSharingPersonUpdated1 + " " + _model.SharingConnector1.SharingServerVersion + "." + System.Environment.NewLine + System.Environment.NewLine + _model.ProgramUI.PleaseUpdateNWSchedulerMessage1;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.PersonNotExist)
      {
        ConnectResultMessage = _model.ProgramUI.CongregationSharingPersonNotExist11 + System.Environment.NewLine + System.Environment.NewLine + _model.ProgramUI.CongregationSharingPersonNotExist22 + System.Environment.NewLine + System.Environment.NewLine + _model.ProgramUI.CongregationSharingPersonNotExist3 + System.Environment.NewLine + System.Environment.NewLine + _model.ProgramUI.CongregationSharingPleaseSeeHelpSharingProblems;
      }
      else if (VerificationCodeReSent)
      {
        ConnectResultMessage = _model.ProgramUI.CongregationSharingVerificationCodeReSent;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.VerificationCodeIncorrect)
      {
        ConnectResultMessage = _model.ProgramUI.DeviceVerificationCodeIncorrect;
      }
      else
      {
        ConnectResultMessage = string.Empty;
      }
    }

    //Update User Interface on Sharing Connector Status Update
    public string RefreshSharingViewState()
    {
      // A valid ID with sharing switched off leads to the enable view whatever the connector
      // status is, unless a setup flow is running. The comparison with `== false` means a null
      // congregation does not match this branch.
      if (NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(_model?.Congregation?.ID) && _model?.Congregation?.CongregationSharingEnabled == false && !_isEnablingSharing)
        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.EnableSharingView;
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.NotConnected)
      {
        // The stored ID is copied into the typed field so that `ConnectView` shows it; the same is
        // done when the key is wrong.
        if (_model.Congregation != null && NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(_model.Congregation.ID))
          CongregationID = _model.Congregation.ID;
        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectView;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.CongregationNotExist || _model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.CongregationDeleted)
      {
        // Within a setup flow, a server without the congregation means it must first be created
        // with a password; outside one, the user is shown the not-found view.
        if (_isEnablingSharing)
          CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.SetCongregationPasswordView;
        else
          CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.CongregationNotFoundInRegionRecentlyDeletedView;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.CongregationKeyIncorrect)
      {
        if (_model.Congregation != null && NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(_model.Congregation.ID))
          CongregationID = _model.Congregation.ID;
        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectView;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.PersonNotIdentified || _model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.PersonNotExist)
      {
        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.IdentifyView;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.DeviceNotVerified || _model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.VerificationCodeIncorrect)
      {
        // Only `DeviceNotVerified` restarts the 120-second countdown; an incorrect code keeps the
        // countdown that is already running.
        if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.DeviceNotVerified) { ResendVerificationCodeCounter = 120; _resendCodeTimer.Start(); }
        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.VerifyView;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.OldVersion)
      {
        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.OldVersionView;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connecting || _model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Syncing)
      {
        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectingView;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected)
      {
        // `Connected` shows `ConnectingView` until `ConnectToSharingAsync` marks the initial sync
        // complete.
        CongregationSharingView = _model.SharingConnectedInitialSyncCompleted ? NWS_Desktop.UI_Objects.Enums.SharingViews.OverviewView : NWS_Desktop.UI_Objects.Enums.SharingViews.ConnectingView;
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.PersonRemotelyDeleteData)
      {
        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.DataRemotelyDeletedView;
        // The listeners are stopped without waiting; the view has already switched.
        StopFirestoreListenersAsync();
      }
      else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.InternetError)
      {
        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.InternetConnectionErrorView;
        StopFirestoreListenersAsync();
      }
      else
      {
        // This branch takes every status not listed above, such as `ServerError`. A missing local
        // key is given as the error text only if the connector holds no other error message.
        if (string.IsNullOrWhiteSpace(_model.Settings.AuthenticationKey) && string.IsNullOrWhiteSpace(_model.SharingConnector1.ErrorMessage))
          _model.SharingConnector1.ErrorMessage = _model.ProgramUI.LocalAuthenticationKeyMissing;

        CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.ErrorView;
        StopFirestoreListenersAsync();
      }

      UpdateConnectResultMessage();
      // The setter raises only on a change, so this forces a notification even when the view stays
      // the same.
      RaisePropertyChanged(nameof(CongregationSharingView));
      RaiseStepColorsChanged();
      // Clearing the flag tells `ConnectToSharingAsync` that a refresh has already happened.
      _connectRequestedByUser = false;
      // The view name is returned for the connect log.
      return CongregationSharingView.ToString();
    }

    public async Task<NWS_Desktop.UI_Objects.Enums.SharingStatusTypes> ConnectToSharingAsync(string congregationId, bool pushLocalData, NWS_Desktop.UI_Objects.Enums.ConnectionPurpose purpose)
    {
      string viewState = string.Empty;
      // The whole log is built into one string and written once by `DiagnosticLogger` at the end;
      // each `StringResolver.GetString` call supplies a fixed piece of its text.
      string log = StringResolver.GetString(-280639425) + System.Environment.NewLine;
      log += DateTime.Now.ToString(StringResolver.GetString(-280912521), System.Globalization.CultureInfo.InvariantCulture) + System.Environment.NewLine + System.Environment.NewLine;

      try
      {
        // Resetting the flag makes any refresh during the connect show `ConnectingView` rather
        // than the overview.
        _model.SharingConnectedInitialSyncCompleted = false;
        _model.SharingSyncProgressTextSecondary = string.Empty;
        _model.WaitingProgressPercent = 0d;
        log += StringResolver.GetString(-280639376) + _model.Settings.SharingServerRegion.ToString() + System.Environment.NewLine;

        if (_model.SharingConnector1 == null)
        {
          log += StringResolver.GetString(-280777719) + System.Environment.NewLine;
        }
        else
        {
          log += StringResolver.GetString(-280777649) + System.Environment.NewLine;
          // An invalid ID ends the attempt as `NotConnected` and sends the user to `ConnectView`.
          if (!NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(congregationId))
          {
            log += StringResolver.GetString(-280627954) + congregationId + System.Environment.NewLine;
            _model.SharingConnector1.SharingStatus = NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.NotConnected;
            viewState = RefreshSharingViewState();
          }
          else
          {
            log += StringResolver.GetString(-280639422) + congregationId + System.Environment.NewLine;
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // The typed verification code is sent with the connect and then cleared, so it is not
            // sent again on a later connect.
            var (connectLog, connected) = await _model.SharingConnector1.Connect(congregationId, VerificationCode, stopwatch);
            log += connectLog + System.Environment.NewLine;
            VerificationCode = string.Empty;

            // When the data was deleted remotely, the keys are cleared but the status is kept, so
            // `DataRemotelyDeletedView` stays on screen. Then local data is cleared and the
            // automatic backups are deleted, in that order.
            if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.PersonRemotelyDeleteData)
            {
              log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638560) + System.Environment.NewLine;
              ResetSharingState(true);
              log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638579) + System.Environment.NewLine;
              await _model.ClearCurrentDataAsync(true);
              log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638483) + System.Environment.NewLine;
              _model.FileWriter.DeleteAllAutomaticBackups();
            }
            else if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected)
            {
              // An `Optional` connect pulls the congregation record at once; the check-only
              // purpose just logs.
              if (connected && purpose == NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.Optional)
              {
                _model.SharingConnector1.ProcessPullData(NWS_Desktop.UI_Objects.Enums.DataTypes.Congregation, true);
                log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638514) + System.Environment.NewLine;
              }
              else if (connected && purpose == NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect)
              {
                log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638693) + System.Environment.NewLine;
              }

              // Records whether the status was still `Connected` after receiving persons. The
              // catch passes its negation to `HandleSyncException`, so a failure before or during
              // the receive passes true.
              bool connectedAfterReceive = false;
              try
              {
                // The first enable call (`CheckIsNotCongregationAdminAndConnect` without a push)
                // neither receives nor sends data. The two checks further down skip it as well, so
                // it ends with a plain view refresh.
                if (purpose == NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect && !pushLocalData)
                {
                  log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638791) + System.Environment.NewLine;
                }
                else
                {
                  log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638782) + System.Environment.NewLine;
                  _model.SharingSyncProgressTextMain = _model.ProgramUI.Receiving;
                  _model.SharingSyncProgressTextSecondary = _model.ProgramUI.SharedPersons;
                  string receiveLog = await _model.SharingConnector1.ReceiveSharedPersonObjectsAsync(stopwatch);
                  connectedAfterReceive = _model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected;
                  log += receiveLog + System.Environment.NewLine;

                  // There are three outcomes after the receive. If the status was lost, it is only
                  // logged. A push sends every `DataTypes` member. Otherwise a full
                  // `SyncAllSharedData` runs, and the status it returns replaces the connector's.
                  if (_model.SharingConnector1.SharingStatus != NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected)
                  {
                    log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638932) + System.Environment.NewLine;
                  }
                  else if (pushLocalData)
                  {
                    _model.SharingSyncProgressTextMain = _model.ProgramUI.Sending;
                    log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638868) + System.Environment.NewLine;
                    // `Enum.GetValues` lists every member, so a newly added `DataTypes` value is
                    // pushed too.
                    var allDataTypes = Enum.GetValues(typeof(NWS_Desktop.UI_Objects.Enums.DataTypes)).Cast<NWS_Desktop.UI_Objects.Enums.DataTypes>().ToList();
                    await _model.SharingConnector1.PushSharedData(allDataTypes, false, false);
                    // On a push error the method returns at once, so the listener start, the
                    // user-request refresh and the log write below do not run.
                    if (_model.SharingConnector1.HasErrorMessage)
                      return _model.SharingConnector1.SharingStatus;

                    log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280638903) + System.Environment.NewLine;
                    // Inside a setup flow, a successful full push switches sharing on right away;
                    // the later check sets the flag only if it is still off.
                    if (_isEnablingSharing)
                    {
                      _model.Congregation.CongregationSharingEnabled = true;
                      // The flag is part of the shared congregation record, which the other devices take: it goes out with the next sync.
                      _model.DataTimestamps.CongregationTimestamp = _model.Congregation.Timestamp = NWS_Desktop.Helpers.HelperMethods.GetTimestampUtcNow;
                      _model.ScheduleSync();
                      _model.SharingConnector1.UpdateSharingStatus();
                    }
                  }
                  else
                  {
                    log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280627806) + System.Environment.NewLine + System.Environment.NewLine;
                    // The connector is captured so that the status returned by the sync is written
                    // back to the same instance.
                    var connector = _model.SharingConnector1;
                    var (syncLog, syncStatus) = await _model.SharingConnector1.SyncAllSharedData(congregationId, stopwatch, null);
                    connector.SharingStatus = syncStatus;
                    log += syncLog + System.Environment.NewLine;
                  }
                }
              }
              catch (Exception exception)
              {
                log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280627834) + exception.ToString() + System.Environment.NewLine;
                // If `HandleSyncException` returns false, the status is set back to `Connected`
                // and the steps below continue as connected; either way the view is refreshed.
                if (!_model.SharingConnector1.HandleSyncException(StringResolver.GetString(-280627742), exception, !connectedAfterReceive))
                  _model.SharingConnector1.SharingStatus = NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected;
                viewState = RefreshSharingViewState();
              }

              // The person check runs only for connects that received data. If loading persons
              // failed, a data error is raised instead, which can change the status; that is why
              // the next block reads the status again.
              if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected && (purpose != NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect || pushLocalData))
              {
                if (_model.SharingPersonsLoadedSuccessfully)
                  _model.SharingConnector1.ValidateCurrentSharedPerson();
                else
                  _model.SharingConnector1.HandleSyncException(StringResolver.GetString(-280627742), new InvalidOperationException(_model.ProgramUI.CongregationSharingDataErrors), true);
              }

              if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected && (purpose != NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect || pushLocalData))
              {
                // The setup flow ends here: sharing is marked enabled if it is not already, and
                // the flag is cleared, so later refreshes use the normal views.
                if (_isEnablingSharing)
                {
                  if (!_model.Congregation.CongregationSharingEnabled)
                  {
                    _model.Congregation.CongregationSharingEnabled = true;
                    _model.SharingConnector1.UpdateSharingStatus();
                  }
                  _isEnablingSharing = false;
                }

                // The flag is set before the refresh so that `Connected` maps to `OverviewView`.
                // If creating the listeners fails, they set `ServerError`, and the status check
                // below then skips scheduling a sync.
                _model.SharingConnectedInitialSyncCompleted = true;
                _model.SharingConnector1.UpdateSharingStatus();
                viewState = RefreshSharingViewState();
                PendingConnectionPurpose = NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.Optional;
                StartFirestoreListeners(congregationId);

                if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected)
                {
                  // A sync is scheduled only if something is waiting: pending pushes, shared
                  // persons not yet sent, or the shared-data flag.
                  if (_model.DataTimestamps.PendingPushes.Count > 0 || _model.SharedPersonsWaitingToSend.Count > 0 || _model.HasSharedDataToSend)
                    _model.ScheduleSync();
                }

                log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280627755) + System.Environment.NewLine;
              }
              else
              {
                viewState = RefreshSharingViewState();
              }
            }
            else
            {
              // Any other status after `Connect` is only logged here.
              log += stopwatch.Elapsed.ToString(NWS_Desktop.UI_Objects.ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280627915) + _model.SharingConnector1.SharingStatus.ToString() + System.Environment.NewLine;
            }
          }
        }
      }
      catch (Exception exception)
      {
        // An unexpected failure anywhere above is reported as a sync error with true as the third
        // argument, and the view follows the resulting status.
        _model.SharingConnector1.HandleSyncException(StringResolver.GetString(-280627742), exception, true);
        viewState = RefreshSharingViewState();
        log += StringResolver.GetString(-280627864) + exception?.ToString() + System.Environment.NewLine;
      }

      // If no refresh has run since the user pressed Connect, the view is refreshed now, and
      // command availability is requeried on the UI dispatcher.
      if (_connectRequestedByUser)
      {
        RefreshSharingViewState();
        Application.Current.Dispatcher.Invoke(new Action(CommandManager.InvalidateRequerySuggested));
      }

      if (viewState != string.Empty)
        log += StringResolver.GetString(-280627902) + viewState + System.Environment.NewLine;

      log += System.Environment.NewLine + DateTime.Now.ToString(StringResolver.GetString(-280912521), System.Globalization.CultureInfo.InvariantCulture) + System.Environment.NewLine;
      log += StringResolver.GetString(-280628060) + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
      DiagnosticLogger.LogMessage(log);
      return _model.SharingConnector1.SharingStatus;
    }

    public async Task StopFirestoreListenersAsync()
    {
      // The flag and the generation bump come first, so a listener fault reported while the
      // listeners shut down is ignored. Errors from the connector's stop are logged, not thrown,
      // so callers that await this continue.
      _listenersStopped = true;
      Interlocked.Increment(ref _listenerGeneration);
      _model.SharingConnectedInitialSyncCompleted = false;
      _model.StopSyncTimer();

      try
      {
        await _model.SharingConnector1.StopFirestoreChangeListenersAsync();
      }
      catch (Exception exception)
      {
        DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280627288) + exception?.ToString(), null, StringResolver.GetString(-280627325), false);
      }
    }

    public void ClearPendingConnection()
    {
      // Leaves the setup flow but keeps the stored keys, unlike `ResetSharingState`.
      PendingConnectionPurpose = NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.Optional;
      _isEnablingSharing = false;
    }

    #region Bindings
    private void StartFirestoreListeners(string congregationId)
    {
      _listenersStopped = false;
      // Every continuation created below captures this new generation.
      int generation = Interlocked.Increment(ref _listenerGeneration);

      FirestoreChangeListener congregationListener = _model.SharingConnector1.CreateFirestoreCongregationListener(congregationId);
      // If the congregation listener cannot be created, the status becomes `ServerError` and no
      // change listeners are created.
      if (congregationListener == null)
      {
        _model.SharingConnector1.SharingStatus = NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.ServerError;
        return;
      }

      // Only a listener that fails is reported; one stopped by a later connect or a disconnect ends as completed.
      congregationListener.ListenerTask.ContinueWith(task => ReportListenerError(task.Exception, task.Status, generation), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);

      List<FirestoreChangeListener> changeListeners = _model.SharingConnector1.CreateFirestoreChangeListeners(congregationId);
      if (changeListeners == null)
      {
        _model.SharingConnector1.SharingStatus = NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.ServerError;
        return;
      }

      foreach (FirestoreChangeListener listener in changeListeners)
        listener.ListenerTask.ContinueWith(task => ReportListenerError(task.Exception, task.Status, generation), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
    }

    private void ReportListenerError(AggregateException exception, TaskStatus taskStatus, int generation)
    {
      // The text comes from the exception when there is one, else from a fixed label and the task
      // status.
      string message = exception != null ? exception.ToString() : StringResolver.GetString(-280628785) + taskStatus.ToString();
      DiagnosticLogger.WriteErrorLog(message, null, StringResolver.GetString(-280628946), false);

      System.Windows.Threading.Dispatcher dispatcher = Application.Current?.Dispatcher;
      // The error is always logged; the status is touched only while the application's dispatcher
      // is alive.
      if (dispatcher == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
        return;

      try
      {
        dispatcher.Invoke(new Action(() =>
        {
          // The test runs again on the UI thread because a stop or a new start may have happened
          // between the fault and this call. A fault from a stale generation, from stopped
          // listeners or after a disconnect is dropped.
          if (generation == Volatile.Read(ref _listenerGeneration) && !_listenersStopped && _model.SharingConnector1.SharingStatus != NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.NotConnected)
            _model.SharingConnector1.HandleSyncException(StringResolver.GetString(-280639206), exception ?? new AggregateException(message), true);
        }));
      }
      catch (OperationCanceledException canceledException) when (dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
      {
        DiagnosticLogger.WriteErrorLog(canceledException.ToString(), null, StringResolver.GetString(-280628946), false);
      }
      catch (InvalidOperationException invalidOperationException) when (dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
      {
        DiagnosticLogger.WriteErrorLog(invalidOperationException.ToString(), null, StringResolver.GetString(-280628946), false);
      }
    }

    private void OnSharingConnectorPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only `SharingStatus` changes matter here. Three status-dependent names are raised, the
      // view is remapped, and commands are requeried through `Dispatcher.Invoke`, so this works
      // from any thread.
      if (e.PropertyName == nameof(NWS_Desktop.DataConnection.SharingConnector1.SharingStatus))
      {
        RaisePropertyChanged(StringResolver.GetString(-280628992));
        RaisePropertyChanged(StringResolver.GetString(-280628965));
        RaisePropertyChanged(StringResolver.GetString(-280628871));
        RefreshSharingViewState();
        Application.Current.Dispatcher.Invoke(new Action(CommandManager.InvalidateRequerySuggested));
      }
    }

    public ICommand EnableSharing
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          // Each read of the property builds a new command. Setup is refused in the individual
          // version, and it needs at least one person with privilege `E` or `MS` who has an email
          // address. The user then confirms the selected region.
          if (_model.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Individual)
            new MessageDialog2(_model.ProgramUI.FeatureNotAvailableInIndividualVersion) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
          else if (!_model.PersonsList.Any(person => (person.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.E || person.Privilege == NWS_Desktop.UI_Objects.Enums.Privilege.MS) && !string.IsNullOrWhiteSpace(person.Email)))
            System.Windows.Application.Current.Dispatcher.Invoke(() => new NWS_Desktop.Views.OtherViews.CustomMessageInformationMedium(_model.ProgramUI.NoAppointedBrothersWithEmail, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog());
          else if (new MessageDialog4(_model.ProgramUI.YouHaveSelectedSharingRegion + ": " + _model.SharingRegions.FirstOrDefault(region => region.ID == _model.Settings.SharingServerRegion)?.DisplayName, _model.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
          {
            _model.UserAccess.UnlockAll();
            _isEnablingSharing = true;
            PendingConnectionPurpose = NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect;
            // Access is unlocked and the setup flow is entered. The connect is started without
            // awaiting and without a push; its resulting status then picks the next view, for
            // example the password view when the server has no congregation.
            _ = ConnectToSharingAsync(_model.Congregation.ID, false, NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect);
          }
        },
        delegate ()
        {
          // Only region index 0 with the first consent, or index 1 with both consents, enables the
          // command; any other index keeps it disabled.
          return _model.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Individual
          && _model.Congregation != null
          && NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(_model.Congregation.ID)
          && ((CongregationInEuropeanUnionIndex == 0
          && EnableSharingConsent1)
          || (CongregationInEuropeanUnionIndex == 1
          && EnableSharingConsent1
          && EnableSharingConsent2));
        });
      }
    }

    public ICommand ResendVerificationCode
    {
      get
      {
        return new RelayCommand(async delegate ()
        {
          if (new NoticeDialog(_model.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
          {
            // The countdown starts before the request so that the button is disabled at once. A
            // failed resend stops the countdown and resets it to 0 so the user can retry.
            ResendVerificationCodeCounter = 120;
            _resendCodeTimer.Start();
            // Clearing the flag first removes any earlier resent notice from the result message.
            VerificationCodeReSent = false;

            // The stored congregation ID is preferred over the typed one. With neither valid, the
            // flag stays false, so the error dialog below also appears.
            if (_model.Congregation != null && NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(_model.Congregation.ID))
            {
              VerificationCodeReSent = await _model.SharingConnector1.ResendVerificationCode(_model.Congregation.ID);
            }
            else if (NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(CongregationID))
            {
              VerificationCodeReSent = await _model.SharingConnector1.ResendVerificationCode(CongregationID);
            }
            else
            {
              new MessageDialog("Congregation ID " + CongregationID + " is not found. Please check the correct ID of the congregation in the Sharing Server.", string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }

            if (!VerificationCodeReSent)
            {
              _resendCodeTimer.Stop();
              ResendVerificationCodeCounter = 0;
              new MessageDialog(_model.ProgramUI.Error, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
          }
        });
      }
    }

    public ICommand CreateCongregationAndSetPassword
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          IdentifyAndCreateCongregation();
        },
        delegate ()
        {
          // These rules match `CreateCongregationMessage`: a valid stored ID, a strong password
          // and a matching second entry.
          return _model.Congregation != null
          && NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(_model.Congregation.ID)
          && NWS_Desktop.Helpers.EncryptionHelper.IsStrongPassword(CreateSharingPassword)
          && CreateSharingPassword == CreateSharingReEnterPassword;
        });
      }
    }

    private void IdentifyAndCreateCongregation()
    {
      // The person is looked up by the `SharedPersonID` saved in settings. Without one, the user
      // picks a person in a dialog bound to `SelectedFilterPerson`.
      var sharedPerson = _model.SharedPersons.FirstOrDefault(person => person.ID == _model.Settings.SharedPersonID);
      if (sharedPerson == null)
      {
        new MessageDialog2(_model.ProgramUI.PleaseIdentifyYourself) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        if (new DialogWindow2() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
        {
          // The pick is accepted only when the person's email equals the settings email after
          // trimming and lowercasing, so entries that differ only in case or in surrounding spaces
          // match. The new shared person gets the current `UserAccess` and `FirstConnect` set.
          if (SelectedFilterPerson != null && !string.IsNullOrWhiteSpace(SelectedFilterPerson.Email) && !string.IsNullOrWhiteSpace(_model.Settings.Email) && SelectedFilterPerson.Email.ToLower().Trim() == _model.Settings.Email.ToLower().Trim())
          {
            _model.Settings.SharedPersonID = SelectedFilterPerson.ID;
            sharedPerson = new NWS_Desktop.Models.SharedPerson { ID = SelectedFilterPerson.ID, Email = SelectedFilterPerson.Email.ToLower().Trim(), UserAccess = _model.UserAccess, FirstConnect = true };
            _model.SharedPersons.Add(sharedPerson);
          }
          else
          {
            new InfoDialog(_model.ProgramUI.CongregationSharingPersonEmailNotMatch1 + System.Environment.NewLine + System.Environment.NewLine + SelectedFilterPerson?.DisplayName + ": " + _model.ProgramUI.Email + "=" + SelectedFilterPerson?.Email + System.Environment.NewLine + _model.ProgramUI.YourEmail + ": " + _model.Settings.Email + System.Environment.NewLine + System.Environment.NewLine + _model.ProgramUI.CongregationSharingPersonEmailNotMatch2, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
          }
        }
      }

      if (sharedPerson != null)
      {
        // The password step starts only once a shared person exists, and it is not awaited.
        _ = SetCongregationPasswordAsync();
      }
    }

    private async Task SetCongregationPasswordAsync()
    {
      string personSyncKey = string.Empty;
      if (!string.IsNullOrWhiteSpace(CreateSharingPassword))
      {
        // The setup flow is entered and the listeners are stopped before anything is sent.
        PendingConnectionPurpose = NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect;
        _isEnablingSharing = true;
        await StopFirestoreListenersAsync();

        // Both keys come from the same password: the SHA-256 hex value is sent as the
        // authentication key, and the SHA-384 hex value is kept as `TransferKey`.
        string authenticationKeyValue = NWS_Desktop.Helpers.EncryptionHelper.Sha256Hex(CreateSharingPassword);
        personSyncKey = NWS_Desktop.Helpers.EncryptionHelper.Sha384Hex(CreateSharingPassword);

        if (_isChangingPassword)
        {
          _model.HasSharedDataToSend = false;
          // On a password change, all elders are emailed without waiting and pending shared data
          // is dropped.
          _ = _model.SharingConnector1.EmailAllElders(_model.CongregationLanguageUI.CongregationSharingPasswordChanged, _model.GetSharedPersonFirstName(), SharingRegionName);
        }

        _model.SharingSyncProgressTextSecondary = _model.ProgramUI.Sending;
        // `SendCongregation` runs on a thread-pool thread so the UI stays responsive.
        bool pushCongregationSuccess = await System.Threading.Tasks.Task.Run(() => _model.SharingConnector1.SendCongregation(authenticationKeyValue, _isChangingPassword));
        if (!pushCongregationSuccess)
        {
          // A generic error is raised only when the connector has not already reported one.
          if (!_model.SharingConnector1.HasErrorMessage)
            _model.SharingConnector1.HandleSyncException("A1", new InvalidOperationException("Cannot set congregation password!"), true);
        }
        else
        {
          // The keys are stored locally only after the server has accepted the new password.
          _model.Settings.AuthenticationKey = authenticationKeyValue;
          _model.Settings.TransferKey = personSyncKey;

          _model.Congregation.SharingPasswordLastChangedDate = DateTime.Now;
          _model.Congregation.SharingPasswordLastChangedByPersonID = _model.Settings.SharedPersonID;
          // The hint keeps the first and last characters separated by two line breaks; for
          // example, "Abc12345!" gives "A" and "!".
          _model.Congregation.SharingPasswordHint = CreateSharingPassword.First().ToString() + System.Environment.NewLine + System.Environment.NewLine + CreateSharingPassword.Last().ToString();

          if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected)
          {
            // The password-change mode ends only if the connector is connected at this point.
            _isChangingPassword = false;
          }

          // The shared persons go out with the password, also when the server knew no congregation before it.
          _model.SharingSyncProgressTextSecondary = _model.ProgramUI.SharedPersons;
          await _model.SharingConnector1.ProcessSendSharedPersons(_model.SharedPersonsList);
          if (!_model.SharingConnector1.HasErrorMessage)
          {
            _model.SharingSyncProgressTextSecondary = string.Empty;
            // The reconnect with `pushLocalData` set takes the full-push path, which also switches
            // sharing on during a setup flow.
            _ = await ConnectToSharingAsync(_model.Congregation.ID, true, NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect);
          }
        }
      }
      else
      {
        new MessageDialog("A10", string.Empty);
      }
    }

    public ICommand Connect
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          _ = ConnectWithPasswordAsync();
        },
        delegate ()
        {
          // On the error view with no stored key, Connect stays disabled; otherwise it needs a
          // valid typed or stored ID.
          if (CongregationSharingView == NWS_Desktop.UI_Objects.Enums.SharingViews.ErrorView && string.IsNullOrWhiteSpace(_model.Settings.AuthenticationKey))
            return false;
          else
            return NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(CongregationID) || (_model.Congregation != null && NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(_model.Congregation.ID));
        });
      }
    }

    private async Task ConnectWithPasswordAsync()
    {
      if (CanConnect)
      {
        // A typed password replaces both keys with fresh hashes and is then cleared. With no
        // password typed, the stored keys are reused.
        _model.Settings.AuthenticationKey = NWS_Desktop.Helpers.EncryptionHelper.Sha256Hex(CongregationPassword);
        _model.Settings.TransferKey = NWS_Desktop.Helpers.EncryptionHelper.Sha384Hex(CongregationPassword);
        CongregationPassword = string.Empty;
      }

      VerificationCodeReSent = false;

      _connectRequestedByUser = true;
      if (NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(CongregationID))
      {
        // The typed ID wins over the stored one. If neither is valid, nothing is sent and the
        // request flag stays set until the next refresh.
        await ConnectToSharingAsync(CongregationID, _isEnablingSharing, PendingConnectionPurpose);
      }
      else if (_model.Congregation != null && NWS_Desktop.Helpers.HelperMethods.IsValidCongregationId(_model.Congregation.ID))
      {
        await ConnectToSharingAsync(_model.Congregation.ID, _isEnablingSharing, PendingConnectionPurpose);
      }
    }

    public ICommand Disconnect
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          DisconnectWithConfirmation();
        },
        delegate ()
        {
          return _model.SharingConnector1.SharingStatus != NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.NotConnected;
        });
      }
    }

    private void DisconnectWithConfirmation()
    {
      if (new NoticeDialog(_model.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
        ResetSharingState(false);
    }

    /// <param name="keepSharingStatus">Clear the local sharing keys without changing the sharing status</param>
    public void ResetSharingState(bool keepSharingStatus)
    {
      // All local keys and setup state are cleared. The status becomes `NotConnected` unless the
      // caller asks to keep it, the listeners are stopped without waiting, and the connector
      // recomputes its status.
      PendingConnectionPurpose = NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.Optional;
      _isEnablingSharing = false;
      _model.Settings.AuthenticationKey = string.Empty;
      _model.Settings.TransferKey = string.Empty;
      _model.Settings.VerificationToken = string.Empty;
      VerificationCodeReSent = false;
      if (!keepSharingStatus)
        _model.SharingConnector1.SharingStatus = NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.NotConnected;

      StopFirestoreListenersAsync();
      _model.HasSharedDataToSend = false;
      _model.SharingConnector1.UpdateSharingStatus();
    }

    public ICommand ChangePassword
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          ConfirmChangePassword();
        },
        delegate ()
        {
          return _model.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Individual
          && _model.UserAccess != null
          && _model.UserAccess.CongregationAdministration == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit;
        });
      }
    }

    private void ConfirmChangePassword()
    {
      // After two confirmations, password-change mode is set and the password form is shown
      // directly, without remapping the status.
      if (new MessageDialog5(_model.ProgramUI.WarningOnlyCongregationAdministratorsShouldDoThis, _model.ProgramUI.AreYouCongregationAdministratorAndElder) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
        {
          if (new MessageDialog5(_model.ProgramUI.WarningAffectAllSharedPersons + System.Environment.NewLine + System.Environment.NewLine + _model.ProgramUI.CongregationSharingPasswordChangeWarning, _model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
          {
            _isChangingPassword = true;
            CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.SetCongregationPasswordView;
          }
        }
    }

    public ICommand ResetupSharingInThisRegion
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          if (new MessageDialog5(_model.ProgramUI.WarningOnlyCongregationAdministratorsShouldDoThis, _model.ProgramUI.AreYouCongregationAdministratorAndElder) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
            CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.SetCongregationPasswordView;
        },
        delegate ()
        {
          return _model.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Individual
          && _model.UserAccess != null
          && _model.UserAccess.CongregationAdministration == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit;
        });
      }
    }

    public ICommand ChangeSharingServer
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          if (new MessageDialog5(_model.ProgramUI.WarningCongregationSharingAllUsersSelectRegionMessage, _model.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
          {
            // Preselects the region whose ID equals `Settings.SharingServerID`, or -1 when none
            // does.
            SelectedChangeSharingServerRegionIndex = _model.SharingRegions.FindIndex(region => region.ID == _model.Settings.SharingServerID);
            CongregationSharingView = NWS_Desktop.UI_Objects.Enums.SharingViews.ChangeSharingRegionView;
          }
        },
        delegate ()
        {
          return _model.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Individual
          && _model.UserAccess.CongregationAdministration == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit;
        });
      }
    }

    public ICommand ConfirmChangeSharingServer
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          _ = ChangeSharingRegionAsync();
        },
        delegate ()
        {
          return SelectedChangeSharingServerRegionIndex >= 0 && SelectedChangeSharingServerRegionIndex <= _model.SharingRegions.Count;
        });
      }
    }

    private async Task ChangeSharingRegionAsync()
    {
      // `ElementAtOrDefault` gives null for an out-of-range index. A missing or unchanged region
      // just leaves the change view through a refresh.
      var selectedRegion = _model.SharingRegions.ElementAtOrDefault(SelectedChangeSharingServerRegionIndex);
      if (selectedRegion == null || selectedRegion.ID == _model.Settings.SharingServerID)
      {
        RefreshSharingViewState();
        return;
      }

      if (new NoticeDialog(_model.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
      {
        // The setup flow is entered, the listeners are stopped and pending shared data is dropped.
        // The elders are emailed before the server moves the congregation.
        PendingConnectionPurpose = NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect;
        _isEnablingSharing = true;
        await StopFirestoreListenersAsync();

        _model.HasSharedDataToSend = false;
        await System.Threading.Tasks.Task.Run(() => _model.SharingConnector1.EmailAllElders(_model.CongregationLanguageUI.CongregationSharing + ": " + _model.CongregationLanguageUI.RegionChanged, _model.GetSharedPersonFirstName(), selectedRegion.DisplayName + " " + _model.CongregationLanguageUI.NewText.ToUpper() + "."));

        bool pullCongregationSuccessful = await _model.SharingConnector1.ChangeCongregationSharingRegion(selectedRegion);
        if (!pullCongregationSuccessful)
        {
          if (!_model.SharingConnector1.HasErrorMessage)
            _model.SharingConnector1.HandleSyncException("A4", new InvalidOperationException("Cannot change congregation region."), true);
          // On failure the local region setting is left unchanged.
          return;
        }

        // The local region changes only after the server has moved the congregation.
        _model.Settings.SharingServerRegion = selectedRegion.ID;
        RaisePropertyChanged(nameof(SharingRegionName));

        _model.SharingConnector1.SharingStatus = NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connecting;
        _model.SharingConnector1.SharingStatus = NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected;

        if (_model.SharingConnector1.SharingStatus == NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.Connected)
        {
          _model.SharingSyncProgressTextSecondary = _model.ProgramUI.SharedPersons;
          // The shared persons are sent to the new region; if that succeeds, a full reconnect with
          // push follows.
          await _model.SharingConnector1.ProcessSendSharedPersons(_model.SharedPersonsList);

          if (!_model.SharingConnector1.HasErrorMessage)
          {
            _model.SharingSyncProgressTextSecondary = string.Empty;
            _ = await ConnectToSharingAsync(_model.Congregation.ID, true, NWS_Desktop.UI_Objects.Enums.ConnectionPurpose.CheckIsNotCongregationAdminAndConnect);
          }
        }
      }
    }

    public ICommand CancelChangeSharingServer
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          RefreshSharingViewState();
        });
      }
    }

    public ICommand DisableSharing
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          _ = DisableSharingAsync();
        },
        delegate ()
        {
          return _model.UserAccess != null && _model.UserAccess.CongregationAdministration == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit;
        });
      }
    }

    private async Task DisableSharingAsync()
    {
      // Two confirmations are required before anything is removed.
      if (new MessageDialog5(_model.ProgramUI.WarningOnlyCongregationAdministratorsShouldDoThis, _model.ProgramUI.AreYouCongregationAdministratorAndElder) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault()
      && new MessageDialog5(_model.ProgramUI.WarningPermanentlyRemoveDataFromSharingServer, _model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
      {
        await StopFirestoreListenersAsync();

        // The server is contacted only while it still has the congregation. Elders are emailed
        // first, then the data is removed. A failed removal returns early and leaves local sharing
        // state untouched.
        if (_model.SharingConnector1.SharingStatus != NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.CongregationDeleted && _model.SharingConnector1.SharingStatus != NWS_Desktop.UI_Objects.Enums.SharingStatusTypes.CongregationNotExist)
        {
          await System.Threading.Tasks.Task.Run(EmailEldersCongregationDeletedAsync);

          bool removed = await System.Threading.Tasks.Task.Run(() => _model.SharingConnector1.RemoveCongregationAndSharedData(_model.Congregation.ID));
          if (!removed)
          {
            if (!_model.SharingConnector1.HasErrorMessage)
              _model.SharingConnector1.HandleSyncException("A9", new InvalidOperationException("Cannot remove congregation sharing entries on this server"), true);
            return;
          }
        }

        // Locally, the shared persons are cleared, sharing is marked off and the keys and status
        // are reset.
        _model.SharedPersons.Clear();
        _model.Congregation.CongregationSharingEnabled = false;
        ResetSharingState(false);
      }
    }

    private Task EmailEldersCongregationDeletedAsync() => _model.SharingConnector1.EmailAllElders(_model.CongregationLanguageUI.CongregationDeletedFromSharing, _model.GetSharedPersonFirstName(), SharingRegionName);

    public ICommand ResetUserAccess
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          ConfirmResetUserAccess();
        });
      }
    }

    private void ConfirmResetUserAccess()
    {
      ResetUserAccessCode = string.Empty;
      if (new ResetAccessCodeDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
      {
        // The entered code must equal today's local date formatted with the invariant culture as
        // "yMd": year modulo 100, then month and day, each without leading zeros.
        if (ResetUserAccessCode == DateTime.Now.ToString("yMd", System.Globalization.CultureInfo.InvariantCulture))
        {
          _model.UserAccess.UnlockAll();
          new MessageDialog2(_model.ProgramUI.Confirmed + StringResolver.GetString(-280629079)) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }
        else
        {
          new MessageDialog2(_model.ProgramUI.NotApproved) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }
      }
    }

    /// <summary>
    /// The brushes are computed from the view, so every view change must raise all seven names;
    /// both the view setter and `RefreshSharingViewState` call this.
    /// </summary>
    private void RaiseStepColorsChanged()
    {
      RaisePropertyChanged(nameof(ConnectColor));
      RaisePropertyChanged(nameof(ConnectTickColor));
      RaisePropertyChanged(nameof(ConnectLineColor));
      RaisePropertyChanged(nameof(IdentifyColor));
      RaisePropertyChanged(nameof(IdentifyTickColor));
      RaisePropertyChanged(nameof(IdentifyLineColor));
      RaisePropertyChanged(nameof(VerifyColor));
    }
    #endregion Bindings

    #region TestingConnection
    public ICommand ShowTestInternetConnection
    {
      get
      {
        return new RelayCommand(delegate ()
        {
          ShowTestInternetConnectionDialog();
        });
      }
    }

    private void ShowTestInternetConnectionDialog()
    {
      // All results are reset to "not run" before the modal dialog opens with this view model as
      // its data context.
      Test1DNS = Test2DNS = Test3DNS = Test4DNS = Test1Connect = Test2Connect = Test3Connect = Test4Connect = null;
      Testing = false;

      new DraggableWindow3() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
    }

    public ICommand TestInternetConnection
    {
      get
      {
        return new RelayCommand(async delegate ()
        {
          // The eight checks run one after another, each on a thread-pool thread. Four DNS lookups
          // come first, then four HTTP requests, and any exception marks its check false.
          Test1DNS = Test2DNS = Test3DNS = Test4DNS = Test1Connect = Test2Connect = Test3Connect = Test4Connect = null;
          Testing = true;
          await Task.Run(() =>
          {
            try
            {
              _ = Dns.GetHostEntry("www.google.com");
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
              // The host is taken from the configured region's function URL. If no region matches,
              // the null access throws inside the `try`, and the check reads false.
              string host = new Uri(_model.SharingRegions.FirstOrDefault(region => region.ID == _model.Settings.SharingServerRegion).CloudFunction + "/PullCongregation").Host;
              _ = Dns.GetHostEntry(host);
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
              _ = Dns.GetHostEntry("www.googleapis.com");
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
              _ = Dns.GetHostEntry("storage.googleapis.com");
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
              var webRequest = (HttpWebRequest)WebRequest.Create("https://www.google.com");
              webRequest.KeepAlive = false;
              webRequest.Timeout = 4000;
              // `GetResponse` throws for error status codes and when the 4000 ms timeout passes,
              // so true means a non-error response arrived in time.
              using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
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
              var webRequest = (HttpWebRequest)WebRequest.Create(_model.SharingRegions.FirstOrDefault(region => region.ID == _model.Settings.SharingServerRegion).CloudFunction + "/PullCongregation");
              webRequest.KeepAlive = false;
              webRequest.Timeout = 4000;
              using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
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
              var webRequest = (HttpWebRequest)WebRequest.Create("https://www.googleapis.com/auth/cloud-platform");
              webRequest.KeepAlive = false;
              webRequest.Timeout = 4000;
              using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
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
              var webRequest = (HttpWebRequest)WebRequest.Create(_model.Config.FIREBASE_NW_SCHEDULER_LICENSE_SERVER_GET_KEY_FUNCTION);
              webRequest.KeepAlive = false;
              webRequest.Timeout = 4000;
              using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
              {
                Test4Connect = true;
              }
            }
            catch (Exception)
            {
              Test4Connect = false;
            }
          });

          // `Testing` is cleared only after all eight checks have finished.
          Testing = false;
        });
      }
    }
    #endregion
  }
}
