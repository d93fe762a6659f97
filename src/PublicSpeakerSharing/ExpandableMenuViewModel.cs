/*
 * Tracks whether each of fifteen menu sections is expanded and keeps an accordion rule: opening
 * one section closes all the others. Each section has a command that flips its IsExpanded
 * property, and each property setter raises PropertyChanged and, only when set to true, calls
 * CollapseOtherSections, which sets the other fourteen flags to false through their own setters.
 * All writes to the backing fields go through those setters, so at most one section is open at any
 * time. Two more commands start a process on the data maintenance logs folder path and flip the
 * Sample flag on the shared congregation.
 */
using System;

using System.Windows.Input;

using System.Windows.Interop;

namespace PublicSpeakerSharing
{
    using System;

    using System.Collections.Concurrent;


    using System.Diagnostics;


    using System.Windows;

    using System.Windows.Input;

    using MicroMvvm;

    /// <summary>
    /// ObservableObject supplies RaisePropertyChanged, which each IsExpanded setter uses to tell
    /// bound views about the change.
    /// </summary>
    internal sealed class ExpandableMenuViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Used only by ChangeSampleCongregation, which changes the Sample flag on its
        /// Congregation.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;
        /// <summary>
        /// Backing fields for the fifteen sections. All start false, so every section begins
        /// collapsed. Write them only through their properties, or the notification and the
        /// accordion rule are skipped.
        /// </summary>
        private bool isExpandedGettingStarted;
        private bool isExpandedInstallingUpdating;
        private bool isExpandedImportExport;
        private bool isExpandedRoles;
        private bool isExpandedCongregation;
        private bool isExpandedCongregationSharing;
        private bool isExpandedPersons;
        private bool isExpandedSchedule;
        private bool isExpandedTerritories;
        private bool isExpandedNWPublisherApp;
        private bool isExpandedNWPublisherAppSettings;
        private bool isExpandedPrintingEmailing;
        private bool isExpandedReportsSchedules;
        private bool isExpandedMe;
        private bool isExpandedOther;
        /// <summary>
        /// The reference is stored as given and is not read until the ChangeSampleCongregation
        /// command runs.
        /// </summary>
        public ExpandableMenuViewModel(CongregationDataViewModel congregationData)
        {
            this.congregationData = congregationData;
        }

        /// <summary>
        /// Each read of a command property builds a new RelayCommand. The command keeps no state
        /// beyond its delegate, so any two instances act the same way.
        /// </summary>
        public System.Windows.Input.ICommand ExpandGettingStarted
        {
            get
            {
                // Flipping to true goes through the setter, which closes the other sections.
                // Flipping to false closes only this one, so every section can end up collapsed.
                return new MicroMvvm.RelayCommand(new System.Action(() => { IsExpandedGettingStarted = !IsExpandedGettingStarted; }));
            }
        }

        public System.Windows.Input.ICommand ExpandInstallingUpdating
        {
            get
            {
                // A named private method does the same toggle as the lambda form used by
                // GettingStarted.
                return new MicroMvvm.RelayCommand(new System.Action(ToggleInstallingUpdating));
            }
        }

        /// <summary>
        /// Reads the flag and writes its negation through the property, so opening this section
        /// still closes the others.
        /// </summary>
        private void ToggleInstallingUpdating()
        {
            IsExpandedInstallingUpdating = !IsExpandedInstallingUpdating;
        }

        public System.Windows.Input.ICommand ExpandImportExport
        {
            get
            {
                return new MicroMvvm.RelayCommand(new System.Action(ToggleImportExport));
            }
        }

        /// <summary>
        /// Example: with Roles open, the first run sets ImportExport to true and Roles to false. A
        /// second run sets ImportExport to false, leaving every section closed.
        /// </summary>
        private void ToggleImportExport()
        {
            IsExpandedImportExport = !IsExpandedImportExport;
        }

        public System.Windows.Input.ICommand ExpandRoles
        {
            get
            {
                // Toggles the Roles section, using the same lambda form as GettingStarted.
                return new MicroMvvm.RelayCommand(new System.Action(() => { IsExpandedRoles = !IsExpandedRoles; }));
            }
        }

        public System.Windows.Input.ICommand ExpandCongregation
        {
            get
            {
                // Toggles the Congregation section. The Sample flag on the congregation is handled
                // by a separate command below.
                return new MicroMvvm.RelayCommand(new System.Action(() => { IsExpandedCongregation = !IsExpandedCongregation; }));
            }
        }

        public System.Windows.Input.ICommand ExpandCongregationSharing
        {
            get
            {
                return new MicroMvvm.RelayCommand(new System.Action(ToggleCongregationSharing));
            }
        }

        /// <summary>
        /// Writing isExpandedCongregationSharing directly would skip both the notification and the
        /// closing of other sections.
        /// </summary>
        private void ToggleCongregationSharing()
        {
            IsExpandedCongregationSharing = !IsExpandedCongregationSharing;
        }

        public System.Windows.Input.ICommand ExpandPersons
        {
            get
            {
                // All Expand commands are built without a CanExecute delegate, in both the lambda
                // form and the named-method form.
                return new MicroMvvm.RelayCommand(new System.Action(TogglePersons));
            }
        }

        private void TogglePersons()
        {
            IsExpandedPersons = !IsExpandedPersons;
        }

        public System.Windows.Input.ICommand ExpandSchedule
        {
            get
            {
                return new MicroMvvm.RelayCommand(new System.Action(ToggleSchedule));
            }
        }

        private void ToggleSchedule()
        {
            IsExpandedSchedule = !IsExpandedSchedule;
        }

        public System.Windows.Input.ICommand ExpandTerritories
        {
            get
            {
                // Territories follows the same toggle-through-setter pattern as every other
                // section.
                return new MicroMvvm.RelayCommand(new System.Action(ToggleTerritories));
            }
        }

        private void ToggleTerritories()
        {
            IsExpandedTerritories = !IsExpandedTerritories;
        }

        public System.Windows.Input.ICommand ExpandNWPublisherApp
        {
            get
            {
                // NWPublisherApp and NWPublisherAppSettings are separate sections, so opening one
                // closes the other.
                return new MicroMvvm.RelayCommand(new System.Action(() => { IsExpandedNWPublisherApp = !IsExpandedNWPublisherApp; }));
            }
        }

        public System.Windows.Input.ICommand ExpandNWPublisherAppSettings
        {
            get
            {
                return new MicroMvvm.RelayCommand(new System.Action(ToggleNWPublisherAppSettings));
            }
        }

        private void ToggleNWPublisherAppSettings()
        {
            IsExpandedNWPublisherAppSettings = !IsExpandedNWPublisherAppSettings;
        }

        public System.Windows.Input.ICommand ExpandPrintingEmailing
        {
            get
            {
                // The toggle command for the PrintingEmailing section.
                return new MicroMvvm.RelayCommand(new System.Action(TogglePrintingEmailing));
            }
        }

        private void TogglePrintingEmailing()
        {
            IsExpandedPrintingEmailing = !IsExpandedPrintingEmailing;
        }

        public System.Windows.Input.ICommand ExpandReportsSchedules
        {
            get
            {
                return new MicroMvvm.RelayCommand(new System.Action(ToggleReportsSchedules));
            }
        }

        private void ToggleReportsSchedules()
        {
            IsExpandedReportsSchedules = !IsExpandedReportsSchedules;
        }

        public System.Windows.Input.ICommand ExpandMe
        {
            get
            {
                // The toggle command for the Me section.
                return new MicroMvvm.RelayCommand(new System.Action(ToggleMe));
            }
        }

        private void ToggleMe()
        {
            IsExpandedMe = !IsExpandedMe;
        }

        public System.Windows.Input.ICommand ExpandOther
        {
            get
            {
                // Other is the last of the fifteen sections that CollapseOtherSections checks.
                return new MicroMvvm.RelayCommand(new System.Action(ToggleOther));
            }
        }

        private void ToggleOther()
        {
            IsExpandedOther = !IsExpandedOther;
        }

        /// <summary>
        /// Does not touch any menu section, so running it leaves the expanded state unchanged.
        /// </summary>
        public System.Windows.Input.ICommand OpenDataMaintenanceLogs
        {
            get
            {
                return new MicroMvvm.RelayCommand(new System.Action(OpenDataMaintenanceLogsFolder));
            }
        }

        private void OpenDataMaintenanceLogsFolder()
        {
            // Starts a process whose file name is the logs folder constant, so the folder itself
            // is the target rather than a program.
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = NWS_Desktop.UI_Objects.ProgramConstants.DATA_MAINTENANCE_LOGS_FOLDER;
            // An empty Verb asks for no particular action, so the default for that path applies.
            process.StartInfo.Verb = string.Empty;
            try
            {
                // Any exception from Start is caught and dropped, so the command never raises an
                // error and gives no feedback when the folder cannot be opened.
                process.Start();
            }
            catch (System.Exception)
            {
            }
        }

        public System.Windows.Input.ICommand ChangeSampleCongregation
        {
            get
            {
                // Flips Sample straight on the Congregation object. This view model raises no
                // PropertyChanged for it, so updates on screen depend on the Congregation type
                // itself.
                return new MicroMvvm.RelayCommand(new System.Action(() => { congregationData.Congregation.Sample = !congregationData.Congregation.Sample; }));
            }
        }

        /// <summary>
        /// Every section property uses the same guarded setter. The equality check stops repeat
        /// notifications and ends the recursion, because CollapseOtherSections writes false and
        /// setters that are already false return at once.
        /// </summary>
        public bool IsExpandedGettingStarted
        {
            get
            {
                return isExpandedGettingStarted;
            }

            set
            {
                // Example: with Roles open, setting this to true stores it and notifies.
                // CollapseOtherSections then sets Roles to false with one notification, and the
                // other thirteen are already false, so they do nothing.
                if (isExpandedGettingStarted != value)
                {
                    isExpandedGettingStarted = value;
                    // This section's change is announced before the others close, so bindings see
                    // the new section open first and the old one close after.
                    RaisePropertyChanged("IsExpandedGettingStarted");
                    // Only expanding starts the collapse. Collapsing never touches other sections,
                    // so it cannot reopen or close anything else.
                    if (value)
                    {
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.GettingStarted);
                    }
                }
            }
        }

        public bool IsExpandedInstallingUpdating
        {
            get
            {
                return isExpandedInstallingUpdating;
            }

            set
            {
                if (isExpandedInstallingUpdating != value)
                {
                    isExpandedInstallingUpdating = value;
                    RaisePropertyChanged("IsExpandedInstallingUpdating");
                    if (value)
                    {
                        // Passes its own MenuSection value so CollapseOtherSections skips this
                        // flag. Passing a different section's value would close the section that
                        // was just opened.
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.InstallingUpdating);
                    }
                }
            }
        }

        public bool IsExpandedImportExport
        {
            get
            {
                return isExpandedImportExport;
            }

            set
            {
                if (isExpandedImportExport != value)
                {
                    isExpandedImportExport = value;
                    RaisePropertyChanged("IsExpandedImportExport");
                    if (value)
                    {
                        // ImportExport follows the same guarded setter and passes its own section
                        // value.
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.ImportExport);
                    }
                }
            }
        }

        public bool IsExpandedRoles
        {
            get
            {
                return isExpandedRoles;
            }

            set
            {
                if (isExpandedRoles != value)
                {
                    isExpandedRoles = value;
                    RaisePropertyChanged("IsExpandedRoles");
                    if (value)
                    {
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.Roles);
                    }
                }
            }
        }

        public bool IsExpandedCongregation
        {
            get
            {
                return isExpandedCongregation;
            }

            set
            {
                if (isExpandedCongregation != value)
                {
                    isExpandedCongregation = value;
                    RaisePropertyChanged("IsExpandedCongregation");
                    if (value)
                    {
                        // Congregation passes its own section value here. Expanding it does not
                        // touch the congregation data.
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.Congregation);
                    }
                }
            }
        }

        public bool IsExpandedCongregationSharing
        {
            get
            {
                return isExpandedCongregationSharing;
            }

            set
            {
                if (isExpandedCongregationSharing != value)
                {
                    isExpandedCongregationSharing = value;
                    RaisePropertyChanged("IsExpandedCongregationSharing");
                    if (value)
                    {
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.CongregationSharing);
                    }
                }
            }
        }

        public bool IsExpandedPersons
        {
            get
            {
                return isExpandedPersons;
            }

            set
            {
                if (isExpandedPersons != value)
                {
                    isExpandedPersons = value;
                    RaisePropertyChanged("IsExpandedPersons");
                    if (value)
                    {
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.Persons);
                    }
                }
            }
        }

        public bool IsExpandedSchedule
        {
            get
            {
                return isExpandedSchedule;
            }

            set
            {
                if (isExpandedSchedule != value)
                {
                    isExpandedSchedule = value;
                    RaisePropertyChanged("IsExpandedSchedule");
                    if (value)
                    {
                        // Schedule passes its own section value; any other value would immediately
                        // close it again.
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.Schedule);
                    }
                }
            }
        }

        public bool IsExpandedTerritories
        {
            get
            {
                return isExpandedTerritories;
            }

            set
            {
                if (isExpandedTerritories != value)
                {
                    isExpandedTerritories = value;
                    RaisePropertyChanged("IsExpandedTerritories");
                    if (value)
                    {
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.Territories);
                    }
                }
            }
        }

        public bool IsExpandedNWPublisherApp
        {
            get
            {
                return isExpandedNWPublisherApp;
            }

            set
            {
                if (isExpandedNWPublisherApp != value)
                {
                    isExpandedNWPublisherApp = value;
                    RaisePropertyChanged("IsExpandedNWPublisherApp");
                    if (value)
                    {
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.NWPublisherApp);
                    }
                }
            }
        }

        public bool IsExpandedNWPublisherAppSettings
        {
            get
            {
                return isExpandedNWPublisherAppSettings;
            }

            set
            {
                if (isExpandedNWPublisherAppSettings != value)
                {
                    isExpandedNWPublisherAppSettings = value;
                    RaisePropertyChanged("IsExpandedNWPublisherAppSettings");
                    if (value)
                    {
                        // NWPublisherAppSettings passes its own value, so it closes NWPublisherApp
                        // rather than itself.
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.NWPublisherAppSettings);
                    }
                }
            }
        }

        public bool IsExpandedPrintingEmailing
        {
            get
            {
                return isExpandedPrintingEmailing;
            }

            set
            {
                if (isExpandedPrintingEmailing != value)
                {
                    isExpandedPrintingEmailing = value;
                    RaisePropertyChanged("IsExpandedPrintingEmailing");
                    if (value)
                    {
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.PrintingEmailing);
                    }
                }
            }
        }

        public bool IsExpandedReportsSchedules
        {
            get
            {
                return isExpandedReportsSchedules;
            }

            set
            {
                if (isExpandedReportsSchedules != value)
                {
                    isExpandedReportsSchedules = value;
                    RaisePropertyChanged("IsExpandedReportsSchedules");
                    if (value)
                    {
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.ReportsSchedules);
                    }
                }
            }
        }

        public bool IsExpandedMe
        {
            get
            {
                return isExpandedMe;
            }

            set
            {
                if (isExpandedMe != value)
                {
                    isExpandedMe = value;
                    RaisePropertyChanged("IsExpandedMe");
                    if (value)
                    {
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.Me);
                    }
                }
            }
        }

        public bool IsExpandedOther
        {
            get
            {
                return isExpandedOther;
            }

            set
            {
                if (isExpandedOther != value)
                {
                    isExpandedOther = value;
                    RaisePropertyChanged("IsExpandedOther");
                    if (value)
                    {
                        // Other is the last section, and it follows the same rule as the fourteen
                        // before it.
                        CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection.Other);
                    }
                }
            }
        }

        /// <summary>
        /// Sets every section flag except the given one to false, going through each property.
        /// Because at most one other section can be open, a call normally makes at most one real
        /// change and one notification. A new section needs a field, a property, a command and a
        /// check here, or it will stay open when others expand.
        /// </summary>
        private void CollapseOtherSections(NWS_Desktop.UI_Objects.Enums.MenuSection section)
        {
            // Each check compares against the section that was just opened and skips only that
            // one.
            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.GettingStarted)
            {
                // Setting false on a section that is already collapsed does nothing, because its
                // setter's equality check returns early. Setting false never calls back into this
                // method.
                IsExpandedGettingStarted = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.InstallingUpdating)
            {
                IsExpandedInstallingUpdating = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.ImportExport)
            {
                IsExpandedImportExport = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.Roles)
            {
                IsExpandedRoles = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.Congregation)
            {
                IsExpandedCongregation = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.CongregationSharing)
            {
                IsExpandedCongregationSharing = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.Persons)
            {
                IsExpandedPersons = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.Schedule)
            {
                IsExpandedSchedule = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.Territories)
            {
                IsExpandedTerritories = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.NWPublisherApp)
            {
                IsExpandedNWPublisherApp = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.NWPublisherAppSettings)
            {
                IsExpandedNWPublisherAppSettings = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.PrintingEmailing)
            {
                IsExpandedPrintingEmailing = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.ReportsSchedules)
            {
                IsExpandedReportsSchedules = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.Me)
            {
                IsExpandedMe = false;
            }

            if (section != NWS_Desktop.UI_Objects.Enums.MenuSection.Other)
            {
                // After the last check, the section passed in is the only one that can still be
                // true.
                IsExpandedOther = false;
            }
        }
    }
}
