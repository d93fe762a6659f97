/*
 * Backs a screen for assigning congregation responsibilities. Each responsibility slot is a person
 * ID stored on context.Congregation. For every slot the class exposes the holder's display name,
 * lets the user pick or clear a holder in a modal CongregationAssignee dialog, and writes the
 * chosen ID back. A static helper turns the same slots into comma-terminated text listing every
 * role one person holds, optionally followed by their field service group role. Six expander flags
 * act as an accordion, so opening one closes the rest. The dialog uses this same instance as its
 * DataContext, so SelectPersonFor must preload SelectedPerson and AssignmentName before ShowDialog
 * and read SelectedPerson afterwards; RaisePersonNamesChanged then refreshes the name properties,
 * which are recomputed on every read.
 */
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop;
using NWS_Desktop.Models;
using MicroMvvm;
using System.Windows.Input;
using System.Windows;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// ObservableObject supplies the RaisePropertyChanged used by every setter here. The state this
    /// class owns is limited to the six expander flags, the ShowEveryone filter, and the dialog's
    /// SelectedPerson and AssignmentName. Every assignment lives on the shared
    /// context.Congregation, so a change made here is visible at once to anything else that reads
    /// that object.
    /// </summary>
    public sealed class AssignmentsViewModel : ObservableObject
    {
        /// <summary>
        /// Static, so callers can describe any person without building this view model; it only
        /// reads slot IDs from context.Congregation and labels from ui. Every slot is tested on its
        /// own in a fixed order, so a person holding several slots gets several entries, each
        /// ending in a comma. A person holding none gets string.Empty. Nothing trims the final
        /// comma, so a non-empty result always ends with one, and a caller that splits on commas
        /// gets a trailing empty piece.
        /// </summary>
        public static string DescribeResponsibilities(CongregationDataViewModel context, Person person, bool includeGroup, ProgramUI ui)
        {
            // persona is an alias of person, and every test below goes through it.
            // context.Congregation must not be null, because each following line reads a property
            // from it before any other check runs.
            Person persona = person;
            // The accumulator starts empty rather than null, so a person who matches no slot and
            // has no group entry comes back as string.Empty, which callers can test with a plain
            // length or equality check.
            string cobeResponsibility = string.Empty;
            // Every test appends a label plus a comma when MatchesPersonIDOrID accepts the slot's
            // stored ID, and appends string.Empty otherwise. The order of these lines fixes the
            // order of entries in the result. The COBE slots are labelled with
            // ui.CoordinatorOfTheBodyOfElders here, while SelectPersonFor titles their dialog with
            // ui.CoordinatorOfBodyOfEldersAbbreviation.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.COBEPersonID) ? ui.CoordinatorOfTheBodyOfElders + "," : string.Empty;
            // Assistant slots reuse the main label and add ui.SPACECHAR and
            // ui.AssistantWithBrackets. Assistant1 and Assistant2 therefore produce identical
            // text, and a person stored in both assistant slots gets the same entry twice with
            // nothing to tell them apart.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.COBEAssistant1PersonID) ? ui.CoordinatorOfTheBodyOfElders + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.COBEAssistant2PersonID) ? ui.CoordinatorOfTheBodyOfElders + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The secretary block follows the same three-slot pattern: main, Assistant1,
            // Assistant2. Example: a person matching only SecretaryAssistant1PersonID adds
            // ui.Secretary + ui.SPACECHAR + ui.AssistantWithBrackets + ",".
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.SecretaryPersonID) ? ui.Secretary + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant1PersonID) ? ui.Secretary + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant2PersonID) ? ui.Secretary + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // Example: a person whose ID matches both ServiceOverseerPersonID and
            // ServiceOverseerAssistant2PersonID gets ui.ServiceOverseer + "," first, then
            // ui.ServiceOverseer + ui.SPACECHAR + ui.AssistantWithBrackets + ",". Holding a main
            // slot does not stop the assistant test from also adding its entry.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.ServiceOverseerPersonID) ? ui.ServiceOverseer + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant1PersonID) ? ui.ServiceOverseer + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant2PersonID) ? ui.ServiceOverseer + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The LMMO slots use ui.LifeAndMinistryMeetingOverseer both here and as the dialog
            // heading in SelectPersonFor, so the text shown while assigning matches the text
            // reported afterwards.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.LMMOPersonID) ? ui.LifeAndMinistryMeetingOverseer + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.LMMOAssistant1PersonID) ? ui.LifeAndMinistryMeetingOverseer + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.LMMOAssistant2PersonID) ? ui.LifeAndMinistryMeetingOverseer + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The AuxiliaryCounselor slots come next in the output, after the LMMO entries,
            // because the entries follow statement order and not any grouping by section.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AuxiliaryCounselorPersonID) ? ui.AuxiliaryCounselor + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AuxiliaryCounselorAssistant1PersonID) ? ui.AuxiliaryCounselor + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AuxiliaryCounselorAssistant2PersonID) ? ui.AuxiliaryCounselor + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The Watchtower study conductor main and assistant slots all build their label from
            // ui.WatchtowerStudyConductor in this method.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.WatchtowerStudyConductorPersonID) ? ui.WatchtowerStudyConductor + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.WatchtowerStudyConductorAssistant1PersonID) ? ui.WatchtowerStudyConductor + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.WatchtowerStudyConductorAssistant2PersonID) ? ui.WatchtowerStudyConductor + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The public talk coordinator entries are built from the same three slot IDs that
            // PublicTalkCoordinatorPersonName and its assistant name properties look up, so the
            // two views of a slot cannot disagree.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorPersonID) ? ui.PublicTalkCoordinator + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant1PersonID) ? ui.PublicTalkCoordinator + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant2PersonID) ? ui.PublicTalkCoordinator + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // Example: a person stored only in AttendantsServantAssistant2PersonID and
            // AccountsServantPersonID yields ui.AttendantsServant + ui.SPACECHAR +
            // ui.AssistantWithBrackets + "," followed by ui.AccountsServant + ",", in that order.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AttendantsServantPersonID) ? ui.AttendantsServant + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant1PersonID) ? ui.AttendantsServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant2PersonID) ? ui.AttendantsServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AccountsServantPersonID) ? ui.AccountsServant + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant1PersonID) ? ui.AccountsServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant2PersonID) ? ui.AccountsServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The three KingdomHallOperatingCommittee slots have no assistants and share one label
            // with no suffix. A person stored in two of them gets ui.KingdomHallOperatingCommittee
            // + "," twice in a row.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee1PersonID) ? ui.KingdomHallOperatingCommittee + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee2PersonID) ? ui.KingdomHallOperatingCommittee + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee3PersonID) ? ui.KingdomHallOperatingCommittee + "," : string.Empty;
            // The maintenance and cleaning coordinator blocks repeat the main-plus-two-assistants
            // pattern with their own ui labels.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorPersonID) ? ui.MaintenanceCoordinator + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant1PersonID) ? ui.MaintenanceCoordinator + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant2PersonID) ? ui.MaintenanceCoordinator + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorPersonID) ? ui.CleaningCoordinator + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant1PersonID) ? ui.CleaningCoordinator + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant2PersonID) ? ui.CleaningCoordinator + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The literature, territory, audio video and reports blocks below also keep the
            // three-slot pattern. Adding a new slot means adding a test here and a matching name
            // property, a case in SelectPersonFor and a line in RaisePersonNamesChanged.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.LiteratureServantPersonID) ? ui.LiteratureServant + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant1PersonID) ? ui.LiteratureServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant2PersonID) ? ui.LiteratureServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.TerritoryServantPersonID) ? ui.TerritoryServant + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant1PersonID) ? ui.TerritoryServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant2PersonID) ? ui.TerritoryServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorPersonID) ? ui.AudioVideoSupportCoordinator + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID) ? ui.AudioVideoSupportCoordinator + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID) ? ui.AudioVideoSupportCoordinator + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The ReportsServant slots are the last ones with ui labels. The custom slots that
            // follow take their text from the congregation instead.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.ReportsServantPersonID) ? ui.ReportsServant + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant1PersonID) ? ui.ReportsServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant2PersonID) ? ui.ReportsServant + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // Custom slots take their label from context.Congregation.CustomResponsibility1Title,
            // so the text is whatever title is stored there. If that title is null, string
            // concatenation treats it as empty, and the entry becomes just "," for the main slot.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CustomResponsibility1PersonID) ? context.Congregation.CustomResponsibility1Title + "," : string.Empty;
            // For a custom assistant slot with a null title, the entry is ui.SPACECHAR +
            // ui.AssistantWithBrackets + ",". The leading space stays because concatenation keeps
            // it.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CustomResponsibility1Assistant1PersonID) ? context.Congregation.CustomResponsibility1Title + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CustomResponsibility1Assistant2PersonID) ? context.Congregation.CustomResponsibility1Title + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // CustomResponsibility2 reads its own title field, so each of the three custom
            // responsibilities can carry a different label.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CustomResponsibility2PersonID) ? context.Congregation.CustomResponsibility2Title + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CustomResponsibility2Assistant1PersonID) ? context.Congregation.CustomResponsibility2Title + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CustomResponsibility2Assistant2PersonID) ? context.Congregation.CustomResponsibility2Title + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The CustomResponsibility3 slots are the last of the slot tests. Everything after
            // this point depends on includeGroup and on the person's group fields, not on
            // congregation slot IDs.
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CustomResponsibility3PersonID) ? context.Congregation.CustomResponsibility3Title + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CustomResponsibility3Assistant1PersonID) ? context.Congregation.CustomResponsibility3Title + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            cobeResponsibility += persona.MatchesPersonIDOrID(context.Congregation.CustomResponsibility3Assistant2PersonID) ? context.Congregation.CustomResponsibility3Title + ui.SPACECHAR + ui.AssistantWithBrackets + "," : string.Empty;
            // The group part runs only when the caller asks for it and the person has a group role
            // other than GroupResponsibilities.None. Writing == true gives the same result as
            // testing includeGroup directly.
            if (includeGroup == true && persona.GroupResponsibility != GroupResponsibilities.None)
            {
                // Finds the person's field service group by ID in context.FieldServiceGroupsList.
                // FirstOrDefault gives null when no group has that ID, and the null check below
                // then skips the group entry instead of throwing on serviceGroup.Name.
                FieldServiceGroup serviceGroup = context.FieldServiceGroupsList.FirstOrDefault(g => g.ID == persona.FieldServiceGroupID);
                if (serviceGroup != null)
                {
                    // For the Overseer role the label depends on privilege: Privilege.E gets
                    // ui.GroupOverseer, and any other privilege gets ui.GroupServant. Both forms
                    // append " - ", the group's Name and a comma, matching the comma rule of the
                    // slot entries.
                    if (persona.GroupResponsibility == GroupResponsibilities.Overseer)
                    {
                        if (persona.Privilege == Privilege.E)
                        {
                            // Example: a Privilege.E person who is Overseer of a group named
                            // "North" and holds no slot returns ui.GroupOverseer + " - North,".
                            cobeResponsibility = cobeResponsibility + ui.GroupOverseer + " - " + serviceGroup.Name + ",";
                        }
                        else
                        {
                            cobeResponsibility = cobeResponsibility + ui.GroupServant + " - " + serviceGroup.Name + ",";
                        }
                    }
                    // This is a separate if rather than an else-if, but GroupResponsibility holds
                    // a single value, so at most one group entry is appended. Any value other than
                    // Overseer or Assistant that gets past the None check adds nothing.
                    if (persona.GroupResponsibility == GroupResponsibilities.Assistant)
                    {
                        // Assistants get ui.GroupAssistant whatever their privilege, unlike the
                        // Overseer branch above.
                        cobeResponsibility = cobeResponsibility + ui.GroupAssistant + " - " + serviceGroup.Name + ",";
                    }
                }
            }
            // Example: a person stored only in CustomResponsibility2PersonID, with title "Sound",
            // and with role Assistant in a group named "North" returns "Sound," +
            // ui.GroupAssistant + " - North,".
            return cobeResponsibility;
        }

        /// <summary>
        /// The shared data this view model reads and writes. Congregation holds the slot IDs;
        /// PersonsListHere and PersonsListAppointed supply people; ProgramUI supplies labels;
        /// RegistrationProcessor and UserAccess decide whether editing is allowed. It is set once
        /// in the constructor and never replaced.
        /// </summary>
        private readonly CongregationDataViewModel context;

        /// <summary>
        /// The expander flags form an accordion. Setting one to true notifies, then
        /// CollapseOtherSections sets the other five to false. Setting a flag to false only
        /// notifies, so the collapse step cannot call back into CollapseOtherSections and loop.
        /// </summary>
        public bool IsExpandedCOBE
        {
            get
            {
                return isExpandedCOBE;
            }
            set
            {
                // The equality guard skips redundant notifications. When CollapseOtherSections
                // writes false to a flag that is already false, the setter does nothing at all.
                if (isExpandedCOBE != value)
                {
                    isExpandedCOBE = value;
                    // The notification is raised before the collapse, so a listener sees this
                    // section open before the others are closed one by one.
                    RaisePropertyChanged("IsExpandedCOBE");
                    if (value)
                    {
                        CollapseOtherSections(ExpandableSection.COBE);
                    }
                }
            }
        }

        /// <summary>
        /// The backing field defaults to false, and so do the other five, so every section starts
        /// collapsed and the view decides nothing until a flag is set.
        /// </summary>
        private bool isExpandedCOBE;

        /// <summary>
        /// The same accordion rule as IsExpandedCOBE, tied to ExpandableSection.Secretary. Opening
        /// it closes COBE, ServiceOverseer, Meetings, KingdomHall and Custom.
        /// </summary>
        public bool IsExpandedSecretary
        {
            get
            {
                return isExpandedSecretary;
            }
            set
            {
                if (isExpandedSecretary != value)
                {
                    isExpandedSecretary = value;
                    RaisePropertyChanged("IsExpandedSecretary");
                    if (value)
                    {
                        CollapseOtherSections(ExpandableSection.Secretary);
                    }
                }
            }
        }

        private bool isExpandedSecretary;

        /// <summary>
        /// Tied to ExpandableSection.ServiceOverseer. Toggling it through ExpandServiceOverseer
        /// goes through this setter, so the accordion rule holds for button clicks as well as
        /// direct bindings.
        /// </summary>
        public bool IsExpandedServiceOverseer
        {
            get
            {
                return isExpandedServiceOverseer;
            }
            set
            {
                if (isExpandedServiceOverseer != value)
                {
                    isExpandedServiceOverseer = value;
                    RaisePropertyChanged("IsExpandedServiceOverseer");
                    if (value)
                    {
                        CollapseOtherSections(ExpandableSection.ServiceOverseer);
                    }
                }
            }
        }

        private bool isExpandedServiceOverseer;

        /// <summary>
        /// Tied to ExpandableSection.Meetings. Like its siblings, setting it to false never opens
        /// another section, so all six can be closed at once.
        /// </summary>
        public bool IsExpandedMeetings
        {
            get
            {
                return isExpandedMeetings;
            }
            set
            {
                if (isExpandedMeetings != value)
                {
                    isExpandedMeetings = value;
                    RaisePropertyChanged("IsExpandedMeetings");
                    if (value)
                    {
                        CollapseOtherSections(ExpandableSection.Meetings);
                    }
                }
            }
        }

        private bool isExpandedMeetings;

        /// <summary>
        /// Tied to ExpandableSection.KingdomHall. Opening it closes the other five in the fixed
        /// order CollapseOtherSections uses.
        /// </summary>
        public bool IsExpandedKingdomHall
        {
            get
            {
                return isExpandedKingdomHall;
            }
            set
            {
                if (isExpandedKingdomHall != value)
                {
                    isExpandedKingdomHall = value;
                    RaisePropertyChanged("IsExpandedKingdomHall");
                    if (value)
                    {
                        CollapseOtherSections(ExpandableSection.KingdomHall);
                    }
                }
            }
        }

        private bool isExpandedKingdomHall;

        /// <summary>
        /// Tied to ExpandableSection.Custom. It is the last value checked in CollapseOtherSections.
        /// </summary>
        public bool IsExpandedCustom
        {
            get
            {
                return isExpandedCustom;
            }
            set
            {
                if (isExpandedCustom != value)
                {
                    isExpandedCustom = value;
                    RaisePropertyChanged("IsExpandedCustom");
                    if (value)
                    {
                        CollapseOtherSections(ExpandableSection.Custom);
                    }
                }
            }
        }

        private bool isExpandedCustom;

        /// <summary>
        /// Switches PersonsList between the appointed list and a wider filtered list. PersonsList
        /// is computed with no setter, so its change notification has to be raised here by hand;
        /// without it, bound lists would keep their old contents.
        /// </summary>
        public bool ShowEveryone
        {
            get
            {
                return showEveryone;
            }
            set
            {
                if (showEveryone != value)
                {
                    showEveryone = value;
                    RaisePropertyChanged("ShowEveryone");
                    RaisePropertyChanged("PersonsList");
                }
            }
        }

        /// <summary>
        /// Defaults to false, so PersonsList starts out as context.PersonsListAppointed.
        /// </summary>
        private bool showEveryone;

        /// <summary>
        /// The list of people offered in the dialog. With ShowEveryone false it returns
        /// context.PersonsListAppointed as held by the context. With true, it filters
        /// PersonsListHere and builds a new List on every read, so changes to that result do not
        /// reach the context.
        /// </summary>
        public List<Person> PersonsList
        {
            get
            {
                if (ShowEveryone == false)
                {
                    return context.PersonsListAppointed;
                }
                else
                {
                    // The filter drops only Privilege.No and Privilege.UBP. Example: people with
                    // privileges E, No and UBP leave just the E person. Any privilege value not
                    // named here passes through.
                    return context.PersonsListHere.Where(p => p.Privilege != Privilege.No && p.Privilege != Privilege.UBP).ToList();
                }
            }
        }

        /// <summary>
        /// The person chosen in the dialog. SelectPersonFor preloads it with the slot's current
        /// holder, or null when there is none; the dialog may change it; after OK its ID, or 0 when
        /// null, is stored. ClearPerson's enabled state also reads it.
        /// </summary>
        public Person SelectedPerson
        {
            get
            {
                return selectedPerson;
            }
            set
            {
                // The guard skips the notification when the value is unchanged. Preloading the
                // same holder twice in a row therefore raises nothing.
                if (selectedPerson != value)
                {
                    selectedPerson = value;
                    RaisePropertyChanged("SelectedPerson");
                }
            }
        }

        /// <summary>
        /// Starts null and is only set by SelectPersonFor, by ClearPerson or by the dialog's
        /// bindings through the property.
        /// </summary>
        private Person selectedPerson;

        /// <summary>
        /// The dialog heading, set by SelectPersonFor just before the dialog opens. It is built
        /// from a ProgramUI label or a custom title, with ui.SPACECHAR and ui.AssistantWithBrackets
        /// appended for assistant slots.
        /// </summary>
        public string AssignmentName
        {
            get
            {
                return assignmentName;
            }
            set
            {
                if (assignmentName != value)
                {
                    assignmentName = value;
                    RaisePropertyChanged("AssignmentName");
                }
            }
        }

        /// <summary>
        /// Null until the first SelectPersonFor call. After that it keeps the heading of the last
        /// slot opened.
        /// </summary>
        private string assignmentName;

        /// <summary>
        /// Stores the shared context, then raises every name notification so that anything already
        /// listening reads the current holders. The expanders and ShowEveryone keep their false
        /// defaults.
        /// </summary>
        public AssignmentsViewModel(CongregationDataViewModel programContext)
        {
            context = programContext;
            RaisePersonNamesChanged();
        }

        #region Assigned Person Names

        /// <summary>
        /// Each name property looks up the holder in context.PersonsListHere on every read and
        /// returns its DisplayName, or string.Empty when no person matches or DisplayName is null.
        /// Nothing is cached, so a new value reaches the view only when RaisePersonNamesChanged
        /// fires.
        /// </summary>
        public string COBEPersonName
        {
            // The lookup uses PersonsListHere, not PersonsList, so the holder's name shows
            // whatever ShowEveryone is set to.
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.COBEPersonID))?.DisplayName ?? string.Empty; }
        }

        public string COBEAssistant1PersonName
        {
            // If more than one person in PersonsListHere matches the stored ID, FirstOrDefault
            // takes the first in list order. Both this property and SelectPersonFor's preload
            // resolve to that same person.
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.COBEAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string COBEAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.COBEAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        /// <summary>
        /// These properties are declared in a different order from the DescribeResponsibilities
        /// tests. That has no effect, since each property stands alone.
        /// </summary>
        public string AttendantsServantPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AttendantsServantPersonID))?.DisplayName ?? string.Empty; }
        }

        public string AttendantsServantAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string AttendantsServantAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string AudioVideoSupportCoordinatorPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorPersonID))?.DisplayName ?? string.Empty; }
        }

        public string AudioVideoSupportCoordinatorAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string AudioVideoSupportCoordinatorAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string PublicTalkCoordinatorPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorPersonID))?.DisplayName ?? string.Empty; }
        }

        public string PublicTalkCoordinatorAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string PublicTalkCoordinatorAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string SecretaryPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.SecretaryPersonID))?.DisplayName ?? string.Empty; }
        }

        public string SecretaryAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string SecretaryAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        /// <summary>
        /// The reports servant name properties read ReportsServantPersonID and its assistant
        /// fields, the same fields written by the ReportsServant keys in SelectPersonFor.
        /// </summary>
        public string ReportsServantPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ReportsServantPersonID))?.DisplayName ?? string.Empty; }
        }

        public string ReportsServantAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string ReportsServantAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string AccountsServantPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AccountsServantPersonID))?.DisplayName ?? string.Empty; }
        }

        public string AccountsServantAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string AccountsServantAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string ServiceOverseerPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ServiceOverseerPersonID))?.DisplayName ?? string.Empty; }
        }

        public string ServiceOverseerAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string ServiceOverseerAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string LiteratureServantPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LiteratureServantPersonID))?.DisplayName ?? string.Empty; }
        }

        public string LiteratureServantAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string LiteratureServantAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string TerritoryServantPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.TerritoryServantPersonID))?.DisplayName ?? string.Empty; }
        }

        public string TerritoryServantAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string TerritoryServantAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        /// <summary>
        /// The LMMO names read LMMOPersonID, LMMOAssistant1PersonID and LMMOAssistant2PersonID,
        /// which the "LMMO", "LMMOAssistant1" and "LMMOAssistant2" cases write.
        /// </summary>
        public string LMMOPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LMMOPersonID))?.DisplayName ?? string.Empty; }
        }

        public string LMMOAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LMMOAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string LMMOAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LMMOAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string AuxiliaryCounselorPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AuxiliaryCounselorPersonID))?.DisplayName ?? string.Empty; }
        }

        public string AuxiliaryCounselorAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AuxiliaryCounselorAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string AuxiliaryCounselorAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AuxiliaryCounselorAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string WatchtowerStudyConductorPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.WatchtowerStudyConductorPersonID))?.DisplayName ?? string.Empty; }
        }

        public string WatchtowerStudyConductorAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.WatchtowerStudyConductorAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string WatchtowerStudyConductorAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.WatchtowerStudyConductorAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        /// <summary>
        /// The committee has three numbered slots and no assistants, matching the three committee
        /// cases in SelectPersonFor.
        /// </summary>
        public string KingdomHallOperatingCommittee1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string KingdomHallOperatingCommittee2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string KingdomHallOperatingCommittee3PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee3PersonID))?.DisplayName ?? string.Empty; }
        }

        public string MaintenanceCoordinatorPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorPersonID))?.DisplayName ?? string.Empty; }
        }

        public string MaintenanceCoordinatorAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string MaintenanceCoordinatorAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CleaningCoordinatorPersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorPersonID))?.DisplayName ?? string.Empty; }
        }

        public string CleaningCoordinatorAssistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CleaningCoordinatorAssistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        /// <summary>
        /// The custom name properties return only the holder's name. The title stays on
        /// context.Congregation and is not part of this value, so a view that shows both must bind
        /// to the title separately.
        /// </summary>
        public string CustomResponsibility1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CustomResponsibility1Assistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility1Assistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CustomResponsibility1Assistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility1Assistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CustomResponsibility2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CustomResponsibility2Assistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility2Assistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CustomResponsibility2Assistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility2Assistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CustomResponsibility3PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility3PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CustomResponsibility3Assistant1PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility3Assistant1PersonID))?.DisplayName ?? string.Empty; }
        }

        public string CustomResponsibility3Assistant2PersonName
        {
            get { return context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility3Assistant2PersonID))?.DisplayName ?? string.Empty; }
        }

        #endregion

        /// <summary>
        /// Identifies each expander for CollapseOtherSections, with one value per IsExpanded
        /// property. Adding a section needs a value here, a flag property and a line in
        /// CollapseOtherSections.
        /// </summary>
        private enum ExpandableSection { COBE, Secretary, ServiceOverseer, Meetings, KingdomHall, Custom }

        //Handles Expander Visual States
        private void CollapseOtherSections(ExpandableSection section)
        {
            // Every flag except the one for section is forced to false. Each write goes through
            // its property setter, so only flags that were true raise a notification. Because the
            // writes set false, none of them calls back into this method.
            if (section != ExpandableSection.COBE) { IsExpandedCOBE = false; }

            if (section != ExpandableSection.Secretary) { IsExpandedSecretary = false; }

            if (section != ExpandableSection.ServiceOverseer) { IsExpandedServiceOverseer = false; }

            if (section != ExpandableSection.Meetings) { IsExpandedMeetings = false; }

            if (section != ExpandableSection.KingdomHall) { IsExpandedKingdomHall = false; }

            if (section != ExpandableSection.Custom) { IsExpandedCustom = false; }
        }

        //Update Names
        private void RaisePersonNamesChanged()
        {
            // Raises a change for each name property, because each one recomputes on read. The
            // strings must match the property names exactly; a misspelt name would leave that
            // label stale with no error.
            RaisePropertyChanged("COBEPersonName");
            RaisePropertyChanged("COBEAssistant1PersonName");
            RaisePropertyChanged("COBEAssistant2PersonName");
            RaisePropertyChanged("SecretaryPersonName");
            RaisePropertyChanged("SecretaryAssistant1PersonName");
            RaisePropertyChanged("SecretaryAssistant2PersonName");
            RaisePropertyChanged("PublicTalkCoordinatorPersonName");
            RaisePropertyChanged("PublicTalkCoordinatorAssistant1PersonName");
            RaisePropertyChanged("PublicTalkCoordinatorAssistant2PersonName");
            RaisePropertyChanged("AttendantsServantPersonName");
            RaisePropertyChanged("AttendantsServantAssistant1PersonName");
            RaisePropertyChanged("AttendantsServantAssistant2PersonName");
            RaisePropertyChanged("ReportsServantPersonName");
            RaisePropertyChanged("ReportsServantAssistant1PersonName");
            RaisePropertyChanged("ReportsServantAssistant2PersonName");
            RaisePropertyChanged("AccountsServantPersonName");
            RaisePropertyChanged("AccountsServantAssistant1PersonName");
            RaisePropertyChanged("AccountsServantAssistant2PersonName");
            RaisePropertyChanged("ServiceOverseerPersonName");
            RaisePropertyChanged("ServiceOverseerAssistant1PersonName");
            RaisePropertyChanged("ServiceOverseerAssistant2PersonName");
            RaisePropertyChanged("LiteratureServantPersonName");
            RaisePropertyChanged("LiteratureServantAssistant1PersonName");
            RaisePropertyChanged("LiteratureServantAssistant2PersonName");
            RaisePropertyChanged("TerritoryServantPersonName");
            RaisePropertyChanged("TerritoryServantAssistant1PersonName");
            RaisePropertyChanged("TerritoryServantAssistant2PersonName");
            RaisePropertyChanged("LMMOPersonName");
            RaisePropertyChanged("LMMOAssistant1PersonName");
            RaisePropertyChanged("LMMOAssistant2PersonName");
            RaisePropertyChanged("AuxiliaryCounselorPersonName");
            RaisePropertyChanged("AuxiliaryCounselorAssistant1PersonName");
            RaisePropertyChanged("AuxiliaryCounselorAssistant2PersonName");
            RaisePropertyChanged("WatchtowerStudyConductorPersonName");
            RaisePropertyChanged("WatchtowerStudyConductorAssistant1PersonName");
            RaisePropertyChanged("WatchtowerStudyConductorAssistant2PersonName");
            RaisePropertyChanged("AudioVideoSupportCoordinatorPersonName");
            RaisePropertyChanged("AudioVideoSupportCoordinatorAssistant1PersonName");
            RaisePropertyChanged("AudioVideoSupportCoordinatorAssistant2PersonName");
            RaisePropertyChanged("KingdomHallOperatingCommittee1PersonName");
            RaisePropertyChanged("KingdomHallOperatingCommittee2PersonName");
            RaisePropertyChanged("KingdomHallOperatingCommittee3PersonName");
            RaisePropertyChanged("MaintenanceCoordinatorPersonName");
            RaisePropertyChanged("MaintenanceCoordinatorAssistant1PersonName");
            RaisePropertyChanged("MaintenanceCoordinatorAssistant2PersonName");
            RaisePropertyChanged("CleaningCoordinatorPersonName");
            RaisePropertyChanged("CleaningCoordinatorAssistant1PersonName");
            RaisePropertyChanged("CleaningCoordinatorAssistant2PersonName");
            RaisePropertyChanged("CustomResponsibility1PersonName");
            RaisePropertyChanged("CustomResponsibility1Assistant1PersonName");
            RaisePropertyChanged("CustomResponsibility1Assistant2PersonName");
            RaisePropertyChanged("CustomResponsibility2PersonName");
            RaisePropertyChanged("CustomResponsibility2Assistant1PersonName");
            RaisePropertyChanged("CustomResponsibility2Assistant2PersonName");
            RaisePropertyChanged("CustomResponsibility3PersonName");
            RaisePropertyChanged("CustomResponsibility3Assistant1PersonName");
            RaisePropertyChanged("CustomResponsibility3Assistant2PersonName");
        }

        #region Expand Button Facade

        /// <summary>
        /// Each read of an Expand command builds a new RelayCommand. The toggle goes through the
        /// property setter, so opening a section through the command still collapses the others.
        /// </summary>
        public ICommand ExpandCOBE
        {
            get
            {
                return new RelayCommand(ToggleCOBE);
            }
        }

        /// <summary>
        /// Flips COBE. Opening it collapses the rest; closing it leaves every section closed.
        /// </summary>
        private void ToggleCOBE()
        {
            IsExpandedCOBE = !IsExpandedCOBE;
        }

        /// <summary>
        /// Same pattern for the secretary section, also through a named toggle method.
        /// </summary>
        public ICommand ExpandSecretary
        {
            get
            {
                return new RelayCommand(ToggleSecretary);
            }
        }

        private void ToggleSecretary()
        {
            IsExpandedSecretary = !IsExpandedSecretary;
        }

        /// <summary>
        /// The same toggle written as a lambda instead of a named method. It behaves like
        /// ToggleCOBE, including the accordion collapse.
        /// </summary>
        public ICommand ExpandServiceOverseer
        {
            get
            {
                return new RelayCommand(() => IsExpandedServiceOverseer = !IsExpandedServiceOverseer);
            }
        }

        public ICommand ExpandMeetings
        {
            get
            {
                return new RelayCommand(() => IsExpandedMeetings = !IsExpandedMeetings);
            }
        }

        /// <summary>
        /// The toggle reads the current flag and writes its inverse, so two clicks return the
        /// section to its starting state. Other sections closed by the first click stay closed.
        /// </summary>
        public ICommand ExpandKingdomHall
        {
            get
            {
                return new RelayCommand(() => IsExpandedKingdomHall = !IsExpandedKingdomHall);
            }
        }

        public ICommand ExpandCustom
        {
            get
            {
                return new RelayCommand(() => IsExpandedCustom = !IsExpandedCustom);
            }
        }

        #endregion

        #region Select and Clear Person

        /// <summary>
        /// The command parameter is the slot key that SelectPersonFor switches on, such as
        /// "COBEAssistant1" or "CustomResponsibility3". A new RelayCommand&lt;string&gt; is created
        /// on every read of this property.
        /// </summary>
        public ICommand SelectPerson
        {
            get { return new RelayCommand<string>(SelectPersonFor, CanSelectPerson); }
        }

        /// <summary>
        /// key is ignored, so every slot is editable under the same three conditions: a loaded
        /// congregation, a program status other than Expired, and Edit access to congregation
        /// administration. If any one of them fails, every selection is disabled.
        /// </summary>
        private bool CanSelectPerson(string key)
        {
            // && short-circuits, so RegistrationProcessor and UserAccess are not read when no
            // congregation is loaded.
            return context.Congregation != null && context.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && context.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// One case per slot key, each running the same four steps. It preloads SelectedPerson with
        /// the current holder, sets AssignmentName, shows a modal CongregationAssignee owned by the
        /// main window with this instance as DataContext, and on OK stores SelectedPerson.ID or 0.
        /// Cancel leaves the stored ID unchanged, and an unmatched key opens nothing.
        /// </summary>
        private void SelectPersonFor(string key)
        {
            switch (key)
            {
                #region COBE

                #region COBE Responsibility
                // Example: key "COBE" with COBEPersonID matching person P sets SelectedPerson to P
                // and the heading to ui.CoordinatorOfBodyOfEldersAbbreviation. If the user picks Q
                // and clicks OK, COBEPersonID becomes Q.ID.
                case "COBE":
                    {
                        // Preloading makes the dialog open with the current holder selected. When
                        // no one in PersonsListHere matches the stored ID, it opens with null.
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.COBEPersonID));
                        AssignmentName = context.ProgramUI.CoordinatorOfBodyOfEldersAbbreviation;
                        // ShowDialog blocks until the dialog closes and returns bool?. Only true
                        // counts, so false and null both keep the old assignment. Bindings inside
                        // the dialog resolve against this instance, because DataContext is set to
                        // this.
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            // A null SelectedPerson stores 0. That is the value this code writes
                            // when a slot has no holder, for example after ClearPerson followed by
                            // OK.
                            context.Congregation.COBEPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region COBE Assistant1 Responsibility
                // Assistant keys follow the same steps. The heading adds ui.SPACECHAR and
                // ui.AssistantWithBrackets to the main role's label.
                case "COBEAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.COBEAssistant1PersonID));
                        AssignmentName = context.ProgramUI.CoordinatorOfBodyOfEldersAbbreviation + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.COBEAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region COBE Assistant2 Responsibility
                case "COBEAssistant2":
                    {
                        // COBEAssistant2 shares its heading with COBEAssistant1, so the dialog
                        // text alone does not show which of the two slots is being edited.
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.COBEAssistant2PersonID));
                        AssignmentName = context.ProgramUI.CoordinatorOfBodyOfEldersAbbreviation + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.COBEAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Attendants Servant

                #region Attendants Servant Responsibility
                // The attendants servant heading is ui.AttendantsServant, the same label
                // DescribeResponsibilities uses for this slot.
                case "AttendantsServant":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AttendantsServantPersonID));
                        AssignmentName = context.ProgramUI.AttendantsServant;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AttendantsServantPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Attendants Servant Assistant1 Responsibility
                case "AttendantsServantAssistant1":
                    {
                        // After a cancelled dialog, SelectedPerson still holds whatever the user
                        // picked inside it. The next SelectPersonFor call overwrites it with that
                        // slot's holder before anything is shown.
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant1PersonID));
                        AssignmentName = context.ProgramUI.AttendantsServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AttendantsServantAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Attendants Servant Assistant2 Responsibility
                case "AttendantsServantAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AttendantsServantAssistant2PersonID));
                        AssignmentName = context.ProgramUI.AttendantsServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AttendantsServantAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Audio Video Support Coordinator

                #region Audio Video Support Coordinator Responsibility
                // The audio video slots write AudioVideoSupportCoordinator*PersonID fields. The
                // blank line after the preload is layout only; the steps match the other cases.
                case "AudioVideoSupportCoordinator":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorPersonID));

                        AssignmentName = context.ProgramUI.AudioVideoSupportCoordinator;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AudioVideoSupportCoordinatorPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Audio Video Support Coordinator Assistant1 Responsibility
                case "AudioVideoSupportCoordinatorAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID));

                        // Assistant heading: ui.AudioVideoSupportCoordinator + ui.SPACECHAR +
                        // ui.AssistantWithBrackets, built fresh on each call from ProgramUI.
                        AssignmentName = context.ProgramUI.AudioVideoSupportCoordinator + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AudioVideoSupportCoordinatorAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Audio Video Support Coordinator Assistant2 Responsibility
                case "AudioVideoSupportCoordinatorAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID));

                        AssignmentName = context.ProgramUI.AudioVideoSupportCoordinator + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AudioVideoSupportCoordinatorAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Public Talk Coordinator

                #region Public Talk Coordinator Responsibility
                // The public talk coordinator slots write fields that DescribeResponsibilities
                // reads, so its output reflects the change as soon as OK is pressed.
                case "PublicTalkCoordinator":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorPersonID));
                        AssignmentName = context.ProgramUI.PublicTalkCoordinator;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.PublicTalkCoordinatorPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Public Talk Coordinator Assistant1 Responsibility
                case "PublicTalkCoordinatorAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant1PersonID));
                        AssignmentName = context.ProgramUI.PublicTalkCoordinator + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.PublicTalkCoordinatorAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Public Talk Coordinator Assistant2 Responsibility
                case "PublicTalkCoordinatorAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.PublicTalkCoordinatorAssistant2PersonID));
                        AssignmentName = context.ProgramUI.PublicTalkCoordinator + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.PublicTalkCoordinatorAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Secretary

                #region Secretary Responsibility
                // The secretary slots use ui.Secretary. The dialog opens in the same way whichever
                // expander is currently open.
                case "Secretary":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.SecretaryPersonID));
                        AssignmentName = context.ProgramUI.Secretary;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.SecretaryPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Secretary Assistant1 Responsibility
                case "SecretaryAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant1PersonID));
                        AssignmentName = context.ProgramUI.Secretary + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.SecretaryAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Secretary Assistant2 Responsibility
                case "SecretaryAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.SecretaryAssistant2PersonID));
                        AssignmentName = context.ProgramUI.Secretary + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.SecretaryAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Reports Coordinator

                #region Reports Coordinator Responsibility
                // The keys use the ReportsServant names even though the surrounding region
                // headings say Reports Coordinator. The switch matches only the quoted strings.
                case "ReportsServant":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ReportsServantPersonID));
                        AssignmentName = context.ProgramUI.ReportsServant;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.ReportsServantPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Reports Coordinator Assistant1 Responsibility
                case "ReportsServantAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant1PersonID));
                        AssignmentName = context.ProgramUI.ReportsServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.ReportsServantAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Reports Coordinator Assistant2 Responsibility
                case "ReportsServantAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ReportsServantAssistant2PersonID));
                        AssignmentName = context.ProgramUI.ReportsServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.ReportsServantAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Accounts Servant

                #region Accounts Servant Responsibility
                // The accounts servant slots write AccountsServantPersonID and its two assistant
                // fields.
                case "AccountsServant":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AccountsServantPersonID));
                        AssignmentName = context.ProgramUI.AccountsServant;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AccountsServantPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Accounts Servant Assistant1 Responsibility
                case "AccountsServantAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant1PersonID));
                        AssignmentName = context.ProgramUI.AccountsServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AccountsServantAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Accounts Servant Assistant2 Responsibility
                case "AccountsServantAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AccountsServantAssistant2PersonID));
                        AssignmentName = context.ProgramUI.AccountsServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AccountsServantAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Service Overseer

                #region Service Overseer Responsibility
                // Selecting a holder does not touch any expander flag, so the accordion state is
                // the same after the dialog closes.
                case "ServiceOverseer":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ServiceOverseerPersonID));
                        AssignmentName = context.ProgramUI.ServiceOverseer;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.ServiceOverseerPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Service Overseer Assistant1 Responsibility
                case "ServiceOverseerAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant1PersonID));
                        AssignmentName = context.ProgramUI.ServiceOverseer + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.ServiceOverseerAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Service Overseer Assistant2 Responsibility
                case "ServiceOverseerAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.ServiceOverseerAssistant2PersonID));
                        AssignmentName = context.ProgramUI.ServiceOverseer + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.ServiceOverseerAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Literature Servant

                #region Literature Servant Responsibility
                // The literature servant slots use ui.LiteratureServant as the heading base.
                case "LiteratureServant":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LiteratureServantPersonID));

                        AssignmentName = context.ProgramUI.LiteratureServant;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.LiteratureServantPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Literature Servant Assistant1 Responsibility
                case "LiteratureServantAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant1PersonID));

                        AssignmentName = context.ProgramUI.LiteratureServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.LiteratureServantAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Literature Servant Assistant2 Responsibility
                case "LiteratureServantAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LiteratureServantAssistant2PersonID));

                        AssignmentName = context.ProgramUI.LiteratureServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.LiteratureServantAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Territory Servant

                #region Territory Servant Responsibility
                // The territory servant slots write TerritoryServantPersonID and its two assistant
                // fields.
                case "TerritoryServant":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.TerritoryServantPersonID));
                        AssignmentName = context.ProgramUI.TerritoryServant;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.TerritoryServantPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Territory Servant Assistant1 Responsibility
                case "TerritoryServantAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant1PersonID));

                        AssignmentName = context.ProgramUI.TerritoryServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.TerritoryServantAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Territory Servant Assistant2 Responsibility
                case "TerritoryServantAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.TerritoryServantAssistant2PersonID));

                        AssignmentName = context.ProgramUI.TerritoryServant + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.TerritoryServantAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Life and Ministry Meeting Overseer

                #region LMMO Responsibility
                // Key "LMMO" uses ui.LifeAndMinistryMeetingOverseer as its heading; its assistant
                // keys add the assistant suffix.
                case "LMMO":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LMMOPersonID));

                        AssignmentName = context.ProgramUI.LifeAndMinistryMeetingOverseer;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.LMMOPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region LMMO Assistant1 Responsibility
                case "LMMOAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LMMOAssistant1PersonID));

                        AssignmentName = context.ProgramUI.LifeAndMinistryMeetingOverseer + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.LMMOAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region LMMO Assistant2 Responsibility
                case "LMMOAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.LMMOAssistant2PersonID));

                        AssignmentName = context.ProgramUI.LifeAndMinistryMeetingOverseer + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.LMMOAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Auxiliary Counselor

                #region AuxiliaryCounselor Responsibility
                // The auxiliary counselor slots write AuxiliaryCounselorPersonID and its two
                // assistant fields.
                case "AuxiliaryCounselor":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AuxiliaryCounselorPersonID));

                        AssignmentName = context.ProgramUI.AuxiliaryCounselor;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AuxiliaryCounselorPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region AuxiliaryCounselor Assistant1 Responsibility
                case "AuxiliaryCounselorAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AuxiliaryCounselorAssistant1PersonID));

                        AssignmentName = context.ProgramUI.AuxiliaryCounselor + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AuxiliaryCounselorAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region AuxiliaryCounselor Assistant2 Responsibility
                case "AuxiliaryCounselorAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.AuxiliaryCounselorAssistant2PersonID));

                        AssignmentName = context.ProgramUI.AuxiliaryCounselor + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.AuxiliaryCounselorAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Watchtower Study Conductor

                #region WatchtowerStudyConductor Responsibility
                // The main Watchtower study conductor slot's heading is
                // ui.WatchtowerStudyConductor.
                case "WatchtowerStudyConductor":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.WatchtowerStudyConductorPersonID));
                        AssignmentName = context.ProgramUI.WatchtowerStudyConductor;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.WatchtowerStudyConductorPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region WatchtowerStudyConductor Assistant1 Responsibility
                case "WatchtowerStudyConductorAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.WatchtowerStudyConductorAssistant1PersonID));
                        // Both Watchtower assistant headings start from ui.Watchtower rather than
                        // ui.WatchtowerStudyConductor, so the dialog heading differs from the text
                        // DescribeResponsibilities reports for these slots.
                        AssignmentName = context.ProgramUI.Watchtower + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.WatchtowerStudyConductorAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region WatchtowerStudyConductor Assistant2 Responsibility
                case "WatchtowerStudyConductorAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.WatchtowerStudyConductorAssistant2PersonID));
                        AssignmentName = context.ProgramUI.Watchtower + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.WatchtowerStudyConductorAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Kingdom Hall Operating Committee

                #region Kingdom Hall Operating Committee Responsibility
                // The three committee keys end in 1, 2 and 3. They share one heading with no
                // assistant suffix, so the dialog text is the same for all three.
                case "KingdomHallOperatingCommittee1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee1PersonID));

                        AssignmentName = context.ProgramUI.KingdomHallOperatingCommittee;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.KingdomHallOperatingCommittee1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Kingdom Hall Operating Committee Responsibility
                case "KingdomHallOperatingCommittee2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee2PersonID));

                        AssignmentName = context.ProgramUI.KingdomHallOperatingCommittee;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.KingdomHallOperatingCommittee2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Kingdom Hall Operating Committee Responsibility
                case "KingdomHallOperatingCommittee3":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.KingdomHallOperatingCommittee3PersonID));

                        AssignmentName = context.ProgramUI.KingdomHallOperatingCommittee;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.KingdomHallOperatingCommittee3PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Maintenance Coordinator

                #region Maintenance Coordinator Responsibility
                // The maintenance coordinator slots write MaintenanceCoordinatorPersonID and its
                // two assistant fields.
                case "MaintenanceCoordinator":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorPersonID));
                        AssignmentName = context.ProgramUI.MaintenanceCoordinator;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.MaintenanceCoordinatorPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Maintenance Coordinator Assistant1 Responsibility
                case "MaintenanceCoordinatorAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant1PersonID));
                        AssignmentName = context.ProgramUI.MaintenanceCoordinator + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.MaintenanceCoordinatorAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Maintenance Coordinator Assistant2 Responsibility
                case "MaintenanceCoordinatorAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.MaintenanceCoordinatorAssistant2PersonID));
                        AssignmentName = context.ProgramUI.MaintenanceCoordinator + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.MaintenanceCoordinatorAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Cleaning Coordinator

                #region Cleaning Coordinator Responsibility
                // The cleaning coordinator slots use ui.CleaningCoordinator as the heading base.
                case "CleaningCoordinator":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorPersonID));

                        AssignmentName = context.ProgramUI.CleaningCoordinator;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CleaningCoordinatorPersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Cleaning Coordinator Assistant1 Responsibility
                case "CleaningCoordinatorAssistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant1PersonID));

                        AssignmentName = context.ProgramUI.CleaningCoordinator + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CleaningCoordinatorAssistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Cleaning Coordinator Assistant2 Responsibility
                case "CleaningCoordinatorAssistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CleaningCoordinatorAssistant2PersonID));

                        AssignmentName = context.ProgramUI.CleaningCoordinator + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CleaningCoordinatorAssistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Custom Responsibility1

                #region Custom Responsibility1 Responsibility
                case "CustomResponsibility1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility1PersonID));

                        // The main custom slot passes CustomResponsibility1Title to AssignmentName
                        // as is, so a null title leaves the heading null.
                        AssignmentName = context.Congregation.CustomResponsibility1Title;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CustomResponsibility1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Custom Responsibility1 Assistant1 Responsibility
                case "CustomResponsibility1Assistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility1Assistant1PersonID));

                        // The assistant headings use concatenation, so a null title becomes empty
                        // and the heading begins with ui.SPACECHAR.
                        AssignmentName = context.Congregation.CustomResponsibility1Title + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CustomResponsibility1Assistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Custom Responsibility1 Assistant2 Responsibility
                case "CustomResponsibility1Assistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility1Assistant2PersonID));

                        AssignmentName = context.Congregation.CustomResponsibility1Title + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CustomResponsibility1Assistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Custom Responsibility2

                #region Custom Responsibility2 Responsibility
                case "CustomResponsibility2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility2PersonID));

                        // The CustomResponsibility2 keys read CustomResponsibility2Title fresh
                        // each time. A renamed title shows up the next time the dialog opens.
                        AssignmentName = context.Congregation.CustomResponsibility2Title;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CustomResponsibility2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Custom Responsibility2 Assistant1 Responsibility
                case "CustomResponsibility2Assistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility2Assistant1PersonID));

                        AssignmentName = context.Congregation.CustomResponsibility2Title + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CustomResponsibility2Assistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Custom Responsibility2 Assistant2 Responsibility
                case "CustomResponsibility2Assistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility2Assistant2PersonID));

                        AssignmentName = context.Congregation.CustomResponsibility2Title + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CustomResponsibility2Assistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion

                #region Custom Responsibility3

                #region Custom Responsibility3 Responsibility
                case "CustomResponsibility3":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility3PersonID));

                        // The CustomResponsibility3 keys are the last cases in the switch. Any key
                        // not listed falls through with no dialog and no change.
                        AssignmentName = context.Congregation.CustomResponsibility3Title;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CustomResponsibility3PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Custom Responsibility3 Assistant1 Responsibility
                case "CustomResponsibility3Assistant1":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility3Assistant1PersonID));

                        AssignmentName = context.Congregation.CustomResponsibility3Title + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CustomResponsibility3Assistant1PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #region Custom Responsibility3 Assistant2 Responsibility
                case "CustomResponsibility3Assistant2":
                    {
                        SelectedPerson = context.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(context.Congregation.CustomResponsibility3Assistant2PersonID));

                        AssignmentName = context.Congregation.CustomResponsibility3Title + context.ProgramUI.SPACECHAR + context.ProgramUI.AssistantWithBrackets;
                        if (new CongregationAssignee() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                        {
                            context.Congregation.CustomResponsibility3Assistant2PersonID = SelectedPerson != null ? SelectedPerson.ID : 0;
                        }
                        break;
                    }
                #endregion

                #endregion
            }
            // Runs after every key, including an unknown one or a cancelled dialog. Every name
            // property is then re-read from context.Congregation, so changes made elsewhere while
            // the dialog was open also appear.
            RaisePersonNamesChanged();
        }

        /// <summary>
        /// Sets SelectedPerson to null. This only changes the dialog's pending choice; the stored
        /// ID becomes 0 only if the dialog then closes with true.
        /// </summary>
        public ICommand ClearPerson
        {
            get
            {
                // A new RelayCommand is built on each read, paired with CanClearPerson as its
                // enabled check.
                return new RelayCommand(() => SelectedPerson = null, CanClearPerson);
            }
        }

        /// <summary>
        /// Enabled only while a person is selected, so clearing an empty choice is not offered.
        /// </summary>
        private bool CanClearPerson()
        {
            return SelectedPerson != null;
        }

        #endregion
    }
}
