/*
 * Backs the public speaker sharing screen. It provides the commands that edit an outgoing
 * request's dates, speakers and outlines, confirm or cancel incoming approvals, and send,
 * acknowledge or cancel a request, along with the properties that describe the coordinators and
 * the email verification state. The edit commands only change the request held in
 * NewEditOutgoingPublicSpeakerRequest and set isRefreshingCircuits; SendOutgoingRequest passes
 * that request to SaveOutgoingRequestAsync. Property-change handlers keep watchedSources and the
 * congregationSchedule subscription current, skip all work while isPolling is set, and may start
 * sharing. EnsureSession must create connection before StartRealtimeListening, which uses
 * connection without a null check.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    #region Commands
    public ICommand DeleteRequestedDate
    {
        get
        {
            return new RelayCommand(() =>
            {
                // CanExecute guarantees SelectedRequestedDate is non-null here, so reading Value
                // does not throw.
                NewEditOutgoingPublicSpeakerRequest.RequestedDates.Remove(SelectedRequestedDate.Value);
                isRefreshingCircuits = true;
            },
            () => HasPublicSpeakerSharingEditAccess && SelectedRequestedDate != null);
        }
    }

    public ICommand AddRequestedSpeaker
    {
        get
        {
            return new RelayCommand(() => 
            {
                // The speaker key is LegacyPersonID when it is positive and ID otherwise; for
                // example LegacyPersonID 0 and ID 42 stores 42. The same choice is made everywhere
                // a speaker key is built in this file.
                NewEditOutgoingPublicSpeakerRequest.AddSpeakerRequest(SelectedPublicSpeaker.LegacyPersonID > 0 ? SelectedPublicSpeaker.LegacyPersonID : SelectedPublicSpeaker.ID);
                // When an outline is already selected, it is attached to the newly added speaker
                // in the same step, so no separate AddRequestedOutline call is needed.
                if (SelectedOutline != null)
                    NewEditOutgoingPublicSpeakerRequest.UpdateSpeakerOutline(SelectedPublicSpeaker.LegacyPersonID > 0 ? SelectedPublicSpeaker.LegacyPersonID : SelectedPublicSpeaker.ID, SelectedOutline.Number);
                isRefreshingCircuits = true;
            },
            () => HasPublicSpeakerSharingEditAccess && SelectedPublicSpeaker != null && NewEditOutgoingPublicSpeakerRequest != null && !NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Any(IsSelectedSpeakerAssignment));
        }
    }

    public ICommand DeleteRequestedSpeaker
    {
        get
        {
            return new RelayCommand(() =>
            {
                // The pair is removed together with all of its outlines.
                NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Remove(SelectedRequestedSpeakerAndOutlinePair);
                isRefreshingCircuits = true;
            },
            () => HasPublicSpeakerSharingEditAccess && SelectedRequestedSpeakerAndOutlinePair != null && NewEditOutgoingPublicSpeakerRequest != null);
        }
    }

    /// <summary>
    /// Enabled only when the selected speaker already has a pair in the request and no pair matches
    /// IsSelectedOutlineAssignment, so an outline is never attached to a speaker who is not yet
    /// requested.
    /// </summary>
    public ICommand AddRequestedOutline
    {
        get
        {
            return new RelayCommand(() =>
            {
                NewEditOutgoingPublicSpeakerRequest.UpdateSpeakerOutline(SelectedPublicSpeaker.LegacyPersonID > 0 ? SelectedPublicSpeaker.LegacyPersonID : SelectedPublicSpeaker.ID, SelectedOutline.Number);
                isRefreshingCircuits = true;
            },
            () => HasPublicSpeakerSharingEditAccess && SelectedPublicSpeaker != null && SelectedOutline != null && NewEditOutgoingPublicSpeakerRequest != null && NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Any(IsSelectedSpeakerAssignmentMatch) && !NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Any(IsSelectedOutlineAssignment));
        }
    }

    /// <summary>
    /// Adds v to the selected pair's outlines, or removes it if it is already there. It does
    /// nothing unless the inline editor is open, the send has not succeeded, the pair belongs to
    /// the current request, the pair's speaker is the selected speaker, and v is an outline that
    /// speaker can give.
    /// </summary>
    public void ToggleRequestedOutline(int v)
    {
        var outline = v;
        var pair = SelectedRequestedSpeakerAndOutlinePair;
        if (IsInlineOutgoingRequestEditor && !SendSuccess && pair != null && NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Contains(pair) && SelectedPublicSpeaker != null && SelectedPublicSpeaker.MatchesPersonIDOrID(pair.SpeakerID) && OutlinesSpeakerCanGive.Any(i => i.Number == outline))
        {
            // Removal builds a new collection and assigns it through the Outlines setter instead
            // of editing in place, and it drops every copy of the outline. For example, Outlines
            // {12, 30} toggled with 12 becomes {30}.
            if (pair.Outlines.Contains(outline))
                pair.Outlines = new ObservableCollection<int>(pair.Outlines.Where(x => x != outline));
            else
                pair.AddOutline(outline);

            isRefreshingCircuits = true;
        }
    }

    public ICommand ConfirmApprovedRequest
    {
        get
        {
            return new RelayCommand(() =>
            {
                // Only Waiting approvals can be confirmed; the CanExecute predicate below enforces
                // this.
                SelectedPublicSpeakerRequestApproval.Status = PublicSpeakerRequestApprovalStatuses.Confirmed;
                isRefreshingCircuits = true;
            },
            () => HasPublicSpeakerSharingEditAccess && SelectedPublicSpeakerRequestApproval != null && SelectedPublicSpeakerRequestApproval.Status == PublicSpeakerRequestApprovalStatuses.Waiting);
        }
    }

    public ICommand CancelApprovedRequest
    {
        get
        {
            return new RelayCommand(() =>
            {
                // Closing the dialog without a choice returns null, and GetValueOrDefault treats
                // that as No, so the status stays unchanged.
                if (new MessageDialog4($"{appContext.ProgramUI.PublicSpeakerSharingCancellingApprovedIncomingSpeaker}{Environment.NewLine}{Environment.NewLine}{appContext.ProgramUI.WarningCannotBeUndone}", appContext.ProgramUI.AreYouAbsolutelySure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                {
                    SelectedPublicSpeakerRequestApproval.Status = PublicSpeakerRequestApprovalStatuses.Cancelled;
                    isRefreshingCircuits = true;
                }
            },
            () => HasPublicSpeakerSharingEditAccess && SelectedPublicSpeakerRequestApproval != null && SelectedPublicSpeakerRequestApproval.Status != PublicSpeakerRequestApprovalStatuses.Cancelled);
        }
    }

    public ICommand SendOutgoingRequest
    {
        get
        {
            return new RelayCommand(() =>
            {
                // CanExecute is checked again because Execute can be invoked without WPF querying
                // it first.
                if (!CanSendOutgoingRequest())
                    return;

                // The status before any change below is kept and passed to
                // SaveOutgoingRequestAsync, since the approvals branch may overwrite RequestStatus
                // before saving.
                var oldStatus = NewEditOutgoingPublicSpeakerRequest.RequestStatus;
                
                if (NewEditOutgoingPublicSpeakerRequest.RequestStatus is PublicSpeakerRequestStatuses.NewRequest or PublicSpeakerRequestStatuses.Edited)
                {
                    // A new or edited request needs at least one date and one speaker; otherwise
                    // the user is told to add them and nothing is saved.
                    if (NewEditOutgoingPublicSpeakerRequest.RequestedDates.Count == 0 || NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Count == 0)
                    {
                        new MessageDialog2(appContext.ProgramUI.PublicSpeakerSharingAddRequestedSpeakersAndDates) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        return;
                    }

                    // A request with exactly one date and one speaker needs an extra confirmation
                    // before the summary dialog.
                    if (NewEditOutgoingPublicSpeakerRequest.RequestedDates.Count == 1 && NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Count == 1)
                    {
                        if (!new MessageDialog4(appContext.ProgramUI.PublicSpeakerSharingOnlyOneRequestedSpeakerAndDateMessage1, appContext.ProgramUI.PublicSpeakerSharingOnlyOneRequestedSpeakerAndDateMessage2, appContext.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                            return;
                    }

                    // The summary warning is appended only when noneAvailable is true.
                    var noneAvailable = !NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Any(CanRequestSpeakerOnDates);

                    // The summary lists the date and speaker counts, and the request is saved only
                    // if the user confirms.
                    if (new MessageDialog4($"{appContext.ProgramUI.Summary}{Environment.NewLine}{appContext.ProgramUI.RequestedDates}: {NewEditOutgoingPublicSpeakerRequest.RequestedDates.Count}{Environment.NewLine}{appContext.ProgramUI.RequestedSpeakers}: {NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Count}{(noneAvailable ? $"{Environment.NewLine}{Environment.NewLine}{appContext.ProgramUI.WarningAllRequestedSpeakersUnavailableAllRequestedDates}" : string.Empty)}", appContext.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                        SaveOutgoingRequestAsync(oldStatus);
                }
                else if (NewEditOutgoingPublicSpeakerRequest.RequestStatus is PublicSpeakerRequestStatuses.RepliedApprovals or PublicSpeakerRequestStatuses.Confirmed or PublicSpeakerRequestStatuses.ConfirmedUpdated)
                {
                    // Every Waiting approval must be confirmed or cancelled before the reply can
                    // be sent.
                    if (PublicSpeakerRequestApprovals.Any(a => a.Status == PublicSpeakerRequestApprovalStatuses.Waiting))
                    {
                        new MessageDialog2(appContext.ProgramUI.PublicSpeakerSharingConfirmOrCancelRequests) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        return;
                    }

                    if (new MessageDialog4($"{appContext.ProgramUI.Summary}{Environment.NewLine}{appContext.ProgramUI.Confirmed}: {PublicSpeakerRequestApprovals.Count(a => a.Status == PublicSpeakerRequestApprovalStatuses.Confirmed)}{Environment.NewLine}{appContext.ProgramUI.Cancelled}: {PublicSpeakerRequestApprovals.Count(a => a.Status == PublicSpeakerRequestApprovalStatuses.Cancelled)}", appContext.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        // All is true on an empty list, so a request with no approvals also
                        // becomes Cancelled.
                        if (PublicSpeakerRequestApprovals.All(a => a.Status == PublicSpeakerRequestApprovalStatuses.Cancelled))
                        {
                            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.Cancelled;
                        }
                        else if (isCircuitsLoaded)
                        {
                            // When isCircuitsLoaded is set, any mix that is not all cancelled
                            // becomes ConfirmedUpdated, even if every approval is Confirmed.
                            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.ConfirmedUpdated;
                        }
                        else if (PublicSpeakerRequestApprovals.All(a => a.Status == PublicSpeakerRequestApprovalStatuses.Confirmed))
                        {
                            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.Confirmed;
                        }
                        else if (PublicSpeakerRequestApprovals.Any(a => a.Status == PublicSpeakerRequestApprovalStatuses.Confirmed))
                        {
                            // Example: approvals [Confirmed, Cancelled] with isCircuitsLoaded
                            // false are not all cancelled and not all confirmed, but one is
                            // confirmed, so the status becomes ConfirmedUpdated. If none of these
                            // tests match, RequestStatus stays as it was and the request is still
                            // saved.
                            NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.ConfirmedUpdated;
                        }
                    
                        SaveOutgoingRequestAsync(oldStatus);
                    }
                }
            },
            CanSendOutgoingRequest);
        }
    }

    /// <summary>
    /// Requires edit access and a request that is not Cancelled, and in inline mode it also
    /// requires that editing is under way.
    /// </summary>
    bool CanSendOutgoingRequest()
    {
        if (HasPublicSpeakerSharingEditAccess && NewEditOutgoingPublicSpeakerRequest != null && NewEditOutgoingPublicSpeakerRequest.RequestStatus != PublicSpeakerRequestStatuses.Cancelled && (!IsInlineOutgoingRequestEditor || IsEditingOutgoingRequest))
            return !IsNewOutgoingRequest || (NewEditOutgoingPublicSpeakerRequest.Message?.Length ?? 0) <= 500;

        return false;
    }

    public ICommand AcknowledgeOutgoingRequest
    {
        get
        {
            return new RelayCommand(() =>
            {
                // ActionRequired is cleared on both the selected request and the edit copy, so the
                // flag does not come back from either object. The change is then synced, queued
                // for sharing sync, and announced to the UI.
                SelectedPublicSpeakerRequest.ActionRequired = false;
                if (NewEditOutgoingPublicSpeakerRequest != null)
                    NewEditOutgoingPublicSpeakerRequest.ActionRequired = false;
                SyncAssignments(SelectedPublicSpeakerRequest);
                appContext.QueuePublicSpeakerSharingSync();
                RaiseAllSharingProperties();
            },
            () => HasPublicSpeakerSharingEditAccess && NewEditOutgoingPublicSpeakerRequest != null && SelectedPublicSpeakerRequest != null);
        }
    }
    /// <summary>
    /// Runs the same steps as AcknowledgeOutgoingRequest, but it is enabled even when no outgoing
    /// request is being edited; the null check below covers that case.
    /// </summary>
    public ICommand AcknowledgeIncomingRequest
    {
        get
        {
            return new RelayCommand(() =>
            {
                SelectedPublicSpeakerRequest.ActionRequired = false;
                if (NewEditOutgoingPublicSpeakerRequest != null)
                    NewEditOutgoingPublicSpeakerRequest.ActionRequired = false;
                SyncAssignments(SelectedPublicSpeakerRequest);
                appContext.QueuePublicSpeakerSharingSync();
                RaiseAllSharingProperties();
            },
            () => HasPublicSpeakerSharingEditAccess && SelectedPublicSpeakerRequest != null);
        }
    }

    public ICommand CancelOutgoingRequest
    {
        get
        {
            return new RelayCommand(() =>
            {
                // The command is enabled for any status, but it only cancels an Edited request,
                // and only after the user confirms.
                if (NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited && new MessageDialog5(appContext.ProgramUI.PublicSpeakerSharingRequestPermanentlyCancelled, appContext.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    MarkAssignmentArrangementAsCanceled();
            },
            () => HasPublicSpeakerSharingEditAccess && NewEditOutgoingPublicSpeakerRequest != null);
        }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The configured sharing regions, each keyed by its ID.
    /// </summary>
    public List<KeyValuePair<SharingRegion, string>> ServerRegions => appContext.SharingRegions.Select(DelegateCache.Instance.ToCollectionEntry).ToList();

    /// <summary>
    /// Read-only; the region is taken directly from the current congregation schedule.
    /// </summary>
    public SharingRegion? SelectedServerRegion => appContext.CongregationSchedule.PublicSpeakerSharingRegion1;

    /// <summary>
    /// Each coordinator is null when its configured ID is 0 or less. It can also be null when no
    /// person in PersonsListHere matches the coordinator test.
    /// </summary>
    public Person COBEPerson => appContext.Congregation.COBEPersonID > 0 ? appContext.PersonsListHere.FirstOrDefault(IsCongregationCoordinator) : null;
    public Person PTCPerson => appContext.Congregation.PublicTalkCoordinatorPersonID > 0 ? appContext.PersonsListHere.FirstOrDefault(IsPublicTalkCoordinator) : null;

    /// <summary>
    /// The email is trimmed before validation, and a missing person or email passes null to the
    /// validator.
    /// </summary>
    public bool HasValidCOBEEmail => HelperMethods.IsValidEmailAddress(COBEPerson?.Email?.Trim());
    public bool HasValidPTCEmail => HelperMethods.IsValidEmailAddress(PTCPerson?.Email?.Trim());

    public bool HasSetupContacts => COBEPerson != null && PTCPerson != null;

    /// <summary>
    /// HasSetupContacts is evaluated first, so FirstName is read only when both coordinators were
    /// found.
    /// </summary>
    public bool HasCompleteSetupContactDetails => HasSetupContacts && !string.IsNullOrWhiteSpace(COBEPerson.FirstName)
        && !string.IsNullOrWhiteSpace(PTCPerson.FirstName)
        && HasValidCOBEEmail
        && HasValidPTCEmail;


    /// <summary>
    /// True when the current person matches either coordinator ID. An ID of 0 or less is ignored so
    /// that an unset coordinator never matches.
    /// </summary>
    public bool IsSharingCoordinator => appContext.MyPerson != null && ((appContext.Congregation.COBEPersonID > 0 && appContext.MyPerson.MatchesPersonIDOrID(appContext.Congregation.COBEPersonID)) || (appContext.Congregation.PublicTalkCoordinatorPersonID > 0 && appContext.MyPerson.MatchesPersonIDOrID(appContext.Congregation.PublicTalkCoordinatorPersonID)));

    /// <summary>
    /// Returns PTCPerson unless the current person matches the COBE ID. A person who holds both
    /// roles therefore gets COBEPerson.
    /// </summary>
    public Person EnablingCoordinator => IsSharingCoordinator ? (!appContext.MyPerson.MatchesPersonIDOrID(appContext.Congregation.COBEPersonID) ? PTCPerson : COBEPerson) : null;

    public string VerificationRecipientName
    {
        get => sortKey;
        private set => sortKey = value;
    }

    public string VerificationRecipientEmail
    {
        get => filterText;
        private set => filterText = value;
    }

    public string VerificationCode
    {
        get => labelText;
        set
        {
            // Null becomes empty, and single and double quotes are stripped, so a pasted code like
            // 'ab"c' is stored as abc.
            var val = (value ?? string.Empty).Replace("'", string.Empty).Replace("\"", string.Empty);
            if (labelText != val)
            {
                labelText = val;
                RaisePropertyChanged(nameof(VerificationCode));
                // Requery is forced so that commands that depend on the code re-evaluate
                // CanExecute.
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }

    public int ResendVerificationCodeCounter
    {
        get => selectedCircuitIndex;
        private set
        {
            if (selectedCircuitIndex != value)
            {
                selectedCircuitIndex = value;
                RaisePropertyChanged(nameof(ResendVerificationCodeCounter));
                // CanResendVerificationEmail is derived from this counter, so it is raised as
                // well; resending is allowed only when the counter is 0.
                RaisePropertyChanged(nameof(CanResendVerificationEmail));
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }

    public bool CanResendVerificationEmail => ResendVerificationCodeCounter == 0;

    /// <summary>
    /// Setup is needed while sharing is disabled, while no authentication key is stored, or while a
    /// verification code is pending.
    /// </summary>
    public bool NeedsSetup => !appContext.CongregationSchedule.PublicSpeakerSharingEnabled || string.IsNullOrEmpty(appContext.CongregationSchedule.PublicSpeakerSharingAuthenticationKey1) || HasVerificationCode;

    public bool HasVerificationCode => !string.IsNullOrEmpty(queuedRegionText);

    #endregion

    #region Methods

    #region Private

    /// <summary>
    /// Rebuilds the set of objects whose changes should refresh the coordinator properties: the
    /// congregation, plus each coordinator who is present. It then raises those properties. The
    /// sender and args are not read, which allows calls with nulls.
    /// </summary>
    void OnDependentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (isPolling)
            return;

        var propertiesThatRaiseEverything = new HashSet<INotifyPropertyChanged>
        {
            (INotifyPropertyChanged)appContext.Congregation
        };

        if (COBEPerson != null)
            propertiesThatRaiseEverything.Add(COBEPerson);

        if (PTCPerson != null)
            propertiesThatRaiseEverything.Add(PTCPerson);

        // Sources that are no longer relevant, such as a replaced coordinator, are unsubscribed so
        // that they stop triggering refreshes. ToList takes a snapshot because watchedSources is
        // changed inside the loop.
        foreach (var deletedPropertySource in watchedSources.ToList().Except(propertiesThatRaiseEverything))
        {
            deletedPropertySource.PropertyChanged -= OnDependentPropertyChanged;
            watchedSources.Remove(deletedPropertySource);
        }

        // Only sources that are not already watched are subscribed, so a handler is never attached
        // twice to the same object.
        foreach (var newPropertySource in propertiesThatRaiseEverything.ToList().Except(watchedSources))
        {
            newPropertySource.PropertyChanged += OnDependentPropertyChanged;
            watchedSources.Add(newPropertySource);
        }

        var ps = new string[] { nameof(COBEPerson), nameof(PTCPerson), nameof(HasValidCOBEEmail), nameof(HasValidPTCEmail), nameof(HasSetupContacts), nameof(HasCompleteSetupContactDetails), nameof(IsSharingCoordinator), nameof(EnablingCoordinator) };
        foreach (var p in ps)
            RaisePropertyChanged(p);
        CommandManager.InvalidateRequerySuggested();
    }

    void OnScheduleOrSettingsChanged(object sender, PropertyChangedEventArgs e)
    {
        if (isPolling)
            return;

        // Changes from appContext to persons, congregation or the current person only refresh the
        // coordinator properties. A change to the settings or the schedule continues to the full
        // refresh, and any other property is ignored.
        if (sender == appContext)
        {
            if (e.PropertyName == nameof(CongregationDataViewModel.PersonsListHere) || e.PropertyName == nameof(CongregationDataViewModel.Congregation) || e.PropertyName == nameof(CongregationDataViewModel.MyPerson))
            {
                OnDependentPropertyChanged(null, null);
                return;
            }
            else if (e.PropertyName == nameof(CongregationDataViewModel.Settings) || e.PropertyName == nameof(CongregationDataViewModel.CongregationSchedule))
            {
                // When the schedule object is replaced, the handler moves from the old instance to
                // the new one, so changes on the new schedule keep arriving and the old one stops
                // firing.
                if (congregationSchedule != appContext.CongregationSchedule)
                {
                    congregationSchedule.PropertyChanged -= OnScheduleOrSettingsChanged;
                    congregationSchedule = appContext.CongregationSchedule;
                    congregationSchedule.PropertyChanged += OnScheduleOrSettingsChanged;
                }
            }
            else
                return;
        }
        else
        {
            // Turning sharing on or off only affects setup and access flags, so it returns before
            // the full refresh below.
            if (e.PropertyName == nameof(CongregationSchedule.PublicSpeakerSharingEnabled))
            {
                RaisePropertyChanged(nameof(NeedsSetup));
                RaisePropertyChanged(nameof(HasPublicSpeakerSharingEditAccess));
                return;
            }

            // From the schedule, only the authentication key and the region go on to the full
            // refresh below.
            if (e.PropertyName != nameof(CongregationSchedule.PublicSpeakerSharingAuthenticationKey1) && e.PropertyName != nameof(CongregationSchedule.PublicSpeakerSharingRegion1))
                return;
        }

        // The full refresh runs only while isSharingChanged is set.
        if (!isSharingChanged)
            return;

        var ps = new string[] { "PublicSpeakerSharingSettings", nameof(NeedsSetup), nameof(HasPublicSpeakerSharingEditAccess), "PublicSpeakerSharingRequestsTitle", "NewEditOutgoingPublicSpeakerRequestColorObject", "NewEditOutgoingPublicSpeakerRequestStatusString" };
        foreach (var p in ps)
            RaisePropertyChanged(p);

        RaiseAllSharingProperties();
        CommandManager.InvalidateRequerySuggested();

        // Without edit access the refresh timer is stopped.
        if (!HasPublicSpeakerSharingEditAccess)
            refreshTimer.Stop();

        isSpeakerListLoaded = true;

        // This is fire-and-forget: the event handler does not await it, so any errors must be
        // handled inside StartStopSharing.
        _ = StartStopSharing();
    }

    /// <summary>
    /// Throws when access is missing, while polling, or when no region is chosen; the last case
    /// uses the localized SelectRegion text as its message. An existing connection is reused as is,
    /// even if the region changed later, and pendingOperation records the region the connection was
    /// built for.
    /// </summary>
    void EnsureSession()
    {
        if (!HasPublicSpeakerSharingEditAccess || isPolling)
            throw new UnauthorizedAccessException();

        if (!appContext.CongregationSchedule.PublicSpeakerSharingRegion1.HasValue)
            throw new InvalidOperationException(appContext.ProgramUI.SelectRegion);

        if (connection != null)
            return;

        connection = new PublicSpeakerSharingService(appContext, appContext.CongregationSchedule.PublicSpeakerSharingRegion1.Value);
        pendingOperation = appContext.CongregationSchedule.PublicSpeakerSharingRegion1;

        connection.FailureReported = ShowMessageOnDispatcher;
    }


    /// <summary>
    /// Unlike EnsureSession, it returns silently without access or while polling. The stored
    /// checkpoints are converted from seconds and nanoseconds to Firestore timestamps keyed by
    /// collection scope; ToDictionary throws if two checkpoints map to the same key.
    /// </summary>
    void StartRealtimeListening()
    {
        if (!HasPublicSpeakerSharingEditAccess || isPolling)
            return;

        var needsPull = appContext.DataTimestamps.PublicSpeakerSharingCheckpoints1.ToDictionary(DelegateCache.Instance.ToCollectionScope, a => Timestamp.FromProto(new Google.Protobuf.WellKnownTypes.Timestamp { Seconds = a.Seconds, Nanos = a.Nanoseconds }));

        var queries = connection.BuildSharingQueries(needsPull, out collectionTypeNames);

        // The added and removed type sets are cleared before listening starts, so snapshots from
        // the new listener begin with empty sets.
        sharingRemovedTypes.Clear();
        sharingAddedTypes.Clear();

        connection.StartListening(queries, HandleSharingSnapshotAsync, ReportCollectionError, default);

        // The timer is set to fire the timeout number of seconds before the session expires. For
        // example, a session expiring in 600 s with a 60 s timeout gives 540 s.
        var timeoutSpan = connection.SessionExpiresAt - DateTimeOffset.UtcNow.Add(TimeSpan.FromSeconds(ProgramConstants.PUBLIC_SPEAKER_SHARING_TIMEOUT_SECONDS));

        // If expiry falls inside the timeout window, the span is zero or negative, and one second
        // is used instead.
        refreshTimer.Interval = (timeoutSpan > TimeSpan.Zero ? timeoutSpan : TimeSpan.FromSeconds(1));

        refreshTimer.Start();
    }


    #endregion

    #endregion
}
