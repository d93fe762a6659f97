/*
 * Backs an editor for two kinds of board items, announcements and documents, stored in a shared
 * data object. SelectedTypeIndex picks the kind: changing it clears both selections and resets the
 * link flag. The Selected... facade properties read and write whichever item is selected, checking
 * the announcement first. None of them stores its own value, so RefreshView raises change
 * notifications for all of them after any selection change. Every command that edits data also
 * requires the program status not to be Expired and edit access to the information board; the
 * commands work on the shared lists through the data object.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// Bound view model; its setters and commands edit the selected item in place, so edits reach
    /// the shared lists by reference.
    /// </summary>
    internal class InformationBoardViewModel : ObservableObject
    {
        /// <summary>
        /// Supplies the announcement and document lists, UI strings, registration status and user
        /// access that every command reads.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// 0 selects announcements and 1 selects documents; any other value makes both type flags
        /// false.
        /// </summary>
        private int _selectedTypeIndex;

        /// <summary>
        /// The facade properties test this before the document field, so if both are set the
        /// announcement's values are shown and edited.
        /// </summary>
        private CongregationAnnouncement? _selectedCongregationAnnouncement;
        private CongregationDocument? _selectedCongregationDocument;

        /// <summary>
        /// True when the selected document uses a link instead of a file attachment; setting it
        /// clears the other option on that document.
        /// </summary>
        private bool _linkSelected;

        public InformationBoardViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        public int SelectedTypeIndex
        {
            get => _selectedTypeIndex;

            set
            {
                if (_selectedTypeIndex != value)
                {
                    _selectedTypeIndex = value;
                    RaisePropertyChanged(nameof(SelectedTypeIndex));

                    // Clearing comes first so SetLinkSelected sees no document and resets
                    // LinkSelected to false before RefreshView notifies the view.
                    ClearSelected();
                    SetLinkSelected();
                    RefreshView();
                }
            }
        }

        public bool IsAnnouncementTypeSelected => SelectedTypeIndex == 0;
        public bool IsDocumentTypeSelected => SelectedTypeIndex == 1;

        /// <summary>
        /// Upper bound for the expiry picker, 90 days ahead for announcements and 365 for
        /// documents; it is computed on each read, so RefreshView re-raises it when the type
        /// changes.
        /// </summary>
        public DateTime MaximumExpiryDate => IsAnnouncementTypeSelected ? DateTime.Now.AddDays(90) : DateTime.Now.AddDays(365);

        /// <summary>
        /// Lower bound for the display-after picker: this moment one day ago.
        /// </summary>
        public DateTime MinimumDisplayAfterDate => DateTime.Now.AddDays(-1);

        /// <summary>
        /// Each setter raises its own change and refresh, so the view is updated twice here.
        /// </summary>
        private void ClearSelected()
        {
            SelectedCongregationAnnouncement = null;
            SelectedCongregationDocument = null;
        }

        public CongregationAnnouncement? SelectedCongregationAnnouncement
        {
            get => _selectedCongregationAnnouncement;

            set
            {
                if (_selectedCongregationAnnouncement != value)
                {
                    _selectedCongregationAnnouncement = value;
                    RaisePropertyChanged(nameof(SelectedCongregationAnnouncement));

                    // Unlike the document setter this does not call SetLinkSelected, because the
                    // link flag only looks at the document.
                    RefreshView();
                }
            }
        }

        public CongregationDocument? SelectedCongregationDocument
        {
            get => _selectedCongregationDocument;

            set
            {
                if (_selectedCongregationDocument != value)
                {
                    _selectedCongregationDocument = value;
                    RaisePropertyChanged(nameof(SelectedCongregationDocument));

                    // Runs before RefreshView so LinkSelected already matches the new document:
                    // true only when its Link is not blank.
                    SetLinkSelected();
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Turning this on clears the document's attachment path and download URL; turning it off
        /// clears its Link. The values are cleared at once, not only when saving.
        /// </summary>
        public bool LinkSelected
        {
            get => _linkSelected;

            set
            {
                if (_linkSelected != value)
                {
                    _linkSelected = value;

                    if (value)
                    {
                        if (SelectedCongregationDocument is not null)
                            SelectedCongregationDocument.AttachmentLocalPath = SelectedCongregationDocument.AttachmentDownloadURL = "";
                        RaisePropertyChanged(nameof(SelectedAttachmentName));
                    }
                    else
                    {
                        if (SelectedCongregationDocument is not null)
                            SelectedCongregationDocument.Link = "";
                        RaisePropertyChanged(nameof(SelectedLink));
                    }

                    RaisePropertyChanged(nameof(LinkSelected));
                }
            }
        }

        /// <summary>
        /// Requires both the matching type and a selected item, so an item of the other kind left
        /// selected does not count.
        /// </summary>
        public bool IsAnnouncementSelected => SelectedTypeIndex == 0 && SelectedCongregationAnnouncement is not null;
        public bool IsDocumentSelected => SelectedTypeIndex == 1 && SelectedCongregationDocument is not null;

        /// <summary>
        /// Gate shared by the delete, attachment and ordering commands.
        /// </summary>
        public bool IsObjectSelected => IsAnnouncementSelected || IsDocumentSelected;

        /// <summary>
        /// Announcement ID first, then document ID, then 0 when nothing is selected.
        /// </summary>
        public int SelectedID => SelectedCongregationAnnouncement is not null ? SelectedCongregationAnnouncement.ID : SelectedCongregationDocument is not null ? SelectedCongregationDocument.ID : 0;

        /// <summary>
        /// The setter raises no change notification; the view keeps the value it typed.
        /// </summary>
        public string SelectedTitle
        {
            get => SelectedCongregationAnnouncement is not null ? SelectedCongregationAnnouncement.Title : SelectedCongregationDocument is not null ? SelectedCongregationDocument.Title : "";

            set
            {
                if (SelectedCongregationAnnouncement is not null && SelectedCongregationAnnouncement.Title != value)
                    SelectedCongregationAnnouncement.Title = value;

                else if (SelectedCongregationDocument is not null && SelectedCongregationDocument.Title != value)
                    SelectedCongregationDocument.Title = value;
            }
        }

        public DateTime? SelectedDisplayAfterDate
        {
            // Display-after date and time come from the same DisplayAfterDate value; this property
            // supplies the date part.
            get => SelectedCongregationAnnouncement is not null ? SelectedCongregationAnnouncement.DisplayAfterDate : SelectedCongregationDocument is not null ? SelectedCongregationDocument.DisplayAfterDate : null;

            set
            {
                if (SelectedCongregationAnnouncement is not null && SelectedCongregationAnnouncement.DisplayAfterDate != value)
                    SelectedCongregationAnnouncement.DisplayAfterDate = value;

                else if (SelectedCongregationDocument is not null && SelectedCongregationDocument.DisplayAfterDate != value)
                    SelectedCongregationDocument.DisplayAfterDate = value;

                RaisePropertyChanged(nameof(SelectedDisplayAfterDate));
            }
        }

        /// <summary>
        /// Reads the same value as SelectedDisplayAfterDate; the setter keeps the stored day and
        /// replaces only the hour and minute.
        /// </summary>
        public DateTime? SelectedDisplayAfterTime
        {
            get => SelectedCongregationAnnouncement is not null ? SelectedCongregationAnnouncement.DisplayAfterDate : SelectedCongregationDocument is not null ? SelectedCongregationDocument.DisplayAfterDate : null;

            set
            {
                // A cleared time picker leaves the stored value unchanged.
                if (value is null)
                    return;

                // Seconds are dropped: choosing 08:05:40 stores 08:05:00.
                TimeSpan timeSpan = new(value.Value.Hour, value.Value.Minute, 0);

                if (SelectedCongregationAnnouncement is not null)
                {
                    // With no stored date, today is used; a stored value at 21:30 on some day, set
                    // to 08:05, becomes 08:05 on that same day.
                    DateTime date = SelectedCongregationAnnouncement.DisplayAfterDate == null ? DateTime.Now.Date : SelectedCongregationAnnouncement.DisplayAfterDate.GetValueOrDefault().Date;
                    SelectedCongregationAnnouncement.DisplayAfterDate = date + timeSpan;
                }
                else if (SelectedCongregationDocument is not null)
                {
                    DateTime date = SelectedCongregationDocument.DisplayAfterDate == null ? DateTime.Now.Date : SelectedCongregationDocument.DisplayAfterDate.GetValueOrDefault().Date;
                    SelectedCongregationDocument.DisplayAfterDate = date + timeSpan;
                }

                RaisePropertyChanged(nameof(SelectedDisplayAfterTime));
            }
        }

        public DateTime SelectedExpiryDate
        {
            // If nothing is selected or the expiry is null, this yields default(DateTime), the
            // minimum date value, not null.
            get => (SelectedCongregationAnnouncement is not null ? SelectedCongregationAnnouncement.ExpiryDate : SelectedCongregationDocument is not null ? SelectedCongregationDocument.ExpiryDate : default) ?? default;

            set
            {
                if (SelectedCongregationAnnouncement is not null && SelectedCongregationAnnouncement.ExpiryDate != value)
                    SelectedCongregationAnnouncement.ExpiryDate = value;

                else if (SelectedCongregationDocument is not null && SelectedCongregationDocument.ExpiryDate != value)
                    SelectedCongregationDocument.ExpiryDate = value;

                RaisePropertyChanged(nameof(SelectedExpiryDate));
            }
        }

        /// <summary>
        /// An announcement with a blank file name falls through to the document, and then to the
        /// localized "None" text.
        /// </summary>
        public string SelectedAttachmentName => SelectedCongregationAnnouncement is not null && !string.IsNullOrWhiteSpace(SelectedCongregationAnnouncement.LocalFileName) ? SelectedCongregationAnnouncement.LocalFileName : 
                                                SelectedCongregationDocument is not null && !string.IsNullOrWhiteSpace(SelectedCongregationDocument.LocalFileName) ? SelectedCongregationDocument.LocalFileName : _nwsDataObject.ProgramUI.None;

        public string SelectedLink
        {
            // Like SelectedTitle, the setter writes through without raising a change notification.
            get => SelectedCongregationAnnouncement is not null ? SelectedCongregationAnnouncement.Link : SelectedCongregationDocument is not null ? SelectedCongregationDocument.Link : "";

            set
            {
                if (SelectedCongregationAnnouncement is not null && SelectedCongregationAnnouncement.Link != value)
                    SelectedCongregationAnnouncement.Link = value;

                else if (SelectedCongregationDocument is not null && SelectedCongregationDocument.Link != value)
                    SelectedCongregationDocument.Link = value;
            }
        }

        /// <summary>
        /// Order is zero-based and shown one-based: Order 0 displays as "1"; empty when nothing is
        /// selected.
        /// </summary>
        public string SelectedDisplayOrder => SelectedCongregationAnnouncement is not null ? (SelectedCongregationAnnouncement.Order + 1).ToString() :
                                              SelectedCongregationDocument is not null ? (SelectedCongregationDocument.Order + 1).ToString() : "";

        /// <summary>
        /// Only documents can be in link mode; with no document selected this sets the flag to
        /// false.
        /// </summary>
        private void SetLinkSelected()
        {
            LinkSelected = SelectedCongregationDocument is not null && !string.IsNullOrWhiteSpace(SelectedCongregationDocument.Link);
        }

        /// <summary>
        /// All these properties compute their values from the selection, so each must be re-raised
        /// for bindings to re-read it.
        /// </summary>
        private void RefreshView()
        {
            RaisePropertyChanged(nameof(IsAnnouncementTypeSelected));
            RaisePropertyChanged(nameof(IsDocumentTypeSelected));
            RaisePropertyChanged(nameof(IsAnnouncementSelected));
            RaisePropertyChanged(nameof(IsDocumentSelected));
            RaisePropertyChanged(nameof(IsObjectSelected));
            RaisePropertyChanged(nameof(SelectedID));
            RaisePropertyChanged(nameof(SelectedTitle));
            RaisePropertyChanged(nameof(SelectedDisplayAfterDate));
            RaisePropertyChanged(nameof(SelectedDisplayAfterTime));
            RaisePropertyChanged(nameof(SelectedExpiryDate));
            RaisePropertyChanged(nameof(SelectedAttachmentName));
            RaisePropertyChanged(nameof(SelectedLink));
            RaisePropertyChanged(nameof(SelectedDisplayOrder));
            RaisePropertyChanged(nameof(MaximumExpiryDate));
        }

        #region Commands

        /// <summary>
        /// Each read of the property creates a new RelayCommand around the same handler and guard.
        /// </summary>
        public ICommand NewObject => new RelayCommand(NewObjectExecute, CanNewObjectExecute);

        private bool CanNewObjectExecute()
        {
            // Besides status and access, a new item also needs the congregation to have a
            // non-empty ID.
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.Congregation.ID != "" &&
                   _nwsDataObject.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// The new item goes first in the list: every existing item's Order is raised by one and
        /// the new one gets Order 0.
        /// </summary>
        public void NewObjectExecute()
        {
            if (IsAnnouncementTypeSelected)
            {
                foreach (CongregationAnnouncement selectedCongregationAnnouncement in _nwsDataObject.CongregationAnnouncementsList)
                    selectedCongregationAnnouncement.Order++;

                // Assigning through the property refreshes the view before the item is added to
                // the shared data.
                SelectedCongregationAnnouncement = new()
                {
                    ID = _nwsDataObject.CongregationAnnouncementsNextID(),
                    Title = "<" + _nwsDataObject.CongregationLanguageUI.Announcement + ">",
                    DisplayAfterDate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, 21, 30, 0),
                    ExpiryDate = DateTime.Now.AddDays(30),
                    Order = 0
                };

                _nwsDataObject.AddUpdateCongregationAnnouncement(SelectedCongregationAnnouncement, false);
            }

            else if (IsDocumentTypeSelected)
            {
                foreach (CongregationDocument selectedCongregationDocument in _nwsDataObject.CongregationDocumentsList)
                    selectedCongregationDocument.Order++;

                // Same defaults as a new announcement, titled with the localized document word in
                // angle brackets.
                SelectedCongregationDocument = new()
                {
                    ID = _nwsDataObject.CongregationDocumentsNextID(),
                    Title = "<" + _nwsDataObject.CongregationLanguageUI.Document + ">",
                    DisplayAfterDate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, 21, 30, 0),
                    ExpiryDate = DateTime.Now.AddDays(30),
                    Order = 0
                };

                _nwsDataObject.AddUpdateCongregationDocument(SelectedCongregationDocument, false);
            }
        }


        public ICommand DeleteObject => new RelayCommand(DeleteObjectExecute, CanDeleteObjectExecute);

        private bool CanDeleteObjectExecute()
        {
            // The null-forgiving accesses in the handler rely on IsObjectSelected, which requires
            // a selected item of the current type.
            return IsObjectSelected && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
        }

        private void DeleteObjectExecute()
        {
            // Nothing is deleted unless the confirmation dialog returns true; cancel or close
            // returns false or null.
            CustomWarningSmallView customWarningSmallView = new(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this };

            if (customWarningSmallView.ShowDialog() == true)
            {
                if (SelectedTypeIndex == 0)
                    _nwsDataObject.DeleteCongregationAnnouncement(SelectedCongregationAnnouncement!.ID);

                else if (SelectedTypeIndex == 1)
                    _nwsDataObject.DeleteCongregationDocument(SelectedCongregationDocument!.ID);
            }
        }


        public ICommand AddAttachment => new RelayCommand(AddAttachmentExecute, CanAddAttachmentExecute);

        private bool CanAddAttachmentExecute()
        {
            // Adding is offered only while the selected item has no local attachment path.
            return IsObjectSelected && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit &&
                  (IsAnnouncementSelected && string.IsNullOrWhiteSpace(SelectedCongregationAnnouncement!.AttachmentLocalPath) ||
                   IsDocumentSelected && string.IsNullOrWhiteSpace(SelectedCongregationDocument!.AttachmentLocalPath));
        }

        private void AddAttachmentExecute()
        {
            // With congregation sharing disabled, only an information message is shown; the return
            // inside the lambda exits only the lambda.
            if (_nwsDataObject.Congregation.CongregationSharingEnabled == false)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageInformationSmallView customMessageInformationSmallView = new(_nwsDataObject.ProgramUI.CongregationSharingNotEnabled) { Owner = Application.Current.MainWindow, DataContext = this };
                    customMessageInformationSmallView.ShowDialog();
                    return;
                });
            }

            else
            {
                // The filter limits the picker to PDF, JPEG and PNG files by extension.
                Microsoft.Win32.OpenFileDialog dialog = new() { Filter = "Supported Types (.pdf, .jpg, .png)|*.pdf;*.jpg;*.png" };

                if (dialog.ShowDialog() == true)
                {
                    // 2097152 bytes is 2 × 1024 × 1024, so files over 2 MiB are rejected with an
                    // error dialog.
                    if (new System.IO.FileInfo(dialog.FileName).Length > 2097152)
                    {
                        CustomErrorSmallView customErrorSmallView = new(_nwsDataObject.ProgramUI.AttachmentTooLarge, "") { Owner = Application.Current.MainWindow, DataContext = this };
                        customErrorSmallView.ShowDialog();
                        return;
                    }
                    else
                    {
                        if (SelectedTypeIndex == 0)
                        {
                            // Random.Next has an exclusive upper bound, so the attachment ID falls
                            // in 1000 to 9998.
                            SelectedCongregationAnnouncement!.AttachmentID = NWSDataObject.Random.Next(1000, 9999);
                            SelectedCongregationAnnouncement.AttachmentLocalPath = dialog.FileName;
                        }
                        else if (SelectedTypeIndex == 1)
                        {
                            SelectedCongregationDocument!.AttachmentID = NWSDataObject.Random.Next(1000, 9999);
                            SelectedCongregationDocument.AttachmentLocalPath = dialog.FileName;
                        }

                        // The attachment fields are not covered by the facade properties' setters,
                        // so the refresh is raised here.
                        RefreshView();
                    }
                }
            }
        }


        public ICommand RemoveAttachment => new RelayCommand(RemoveAttachmentExecute, CanRemoveAttachmentExecute);

        private bool CanRemoveAttachmentExecute()
        {
            // The opposite of the add guard: offered only when a local attachment path exists; the
            // type checks cover selection.
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit &&
                  (IsAnnouncementSelected && !string.IsNullOrWhiteSpace(SelectedCongregationAnnouncement!.AttachmentLocalPath) ||
                   IsDocumentSelected && !string.IsNullOrWhiteSpace(SelectedCongregationDocument!.AttachmentLocalPath));
        }

        private void RemoveAttachmentExecute()
        {
            // Path, download URL and attachment ID are reset together; ID 0 marks no attachment,
            // matching the empty path.
            if (SelectedTypeIndex == 0)
            {
                SelectedCongregationAnnouncement!.AttachmentLocalPath = SelectedCongregationAnnouncement.AttachmentDownloadURL = "";
                SelectedCongregationAnnouncement.AttachmentID = 0;
            }

            else if (SelectedTypeIndex == 1)
            {
                SelectedCongregationDocument!.AttachmentLocalPath = SelectedCongregationDocument.AttachmentDownloadURL = "";
                SelectedCongregationDocument.AttachmentID = 0;
            }

            RefreshView();
        }


        public ICommand OrderUp => new RelayCommand(OrderUpExecute, CanOrderUpExecute);

        private bool CanOrderUpExecute()
        {
            return IsObjectSelected && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Swaps Order values with the previous list entry, using list positions: selected at index
        /// 3 gets Order 2 and the item at index 2 gets Order 3. The list itself is not reordered
        /// here, and the result matches Order only when the list is sorted by it.
        /// </summary>
        private void OrderUpExecute()
        {
            if (SelectedTypeIndex == 0)
            {
                int currentIndex = _nwsDataObject.CongregationAnnouncementsList.IndexOf(SelectedCongregationAnnouncement!);
                // The first entry, or one not found (IndexOf gives -1), is left unchanged.
                if (currentIndex > 0)
                {
                    CongregationAnnouncement? eventInfo = _nwsDataObject.CongregationAnnouncementsList[currentIndex - 1];

                    if (eventInfo != null)
                        eventInfo.Order = currentIndex;

                    SelectedCongregationAnnouncement!.Order = currentIndex - 1;
                }
            }

            else if (SelectedTypeIndex == 1)
            {
                int currentIndex = _nwsDataObject.CongregationDocumentsList.IndexOf(SelectedCongregationDocument!);
                if (currentIndex > 0)
                {
                    CongregationDocument? eventInfo = _nwsDataObject.CongregationDocumentsList[currentIndex - 1];

                    if (eventInfo != null)
                        eventInfo.Order = currentIndex;

                    SelectedCongregationDocument!.Order = currentIndex - 1;
                }
            }

            // Only the selected item's shown order is refreshed; the neighbour's new Order is not
            // announced here.
            RaisePropertyChanged(nameof(SelectedDisplayOrder));
        }


        public ICommand OrderDown => new RelayCommand(OrderDownExecute, CanOrderDownExecute);

        private bool CanOrderDownExecute()
        {
            return IsObjectSelected && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Mirror of OrderUp toward the end: with four entries and the selected one at index 1, the
        /// next entry gets Order 1 and the selected one Order 2; the last entry is left unchanged.
        /// </summary>
        private void OrderDownExecute()
        {
            if (SelectedTypeIndex == 0)
            {
                int currentIndex = _nwsDataObject.CongregationAnnouncementsList.IndexOf(SelectedCongregationAnnouncement!);
                if (currentIndex < _nwsDataObject.CongregationAnnouncementsList.Count - 1)
                {
                    CongregationAnnouncement? eventInfo = _nwsDataObject.CongregationAnnouncementsList[currentIndex + 1];

                    if (eventInfo != null)
                        eventInfo.Order = currentIndex;

                    SelectedCongregationAnnouncement!.Order = currentIndex + 1;
                }
            }

            else if (SelectedTypeIndex == 1)
            {
                int currentIndex = _nwsDataObject.CongregationDocumentsList.IndexOf(SelectedCongregationDocument!);
                if (currentIndex < _nwsDataObject.CongregationDocumentsList.Count - 1)
                {
                    CongregationDocument? eventInfo = _nwsDataObject.CongregationDocumentsList[currentIndex + 1];

                    if (eventInfo != null)
                        eventInfo.Order = currentIndex;

                    SelectedCongregationDocument!.Order = currentIndex + 1;
                }
            }

            RaisePropertyChanged(nameof(SelectedDisplayOrder));
        }

        #endregion
    }
}
