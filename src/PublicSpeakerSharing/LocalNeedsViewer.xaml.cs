/*
 * Backs a local-needs view: a drop-down panel that gives focus to its selection combo box when a
 * drop-down closes, and a view model that turns the context's midweek schedules into a flat list
 * of local-needs part records. RefreshDisplayLocalNeeds rebuilds that list from the schedules and
 * the local needs list. The add and delete commands change the context's needs and schedules, and
 * AssignLocalNeedsToSchedule hands needs that no record refers to yet to future slots. Each record
 * carries the need ID, the schedule ID and the slot kind, which is how the assign step finds the
 * schedule it changes.
 */
namespace PublicSpeakerSharing {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.ObjectModel;

    using MicroMvvm;
    using System.Windows.Input;
    using NWS_Desktop.Models;
    using NWS_Desktop.Helpers;
    using NWS_Desktop.UI_Objects.Enums;
    using System.Linq;
 
    /// <summary>
    /// Interaction logic for LocalNeedsViewer.xaml
    /// </summary>
    public partial class DropDownPanel : UserControl {
        public DropDownPanel() {
            InitializeComponent();
        }

        /// <summary>
        /// Once the drop-down closes, focus moves to SelectionComboBox.
        /// </summary>
        private void SundaySpeakerCombo_DropDownClosed(object sender, EventArgs e) {
            SelectionComboBox.Focus();
        }
    }

    public class LocalNeedsViewModel2 : ObservableObject {
        /// <summary>
        /// Shared context holding schedules, local needs, user access and program status; the
        /// commands and lists here read and write it.
        /// </summary>
        private readonly CongregationDataViewModel _overseerContext;

        public LocalNeedsViewModel2(CongregationDataViewModel overseerContext) {
            _overseerContext = overseerContext;
        }

        /// <summary>
        /// Rebuilt in place by RefreshDisplayLocalNeeds; the setter raises a change only when a
        /// different collection is assigned.
        /// </summary>
        private ObservableCollection<PartRecord> displayLocalNeedList = new ObservableCollection<PartRecord>();
        public ObservableCollection<PartRecord> DisplayLocalNeedList {
            get => displayLocalNeedList;
            set {
                if (displayLocalNeedList != value) {
                    displayLocalNeedList = value;
                    RaisePropertyChanged(nameof(DisplayLocalNeedList));
                }
            }
        }

        private LocalNeed selectedLocalNeed;
        /// <summary>
        /// Setting it also raises IsLocalNeedSelected, since that value is derived from this one.
        /// </summary>
        public LocalNeed SelectedLocalNeed {
            get => selectedLocalNeed;
            set {
                if (selectedLocalNeed != value) {
                    selectedLocalNeed = value;
                    RaisePropertyChanged(nameof(SelectedLocalNeed));
                    RaisePropertyChanged(nameof(IsLocalNeedSelected));
                }
            }
        }

        public bool IsLocalNeedSelected {
            get => SelectedLocalNeed != null;
        }

        /// <summary>
        /// A new RelayCommand is built on each read of the property. Executing it creates a need
        /// with a fresh ID and an empty title, makes it the selection and saves it through the
        /// context.
        /// </summary>
        public ICommand AddLocalNeed {
            get => new RelayCommand(() => {

                SelectedLocalNeed = new LocalNeed() {
                    ID = _overseerContext.GenerateUniqueLocalNeedId(),
                    Title = string.Empty
                };

                _overseerContext.SaveLocalNeed(SelectedLocalNeed, false);
            }, () => {
                // Adding is blocked while the program has expired and needs edit rights; a
                // null UserAccess disables the command.
                return _overseerContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired &&
                _overseerContext.UserAccess != null &&
                _overseerContext.UserAccess.ScheduleLocalNeedsAccess == ViewAccessTypes.Edit;
            });
        }

        public ICommand DeleteLocalNeed {
            get => new RelayCommand(DeleteLocalNeedAction, DeleteLocalNeedCondition);
        }

        /// <summary>
        /// Same checks as adding, plus a selection must exist, since the delete action reads
        /// SelectedLocalNeed.ID.
        /// </summary>
        private bool DeleteLocalNeedCondition() {
            return SelectedLocalNeed != null &&
                _overseerContext.UserAccess != null &&
                _overseerContext.UserAccess.ScheduleLocalNeedsAccess == ViewAccessTypes.Edit &&
                _overseerContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired;
        }

        /// <summary>
        /// Unlinks the selected need from the schedules, removes it from the context, then rebuilds
        /// the display list so the unlinked slots show no title.
        /// </summary>
        private void DeleteLocalNeedAction() {

            CLMSchedule clmSchedule;

            // For each of the three Living slots, the first schedule holding the selected ID in
            // that slot has it reset to 0.
            clmSchedule = _overseerContext.CLMSchedulesList.FirstOrDefault(a => SelectedLocalNeed.ID == a.Living1LocalNeedsID);
            if (clmSchedule != null) {
                clmSchedule.Living1LocalNeedsID = 0;
            }
            
            clmSchedule = _overseerContext.CLMSchedulesList.FirstOrDefault(a => SelectedLocalNeed.ID == a.Living2LocalNeedsID);
            if (clmSchedule != null) {
                clmSchedule.Living2LocalNeedsID = 0;
            }

            clmSchedule = _overseerContext.CLMSchedulesList.FirstOrDefault(a => SelectedLocalNeed.ID == a.Living3LocalNeedsID);
            if (clmSchedule != null) {
                clmSchedule.Living3LocalNeedsID = 0;
            }

            _overseerContext.DeleteLocalNeed(SelectedLocalNeed.ID);

            RaiseIsLocalNeedSelected();

            RefreshDisplayLocalNeeds();
        }

        /// <summary>
        /// Gives needs that no part record refers to yet to future midweek slots, in date order,
        /// and runs only for a congregation whose Sample flag is set.
        /// </summary>
        internal void AssignLocalNeedsToSchedule() {

            if (!_overseerContext.Congregation.Sample) {
                return;
            }

            // Refreshing first makes the record list, and so the set of referenced IDs below,
            // match the current schedules.
            RefreshDisplayLocalNeeds();

            // Get all the un-assigned needs and add the relevant assignments.

            var unassignedNeeds = _overseerContext.LocalNeedsList.Where(a => {

                var id = a.ID;
                var displayNeed = DisplayLocalNeedList.Any(c => c.GetOrder() == id);

                return displayNeed == false;

            }).ToList();

            var needIndex = 0;

            // Candidate slots are records dated now or later, outside language groups and passing
            // IsFirst, ordered by date and then by slot kind.
            var dueNeeds = DisplayLocalNeedList.Where(a => {

                return a.Date >= DateTime.Now && !a.IsLanguageGroup && a.IsFirst();

            }).OrderBy(a => a.Date).ThenBy(a => a.GetKind());

            // Example: with needs A and B unassigned and due slots week 1 Living1, week 1 Living2
            // and week 2 Living1, A and B fill week 1 and the loop stops at week 2. If week 1 were
            // a convention week, A would go to week 2 Living1 and B to the next due slot.
            foreach (var dn in dueNeeds) {

                if (needIndex >= unassignedNeeds.Count) {
                    break;
                }

                // The record's note holds the schedule ID set in RefreshDisplayLocalNeeds; First
                // expects that schedule to still be in the list.
                var clmSchedule = _overseerContext.CLMSchedulesList.First(a => a.ID == dn.GetNote());

                var overseerSchedule = _overseerContext.FindEventForWeek(clmSchedule.Date, clmSchedule.LanguageGroupID);

                if (clmSchedule.NoMeeting == true) {
                    continue;
                }

                // A week with no event found is not skipped, because the null-conditional
                // comparisons come out false; only no-meeting, assembly and convention weeks are.
                if (overseerSchedule?.Type == EventTypes.NoMeeting) {
                    continue;
                }

                if (overseerSchedule?.Type == EventTypes.Assembly) {
                    continue;
                }

                if (overseerSchedule?.Type == EventTypes.Convention) {
                    continue;
                }

                // needIndex advances only when a slot is filled, so skipped weeks use up no need.
                switch (dn.GetKind()) {
                    case PartTypes.Living1:
                        clmSchedule.Living1LocalNeedsID = unassignedNeeds[needIndex++].ID;
                        break;
                    case PartTypes.Living2:
                        clmSchedule.Living2LocalNeedsID = unassignedNeeds[needIndex++].ID;
                        break;
                    case PartTypes.Living3:
                        clmSchedule.Living3LocalNeedsID = unassignedNeeds[needIndex++].ID;
                        break;

                }
            }

            // Rebuilding again picks up the new IDs, so the filled slots show their need titles.
            RefreshDisplayLocalNeeds();
        }

        private void RaiseIsLocalNeedSelected() {
            RaisePropertyChanged(nameof(IsLocalNeedSelected));
        }

        /// <summary>
        /// Clears the list and adds one record per Living slot whose type is 1, walking schedules
        /// by date, so records come out date-ordered and, within a week, as Living1, Living2,
        /// Living3.
        /// </summary>
        public void RefreshDisplayLocalNeeds() {

            DisplayLocalNeedList.Clear();

            foreach (var clmSchedule in _overseerContext.CLMSchedulesList.OrderBy(a => a.Date)) {

                // Each record shows the congregation's midweek meeting time for the schedule's
                // week rather than the stored Monday date.
                var agenda_datetime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(
                    clmSchedule.Date,
                    _overseerContext);

                if (clmSchedule.Living1Type == 1) {

                    var title = string.Empty;
                    // An ID with no matching need leaves the title empty, but that ID is still
                    // stored as the record's order.
                    var localNeed = _overseerContext.LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living1LocalNeedsID);
                    if (localNeed != null) {

                        clmSchedule.Living1LocalNeedsID = localNeed.ID;

                        title = localNeed.Title;
                    }

                    var person = _overseerContext.GetPersonIdForPart(clmSchedule, PartTypes.Living1);
                    var duration = clmSchedule.Living1Length;

                    // Only a LanguageGroupID of -2 gives IsLanguageGroup false; any other value
                    // sets it true, and the assign step skips such records.
                    var need = new PartRecord {
                        Date = agenda_datetime,
                        Title = title,
                        Length = duration,
                        PersonID = person,
                        IsLanguageGroup = clmSchedule.LanguageGroupID == -2 ? false : true
                    };
                    // Order carries the need ID, note the schedule ID and kind the slot;
                    // AssignLocalNeedsToSchedule reads all three back.
                    need.SetOrder(clmSchedule.Living1LocalNeedsID);
                    need.SetNote(clmSchedule.ID);
                    need.SetKind(PartTypes.Living1);

                    DisplayLocalNeedList.Add(need);
                }

                // Same steps as Living1, for the second slot.
                if (clmSchedule.Living2Type == 1) {

                    var title = string.Empty;
                    var localNeed = _overseerContext.LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living2LocalNeedsID);
                    if (localNeed != null) {
                        clmSchedule.Living2LocalNeedsID = localNeed.ID;
                        title = localNeed.Title;
                    }

                    var person = _overseerContext.GetPersonIdForPart(clmSchedule, PartTypes.Living2);
                    var duration = clmSchedule.Living2Length;

                    var need = new PartRecord {
                        Date = agenda_datetime,
                        Title = title,
                        Length = duration,
                        PersonID = person,
                        IsLanguageGroup = clmSchedule.LanguageGroupID == -2 ? false : true
                    };
                    need.SetOrder(clmSchedule.Living2LocalNeedsID);
                    need.SetNote(clmSchedule.ID);
                    need.SetKind(PartTypes.Living2);

                    DisplayLocalNeedList.Add(need);
                }

                // And again for the third slot.
                if (clmSchedule.Living3Type == 1) {

                    var title = string.Empty;
                    var localNeed = _overseerContext.LocalNeedsList.FirstOrDefault(a => a.ID == clmSchedule.Living3LocalNeedsID);
                    if (localNeed != null) {
                        clmSchedule.Living3LocalNeedsID = localNeed.ID;
                        title = localNeed.Title;
                    }

                    var person = _overseerContext.GetPersonIdForPart(clmSchedule, PartTypes.Living3);
                    var duration = clmSchedule.Living3Length;

                    var need = new PartRecord {
                        Date = agenda_datetime,
                        Title = title,
                        Length = duration,
                        PersonID = person,
                        IsLanguageGroup = clmSchedule.LanguageGroupID == -2 ? false : true
                    };
                    need.SetOrder(clmSchedule.Living3LocalNeedsID);
                    need.SetNote(clmSchedule.ID);
                    need.SetKind(PartTypes.Living3);

                    DisplayLocalNeedList.Add(need);
                }

            }

            // Raised on top of the collection's own change events, so bindings to the property
            // itself read it again.
            RaisePropertyChanged(nameof(DisplayLocalNeedList));
        }

        /// <summary>
        /// Computed on each read and never announced by a change notification.
        /// </summary>
        public bool HasLanguageGroup => _overseerContext.OtherGroupsList.Any(a => a.IsLanguageGroup == true);
    }
}
