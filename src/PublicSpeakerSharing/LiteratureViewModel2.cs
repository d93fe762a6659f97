/*
 * Lets a WPF view filter, search and edit the congregation's literature requests and literature
 * items, reading and writing the lists held by the shared CongregationDataViewModel. Filter and
 * search setters for requests rebuild LiteratureRequestsFiltered at once through
 * RefreshLiteratureRequests, while LiteratureItemsFiltered has no backing field and is recomputed
 * on every get after a change notification. Selecting a request runs
 * RefreshSelectedLiteratureRequestEditors, which picks free-text or picker mode, fills
 * LiteratureItemsInCategory and selects an item index whose setter writes the item ID back into
 * the request. Commands add or delete requests and items after a confirmation or licence check.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// This view model backs the literature view. It reads and writes the lists held by
    /// CongregationDataViewModel. The command properties build a new RelayCommand on every get.
    /// </summary>
    public sealed class LiteratureViewModel2 : ObservableObject
    {
        /// <summary>
        /// Shared data context. All lists are read from it, and every add, update or delete goes
        /// through its methods.
        /// </summary>
        private readonly CongregationDataViewModel viewModel;
        private bool freeTextSelected;
        /// <summary>
        /// 0 shows every request; any other value n keeps only requests whose Status is n - 1.
        /// </summary>
        private int selectedLiteratureRequestsFilterIndex;
        /// <summary>
        /// 0 shows every item; any other value n keeps only items whose Category is n - 1.
        /// </summary>
        private int selectedLiteratureItemsFilterIndex;
        private LiteratureRequest selectedLiteratureRequest;
        /// <summary>
        /// Position in LiteratureItemsInCategory, not an item ID. It is -1 when the selected
        /// request's item is not in that list.
        /// </summary>
        private int selectedLiteratureRequestItemIndex;
        private LiteratureItem selectedLiteratureItem;
        private string searchTextLiteratureRequests = string.Empty;
        private string searchTextLiteratureItems = string.Empty;
        /// <summary>
        /// Items in the selected request's category, sorted by Title;
        /// SelectedLiteratureRequestItemIndex indexes into this list.
        /// </summary>
        private List<LiteratureItem> literatureItemsInCategory = new List<LiteratureItem>();
        /// <summary>
        /// Snapshot built by RefreshLiteratureRequests. It does not follow later changes to the
        /// shared list until the next refresh.
        /// </summary>
        private List<LiteratureRequest> literatureRequestsFiltered = new List<LiteratureRequest>();

        /// <summary>
        /// No list is built here, so LiteratureRequestsFiltered stays empty until
        /// RefreshLiteratureRequests is first called.
        /// </summary>
        public LiteratureViewModel2(CongregationDataViewModel programContext)
        {
            viewModel = programContext;
        }

        public bool FreeTextSelected
        {
            get { return freeTextSelected; }
            set
            {
                if (freeTextSelected != value)
                {
                    freeTextSelected = value;

                    // RefreshSelectedLiteratureRequestEditors also sets this property after the
                    // new request is stored, so a mode change made on selection edits the newly
                    // selected request. For example, selecting a request with free text while in
                    // picker mode sets that request's LiteratureItemID to 0.
                    if (value) // If user switched to Free Text
                    {
                        // Clear the Dropdown selection
                        if (SelectedLiteratureRequest != null)
                            SelectedLiteratureRequest.LiteratureItemID = 0; // 0 = None/FreeText
                    }
                    else
                    {
                        // If user switched back to Picker, clear text
                        if (SelectedLiteratureRequest != null)
                            SelectedLiteratureRequest.LiteratureItemFreeText = string.Empty;
                    }

                    RaisePropertyChanged(nameof(FreeTextSelected));
                }
            }
        }

        public int SelectedLiteratureRequestsFilterIndex
        {
            get { return selectedLiteratureRequestsFilterIndex; }
            set
            {
                if (selectedLiteratureRequestsFilterIndex != value)
                {
                    selectedLiteratureRequestsFilterIndex = value;
                    RaisePropertyChanged(nameof(SelectedLiteratureRequestsFilterIndex));
                    // Request filtering is eager: the list is rebuilt here rather than on the next
                    // get.
                    RefreshLiteratureRequests();
                }
            }
        }

        public int SelectedLiteratureItemsFilterIndex
        {
            get { return selectedLiteratureItemsFilterIndex; }
            set
            {
                if (selectedLiteratureItemsFilterIndex != value)
                {
                    selectedLiteratureItemsFilterIndex = value;
                    RaisePropertyChanged(nameof(SelectedLiteratureItemsFilterIndex));
                    // Raising this notification makes bindings call the getter again, which reruns
                    // the query with the new index.
                    RaisePropertyChanged(nameof(LiteratureItemsFiltered));
                }
            }
        }

        public string SearchTextLiteratureRequests
        {
            get { return searchTextLiteratureRequests; }
            set
            {
                if (searchTextLiteratureRequests != value)
                {
                    searchTextLiteratureRequests = value;
                    RaisePropertyChanged(nameof(SearchTextLiteratureRequests));
                    RefreshLiteratureRequests();
                }
            }
        }

        public string SearchTextLiteratureItems
        {
            get { return searchTextLiteratureItems; }
            set
            {
                if (searchTextLiteratureItems != value)
                {
                    searchTextLiteratureItems = value;
                    RaisePropertyChanged(nameof(SearchTextLiteratureItems));
                    RaisePropertyChanged(nameof(LiteratureItemsFiltered));
                }
            }
        }

        public List<LiteratureItem> LiteratureItemsInCategory
        {
            get { return literatureItemsInCategory; }
            set
            {
                // Reference comparison. PopulateLiteratureItemsInCategory always builds a new
                // list, so each call raises the notification.
                if (literatureItemsInCategory != value)
                {
                    literatureItemsInCategory = value;
                    RaisePropertyChanged(nameof(LiteratureItemsInCategory));
                }
            }
        }

        public List<LiteratureRequest> LiteratureRequestsFiltered
        {
            get { return literatureRequestsFiltered; }
            set
            {
                if (literatureRequestsFiltered != value)
                {
                    literatureRequestsFiltered = value;
                    RaisePropertyChanged(nameof(LiteratureRequestsFiltered));
                }
            }
        }

        public List<LiteratureItem> LiteratureItemsFiltered
        {
            get
            {
                // Blank search text skips matching. Results are ordered by Category, then
                // ItemNumber. For example, filter index 3 keeps only items with Category 2.
                if (SelectedLiteratureItemsFilterIndex == 0)
                    return viewModel.LiteratureItemsList.Where(a => string.IsNullOrWhiteSpace(SearchTextLiteratureItems) || LiteratureItemMatchesSearchCriteria(a)).OrderBy(a => a.Category).ThenBy(a => a.ItemNumber).ToList();

                return viewModel.LiteratureItemsList.Where(a => a.Category == SelectedLiteratureItemsFilterIndex - 1 && (string.IsNullOrWhiteSpace(SearchTextLiteratureItems) || LiteratureItemMatchesSearchCriteria(a))).OrderBy(a => a.Category).ThenBy(a => a.ItemNumber).ToList();
            }
        }

        public LiteratureRequest SelectedLiteratureRequest
        {
            get { return selectedLiteratureRequest; }
            set
            {
                if (selectedLiteratureRequest != value)
                {
                    // The field is set before the notifications and the editor refresh, so those
                    // steps see the new request.
                    selectedLiteratureRequest = value;

                    RaisePropertyChanged(nameof(SelectedLiteratureRequest));
                    RaisePropertyChanged(nameof(IsEditableLiteratureRequestSelected));

                    RefreshSelectedLiteratureRequestEditors();
                }
            }
        }

        public int SelectedLiteratureRequestItemIndex
        {
            get { return selectedLiteratureRequestItemIndex; }
            set
            {
                if (selectedLiteratureRequestItemIndex != value)
                {
                    selectedLiteratureRequestItemIndex = value;
                    RaisePropertyChanged(nameof(SelectedLiteratureRequestItemIndex));

                    // A negative index, such as -1 from FindIndex when nothing matches, leaves the
                    // stored ID untouched. An index past the end of the list writes 0.
                    if (SelectedLiteratureRequest != null && value >= 0)
                        SelectedLiteratureRequest.LiteratureItemID = LiteratureItemsInCategory.ElementAtOrDefault(value)?.ID ?? 0;
                }
            }
        }

        /// <summary>
        /// IDs 1 to 4 are the generated entries added by RefreshLiteratureRequests, so those rows
        /// never count as editable.
        /// </summary>
        public bool IsEditableLiteratureRequestSelected => SelectedLiteratureRequest != null && SelectedLiteratureRequest.ID > 4;

        public int SelectedLiteratureRequestCategory
        {
            get
            {
                // Every read rebuilds LiteratureItemsInCategory, so raising a change for this
                // property also refreshes the item list.
                PopulateLiteratureItemsInCategory(SelectedLiteratureRequest?.LiteratureItemCategory ?? 0);
                return SelectedLiteratureRequest?.LiteratureItemCategory ?? 0;
            }
            set
            {
                if (SelectedLiteratureRequest != null)
                {
                    // Only the category and the item list change here. LiteratureItemID and
                    // SelectedLiteratureRequestItemIndex keep their previous values.
                    if (value != SelectedLiteratureRequest.LiteratureItemCategory)
                    {
                        SelectedLiteratureRequest.LiteratureItemCategory = value;
                        PopulateLiteratureItemsInCategory(value);
                        RaisePropertyChanged(nameof(SelectedLiteratureRequestCategory));
                    }
                }
            }
        }
        public int SelectedLiteratureRequestStatus
        {
            get { return SelectedLiteratureRequest?.Status ?? 0; }
            set
            {
                if (SelectedLiteratureRequest != null)
                {
                    if (value != SelectedLiteratureRequest.Status)
                    {
                        SelectedLiteratureRequest.Status = value;
                        // Only statuses 3 and 4 reset ExpiryDate, to the current time plus the
                        // configured number of days. Any other status keeps the existing date.
                        if (SelectedLiteratureRequest.Status == 3 || SelectedLiteratureRequest.Status == 4)
                            SelectedLiteratureRequest.ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_LITERATURE_REQUEST_DELIVERED_CANCELLED);

                        RaisePropertyChanged(nameof(SelectedLiteratureRequestStatus));
                    }
                }
            }
        }

        public void RefreshLiteratureRequests()
        {
            var literatureRequests = new List<LiteratureRequest>();

            // Index 0 keeps every status. Otherwise the same n - 1 rule as the item filter
            // applies; for example, index 2 keeps Status 1. Rows are ordered newest Date first,
            // then by PersonID.
            if (SelectedLiteratureRequestsFilterIndex == 0)
                literatureRequests = viewModel.LiteratureRequestsList.Where(a => string.IsNullOrWhiteSpace(SearchTextLiteratureRequests) || LiteratureRequestMatchesSearchCriteria(a)).OrderByDescending(a => a.Date).ThenBy(a => a.PersonID).ToList();
            else
                literatureRequests = viewModel.LiteratureRequestsList.Where(a => a.Status == SelectedLiteratureRequestsFilterIndex - 1 && (string.IsNullOrWhiteSpace(SearchTextLiteratureRequests) || LiteratureRequestMatchesSearchCriteria(a))).OrderByDescending(a => a.Date).ThenBy(a => a.PersonID).ToList();

            // Four generated requests are built fresh on each refresh, from counts of persons not
            // marked Moved, and are never stored in LiteratureRequestsList. Each is added only if
            // its count is above zero, and it is appended after filtering and sorting, so it
            // ignores the status filter and search and always sits at the end. For example, three
            // persons with PrintedStudyWatchtower, one of them also Large, give ID 1 with Quantity
            // 2 and ID 2 with Quantity 1.
            if (viewModel.PersonsList.Where(a => !a.Moved).Count(a => a.PrintedStudyWatchtower && !a.PrintedStudyWatchtowerLarge) > 0)
            {
                var literatureRequest = new LiteratureRequest
                {
                    ID = 1,
                    Date = DateTime.Now,
                    Quantity = viewModel.PersonsList.Where(a => !a.Moved).Count(a => a.PrintedStudyWatchtower && !a.PrintedStudyWatchtowerLarge),
                    Language = viewModel.Congregation.LanguageCode,
                    LiteratureItemID = 100049,
                    LiteratureItemCategory = 6,
                    Status = 5
                };

                literatureRequests.Add(literatureRequest);
            }

            // The Large count ignores the plain flag, and the block above excludes Large persons,
            // so no person is counted in both entries.
            if (viewModel.PersonsList.Where(a => !a.Moved).Count(a => a.PrintedStudyWatchtowerLarge) > 0)
            {
                var literatureRequest = new LiteratureRequest
                {
                    ID = 2,
                    Date = DateTime.Now,
                    Quantity = viewModel.PersonsList.Where(a => !a.Moved).Count(a => a.PrintedStudyWatchtowerLarge),
                    Language = viewModel.Congregation.LanguageCode,
                    LiteratureItemID = 100051,
                    LiteratureItemCategory = 6,
                    Status = 5
                };

                literatureRequests.Add(literatureRequest);
            }

            // Same split for the PrintedMeetingWorkbook flags, producing IDs 3 and 4.
            if (viewModel.PersonsList.Where(a => !a.Moved).Count(a => a.PrintedMeetingWorkbook && !a.PrintedMeetingWorkbookLarge) > 0)
            {
                var literatureRequest = new LiteratureRequest
                {
                    ID = 3,
                    Date = DateTime.Now,
                    Quantity = viewModel.PersonsList.Where(a => !a.Moved).Count(a => a.PrintedMeetingWorkbook && !a.PrintedMeetingWorkbookLarge),
                    Language = viewModel.Congregation.LanguageCode,
                    LiteratureItemID = 100050,
                    LiteratureItemCategory = 6,
                    Status = 5
                };

                literatureRequests.Add(literatureRequest);
            }

            if (viewModel.PersonsList.Where(a => !a.Moved).Count(a => a.PrintedMeetingWorkbookLarge) > 0)
            {
                var literatureRequest = new LiteratureRequest
                {
                    ID = 4,
                    Date = DateTime.Now,
                    Quantity = viewModel.PersonsList.Where(a => !a.Moved).Count(a => a.PrintedMeetingWorkbookLarge),
                    Language = viewModel.Congregation.LanguageCode,
                    LiteratureItemID = 100052,
                    LiteratureItemCategory = 6,
                    Status = 5
                };

                literatureRequests.Add(literatureRequest);
            }

            // A new list reference every time, so the setter always raises the change.
            LiteratureRequestsFiltered = literatureRequests;
        }

        /// <summary>
        /// Sorted by Title, unlike LiteratureItemsFiltered. Item indexes therefore refer to this
        /// list only.
        /// </summary>
        private void PopulateLiteratureItemsInCategory(int category)
        {
            LiteratureItemsInCategory = viewModel.LiteratureItemsList.Where(a => a.Category == category).OrderBy(a => a.Title).ToList();
        }

        /// <summary>
        /// Brings every editor bound to the selected request into line with it; with a null request
        /// it clears free-text mode and selects index -1.
        /// </summary>
        private void RefreshSelectedLiteratureRequestEditors()
        {
            // A request with free text is shown in free text mode
            FreeTextSelected = !string.IsNullOrWhiteSpace(SelectedLiteratureRequest?.LiteratureItemFreeText);

            // Pre-select the request's item in the Dropdown
            PopulateLiteratureItemsInCategory(SelectedLiteratureRequest?.LiteratureItemCategory ?? 0);
            // FindIndex returns -1 when there is no request or no item matches. The setter then
            // leaves the request's ID alone.
            SelectedLiteratureRequestItemIndex = LiteratureItemsInCategory.FindIndex(a => a.ID == SelectedLiteratureRequest?.LiteratureItemID);

            // Raising this makes bindings read SelectedLiteratureRequestCategory, whose getter
            // repopulates the item list once more.
            RaisePropertyChanged(nameof(SelectedLiteratureRequestCategory));
            RaisePropertyChanged(nameof(SelectedLiteratureRequestStatus));
        }

        public LiteratureItem SelectedLiteratureItem
        {
            get { return selectedLiteratureItem; }
            set
            {
                if (selectedLiteratureItem != value)
                {
                    selectedLiteratureItem = value;
                    RaisePropertyChanged(nameof(SelectedLiteratureItem));
                    RaisePropertyChanged(nameof(CanEditLiteratureItem));
                }
            }
        }

        /// <summary>
        /// Inbuilt items can neither be edited nor deleted; DeleteLiteratureItem repeats this
        /// check.
        /// </summary>
        public bool CanEditLiteratureItem => SelectedLiteratureItem != null && !SelectedLiteratureItem.Inbuilt;

        private bool LiteratureRequestMatchesSearchCriteria(LiteratureRequest request)
        {
            // Only the first person found through MatchesPersonIDOrID is checked.
            var person = viewModel.PersonsList.FirstOrDefault(a => a.MatchesPersonIDOrID(request.PersonID));

            if (person != null)
            {
                // Both sides are upper-cased, so matching ignores case; for example, "smi" matches
                // "Smith".
                if (person.DisplayName.ToUpper().Contains(SearchTextLiteratureRequests.ToUpper()))
                    return true;
            }

            var literatureItem = viewModel.LiteratureItemsList.FirstOrDefault(a => a.ID == request.LiteratureItemID);

            if (literatureItem != null)
            {
                // The item number is matched as text, so the search "12" matches item number 112.
                if (literatureItem.Symbol.ToUpper().Contains(SearchTextLiteratureRequests.ToUpper()) || literatureItem.ItemNumber.ToString().Contains(SearchTextLiteratureRequests.ToUpper()) || literatureItem.Title.ToUpper().Contains(SearchTextLiteratureRequests.ToUpper()))
                    return true;
            }

            return false;
        }

        private bool LiteratureItemMatchesSearchCriteria(LiteratureItem a)
        {
            // Uses the same Symbol, item-number and Title matching as request search, applied
            // directly to the item.
            if (a.Symbol.ToUpper().Contains(SearchTextLiteratureItems.ToUpper()) || a.ItemNumber.ToString().Contains(SearchTextLiteratureItems.ToUpper()) || a.Title.ToUpper().Contains(SearchTextLiteratureItems.ToUpper()))
                return true;

            return false;
        }

        public ICommand NewLiteratureRequest
        {
            get
            {
                // A new RelayCommand is built on each get. The second delegate allows the command
                // only when the program status is not Expired and the user has Edit access to
                // literature.
                return new RelayCommand(() =>
                {
                    // With Individual status, once one request is stored, a dialog is shown
                    // instead of adding another.
                    if (viewModel.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Individual && viewModel.LiteratureRequestsList.Count >= 1)
                        new MessageDialog2(viewModel.ProgramUI.FeatureAvailableInCongregationSilverOrGold) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    else
                    {
                        // The new request is selected first so the editors reset to it. It is then
                        // stored and the list rebuilt so it appears.
                        SelectedLiteratureRequest = new LiteratureRequest { ID = viewModel.GetNextLiteratureRequestID(), Date = DateTime.Now, ExpiryDate = DateTime.Now.AddYears(1), Quantity = 1 };
                        viewModel.AddOrUpdateLiteratureRequest(SelectedLiteratureRequest, false);
                        RefreshLiteratureRequests();
                    }
                }, () => viewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && viewModel.UserAccess.LiteratureAccess == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit);
            }
        }

        public ICommand DeleteLiteratureRequest
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // GetValueOrDefault turns a null dialog result into false, so closing the
                    // dialog without answering deletes nothing.
                    if (new MessageDialog5(viewModel.ProgramUI.WarningPermanentlyDeleteData, viewModel.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        viewModel.DeleteLiteratureRequest(SelectedLiteratureRequest.ID);
                        // The selection is cleared before the refresh so the editors are not left
                        // showing a deleted request.
                        SelectedLiteratureRequest = null;
                        // The command's enable check requires an ID above 4, so generated rows
                        // never reach this delete.
                        RefreshLiteratureRequests();
                    }
                }, () => SelectedLiteratureRequest != null && SelectedLiteratureRequest.ID > 4 && viewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && viewModel.UserAccess.LiteratureAccess == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit);
            }
        }

        public ICommand NewLiteratureItem
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The new item gets only an ID from the shared context. It is selected, so
                    // CanEditLiteratureItem is re-evaluated, and then stored.
                    var literatureItem = new LiteratureItem { ID = viewModel.GetNextLiteratureItemID() };
                    SelectedLiteratureItem = literatureItem;
                    viewModel.AddOrUpdateLiteratureItem(literatureItem, false);
                    RaisePropertyChanged(nameof(LiteratureItemsFiltered));
                }, () => viewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && viewModel.UserAccess.LiteratureAccess == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit);
            }
        }

        public ICommand DeleteLiteratureItem
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same confirmation rule as request deletion: only an explicit true result
                    // deletes.
                    if (new MessageDialog5(viewModel.ProgramUI.WarningPermanentlyDeleteData, viewModel.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        // The enable check guarantees a non-null, non-Inbuilt selection at this
                        // point.
                        viewModel.DeleteLiteratureItem(SelectedLiteratureItem.ID);
                        SelectedLiteratureItem = null;
                        RaisePropertyChanged(nameof(LiteratureItemsFiltered));
                    }
                }, () => SelectedLiteratureItem != null && !SelectedLiteratureItem.Inbuilt && viewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && viewModel.UserAccess.LiteratureAccess == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit);
            }
        }
    }
}
