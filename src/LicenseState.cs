/*
 * Holds the program's licence state and turns registration keys into a licence kind, an expiry
 * date and an owner, which WPF bindings read through change-notifying properties. At startup, call
 * LoadFreeTrialExpiry first, because LoadStoredLicense uses the trial date it leaves when no key
 * is stored. LoadStoredLicense applies the locally stored key. RefreshLicenseAsync asks the
 * licence server for the current key, creates a free-trial record when allowed, and applies any
 * key that differs from the last accepted one. ApplyRegistrationKey is the one place where a key
 * is decoded and checked. On each failure it clears both the stored key and the cached key through
 * InvalidateRegistration.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;

/// <summary>
/// Setters raise change notifications only when the value actually changes. Display properties
/// computed from several fields are refreshed in bulk through RaiseRegistrationPropertiesChanged.
/// </summary>
public sealed class LicenseState : ObservableObject
{
    /// <summary>
    /// Supplies everything outside this class: settings (email, GUID, date format), the
    /// congregation, localized UI strings, config secrets, and the reader and writer for the stored
    /// key.
    /// </summary>
    private readonly CongregationDataViewModel viewModel;
    /// <summary>
    /// Replaced with a new connector on every ConnectToLicenseServerAsync call. RefreshLicenseAsync
    /// reuses it while it reports itself authenticated.
    /// </summary>
    public LicenseServerConnector licenseServer;

    private bool lastRefreshFoundLicense;
    private bool lastRefreshUpdatedLicense;
    private Enums.RegistrationKind registrationType;
    private DateTime registrationExpiryDate;
    private DateTime freeTrialExpiryDate;
    /// <summary>
    /// The key most recently accepted by ApplyRegistrationKey, or the key read at startup.
    /// RefreshLicenseAsync compares server keys against it so that an unchanged key is not written
    /// or applied again. InvalidateRegistration resets it to empty.
    /// </summary>
    private string lastValidKey = string.Empty;
    private string licensedToEmail = string.Empty;
    private string licensedToCongregationID = string.Empty;
    private string errorMessage = string.Empty;

    public LicenseState(CongregationDataViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    /// <summary>
    /// Reset to false at the start of each RefreshLicenseAsync call. Set true there when the server
    /// lookup returns a non-empty key record.
    /// </summary>
    public bool LastRefreshFoundLicense
    {
        get { return lastRefreshFoundLicense; }
        private set { lastRefreshFoundLicense = value; }
    }

    /// <summary>
    /// True only after a refresh wrote a new key and ApplyRegistrationKey accepted it without
    /// leaving an error message.
    /// </summary>
    public bool LastRefreshUpdatedLicense
    {
        get { return lastRefreshUpdatedLicense; }
        private set { lastRefreshUpdatedLicense = value; }
    }

    /// <summary>
    /// LicensedTo is derived from this value, so its notification is raised too.
    /// </summary>
    public Enums.RegistrationKind RegistrationType
    {
        get { return registrationType; }
        set
        {
            if (registrationType != value)
            {
                registrationType = value;
                RaisePropertyChanged(nameof(RegistrationType));
                RaisePropertyChanged(nameof(LicensedTo));
            }
        }
    }

    public DateTime RegistrationExpiryDate
    {
        get { return registrationExpiryDate; }
        set
        {
            if (registrationExpiryDate != value)
            {
                registrationExpiryDate = value;
                RaisePropertyChanged(nameof(RegistrationExpiryDate));
            }
        }
    }

    public string LicensedToEmail
    {
        get { return licensedToEmail; }
        set
        {
            if (licensedToEmail != value)
            {
                licensedToEmail = value;
                RaisePropertyChanged(nameof(LicensedToEmail));
                RaisePropertyChanged(nameof(LicensedTo));
            }
        }
    }

    public string LicensedToCongregationID
    {
        get { return licensedToCongregationID; }
        set
        {
            if (licensedToCongregationID != value)
            {
                licensedToCongregationID = value;
                RaisePropertyChanged(nameof(LicensedToCongregationID));
                RaisePropertyChanged(nameof(LicensedTo));
            }
        }
    }

    /// <summary>
    /// Picks the owner field that matches the licence kind: the email for individual kinds, the
    /// congregation ID for silver or gold kinds, and empty for free trial, expired or none. It can
    /// return null if the key had no field for that owner.
    /// </summary>
    public string LicensedTo
    {
        get
        {
            if (RegistrationType == Enums.RegistrationKind.Individual_MonthlyFee || RegistrationType == Enums.RegistrationKind.Individual_YearlyFee)
            {
                return LicensedToEmail;
            }
            else if (RegistrationType == Enums.RegistrationKind.Congregation_Silver_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Silver_YearlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Gold_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Gold_YearlyFee)
            {
                return LicensedToCongregationID;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public DateTime FreeTrialExpiryDate
    {
        get { return freeTrialExpiryDate; }
        set
        {
            if (freeTrialExpiryDate != value)
            {
                freeTrialExpiryDate = value;
                RaisePropertyChanged(nameof(FreeTrialExpiryDate));
            }
        }
    }

    public string ErrorMessage
    {
        get { return errorMessage; }
        set
        {
            if (errorMessage != value)
            {
                errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }
    }

    /// <summary>
    /// Any exception is swallowed, so a missing registry key, a missing value, a string too short
    /// or an unparsable date all leave FreeTrialExpiryDate unchanged.
    /// </summary>
    public void LoadFreeTrialExpiry()
    {
        try
        {
            // The subkey name is MAJOR_VERSION with its spaces removed, so a version text "A B"
            // reads SOFTWARE\AB under LocalMachine.
            using (Microsoft.Win32.RegistryKey LicenseKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey($@"SOFTWARE\{ProgramConstants.MAJOR_VERSION.Replace(" ", "")}"))
            {
                if (LicenseKey != null)
                {
                    // If the value is absent, GetValue returns null and the ToString call throws,
                    // which the empty catch absorbs.
                    string strFreeTrialString = LicenseKey.GetValue(StringResolver.GetString(-280910628)).ToString();
                    if (strFreeTrialString.Count() > 11)
                    {
                        // The eight characters starting at index 5 are read as a yyyyMMdd install
                        // date. The trial expiry is that date plus TRIAL_PERIOD_DAYS.
                        FreeTrialExpiryDate = DateTime.ParseExact(strFreeTrialString.Substring(5, 8), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).AddDays(ProgramConstants.TRIAL_PERIOD_DAYS);
                    }
                }
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Accepts key of the form "type_encrypted" for validation.
    /// If valid, sets the following properties:
    /// Registration key
    /// Registration expiry date
    /// Registration type
    /// Registration for congregation (if applicable)
    /// Registration email (if applicable)
    /// Error message (if applicable)
    /// </summary>
    public void ApplyRegistrationKey(string key)
    {
        // Every field starts in the expired, empty state, so any early return below leaves the
        // licence expired with no owner and a MinValue expiry.
        RegistrationType = Enums.RegistrationKind.Expired;
        LicensedToCongregationID = ErrorMessage = string.Empty;
        LicensedToEmail = string.Empty;
        RegistrationExpiryDate = DateTime.MinValue;
        //Check license string isn't null
        if (string.IsNullOrEmpty(key))
        {
            ErrorMessage = viewModel.ProgramUI.Error + " Registration Key is empty.";
            InvalidateRegistration();
            return;
        }

        // Only the part before the first underscore selects the format, and only the second piece
        // is decrypted. "ind_abc" gives type "ind" and ciphertext "abc". A key without an
        // underscore gets an empty ciphertext.
        string[] keyParts = key.Split('_');
        string licenseType = keyParts[0];
        string encryptedString = keyParts.Length > 1 ? keyParts[1] : string.Empty;

        int key_version = 0;

        // The three accepted prefixes map to internal versions 5, 6 and 7, which choose the
        // decryption path below. Any other prefix fails immediately.
        if (licenseType == ProgramConstants.LICENSE_TYPE_INDIVIDUAL_OLD)
        {
            key_version = 5;
        }
        else if (licenseType == ProgramConstants.LICENSE_TYPE_CONGREGATION_OLD)
        {
            key_version = 6;
        }
        else if (licenseType == ProgramConstants.LICENSE_TYPE_ARGON2ID)
        {
            key_version = 7;
        }
        else
        {
            ErrorMessage = viewModel.ProgramUI.Error + " Invalid License Key. Key must start with 'ind', 'cng'." + licenseType;
            InvalidateRegistration();
            return;
        }

        string unencryptedString = string.Empty;

        // Versions 7 and 6 take the same Argon2id path. Failures are logged and then represented
        // by UNABLE_TO_DECRYPT.
        if (key_version == 7) // Argon2id key
        {
            // Use Argon2id-based AES-256 decryption with automatic fallback
            var argonResult = EncryptionHelper.DecryptArgon2idAES256_Auto(encryptedString, viewModel.Config.GITHUB_COMMON_2, ProgramConstants.XOR_1);
            if (!argonResult.IsSuccess())
            {
                DiagnosticLogger.WriteErrorLog("Argon2id decryption error: " + argonResult.GetError(), null, StringResolver.GetString(-281003098), false);
            }
            unencryptedString = argonResult.IsSuccess() ? argonResult.Value : ProgramConstants.UNABLE_TO_DECRYPT;
        }
        else if (key_version == 6) // Old Argon2id key
        {
            var argonResult = EncryptionHelper.DecryptArgon2idAES256_Auto(encryptedString, viewModel.Config.GITHUB_COMMON_2, ProgramConstants.XOR_1);
            if (!argonResult.IsSuccess())
            {
                DiagnosticLogger.WriteErrorLog("Argon2id decryption error: " + argonResult.GetError(), null, StringResolver.GetString(-281003098), false);
            }
            unencryptedString = argonResult.IsSuccess() ? argonResult.Value : ProgramConstants.UNABLE_TO_DECRYPT;
        }
        else // Regular old key - try to decrypt, fall back to AES-256 if that fails
        {
            // Try to decrypt old key format
            try
            {
                // Version 5 tries the legacy decryption first. If that returns UNABLE_TO_DECRYPT
                // or throws, the same ciphertext is tried with the Argon2id path, so a key using
                // either scheme still decodes.
                unencryptedString = EncryptionHelper.DecryptKey(encryptedString, viewModel.Config.GITHUB_COMMON_2, false);
                if (unencryptedString == ProgramConstants.UNABLE_TO_DECRYPT)
                {
                    // Try the AES-256 decryption
                    var argonResult = EncryptionHelper.DecryptArgon2idAES256_Auto(encryptedString, viewModel.Config.GITHUB_COMMON_2, ProgramConstants.XOR_1);
                    unencryptedString = argonResult.IsSuccess() ? argonResult.Value : ProgramConstants.UNABLE_TO_DECRYPT;
                }
            }
            catch
            {
                // Try AES-256 decryption as fallback
                var argonResult = EncryptionHelper.DecryptArgon2idAES256_Auto(encryptedString, viewModel.Config.GITHUB_COMMON_2, ProgramConstants.XOR_1);
                unencryptedString = argonResult.IsSuccess() ? argonResult.Value : ProgramConstants.UNABLE_TO_DECRYPT;
            }
        }

        // Empty output and the literal "ERROR" are rejected here as corrupted keys before any
        // field is read.
        if (unencryptedString == "ERROR" || unencryptedString == string.Empty)
        {
            ErrorMessage = viewModel.ProgramUI.Error + ": " + viewModel.ProgramUI.LicenseKeyCorrupted;
            InvalidateRegistration();
            return;
        }

        // The plain text is pipe-separated: expiry date, licence kind code, owner email, and owner
        // congregation ID, in that order. Missing trailing fields become null through
        // ElementAtOrDefault.
        string[] keycomponents = unencryptedString.Split('|');

        //1. Registration expiry date
        //2. Registration Type description
        //3. Email for which license is registered
        //4. Congregation ID for which license is registered

        string strRegistrationExpiryDate = keycomponents.First();

        //Add registration expiry date
        if (DateTime.TryParseExact(strRegistrationExpiryDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime regDate))
        {
            // The expiry date is stored before the kind is checked. It stays set even if a later
            // ownership check turns the licence to Expired.
            RegistrationExpiryDate = regDate;
        }
        else
        {
            ErrorMessage = viewModel.ProgramUI.Error + " An error occured while unlocking your application. An incorrect registration date value was encountered.";
            InvalidateRegistration();
            return;
        }

        //Add registration type
        string strRegistrationType = keycomponents.ElementAtOrDefault(1);

        // Both the old and the current congregation codes map onto the same silver monthly and
        // yearly kinds. An unknown or missing code fails the key.
        if (strRegistrationType == ProgramConstants.LICENSE_STATUS_FREETRIAL)
        {
            RegistrationType = Enums.RegistrationKind.FreeTrial;
        }
        else if (strRegistrationType == ProgramConstants.LICENSE_ENCODE_INDIVIDUAL_MONTHLYFEE)
        {
            RegistrationType = Enums.RegistrationKind.Individual_MonthlyFee;
        }
        else if (strRegistrationType == ProgramConstants.LICENSE_ENCODE_INDIVIDUAL)
        {
            RegistrationType = Enums.RegistrationKind.Individual_YearlyFee;
        }
        else if (strRegistrationType == ProgramConstants.LICENSE_ENCODE_CONGREGATION_MONTHLYFEE_OLD)
        {
            RegistrationType = Enums.RegistrationKind.Congregation_Silver_MonthlyFee;
        }
        else if (strRegistrationType == ProgramConstants.LICENSE_ENCODE_CONGREGATION_YEARLYFEE_OLD)
        {
            RegistrationType = Enums.RegistrationKind.Congregation_Silver_YearlyFee;
        }
        else if (strRegistrationType == ProgramConstants.LICENSE_ENCODE_CONGREGATION_MONTHLYFEE)
        {
            RegistrationType = Enums.RegistrationKind.Congregation_Silver_MonthlyFee;
        }
        else if (strRegistrationType == ProgramConstants.LICENSE_ENCODE_CONGREGATION_YEARLYFEE)
        {
            RegistrationType = Enums.RegistrationKind.Congregation_Silver_YearlyFee;
        }
        else if (strRegistrationType == ProgramConstants.LICENSE_ENCODE_CONGREGATION_GOLD_MONTHLYFEE)
        {
            RegistrationType = Enums.RegistrationKind.Congregation_Gold_MonthlyFee;
        }
        else if (strRegistrationType == ProgramConstants.LICENSE_ENCODE_CONGREGATION_GOLD_YEARLYFEE)
        {
            RegistrationType = Enums.RegistrationKind.Congregation_Gold_YearlyFee;
        }
        else
        {
            ErrorMessage = viewModel.ProgramUI.Error + " An error occured while unlocking your application. An incorrect value for Registration Type was encountered.";
            InvalidateRegistration();
            return;
        }

        // Both owner fields are stored whatever the kind. LicensedTo decides which one is shown.
        LicensedToEmail = keycomponents.ElementAtOrDefault(2);
        LicensedToCongregationID = keycomponents.ElementAtOrDefault(3);

        //Check if the email / congregation in the registration matches the current user/congregation
        if (RegistrationType == Enums.RegistrationKind.Individual_MonthlyFee || RegistrationType == Enums.RegistrationKind.Individual_YearlyFee)
        {
            // Individual keys must match the email in Settings, ignoring case and surrounding
            // whitespace. A mismatch downgrades the kind to Expired instead of returning early.
            if (!(viewModel.Settings.Email.ToLower().Trim() == LicensedToEmail.ToLower().Trim()))
            {
                RegistrationType = Enums.RegistrationKind.Expired;
                ErrorMessage = viewModel.ProgramUI.Error + " This license was not issued to the email currently entered in Settings.";
            }
        }
        if (RegistrationType == Enums.RegistrationKind.Congregation_Silver_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Silver_YearlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Gold_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Gold_YearlyFee)
        {
            // Congregation keys must match the current congregation ID exactly, including case. A
            // null congregation never matches a non-null ID. Free-trial keys skip both ownership
            // checks.
            if (viewModel.Congregation?.ID != LicensedToCongregationID)
            {
                RegistrationType = Enums.RegistrationKind.Expired;
                ErrorMessage = viewModel.ProgramUI.Error + " This license was not issued to the Congregation currently setup in Settings.";
            }
        }

        // A kind still set to Expired at this point means an ownership check failed. The stored
        // key is then cleared. Otherwise the key becomes the cached valid key.
        if (RegistrationType == Enums.RegistrationKind.Expired)
        {
            InvalidateRegistration();
        }
        else
        {
            lastValidKey = key;
        }
    }

    /// <summary>
    /// Writes an empty key to local storage and forgets the cached key. The next LoadStoredLicense
    /// therefore falls back to the free trial, and the next refresh treats any server key as new.
    /// </summary>
    private void InvalidateRegistration()
    {
        viewModel.FileWriter.WriteRegistrationKey(string.Empty);
        lastValidKey = string.Empty;
    }

    /// <summary>
    /// Applies the locally stored registration key if there is one; otherwise sets the free trial period.
    /// Call this method during startup, after setting the FreeTrialExpiryDate if you have some value.
    /// </summary>
    public (bool success, string message) LoadStoredLicense()
    {
        // The cached key is loaded before it is applied. A key that fails in ApplyRegistrationKey
        // is cleared again through InvalidateRegistration.
        lastValidKey = viewModel.DataService.ReadRegistrationKey();

        if (!string.IsNullOrWhiteSpace(lastValidKey))
        {
            ApplyRegistrationKey(lastValidKey);
        }
        else
        {
            // With no stored key, the licence becomes a free trial that ends on whatever
            // LoadFreeTrialExpiry left in FreeTrialExpiryDate. That is MinValue if it never
            // succeeded.
            RegistrationType = Enums.RegistrationKind.FreeTrial;
            RegistrationExpiryDate = FreeTrialExpiryDate;
        }

        // The status and expiry display properties are computed, so they are refreshed here
        // explicitly. The result is always (true, empty), whatever the key outcome.
        RaiseRegistrationPropertiesChanged();
        return (true, string.Empty);
    }

    /// <summary>
    /// Connects to the license server if needed and pulls the user's registration key.
    /// 
    /// If no record is found and a refresh is forced, a Free Trial key is created on the server
    /// and the record is looked up again.
    /// 
    /// Returns the error details, or an empty string on success.
    /// </summary>
    /// <summary>
    /// Runs the registration check again after data was imported or restored (the same refresh as
    /// RefreshLicenseAsync, so without the licence server it fails and the licence stays as it was).
    /// </summary>
    public void RunRegistrationJobs(bool forceRefresh) => _ = RefreshLicenseAsync(forceRefresh);

    /// <summary>
    /// Both this method and RunRegistrationJobs start RefreshLicenseAsync without awaiting it and
    /// discard the returned message. Callers see the outcome only through ErrorMessage, the flags
    /// and the change notifications.
    /// </summary>
    public void StartWatcher(bool forceRefresh) => RunRegistrationJobs(forceRefresh);

    /// <summary>
    /// Returns an empty string on success. On failure it returns a multi-line report with the
    /// error, the stage reached, the time, the version and the user identifiers, and the same text
    /// is written to the error log.
    /// </summary>
    public async Task<string> RefreshLicenseAsync(bool forceRefresh)
    {
        ErrorMessage = string.Empty;
        LastRefreshFoundLicense = false;
        LastRefreshUpdatedLicense = false;

        // Without an email, a congregation ID and a GUID, no server call is made, and the method
        // succeeds silently with an empty result.
        if (string.IsNullOrWhiteSpace(viewModel.Settings.Email) || string.IsNullOrWhiteSpace(viewModel.Congregation?.ID) || string.IsNullOrWhiteSpace(viewModel.Settings.GUID))
        {
            RaiseRegistrationPropertiesChanged();
            return string.Empty;
        }

        // Time Stamp for this refresh call
        DateTime currentRefresh = DateTime.UtcNow;
        // Tracks the stage currently running (connect, lookup or free-trial creation) so that the
        // failure report names where it stopped.
        string connectionCallMethod = StringResolver.GetString(-281002364) + Environment.NewLine + "Connector Version: " + viewModel.Config.GITHUB_VERSION;

        try
        {
            // 1. Ensure we are connected and authenticated for all calls.
            if (licenseServer == null || licenseServer.IsAuthenticated == false)
            {
                (bool success, string message) authResponse = await ConnectToLicenseServerAsync();

                // A failed connection sets ErrorMessage, and the lookup loop below only runs while
                // ErrorMessage is empty. So the refresh ends with an error and no lookup.
                if (!authResponse.success)
                {
                    ErrorMessage = StringResolver.GetString(-281002250) + Environment.NewLine + Environment.NewLine + authResponse.message;
                }
            }

            // Limits the loop to at most two lookups: one before and one after creating a trial
            // record. A second empty result ends the loop without creating another record.
            bool freeTrialCreated = false;

            // 2. Scan the server for our record.
            while (string.IsNullOrEmpty(ErrorMessage))
            {
                // keyRecord holds the key text and keyRecord2 holds an error text from the server.
                // When both are exactly empty, no record exists. A null in either goes to the else
                // branch instead.
                connectionCallMethod = StringResolver.GetString(-281013378) + Environment.NewLine + "Connector Version: " + viewModel.Config.GITHUB_LOOKUP_VERSION;
                (string keyRecord, string keyRecord2) = await licenseServer.GetRegistrationKeyAsync();

                connectionCallMethod = licenseServer.RegistrationKeyLookupDetails;

                // If no record, then create a free trial. Otherwise stop operations and let the user know.
                LastRefreshFoundLicense = !string.IsNullOrEmpty(keyRecord);

                // A free-trial record is created only when forceRefresh is set, no trial was
                // created in this call, and the email passes validation. Otherwise an empty lookup
                // just ends the refresh.
                if (keyRecord == string.Empty && keyRecord2 == string.Empty)
                {
                    // Ensure we are properly congregated
                    if (string.IsNullOrWhiteSpace(viewModel.Settings.Email) || string.IsNullOrWhiteSpace(viewModel.Congregation?.ID) || string.IsNullOrWhiteSpace(viewModel.Settings.GUID) || !forceRefresh || freeTrialCreated)
                    {
                        break;
                    }

                    // Validate our email
                    if (!HelperMethods.IsValidEmailAddress(viewModel.Settings.Email.Trim()))
                    {
                        ErrorMessage = "Email address not valid. Use an email that is on the congregation list. If you have multiple email addresses for one user, choose one. If you encounter problems, contact the BRILEVIO-Tools team.";
                        connectionCallMethod = "Email Address Invalid";
                        break;
                    }

                    // Put our Free Trial in place.
                    connectionCallMethod = StringResolver.GetString(-281002274) + Environment.NewLine + "Connector Version: " + viewModel.Config.GITHUB_FREE_TRIAL_VERSION;
                    // A non-empty result is the server's error text and stops the loop. An empty
                    // result means the loop repeats the lookup to fetch the new record.
                    string result = await licenseServer.CreateFreeTrialKey(FreeTrialExpiryDate);
                    ErrorMessage = result;

                    if (!string.IsNullOrEmpty(ErrorMessage))
                    {
                        break;
                    }

                    // Don't let us re-create the record; look it up again.
                    freeTrialCreated = true;
                }
                else
                {
                    // A server error takes priority. A key equal to lastValidKey is ignored, so
                    // repeated refreshes do not rewrite or re-apply it.
                    if (!string.IsNullOrEmpty(keyRecord2))
                    {
                        ErrorMessage = keyRecord2;
                    }
                    else if ((!string.IsNullOrEmpty(keyRecord)) && (keyRecord != lastValidKey))
                    {
                        // The key is saved before it is applied. If ApplyRegistrationKey rejects
                        // it, its InvalidateRegistration call erases the saved copy again.
                        connectionCallMethod = StringResolver.GetString(-281002405) + Environment.NewLine + connectionCallMethod;
                        viewModel.FileWriter.WriteRegistrationKey(keyRecord);
                        ApplyRegistrationKey(keyRecord);
                        // ApplyRegistrationKey clears ErrorMessage at its start, so an empty
                        // message here means the new key was accepted.
                        LastRefreshUpdatedLicense = string.IsNullOrEmpty(ErrorMessage);
                    }
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception text is appended to an error message already set, so the report keeps
            // both.
            ErrorMessage = ErrorMessage + "\n\nException: " + ex.GetType().Name + ": " + ex.Message;
        }

        string returnValue = ErrorMessage;

        // If a connection error was indicated then include our connection details in the log
        if (!string.IsNullOrWhiteSpace(ErrorMessage))
        {
            // Example: a failed lookup gives the localized failure heading, a blank line, the
            // server's error, a blank line, the details label, the lookup details, the UTC time of
            // this call, the version, the trimmed email, the congregation ID and the GUID, one per
            // line.
            returnValue =
                viewModel.ProgramUI.LicenseRefreshFailedMessage +
                Environment.NewLine + Environment.NewLine +
                ErrorMessage +
                Environment.NewLine + Environment.NewLine +
                viewModel.ProgramUI.ErrorDetails + ":" + Environment.NewLine +
                connectionCallMethod + Environment.NewLine +
                "Time: " + currentRefresh.ToString("yyyy-MM-dd HH:mm:ss 'UTC'", System.Globalization.CultureInfo.InvariantCulture) + Environment.NewLine +
                viewModel.ProgramUI.Version + ": " + ProgramConstants.MAJOR_VERSION + " v" + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine +
                viewModel.ProgramUI.Email + ": " + viewModel.Settings.Email.Trim() + Environment.NewLine +
                viewModel.ProgramUI.CongregationID + ": " + viewModel.Congregation.ID + Environment.NewLine +
                "GUID: " + viewModel.Settings.GUID;

            DiagnosticLogger.WriteErrorLog(returnValue, null, StringResolver.GetString(-281003727), false);
        }

        // Raised on both success and failure, because the status and colors depend on whatever the
        // key application left behind.
        RaiseRegistrationPropertiesChanged();

        return returnValue;
    }

    /// <summary>
    /// Each call builds a fresh connector and keeps it even when authentication fails.
    /// RefreshLicenseAsync then checks IsAuthenticated on it next time. A blank message from the
    /// connector means success.
    /// </summary>
    public async Task<(bool success, string message)> ConnectToLicenseServerAsync()
    {
        try
        {
            // Then connect and get our authentication token;
            licenseServer = new LicenseServerConnector(viewModel);
            string errorMessage = await licenseServer.CreateLicenseServerConnectionAsync();

            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                return (false, errorMessage);
            }

            // Successfully authenticated.
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // Exceptions are reported as a failed result that carries the full exception text,
            // rather than thrown to the caller.
            return (false, "Authentication error. If this message persists, please contact support at support@licensing.example.\nException: " + ex?.ToString());
        }
    }

    /// <summary>
    /// These properties have no setters. Each depends on RegistrationType, the expiry date, the
    /// current time or the congregation's export flag, so this must be called after any change to
    /// them.
    /// </summary>
    private void RaiseRegistrationPropertiesChanged()
    {
        RaisePropertyChanged(nameof(RegistrationStatusText));
        RaisePropertyChanged(nameof(ExpiryDateText));
        RaisePropertyChanged(nameof(ExpiryDateTextColor));
        RaisePropertyChanged(nameof(RegistrationStatusBackgroundColor));

        RaisePropertyChanged(nameof(ShowRegistrationInitialWarning));
        RaisePropertyChanged(nameof(ShowRegistrationFinalWarning));
        RaisePropertyChanged(nameof(ProgramStatus));
    }

    /// <summary>
    /// The None kind is labelled as a free trial unless the congregation was exported for the
    /// circuit overseer. Expired and any unmapped kind fall through to the last resolved string.
    /// </summary>
    public string RegistrationStatusText
    {
        get
        {
            if (RegistrationType == Enums.RegistrationKind.None)
            {
                if (!viewModel.Congregation.ExportedForCO)
                {
                    return viewModel.ProgramUI.FreeTrial;
                }
                return viewModel.ProgramUI.CircuitOverseer;
            }
            if (RegistrationType == Enums.RegistrationKind.FreeTrial)
            {
                return viewModel.ProgramUI.FreeTrial;
            }
            if (RegistrationType == Enums.RegistrationKind.Individual_MonthlyFee || RegistrationType == Enums.RegistrationKind.Individual_YearlyFee)
            {
                return viewModel.ProgramUI.Individual;
            }
            if (RegistrationType == Enums.RegistrationKind.Congregation_Silver_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Silver_YearlyFee)
            {
                return viewModel.ProgramUI.CongregationSilver;
            }
            if (RegistrationType == Enums.RegistrationKind.Congregation_Gold_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Gold_YearlyFee)
            {
                return viewModel.ProgramUI.CongregationGold;
            }
            return StringResolver.GetString(-281008675);
        }
    }

    /// <summary>
    /// Only paid kinds get a tier brush. Free trial, expired and none all show white.
    /// </summary>
    public Brush RegistrationStatusBackgroundColor
    {
        get
        {
            if (RegistrationType == Enums.RegistrationKind.Individual_MonthlyFee || RegistrationType == Enums.RegistrationKind.Individual_YearlyFee)
            {
                return ProgramConstants.BRUSH_INDIVIDUAL;
            }
            if (RegistrationType == Enums.RegistrationKind.Congregation_Silver_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Silver_YearlyFee)
            {
                return ProgramConstants.BRUSH_SILVER;
            }
            if (RegistrationType == Enums.RegistrationKind.Congregation_Gold_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Gold_YearlyFee)
            {
                return ProgramConstants.BRUSH_GOLD;
            }
            return Brushes.White;
        }
    }

    /// <summary>
    /// TimeSpan.Days truncates toward zero, so an expiry 12 hours in the past gives 0 days and
    /// still shows as a plain, unexpired date.
    /// </summary>
    public string ExpiryDateText
    {
        get
        {
            if (viewModel.Congregation.ExportedForCO)
            {
                return viewModel.ProgramUI.None;
            }
            if ((RegistrationExpiryDate - DateTime.Now).Days >= 0)
            {
                return RegistrationExpiryDate.ToString(viewModel.Settings.ShortDateFormat);
            }
            // MinValue marks "no expiry ever set". Only a real past date is shown with an expired
            // suffix wrapped in two resolved strings. MinValue shows the expired label alone.
            if (RegistrationExpiryDate != DateTime.MinValue)
            {
                return RegistrationExpiryDate.ToString(viewModel.Settings.ShortDateFormat) + StringResolver.GetString(-280916585) + viewModel.ProgramUI.Expired + StringResolver.GetString(-280914433);
            }
            return viewModel.ProgramUI.Expired;
        }
    }

    public Brush ExpiryDateTextColor
    {
        get
        {
            // The thresholds use whole remaining days: 31 or more days is green, 8 to 30 days is
            // dark orange, and 7 or fewer is red, which includes any past date. For example, 10
            // days left gives dark orange.
            if (viewModel.Congregation.ExportedForCO || (RegistrationExpiryDate - DateTime.Now).Days > 30)
            {
                return Brushes.Green;
            }
            if ((RegistrationExpiryDate - DateTime.Now).Days > 7)
            {
                return Brushes.DarkOrange;
            }
            return Brushes.Red;
        }
    }

    /// <summary>
    /// Shown for an expired program status whatever the date, or when 7 or fewer whole days remain.
    /// It is never shown for a congregation exported for the circuit overseer.
    /// </summary>
    public bool ShowRegistrationFinalWarning
    {
        get
        {
            if (!viewModel.Congregation.ExportedForCO)
            {
                if (ProgramStatus != Enums.ProgramStatusTypes.Expired)
                {
                    return (RegistrationExpiryDate - DateTime.Now).Days <= 7;
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Covers the band the final warning leaves out. In practice that is 8 to 30 remaining days,
    /// because 7 or fewer would already show the final warning.
    /// </summary>
    public bool ShowRegistrationInitialWarning
    {
        get
        {
            if (!ShowRegistrationFinalWarning && !viewModel.Congregation.ExportedForCO)
            {
                return (RegistrationExpiryDate - DateTime.Now).Days <= 30;
            }
            return false;
        }
    }

    /// <summary>
    /// An exported congregation always reports COVersion, whatever the licence. Otherwise the kind
    /// counts only while the expiry has not passed by a whole day.
    /// </summary>
    public Enums.ProgramStatusTypes ProgramStatus
    {
        get
        {
            if (viewModel.Congregation.ExportedForCO)
            {
                return Enums.ProgramStatusTypes.COVersion;
            }
            if ((RegistrationExpiryDate - DateTime.Now).Days >= 0)
            {
                if (RegistrationType == Enums.RegistrationKind.FreeTrial)
                {
                    return Enums.ProgramStatusTypes.FreeTrial;
                }
                if (RegistrationType == Enums.RegistrationKind.Individual_MonthlyFee || RegistrationType == Enums.RegistrationKind.Individual_YearlyFee)
                {
                    return Enums.ProgramStatusTypes.Individual;
                }
                if (RegistrationType == Enums.RegistrationKind.Congregation_Silver_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Silver_YearlyFee)
                {
                    return Enums.ProgramStatusTypes.CongregationSilver;
                }
                if (RegistrationType == Enums.RegistrationKind.Congregation_Gold_MonthlyFee || RegistrationType == Enums.RegistrationKind.Congregation_Gold_YearlyFee)
                {
                    return Enums.ProgramStatusTypes.CongregationGold;
                }
            }
            // Reached for past dates, and also for the None and Expired kinds even when their date
            // lies in the future. An ownership mismatch that kept its decoded date therefore still
            // reports Expired.
            return Enums.ProgramStatusTypes.Expired;
        }
    }
}
