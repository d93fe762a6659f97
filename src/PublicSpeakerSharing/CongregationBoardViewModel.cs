/*
 * Drives an information-board editor that switches between announcements and documents, keeps the
 * selected item of each kind, and exposes that item's fields, its attachment preview and its
 * commands to WPF bindings. A change of type clears both selections. Each selection setter then
 * resyncs the link state, raises a batch of change notifications and starts a new attachment
 * preview load. Previews come from a local cache folder or are downloaded through the sharing
 * connector, and a load counter discards results from loads that a newer one has replaced.
 * Commands create, delete and reorder items and upload or remove attachments, gated by program
 * status and edit access, with all data reached through the shared congregation data view model.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NWS_Desktop;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;
using MicroMvvm;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Holds only selection, link-mode and preview state of its own; item lists, saving, deleting,
    /// dialog text, access rights and the sharing connector are all reached through
    /// congregationData.
    /// </summary>
    internal sealed class CongregationBoardViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Shared data source used by every command, save, delete, download and dialog string, so
        /// every member that touches data depends on it being set.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;

        #region Constructor

        public CongregationBoardViewModel(CongregationDataViewModel CongregationAnnouncementsViewModel)
        {
            // Stored as given with no null check, so a null argument only fails later, when a
            // command, preview or dialog first reads from it.
            congregationData = CongregationAnnouncementsViewModel;
        }

        #endregion Constructor

        #region Selections

        /// <summary>
        /// 0 selects announcements and 1 selects documents; any other value makes both
        /// IsAnnouncementTypeSelected and IsDocumentTypeSelected false.
        /// </summary>
        private int selectedTypeIndex;

        #region SelectedTypeIndex

        public int SelectedTypeIndex
        {
            get { return selectedTypeIndex; }
            set
            {
                // The equality guard keeps a binding that writes back the same index from clearing
                // the current selection.
                if (selectedTypeIndex != value)
                {
                    selectedTypeIndex = value;
                    RaisePropertyChanged(StringResolver.GetString(-280668497));
                    RaisePropertyChanged(StringResolver.GetString(-280668537));
                    // Order matters: clearing first means SyncLinkSelected sees no document and
                    // resets link mode to false, and the final batch then refreshes every
                    // dependent binding once against the new empty state.
                    ClearSelection();
                    SyncLinkSelected();
                    RaiseSelectionPropertiesChanged();
                }
            }
        }

        #endregion SelectedTypeIndex

        #region IsDocumentToggleSelected

        /// <summary>
        /// Maps a two-state toggle onto the index: writing true gives 1 (documents) and false gives
        /// 0, while reading returns true only when the index is exactly 1.
        /// </summary>
        public bool IsDocumentToggleSelected
        {
            get { return IsDocumentTypeSelected; }
            set
            {
                SelectedTypeIndex = value ? 1 : 0;
            }
        }

        #endregion IsDocumentToggleSelected

        #region IsAnnouncementTypeSelected

        public bool IsAnnouncementTypeSelected
        {
            get { return SelectedTypeIndex == 0; }
        }

        #endregion IsAnnouncementTypeSelected

        #region IsDocumentTypeSelected

        public bool IsDocumentTypeSelected
        {
            get { return SelectedTypeIndex == 1; }
        }

        #endregion IsDocumentTypeSelected

        #region MaximumExpiryDate

        /// <summary>
        /// Recomputed from the clock on each read: 90 days ahead while announcements are selected,
        /// otherwise 365 days, which also applies when the index is neither 0 nor 1.
        /// </summary>
        public DateTime MaximumExpiryDate
        {
            get
            {
                if (IsAnnouncementTypeSelected) return DateTime.Now.AddDays(90);
                else return DateTime.Now.AddDays(365);
            }
        }

        #endregion MaximumExpiryDate

        #region MinimumDisplayAfterDate

        public DateTime MinimumDisplayAfterDate
        {
            // Yesterday at the current time of day, so a picker bound to it allows today and
            // yesterday but nothing earlier.
            get { return DateTime.Now.AddDays(-1); }
        }

        #endregion MinimumDisplayAfterDate

        // Helpers

        private void ClearSelection()
        {
            // Both are cleared through their properties rather than their fields, so each setter
            // raises its notifications and restarts the preview, which returns early once nothing
            // is selected.
            SelectedCongregationAnnouncement = null;
            SelectedCongregationDocument = null;
        }

        #region SelectedCongregationAnnouncement

        private CongregationAnnouncement selectedCongregationAnnouncement;

        public CongregationAnnouncement SelectedCongregationAnnouncement
        {
            get
            {
                return selectedCongregationAnnouncement;
            }
            set
            {
                // Reference comparison, so assigning the same object again does nothing and does
                // not reload its preview.
                if (selectedCongregationAnnouncement != value)
                {
                    selectedCongregationAnnouncement = value;
                    RaisePropertyChanged(StringResolver.GetString(-280668444));
                    RaiseSelectionPropertiesChanged();
                    // The returned task is not awaited; the load runs on asynchronously, and
                    // previewLoadId lets any later selection take over the preview from it.
                    RefreshAttachmentPreview(false);
                }
            }
        }

        #endregion SelectedCongregationAnnouncement

        #region SelectedCongregationDocument

        private CongregationDocument selectedCongregationDocument;

        public CongregationDocument SelectedCongregationDocument
        {
            get
            {
                return selectedCongregationDocument;
            }
            set
            {
                if (selectedCongregationDocument != value)
                {
                    selectedCongregationDocument = value;
                    RaisePropertyChanged(StringResolver.GetString(-280668467));
                    // Only the document setter resyncs LinkSelected from the item's Link, because
                    // HasSelectedAttachment consults link mode only for documents.
                    SyncLinkSelected();
                    RaiseSelectionPropertiesChanged();
                    RefreshAttachmentPreview(false);
                }
            }
        }

        #endregion SelectedCongregationDocument

        #region LinkSelected

        /// <summary>
        /// True when the selected document is shown in link mode instead of attachment mode;
        /// changed only through SetLinkSelected.
        /// </summary>
        private bool linkSelected;
        /// <summary>
        /// Set only while ChangeLinkSelectedAsync commits its result, so a write to LinkSelected
        /// during that commit goes straight to SetLinkSelected instead of restarting the
        /// confirmation flow.
        /// </summary>
        private bool applyingLinkSelection;

        public bool LinkSelected
        {
            get { return linkSelected; }
            // Three routes: during a commit the value is applied directly; with a document
            // selected the change goes to the confirmation flow; with no document it is applied
            // directly.
            set
            {
                if (linkSelected != value)
                {
                    if (applyingLinkSelection)
                    {
                        SetLinkSelected(value);
                        return;
                    }

                    if (SelectedCongregationDocument != null)
                    {
                        // Not awaited; the flow may show a modal prompt and await a server
                        // deletion before it applies the value itself.
                        ChangeLinkSelectedAsync(value);
                        // Raised at once while linkSelected is still unchanged, so the bound
                        // toggle snaps back to the stored state until the flow commits.
                        RaisePropertyChanged(StringResolver.GetString(-280669097));
                        return;
                    }

                    SetLinkSelected(value);
                }
            }
        }

        private void SyncLinkSelected()
        {
            // True only for a selected document with a non-blank Link, so a newly selected
            // document that has only an attachment opens in attachment mode.
            SetLinkSelected(SelectedCongregationDocument != null && !string.IsNullOrWhiteSpace(SelectedCongregationDocument.Link));
        }

        private void SetLinkSelected(bool value)
        {
            // Returning on no change avoids redundant notifications and a needless preview reload.
            if (linkSelected == value) return;

            linkSelected = value;

            RaisePropertyChanged(StringResolver.GetString(-280669097));
            RaisePropertyChanged(StringResolver.GetString(-280670172));
            RaisePropertyChanged(StringResolver.GetString(-280670068));
            RaisePropertyChanged(StringResolver.GetString(-280669982));

            // HasSelectedAttachment depends on link mode for documents, so the preview visibility
            // flags have to be raised again here.
            RaisePreviewVisibilityChanged();

            // Example: switching a document that has an attachment into link mode makes
            // HasSelectedAttachment false, so this refresh clears the preview and stops.
            RefreshAttachmentPreview(false);
        }

        /// <summary>
        /// Switching to link mode with an attachment asks for confirmation and then deletes the
        /// attachment; switching to attachment mode with a stored Link asks for confirmation and
        /// blanks the Link. A cancel or a failed deletion only raises a notification, so the toggle
        /// reverts.
        /// </summary>
        private async Task ChangeLinkSelectedAsync(bool value)
        {
            // Repeats the setter's checks so a call without a document or with an unchanged value
            // does nothing.
            if (SelectedCongregationDocument == null || linkSelected == value) return;

            if (value && HasSelectedAttachment)
            {
                if (!ConfirmPermanentDelete())
                {
                    RaisePropertyChanged(StringResolver.GetString(-280669097));
                    return;
                }

                // Passing false skips a second prompt, since the user has just confirmed; the
                // deletion can still stop early when the server call fails.
                await DeleteAttachmentAsync(false);

                // The attachment still being present means the deletion did not complete, so the
                // switch is abandoned and the toggle reverts.
                if (HasSelectedAttachment)
                {
                    RaisePropertyChanged(StringResolver.GetString(-280669097));
                    return;
                }
            }

            if (!value && !string.IsNullOrWhiteSpace(SelectedCongregationDocument.Link))
            {
                if (!ConfirmPermanentDelete())
                {
                    RaisePropertyChanged(StringResolver.GetString(-280669097));
                    return;
                }

                // Blanking the Link means SyncLinkSelected will give false for this document the
                // next time it is selected.
                SelectedCongregationDocument.Link = string.Empty;

                // The link field's binding is refreshed because the model changed underneath it.
                RaisePropertyChanged(StringResolver.GetString(-280668256));
            }

            // The flag covers the whole commit, and finally resets it even if a change handler
            // throws, so later user toggles go through the confirmation flow again.
            applyingLinkSelection = true;
            try
            {
                SetLinkSelected(value);
            }
            finally
            {
                applyingLinkSelection = false;
            }
        }

        private bool ConfirmPermanentDelete()
        {
            // Modal dialog owned by the main window; only an explicit true result counts as
            // confirmation, so closing the window counts as a refusal.
            return new MessageDialog5(congregationData.ProgramUI.WarningPermanentlyDeleteData, congregationData.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog() == true;
        }

        #endregion LinkSelected

        #region IsObjectSelected

        public bool IsAnnouncementSelected
        {
            // Requires the type index to match, so a selection left over from the other type does
            // not count.
            get { return SelectedTypeIndex == 0 && SelectedCongregationAnnouncement != null; }
        }

        public bool IsDocumentSelected
        {
            get { return SelectedTypeIndex == 1 && SelectedCongregationDocument != null; }
        }

        public bool IsObjectSelected
        {
            // Gates the delete, add-attachment and ordering commands.
            get { return IsAnnouncementSelected || IsDocumentSelected; }
        }

        #endregion IsObjectSelected

        #endregion Selections

        // Announcement or Document

        #region SelectedItemID

        public int SelectedID
        {
            get
            {
                // The announcement takes precedence if both selections are set; 0 is returned when
                // nothing is selected.
                if (SelectedCongregationAnnouncement != null)
                    return SelectedCongregationAnnouncement.ID;
                else if (SelectedCongregationDocument != null)
                    return SelectedCongregationDocument.ID;
                else
                    return 0;
            }
        }

        #endregion SelectedItemID

        #region SelectedItemTitle

        public string SelectedTitle
        {
            get
            {
                // Same precedence as SelectedID; the setter writes only when the value differs and
                // raises no notification of its own.
                if (SelectedCongregationAnnouncement != null)
                    return SelectedCongregationAnnouncement.Title;
                else if (SelectedCongregationDocument != null)
                    return SelectedCongregationDocument.Title;
                else
                    return string.Empty;
            }
            set
            {
                if (SelectedCongregationAnnouncement != null && SelectedCongregationAnnouncement.Title != value)
                    SelectedCongregationAnnouncement.Title = value;
                else if (SelectedCongregationDocument != null && SelectedCongregationDocument.Title != value)
                    SelectedCongregationDocument.Title = value;
            }
        }

        #endregion SelectedItemTitle

        #region SelectedItemDisplayAfterDate

        public DateTime? SelectedDisplayAfterDate
        {
            get
            {
                // Same precedence again; the full date and time is stored in one nullable property
                // on the item.
                if (SelectedCongregationAnnouncement != null) return SelectedCongregationAnnouncement.DisplayAfterDateAndTime;
                else if (SelectedCongregationDocument != null) return SelectedCongregationDocument.DisplayAfterDateAndTime;
                else return null;
            }
            set
            {
                if (SelectedCongregationAnnouncement != null && SelectedCongregationAnnouncement.DisplayAfterDateAndTime != value) SelectedCongregationAnnouncement.DisplayAfterDateAndTime = value;
                else if (SelectedCongregationDocument != null && SelectedCongregationDocument.DisplayAfterDateAndTime != value) SelectedCongregationDocument.DisplayAfterDateAndTime = value;

                // Raised after every write, even when nothing changed or nothing is selected.
                RaisePropertyChanged(StringResolver.GetString(-280668626));
            }
        }

        #endregion SelectedItemDisplayAfterDate

        #region SelectedItemDisplayAfterTime

        /// <summary>
        /// Reads the same stored value as SelectedDisplayAfterDate; a separate property lets a time
        /// picker change only the hour and minute.
        /// </summary>
        public DateTime? SelectedDisplayAfterTime
        {
            get
            {
                if (SelectedCongregationAnnouncement != null) return SelectedCongregationAnnouncement.DisplayAfterDateAndTime;
                else if (SelectedCongregationDocument != null) return SelectedCongregationDocument.DisplayAfterDateAndTime;
                else return null;
            }
            set
            {
                // A null from the time picker is ignored rather than clearing the stored date and
                // time.
                if (value == null) return;

                // Seconds are dropped; only the hour and minute from the picker are kept.
                var timeSelected = new TimeSpan(((DateTime)value).Hour, ((DateTime)value).Minute, 0);

                // Example: a stored value of day D at 21:30 with 08:15 picked gives D at 08:15;
                // with no stored value, today's date at 08:15 is used.
                if (SelectedCongregationAnnouncement != null) SelectedCongregationAnnouncement.DisplayAfterDateAndTime = (SelectedCongregationAnnouncement.DisplayAfterDateAndTime?.Date ?? DateTime.Now.Date) + timeSelected;
                else if (SelectedCongregationDocument != null) SelectedCongregationDocument.DisplayAfterDateAndTime = (SelectedCongregationDocument.DisplayAfterDateAndTime?.Date ?? DateTime.Now.Date) + timeSelected;
                RaisePropertyChanged(StringResolver.GetString(-280668657));
            }
        }

        #endregion SelectedItemDisplayAfterTime

        #region SelectedItemExpiryDate

        public DateTime? SelectedExpiryDate
        {
            get
            {
                if (SelectedCongregationAnnouncement != null) return SelectedCongregationAnnouncement.ExpiryDate;
                else if (SelectedCongregationDocument != null) return SelectedCongregationDocument.ExpiryDate;
                else return null;
            }
            set
            {
                // Announcement first, then document; the notification below is raised even when
                // neither changed.
                if (SelectedCongregationAnnouncement != null && SelectedCongregationAnnouncement.ExpiryDate != value) SelectedCongregationAnnouncement.ExpiryDate = value;
                else if (SelectedCongregationDocument != null && SelectedCongregationDocument.ExpiryDate != value) SelectedCongregationDocument.ExpiryDate = value;
                RaisePropertyChanged(StringResolver.GetString(-280668564));
            }
        }

        #endregion SelectedItemExpiryDate

        #region Attachment Preview

        private BitmapImage selectedAttachmentPreviewImage;
        private string selectedAttachmentPreviewFilePath = string.Empty;
        private string selectedAttachmentPreviewError = string.Empty;
        private bool selectedAttachmentPreviewLoading;
        private bool attachmentBusy;
        /// <summary>
        /// Incremented at the start of every preview load; each async step compares the id it
        /// captured with this field and drops its result when a newer load has started.
        /// </summary>
        private int previewLoadId;

        public BitmapImage SelectedAttachmentPreviewImage
        {
            get { return selectedAttachmentPreviewImage; }
            set
            {
                // Reference comparison on the image; the second notification refreshes the image
                // visibility flag.
                if (selectedAttachmentPreviewImage != value)
                {
                    selectedAttachmentPreviewImage = value;
                    RaisePropertyChanged(StringResolver.GetString(-280668601));
                    RaisePropertyChanged(StringResolver.GetString(-280669790));
                }
            }
        }

        public string SelectedAttachmentPreviewFilePath
        {
            get { return selectedAttachmentPreviewFilePath; }
            set
            {
                // The path decides both the PDF view flag and whether the open command can run, so
                // both are refreshed with it.
                if (selectedAttachmentPreviewFilePath != value)
                {
                    selectedAttachmentPreviewFilePath = value;
                    RaisePropertyChanged(StringResolver.GetString(-280669803));
                    RaisePropertyChanged(StringResolver.GetString(-280669699));
                }
            }
        }

        public string SelectedAttachmentPreviewError
        {
            get { return selectedAttachmentPreviewError; }
            set
            {
                // A non-blank error hides the image and PDF views and shows the error view, so
                // those flags are refreshed too.
                if (selectedAttachmentPreviewError != value)
                {
                    selectedAttachmentPreviewError = value;
                    RaisePropertyChanged(StringResolver.GetString(-280669734));
                    RaisePropertyChanged(StringResolver.GetString(-280669951));
                }
            }
        }

        public bool SelectedAttachmentPreviewLoading
        {
            get { return selectedAttachmentPreviewLoading; }
            set
            {
                if (selectedAttachmentPreviewLoading != value)
                {
                    // Loading hides every preview view, so all three visibility flags are raised
                    // along with the flag itself.
                    selectedAttachmentPreviewLoading = value;
                    RaisePropertyChanged(StringResolver.GetString(-280669848));
                    RaisePropertyChanged(StringResolver.GetString(-280669790));
                    RaisePropertyChanged(StringResolver.GetString(-280669699));
                    RaisePropertyChanged(StringResolver.GetString(-280669951));
                }
            }
        }

        public bool AttachmentBusy
        {
            get { return attachmentBusy; }
            set
            {
                if (attachmentBusy != value)
                {
                    // Busy drives the add and remove button visibility, the busy indicator and the
                    // enabled state of the controls.
                    attachmentBusy = value;
                    RaisePropertyChanged(StringResolver.GetString(-280669871));
                    RaisePropertyChanged(StringResolver.GetString(-280670036));
                    RaisePropertyChanged(StringResolver.GetString(-280670068));
                    RaisePropertyChanged(StringResolver.GetString(-280669982));
                    RaisePropertyChanged(StringResolver.GetString(-280670003));
                }
            }
        }

        public bool AttachmentControlsEnabled
        {
            get { return !AttachmentBusy; }
        }

        public bool HasSelectedAttachment
        {
            get
            {
                // For a document in link mode any stored attachment file name is ignored, so it
                // counts as having no attachment; announcements have no link mode here.
                return
                    (SelectedCongregationAnnouncement != null && !string.IsNullOrWhiteSpace(SelectedCongregationAnnouncement.AttachmentFileName)) ||
                    (SelectedCongregationDocument != null && !LinkSelected && !string.IsNullOrWhiteSpace(SelectedCongregationDocument.AttachmentFileName));
            }
        }

        public bool ShowAddAttachmentButton
        {
            // Add and remove are shown exclusively: both are hidden while busy, otherwise exactly
            // one shows, depending on whether an attachment exists.
            get { return !AttachmentBusy && !HasSelectedAttachment; }
        }

        public bool ShowRemoveAttachmentButton
        {
            get { return !AttachmentBusy && HasSelectedAttachment; }
        }

        public bool ShowAttachmentBusy
        {
            get { return AttachmentBusy; }
        }

        public bool ShowSelectedAttachmentPreviewImage
        {
            // Image view: attachment present, not loading, decoded image available and no error.
            get { return HasSelectedAttachment && !SelectedAttachmentPreviewLoading && SelectedAttachmentPreviewImage != null && string.IsNullOrWhiteSpace(SelectedAttachmentPreviewError); }
        }

        public bool ShowSelectedAttachmentPreviewPdf
        {
            // PDF view: same conditions, but it relies on IsPdfFile accepting the path instead of
            // a decoded image.
            get { return HasSelectedAttachment && !SelectedAttachmentPreviewLoading && string.IsNullOrWhiteSpace(SelectedAttachmentPreviewError) && IsPdfFile(SelectedAttachmentPreviewFilePath); }
        }

        public bool ShowSelectedAttachmentPreviewError
        {
            // The error view appears whenever an attachment exists, loading has finished and an
            // error message is set.
            get { return HasSelectedAttachment && !SelectedAttachmentPreviewLoading && !string.IsNullOrWhiteSpace(SelectedAttachmentPreviewError); }
        }

        public ICommand RetryAttachmentPreview
        {
            get
            {
                // A new command is built on each read; it skips when there is nothing to load or a
                // load is running, and forces a fresh download.
                return new RelayCommand(async () =>
                {
                    if (!HasSelectedAttachment || SelectedAttachmentPreviewLoading)
                        return;

                    await RefreshAttachmentPreview(true);
                });
            }
        }

        #endregion Attachment Preview

        #region SelectedItemLink

        public string SelectedLink
        {
            get
            {
                // Link follows the same precedence; the setter raises no notification itself.
                if (SelectedCongregationAnnouncement != null)
                    return SelectedCongregationAnnouncement.Link;
                else if (SelectedCongregationDocument != null)
                    return SelectedCongregationDocument.Link;
                else
                    return string.Empty;
            }
            set
            {
                if (SelectedCongregationAnnouncement != null && SelectedCongregationAnnouncement.Link != value)
                    SelectedCongregationAnnouncement.Link = value;
                else if (SelectedCongregationDocument != null && SelectedCongregationDocument.Link != value)
                    SelectedCongregationDocument.Link = value;
            }
        }

        #endregion SelectedItemLink

        #region SelectedDisplayOrder

        public string SelectedDisplayOrder
        {
            get
            {
                // Order is zero-based in the model and shown one-based: Order 0 displays as "1",
                // and nothing selected gives an empty string.
                if (SelectedCongregationAnnouncement != null)
                    return (SelectedCongregationAnnouncement.Order + 1).ToString();
                else if (SelectedCongregationDocument != null)
                    return (SelectedCongregationDocument.Order + 1).ToString();
                else
                    return string.Empty;
            }
        }

        #endregion SelectedDisplayOrder

        /// <summary>
        /// Central refresh after any change of selection or attachment data, covering the field
        /// bindings, selection flags, busy-related flags and preview visibility in one batch.
        /// </summary>
        private void RaiseSelectionPropertiesChanged()
        {
            RaisePropertyChanged(StringResolver.GetString(-280670152));
            RaisePropertyChanged(StringResolver.GetString(-280670181));
            RaisePropertyChanged(StringResolver.GetString(-280670082));
            RaisePropertyChanged(StringResolver.GetString(-280670115));
            RaisePropertyChanged(StringResolver.GetString(-280669260));
            RaisePropertyChanged(StringResolver.GetString(-280669299));
            RaisePropertyChanged(StringResolver.GetString(-280669284));
            RaisePropertyChanged(StringResolver.GetString(-280668626));
            RaisePropertyChanged(StringResolver.GetString(-280668657));
            RaisePropertyChanged(StringResolver.GetString(-280668564));
            RaisePropertyChanged(StringResolver.GetString(-280670172));
            RaisePropertyChanged(StringResolver.GetString(-280670068));
            RaisePropertyChanged(StringResolver.GetString(-280669982));
            RaisePropertyChanged(StringResolver.GetString(-280670003));
            RaisePreviewVisibilityChanged();
            RaisePropertyChanged(StringResolver.GetString(-280668256));
            RaisePropertyChanged(StringResolver.GetString(-280669208));
            RaisePropertyChanged(StringResolver.GetString(-280669235));
        }

        #region Preview Handlers

        /// <summary>
        /// Claims a new load id, clears the preview, and stops if there is no attachment. Otherwise
        /// it marks loading, normalises the file name, ensures the cache folder exists, uses the
        /// cached file unless a forced reload has a URL, and else downloads and shows the file.
        /// Every failure is logged and shown only if this load is still current.
        /// </summary>
        private async Task RefreshAttachmentPreview(bool forceReload)
        {
            // Example: selecting item A takes id 5 and item B then takes 6; when A's download
            // finishes, 5 no longer equals 6 and A's result is dropped.
            var loadId = ++previewLoadId;

            // Clearing sets Loading to false, so a stale load that later skips its finally reset
            // cannot leave a spinner behind.
            ClearAttachmentPreview();

            if (!HasSelectedAttachment)
                return;

            // Set only after the attachment check, so items without an attachment never show the
            // loading state.
            SelectedAttachmentPreviewLoading = true;

            try
            {
                // Safe to call here because HasSelectedAttachment just guaranteed that one
                // selection is non-null.
                var attachment = GetSelectedAttachment();
                // Normalising may rewrite the stored name and save the item when it contained a
                // directory part.
                var fileName = GetSelectedAttachmentFileName();

                if (string.IsNullOrWhiteSpace(fileName))
                {
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280668227), null, StringResolver.GetString(-280668185), false);
                    return;
                }

                if (!Directory.Exists(ProgramConstants.IB_ATTACHMENTS_FOLDER))
                    Directory.CreateDirectory(ProgramConstants.IB_ATTACHMENTS_FOLDER);

                var cachedFilePath = Path.Combine(ProgramConstants.IB_ATTACHMENTS_FOLDER, fileName);
                // The cache is used unless this is a forced reload with a URL available; without a
                // URL the cache is the only source, even on retry. A false result from
                // ShowPreviewFromFile falls through to the download.
                if (File.Exists(cachedFilePath) && (!forceReload || string.IsNullOrWhiteSpace(attachment.downloadUrl)))
                    if (ShowPreviewFromFile(loadId, cachedFilePath))
                        return;

                // Reaching this point without a URL means there is no usable cache copy and
                // nothing to download.
                if (string.IsNullOrWhiteSpace(attachment.downloadUrl))
                {
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280668210), null, StringResolver.GetString(-280668185), false);
                    SetPreviewError(loadId, congregationData.ProgramUI.Error);
                    return;
                }

                (var downloaded, var message) = await congregationData.SharingConnector1.DownloadFile(attachment.dataType, attachment.downloadUrl, ProgramConstants.IB_ATTACHMENTS_FOLDER, fileName);

                // The selection may have changed during the download; a stale result leaves the
                // preview untouched for the newer load.
                if (loadId != previewLoadId)
                    return;

                if (!downloaded)
                {
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280668356) + message, null, StringResolver.GetString(-280668185), false);
                    SetPreviewError(loadId, congregationData.ProgramUI.Error);
                    return;
                }

                // The download writes to the same cache path, so the file is shown from there and
                // later views can reuse it.
                if (!ShowPreviewFromFile(loadId, cachedFilePath))
                {
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280668400) + cachedFilePath, null, StringResolver.GetString(-280668185), false);
                    SetPreviewError(loadId, congregationData.ProgramUI.Error);
                }
            }
            catch (Exception excep)
            {
                // Exceptions from the image decode in ShowPreviewFromFile also end up here and
                // become a preview error.
                DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280668294) + excep, null, StringResolver.GetString(-280668185), false);
                SetPreviewError(loadId, congregationData.ProgramUI.Error);
            }
            finally
            {
                // Only the current load clears the loading flag, so a stale load cannot hide the
                // spinner of a newer one.
                if (loadId == previewLoadId)
                    SelectedAttachmentPreviewLoading = false;
            }
        }

        /// <summary>
        /// RefreshAttachmentPreview is the only caller, and it calls this only after
        /// HasSelectedAttachment, so there is always a selection; the announcement takes
        /// precedence.
        /// </summary>
        private (DataTypes dataType, int itemId, int attachmentID, string attachmentFileName, string downloadUrl) GetSelectedAttachment()
        {
            if (SelectedCongregationAnnouncement != null)
                return (DataTypes.CongregationAnnouncement, SelectedCongregationAnnouncement.ID, SelectedCongregationAnnouncement.AttachmentID, SelectedCongregationAnnouncement.AttachmentFileName, SelectedCongregationAnnouncement.AttachmentDownloadURL);

            return (DataTypes.CongregationDocument, SelectedCongregationDocument.ID, SelectedCongregationDocument.AttachmentID, SelectedCongregationDocument.AttachmentFileName, SelectedCongregationDocument.AttachmentDownloadURL);
        }

        /// <summary>
        /// Announcement first; the empty result is returned only when neither selection is set.
        /// </summary>
        private string GetSelectedAttachmentFileName()
        {
            if (SelectedCongregationAnnouncement != null)
                return NormalizeAttachmentFileName(SelectedCongregationAnnouncement);

            if (SelectedCongregationDocument != null)
                return NormalizeAttachmentFileName(SelectedCongregationDocument);

            return string.Empty;
        }

        /// <summary>
        /// Strips any directory part from the stored name; when that changes it, the item is
        /// updated, saved and its attachment flags are refreshed. Example: "sub/photo.jpg" becomes
        /// "photo.jpg" and is saved.
        /// </summary>
        private string NormalizeAttachmentFileName(CongregationAnnouncement attachedItem)
        {
            var currentFileName = GetFileNameOnly(attachedItem.AttachmentFileName);
            if (currentFileName == attachedItem.AttachmentFileName) return currentFileName;
            attachedItem.AttachmentFileName = currentFileName;
            congregationData.SaveAnnouncement(attachedItem, false);
            RaisePropertyChanged(StringResolver.GetString(-280670172));
            RaisePropertyChanged(StringResolver.GetString(-280670068));
            RaisePropertyChanged(StringResolver.GetString(-280669982));
            return currentFileName;
        }

        /// <summary>
        /// Document counterpart of the announcement overload, saving through SaveDocument instead.
        /// </summary>
        private string NormalizeAttachmentFileName(CongregationDocument attachedItem)
        {
            var currentFileName = GetFileNameOnly(attachedItem.AttachmentFileName);
            if (currentFileName == attachedItem.AttachmentFileName) return currentFileName;
            attachedItem.AttachmentFileName = currentFileName;
            congregationData.SaveDocument(attachedItem, false);
            RaisePropertyChanged(StringResolver.GetString(-280670172));
            RaisePropertyChanged(StringResolver.GetString(-280670068));
            RaisePropertyChanged(StringResolver.GetString(-280669982));
            return currentFileName;
        }

        private static string BuildAttachmentFileName(int itemID, int attachmentID, string sourceFilePath)
        {
            var extension = Path.GetExtension(sourceFilePath);
            // An item id or attachment id of 0, or a source without an extension, yields an empty
            // name, which the upload path reports as a missing file name.
            if (itemID == 0 || attachmentID == 0 || string.IsNullOrWhiteSpace(extension))
                return string.Empty;

            // Example: item 12, attachment 3 and "Scan.PNG" give 12, the resolved separator, 3 and
            // ".png" joined together.
            return itemID.ToString() + StringResolver.GetString(-280919788) + attachmentID.ToString() + extension.ToLowerInvariant();
        }

        private static string GetFileNameOnly(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return string.Empty;

            // Trims the name and unifies the separators, so "  a\\b/c.pdf " yields "c.pdf"; a name
            // ending in a slash yields an empty string.
            var normalized = fileName.Trim().Replace('\\', '/');
            var slashIndex = normalized.LastIndexOf('/');
            return slashIndex >= 0 ? normalized.Substring(slashIndex + 1) : normalized;
        }

        /// <summary>
        /// True means handled (image shown, PDF path set, unsupported-type error set, or load
        /// stale); false means the file is missing, empty or unread, so the caller can download or
        /// report it.
        /// </summary>
        private bool ShowPreviewFromFile(int expectedPreviewLoadId, string filePath)
        {
            // A stale load reports true so the caller stops without touching the current preview.
            if (expectedPreviewLoadId != previewLoadId) return true;

            SelectedAttachmentPreviewImage = null;
            // The path is set before the type checks so the PDF view and the open command can use
            // it.
            SelectedAttachmentPreviewFilePath = filePath;

            // PDFs are not decoded here; setting the path alone is enough for the PDF view and the
            // open command.
            if (IsPdfFile(filePath))
                return true;

            if (!IsImageFile(filePath))
            {
                // An unsupported type clears the path, so the open command is disabled and the PDF
                // flag stays false.
                SelectedAttachmentPreviewFilePath = string.Empty;
                SelectedAttachmentPreviewError = congregationData.ProgramUI.AttachmentPreviewUnsupportedFileType;
                return true;
            }

            try
            {
                var fileInfo = new FileInfo(filePath);
                if (!fileInfo.Exists || fileInfo.Length <= 0)
                    return false;

                byte[] bytes;

                // The bytes are copied into memory and the stream is closed before decoding;
                // FileShare.ReadWrite lets the read proceed while another handle has the file
                // open.
                using (var fileStream = new FileStream(filePath, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                {
                    bytes = new byte[fileStream.Length];
                    // A single Read call; a result of zero bytes is treated as a failed read.
                    var bytesRead = fileStream.Read(bytes, 0, bytes.Length);

                    if (bytesRead <= 0)
                        return false;
                }

                using (var memoryStream = new MemoryStream(bytes))
                {
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad decodes during EndInit, so the memory stream can be disposed when the
                    // using block ends.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.DecodePixelWidth = 1000; // Performance idea, cap resolution at PixelWidth to conserve memory.
                    bitmapImage.StreamSource = memoryStream;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze(); // This may improve performance on the UI Thread.
                    // Assigned after EndInit, when decoding has already finished.
                    SelectedAttachmentPreviewImage = bitmapImage;
                }

                return true;
            }
            catch (Exception) // Invalid Image (ex. Corrupt or Wrong format)
            {
                throw;
            }
        }

        private void SetPreviewError(int expectedPreviewLoadId, string errorMessage)
        {
            // Errors from stale loads are dropped so they cannot overwrite the current preview.
            if (expectedPreviewLoadId != previewLoadId) return;
            SelectedAttachmentPreviewError = errorMessage;
        }

        private void ClearAttachmentPreview()
        {
            // All four preview fields are reset through their setters so every dependent binding
            // updates.
            SelectedAttachmentPreviewLoading = false;
            SelectedAttachmentPreviewImage = null;
            SelectedAttachmentPreviewFilePath = string.Empty;
            SelectedAttachmentPreviewError = string.Empty;
        }

        /// <summary>
        /// Group of visibility notifications shared by SetLinkSelected and
        /// RaiseSelectionPropertiesChanged.
        /// </summary>
        private void RaisePreviewVisibilityChanged()
        {
            RaisePropertyChanged(StringResolver.GetString(-280670172));
            RaisePropertyChanged(StringResolver.GetString(-280669790));
            RaisePropertyChanged(StringResolver.GetString(-280669699));
            RaisePropertyChanged(StringResolver.GetString(-280669951));
        }

        private static bool IsPdfFile(string filePath)
        {
            // Case-insensitive comparison of the extension against a single resolved extension
            // string.
            return string.Equals(Path.GetExtension(filePath), StringResolver.GetString(-280814891), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsImageFile(string filePath)
        {
            var extension = Path.GetExtension(filePath);
            // Three resolved extensions are accepted, compared case-insensitively; anything else
            // gets the unsupported-type error.
            return
                string.Equals(extension, StringResolver.GetString(-280669403), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(extension, StringResolver.GetString(-280669394), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(extension, StringResolver.GetString(-280815069), StringComparison.OrdinalIgnoreCase);
        }

        #endregion Preview Handlers

        #region OpenFile

        public ICommand OpenSelectedAttachment
        {
            get
            {
                return new RelayCommand(OpenAttachmentFile, () =>
                {
                    // Enabled only while a preview path is set and the file still exists on disk.
                    return !string.IsNullOrWhiteSpace(SelectedAttachmentPreviewFilePath) && File.Exists(SelectedAttachmentPreviewFilePath);
                });
            }
        }

        private void OpenAttachmentFile()
        {
            // Checked again because the file can disappear between the enabled check and
            // execution.
            if (!File.Exists(SelectedAttachmentPreviewFilePath)) return;
            var p = new System.Diagnostics.Process();
            p.StartInfo.FileName = SelectedAttachmentPreviewFilePath;
            p.StartInfo.Verb = string.Empty;
            try { p.Start(); }
            catch (Exception) { Application.Current.Dispatcher.Invoke(ShowOpenFileFailed); }
        }

        #endregion OpenFile

        #region New/Delete/Move Objects

        #region NewObject

        public ICommand NewObject
        {
            get { return new RelayCommand(CreateNewObject, CanCreateNewObject); }
        }

        private bool CanCreateNewObject()
        {
            // No selection is needed: creation requires a program that has not expired, a
            // non-empty congregation ID and edit access to the board.
            return
                congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                congregationData.Congregation.ID != string.Empty &&
                congregationData.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Shifts every existing item's Order up by one so the new item takes Order 0 at the top;
        /// for example, orders 0,1,2 become 1,2,3. Does nothing when the index is neither 0 nor 1.
        /// </summary>
        public void CreateNewObject()
        {
            if (IsAnnouncementTypeSelected)
            {
                foreach (var announce in congregationData.CongregationAnnouncementsList)
                    announce.Order++;

                // Defaults: the title is the localised type word between two resolved strings,
                // display starts yesterday at 21:30, and expiry is 30 days from now.
                var newAnnouncement = new CongregationAnnouncement
                {
                    ID = congregationData.GenerateAnnouncementId(),
                    Title = StringResolver.GetString(-280926410) + congregationData.CongregationLanguageUI.Announcement + StringResolver.GetString(-280926402),
                    DisplayAfterDateAndTime = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, 21, 30, 0),
                    ExpiryDate = DateTime.Now.AddDays(30),
                    Order = 0
                };

                // Selected through the property before saving, so notifications fire and the empty
                // preview is set up for the new item.
                SelectedCongregationAnnouncement = newAnnouncement;

                congregationData.SaveAnnouncement(SelectedCongregationAnnouncement, false);
            }
            else if (IsDocumentTypeSelected)
            {
                foreach (var document in congregationData.CongregationDocumentsList)
                    document.Order++;

                // The document branch mirrors the announcement branch, using the document list, ID
                // generator and save call.
                var newDocument = new CongregationDocument
                {
                    ID = congregationData.GenerateDocumentId(),
                    Title = StringResolver.GetString(-280926410) + congregationData.CongregationLanguageUI.Document + StringResolver.GetString(-280926402),
                    DisplayAfterDateAndTime = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, 21, 30, 0),
                    ExpiryDate = DateTime.Now.AddDays(30),
                    Order = 0
                };

                SelectedCongregationDocument = newDocument;

                congregationData.SaveDocument(SelectedCongregationDocument, false);
            }
        }

        #endregion NewObject

        #region DeleteObject

        public ICommand DeleteObject
        {
            get { return new RelayCommand(DeleteSelectedObject, CanDeleteObject); }
        }

        private bool CanDeleteObject()
        {
            // Deletion needs a selection of the current type plus the same status and edit-access
            // checks as creation.
            return
                IsObjectSelected &&
                congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                congregationData.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
        }

        private void DeleteSelectedObject()
        {
            // Deletes by ID through the shared data only after an explicit true result from the
            // confirmation dialog.
            if (new MessageDialog5(congregationData.ProgramUI.WarningPermanentlyDeleteData, congregationData.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog() == true)
            {
                // The selection properties are left as they are here.
                if (SelectedTypeIndex == 0)
                    congregationData.DeleteAnnouncement(SelectedCongregationAnnouncement.ID);
                else if (SelectedTypeIndex == 1)
                    congregationData.DeleteDocument(SelectedCongregationDocument.ID);
            }
        }

        #endregion DeleteObject

        #region AddAttachment

        public ICommand AddAttachment
        {
            get { return new RelayCommand(SelectAndUploadAttachment, CanAddAttachment); }
        }

        private bool CanAddAttachment()
        {
            // Also requires that no attachment exists and no attachment work is running, matching
            // the add-button visibility.
            return
                !AttachmentBusy &&
                IsObjectSelected &&
                congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                congregationData.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit &&
                !HasSelectedAttachment
                ;
        }

        /// <summary>
        /// Checks that sharing is enabled and connected, lets the user pick a file, enforces the
        /// size limit, uploads under a generated name, then copies the file to the cache and
        /// records the attachment on the item. Errors appear as dialogs, and the busy flag is reset
        /// in finally.
        /// </summary>
        private async void SelectAndUploadAttachment()
        {
            if (!congregationData.Congregation.CongregationSharingEnabled)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    new MessageDialog2(congregationData.ProgramUI.CongregationSharingNotEnabled)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                });

                return;
            }

            if (congregationData.SharingConnector1.SharingStatus != SharingStatusTypes.Connected)
            {
                Application.Current.Dispatcher.Invoke(ShowSharingDidNotConnect);
                return;
            }

            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = StringResolver.GetString(-280669145);

            if (openFileDialog.ShowDialog() != true)
                return;

            // The limit is 1024*1024*2 = 2,097,152 bytes; a file of exactly that size is accepted.
            if (new FileInfo(openFileDialog.FileName).Length > 1024 * 1024 * 2)
            {
                new MessageDialog(congregationData.ProgramUI.AttachmentTooLarge, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                return;
            }

            // Busy is set only after the early checks, so those returns need no reset.
            AttachmentBusy = true;

            try
            {
                try
                {
                    // The next ID is drawn from announcement and document attachment IDs together,
                    // so the two kinds share one ID sequence.
                    var nextAttachmentID = HelperMethods.GetNextID(congregationData.CongregationAnnouncements.Select(item => item.AttachmentID).Concat(congregationData.CongregationDocuments.Select(item => item.AttachmentID)));

                    var dataType = DataTypes.CongregationAnnouncement;
                    int selectedID;
                    CongregationAnnouncement uploadAnnouncement = null;
                    CongregationDocument uploadDocument = null;

                    // Any index other than 0 is handled as a document here.
                    if (SelectedTypeIndex == 0)
                    {
                        dataType = DataTypes.CongregationAnnouncement;
                        uploadAnnouncement = SelectedCongregationAnnouncement;
                        selectedID = uploadAnnouncement.ID;
                    }
                    else
                    {
                        dataType = DataTypes.CongregationDocument;
                        uploadDocument = SelectedCongregationDocument;
                        selectedID = uploadDocument.ID;
                    }

                    var sourceFilePath = openFileDialog.FileName;
                    var destinationFileName = BuildAttachmentFileName(selectedID, nextAttachmentID, sourceFilePath);

                    // Empty when the item ID or attachment ID is 0 or the file has no extension.
                    if (string.IsNullOrWhiteSpace(destinationFileName))
                    {
                        ClearAttachmentPreview();
                        new MessageDialog(congregationData.ProgramUI.AttachmentPreviewFilenameMissing, string.Empty)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();

                        return;
                    }

                    (var success, var returnedDownloadURL) = await congregationData.SharingConnector1.UploadFile(dataType, sourceFilePath, destinationFileName);

                    // The first result holds error text and is blank on success; a blank download
                    // URL also counts as failure.
                    if (!string.IsNullOrWhiteSpace(success) || string.IsNullOrWhiteSpace(returnedDownloadURL))
                    {
                        DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280669160) + success, null, StringResolver.GetString(-280669070), false);

                        var details = congregationData.ProgramUI.TechnicalDetails + Environment.NewLine + Environment.NewLine + success;
                        // If the error text names an HTTP or socket exception type, a "please try
                        // again" line is put before the technical details.
                        if (success?.Contains(typeof(HttpRequestException).FullName) == true || success?.Contains(typeof(SocketException).FullName) == true)
                            details = congregationData.ProgramUI.PleaseTryAgain + Environment.NewLine + Environment.NewLine + details;

                        new MessageWindow2(congregationData.ProgramUI.UploadFailedPleaseTryAgain, details)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();

                        return;
                    }

                    // Keeping a cache copy under the upload name lets the following preview load
                    // it without a download.
                    CopyToAttachmentsFolder(sourceFilePath, destinationFileName); // Copy the attachment to the local attachments folder, replacing if it exists

                    // Update the database after confirming success
                    if (dataType == DataTypes.CongregationAnnouncement)
                    {
                        // The item's attachment fields are set only after the upload has
                        // succeeded.
                        uploadAnnouncement.AttachmentID = nextAttachmentID;
                        uploadAnnouncement.AttachmentFileName = destinationFileName;
                        uploadAnnouncement.AttachmentDownloadURL = returnedDownloadURL;
                    }
                    else
                    {
                        uploadDocument.AttachmentID = nextAttachmentID;
                        uploadDocument.AttachmentFileName = destinationFileName;
                        uploadDocument.AttachmentDownloadURL = returnedDownloadURL;
                    }

                    RaiseSelectionPropertiesChanged();

                    // Not forced, so the fresh cache copy is shown.
                    await RefreshAttachmentPreview(false);
                }
                catch (Exception excep)
                {
                    // Unexpected exceptions are logged with their full text and shown in the same
                    // failure window as upload errors.
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280669160) + excep, excep, StringResolver.GetString(-280669070), false);

                    var exceptionText = excep.ToString();
                    var details = congregationData.ProgramUI.TechnicalDetails + Environment.NewLine + Environment.NewLine + exceptionText;
                    if (exceptionText.Contains(typeof(HttpRequestException).FullName) || exceptionText.Contains(typeof(SocketException).FullName))
                        details = congregationData.ProgramUI.PleaseTryAgain + Environment.NewLine + Environment.NewLine + details;

                    new MessageWindow2(congregationData.ProgramUI.UploadFailedPleaseTryAgain, details)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }
            }
            finally
            {
                // Runs on every path, including the returns inside the try.
                AttachmentBusy = false;
            }
        }

        private void ShowOpenFileFailed()
        {
            new TwoLineMessageWindow(StringResolver.GetString(-280669390), StringResolver.GetString(-280669333))
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        private void ShowSharingNotEnabled()
        {
            new MessageDialog2(congregationData.ProgramUI.CongregationSharingNotEnabled)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        private void ShowSharingDidNotConnect()
        {
            new MessageDialog(congregationData.ProgramUI.CongregationSharingDidNotConnect, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        private void CopyToAttachmentsFolder(string sourcePath, string destinationFileName)
        {
            try
            {
                // Missing source or blank name does nothing; any copy error is swallowed, leaving
                // the download URL as the preview source.
                if (!File.Exists(sourcePath) || string.IsNullOrWhiteSpace(destinationFileName))
                    return;

                if (!Directory.Exists(ProgramConstants.IB_ATTACHMENTS_FOLDER))
                    Directory.CreateDirectory(ProgramConstants.IB_ATTACHMENTS_FOLDER);

                File.Copy(sourcePath, Path.Combine(ProgramConstants.IB_ATTACHMENTS_FOLDER, destinationFileName), true);
            }
            catch (Exception) { }
        }

        #endregion AddAttachment

        #region RemoveAttachment

        public ICommand RemoveAttachment
        {
            get
            {
                // Confirms first, unlike the link-mode switch, which calls DeleteAttachmentAsync
                // after its own prompt.
                return new RelayCommand(async () => await DeleteAttachmentAsync(true), CanRemoveAttachment);
            }
        }

        private bool CanRemoveAttachment()
        {
            // Enabled only when an attachment exists, which for documents excludes link mode.
            return
                !AttachmentBusy &&
                congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                congregationData.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit &&
                HasSelectedAttachment
                ;
        }

        /// <summary>
        /// Deletes the file on the server only when both a download URL and a file name exist; a
        /// server failure shows an error and leaves the item unchanged. Otherwise it removes the
        /// cached copy and clears the name, URL and ID, so HasSelectedAttachment becomes false.
        /// </summary>
        private async Task DeleteAttachmentAsync(bool askConfirmation)
        {
            if (!HasSelectedAttachment)
                return;

            if (askConfirmation && !ConfirmPermanentDelete())
                return;

            AttachmentBusy = true;

            try
            {
                var attachmentFileName = string.Empty;

                // An index other than 0 or 1 clears nothing but still refreshes the bindings.
                if (SelectedTypeIndex == 0)
                {
                    attachmentFileName = GetFileNameOnly(SelectedCongregationAnnouncement.AttachmentFileName);

                    if (!string.IsNullOrWhiteSpace(SelectedCongregationAnnouncement.AttachmentDownloadURL) && !string.IsNullOrWhiteSpace(attachmentFileName))
                    {
                        var success = await congregationData.SharingConnector1.DeleteFile(DataTypes.CongregationAnnouncement, attachmentFileName);

                        if (!success)
                        {
                            new MessageDialog(congregationData.ProgramUI.Error, string.Empty)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            }.ShowDialog();

                            // Returning inside the try still resets busy in finally.
                            return;
                        }
                    }

                    // The cache is cleaned even when no server deletion was needed, as for an item
                    // without a URL.
                    DeleteCachedAttachment(attachmentFileName);

                    SelectedCongregationAnnouncement.AttachmentFileName = string.Empty;
                    SelectedCongregationAnnouncement.AttachmentDownloadURL = string.Empty;
                    SelectedCongregationAnnouncement.AttachmentID = 0;
                }
                else if (SelectedTypeIndex == 1)
                {
                    attachmentFileName = GetFileNameOnly(SelectedCongregationDocument.AttachmentFileName);

                    if (!string.IsNullOrWhiteSpace(SelectedCongregationDocument.AttachmentDownloadURL) && !string.IsNullOrWhiteSpace(attachmentFileName))
                    {
                        var success = await congregationData.SharingConnector1.DeleteFile(DataTypes.CongregationDocument, attachmentFileName);

                        if (!success)
                        {
                            new MessageDialog(congregationData.ProgramUI.Error, string.Empty)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            }.ShowDialog();

                            return;
                        }
                    }

                    DeleteCachedAttachment(attachmentFileName);

                    SelectedCongregationDocument.AttachmentFileName = string.Empty;
                    SelectedCongregationDocument.AttachmentDownloadURL = string.Empty;
                    SelectedCongregationDocument.AttachmentID = 0;
                }

                // Raised after the fields are cleared so the add and remove buttons switch over.
                RaiseSelectionPropertiesChanged();

                // Cleared directly instead of reloaded, since no attachment remains to show.
                ClearAttachmentPreview();
            }
            finally
            {
                AttachmentBusy = false;
            }
        }

        private void DeleteCachedAttachment(string attachmentFileName)
        {
            try
            {
                // A blank name would point the delete at the folder itself, so it returns; file
                // errors are swallowed.
                if (string.IsNullOrWhiteSpace(attachmentFileName))
                    return;

                var filePath = Path.Combine(ProgramConstants.IB_ATTACHMENTS_FOLDER, attachmentFileName);
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            catch (Exception) { }
        }

        #endregion RemoveAttachment

        #region Ordering

        #region OrderUp

        public ICommand OrderUp
        {
            get { return new RelayCommand(MoveObjectUp, CanMoveObject); }
        }

        private bool CanMoveObject()
        {
            // Same condition as deletion: a matching selection, a program that has not expired and
            // edit access.
            return IsObjectSelected &&
                congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                congregationData.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Swaps Order values with the neighbour above using list positions, not stored orders: a
        /// selection at index 2 gives the previous item Order 2 and the selection Order 1. Index 0
        /// or not found leaves everything unchanged.
        /// </summary>
        private void MoveObjectUp()
        {
            if (SelectedTypeIndex == 0)
            {
                var announceIndex = congregationData.CongregationAnnouncementsList.IndexOf(SelectedCongregationAnnouncement);
                if (announceIndex > 0)
                {
                    var previousAnnouncement = congregationData.CongregationAnnouncementsList[announceIndex - 1];
                    if (previousAnnouncement != null)
                        previousAnnouncement.Order = announceIndex;
                    SelectedCongregationAnnouncement.Order = announceIndex - 1;
                }
            }
            else if (SelectedTypeIndex == 1)
            {
                var documentIndex = congregationData.CongregationDocumentsList.IndexOf(SelectedCongregationDocument);

                if (documentIndex > 0)
                {
                    var previousDocument = congregationData.CongregationDocumentsList[documentIndex - 1];
                    if (previousDocument != null)
                        previousDocument.Order = documentIndex;
                    SelectedCongregationDocument.Order = documentIndex - 1;
                }
            }

            // Only the display order is refreshed; reordering the lists themselves is left to
            // congregationData.
            RaisePropertyChanged(StringResolver.GetString(-280669208));
        }

        #endregion OrderUp

        #region OrderDown

        public ICommand OrderDown
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (SelectedTypeIndex == 0)
                    {
                        var announceIndex = congregationData.CongregationAnnouncementsList.IndexOf(SelectedCongregationAnnouncement);
                        // The last item has index Count-1 and fails this test, so it does not move
                        // further down.
                        if (announceIndex < congregationData.CongregationAnnouncementsList.Count - 1)
                        {
                            var nextAnnouncement = congregationData.CongregationAnnouncementsList[announceIndex + 1];
                            if (nextAnnouncement != null)
                                nextAnnouncement.Order = announceIndex;
                            // Example: selection at index 1 of three gives the next item Order 1
                            // and the selection Order 2.
                            SelectedCongregationAnnouncement.Order = announceIndex + 1;
                        }
                    }
                    else if (SelectedTypeIndex == 1)
                    {
                        var documentIndex = congregationData.CongregationDocumentsList.IndexOf(SelectedCongregationDocument);
                        if (documentIndex < congregationData.CongregationDocumentsList.Count - 1)
                        {
                            var nextDocument = congregationData.CongregationDocumentsList[documentIndex + 1];
                            if (nextDocument != null)
                                nextDocument.Order = documentIndex;
                            SelectedCongregationDocument.Order = documentIndex + 1;
                        }
                    }

                    RaisePropertyChanged(StringResolver.GetString(-280669208));
                }, () =>
                {
                    // Same enablement as CanMoveObject, so neither command checks whether the item
                    // is already first or last.
                    return
                        IsObjectSelected &&
                        congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                        congregationData.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
                });
            }
        }

        #endregion OrderDown

        #endregion Ordering

        #endregion New/Delete/Move Objects
    }
}
