/*
 * Backs a territory settings screen by exposing congregation territory options as bindable
 * properties that read and write straight through to the shared congregation model. Most per-type
 * settings are stored four times, once per territory type, and a selected type index decides which
 * copy each property reaches, so changing that index re-raises change notifications for all of
 * them. The address sort order is kept as a list of up to three keys, edited through separate
 * first, second and third selectors that rebuild the list and then refresh themselves under a
 * guard flag. Some switches are limited to certain registration statuses or need a confirmation
 * dialog, and commands manage address languages, the notification email text and the map cache
 * folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing;

public sealed partial class TerritorySettingsViewModel : ObservableObject
{
    /// <summary>
    /// Shared congregation model that nearly every property reads from and writes to, so edits here
    /// change the live settings at once rather than a private copy.
    /// </summary>
    private readonly CongregationDataViewModel congregationData;

    /// <summary>
    /// Kept in a field so the same delegate instance is attached to each selected address language.
    /// </summary>
    private PropertyChangedEventHandler languageChangedHandler;

    /// <summary>
    /// Options for the default map overlay selector; filled once in the constructor.
    /// </summary>
    private List<IdNameItem> mapOverlays;

    /// <summary>
    /// The address language being edited; a null value means nothing is selected and disables the
    /// delete command.
    /// </summary>
    private Language selectedAddressLanguage;

    /// <summary>
    /// Local copy of the chosen overlay item; only its ID is stored in the territory model.
    /// </summary>
    private IdNameItem selectedAppDefaultMapOverlay;

    /// <summary>
    /// Numeric position of the territory type being edited; it is cast straight to the territory
    /// type enum, so the order of the type choices must match the enum's numeric values.
    /// </summary>
    private int selectedTerritoryTypeIndex;

    /// <summary>
    /// True only while the address sort selectors are being refreshed, so that values written back
    /// by bindings during that refresh are ignored.
    /// </summary>
    private bool isRefreshingAddressSort;

    /// <summary>
    /// Working copy of the notification email text while its edit window is open.
    /// </summary>
    private string emailMessage;

    /// <summary>
    /// Plain property with no change notification, so replacing the list after binding does not
    /// update the view.
    /// </summary>
    public List<IdNameItem> MapOverlays
    {
        get
        {
            return this.mapOverlays;
        }
        set
        {
            this.mapOverlays = value;
        }
    }

    /// <summary>
    /// Turning the switch on or off each needs a confirmation dialog, and a declined dialog leaves
    /// the stored value unchanged.
    /// </summary>
    public bool EnableAddressLanguageNWScheduler
    {
        get
        {
            return this.congregationData.CongregationTerritory.EnableAddressLanguageNWScheduler;
        }
        set
        {
            if (value != this.congregationData.CongregationTerritory.EnableAddressLanguageNWScheduler)
            {
                if (value)
                {
                    // Enabling asks for confirmation through a detail dialog; the new value is
                    // stored only when the dialog returns true, and a closed or cancelled dialog
                    // counts as false.
                    if (new DetailMessageDialog(this.congregationData.ProgramUI.TerritoryAddressLanguageEnableMessage, this.congregationData.ProgramUI.AreYouSure)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog().GetValueOrDefault())
                    {
                        this.congregationData.CongregationTerritory.EnableAddressLanguageNWScheduler = value;
                    }
                }
                else if (new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog().GetValueOrDefault())
                {
                    // Disabling also clears the four per-type flags that show the address language
                    // to publishers, so none stays on while the feature is off.
                    this.congregationData.CongregationTerritory.EnableAddressLanguageNWScheduler = value;
                    CongregationTerritory congregationTerritory = this.congregationData.CongregationTerritory;
                    CongregationTerritory congregationTerritory2 = this.congregationData.CongregationTerritory;
                    // Both locals point to the same territory object; the chained assignment sets
                    // all four type flags to false in one statement.
                    congregationTerritory.ShowAddressLanguageNWPublisherInPerson = (congregationTerritory2.ShowAddressLanguageNWPublisherPhone = (congregationTerritory2.ShowAddressLanguageNWPublisherBusiness = (congregationTerritory2.ShowAddressLanguageNWPublisherLetterWriting = false)));
                }
                // Raised even when the dialog was declined, so a toggle that the user flipped
                // rereads the unchanged stored value and flips back.
                RaisePropertyChanged("EnableAddressLanguageNWScheduler");
            }
        }
    }

    /// <summary>
    /// Selecting a language subscribes the shared handler to its change events, so any later edit
    /// to that language tells the territory model that languages changed.
    /// </summary>
    public Language SelectedAddressLanguage
    {
        get
        {
            return this.selectedAddressLanguage;
        }
        set
        {
            if (this.selectedAddressLanguage != value)
            {
                this.selectedAddressLanguage = value;
                RaisePropertyChanged("SelectedAddressLanguage");
                // The derived selection flag is raised alongside, since it depends on this value.
                RaisePropertyChanged("IsAddressLanguageSelected");
                if (value != null)
                {
                    this.selectedAddressLanguage.PropertyChanged += this.languageChangedHandler;
                }
            }
        }
    }

    /// <summary>
    /// True when a language is selected; lets the view enable the language editing fields.
    /// </summary>
    public bool IsAddressLanguageSelected => this.SelectedAddressLanguage != null;

    /// <summary>
    /// Zero means self-assignment is off and is always allowed; any non-zero option is accepted
    /// only under the free trial or congregation gold status, otherwise an upgrade notice is shown.
    /// </summary>
    public int AllowSelfAssignTerritoriesOption
    {
        get
        {
            return this.congregationData.CongregationTerritory.AllowSelfAssignTerritoriesOption;
        }
        set
        {
            if (this.congregationData.CongregationTerritory.AllowSelfAssignTerritoriesOption != value)
            {
                if (value != 0 && this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold)
                {
                    new MessageDialog2(this.congregationData.ProgramUI.FeatureAvailableInCongregationGold)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                    // Returns without raising a change, so the bound control keeps showing the
                    // stored option.
                    return;
                }
                this.congregationData.CongregationTerritory.AllowSelfAssignTerritoriesOption = value;
                RaisePropertyChanged("AllowSelfAssignTerritoriesOption");
                // Switching back to zero deletes every existing assignment marked as
                // self-assigned, one by one through the congregation model.
                if (value == 0)
                {
                    foreach (TerritoryAssignment item in this.congregationData.TerritoryAssignmentsList.Where((TerritoryAssignment a) => a.AllowSelfAssign))
                    {
                        this.congregationData.DeleteAssignment2(item.ID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turning working notes on has the same status limit as self-assignment; turning them off is
    /// always allowed.
    /// </summary>
    public bool ShowTerritoryWorkingNotes
    {
        get
        {
            return this.congregationData.CongregationTerritory.ShowTerritoryWorkingNotes;
        }
        set
        {
            if (this.congregationData.CongregationTerritory.ShowTerritoryWorkingNotes != value)
            {
                if (value && this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold)
                {
                    new MessageDialog2(this.congregationData.ProgramUI.FeatureAvailableInCongregationGold)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                    // Leaves the stored value as it was and skips the notification after showing
                    // the upgrade message.
                    return;
                }
                this.congregationData.CongregationTerritory.ShowTerritoryWorkingNotes = value;
                RaisePropertyChanged("ShowTerritoryWorkingNotes");
            }
        }
    }

    /// <summary>
    /// Setting null clears the selection here but leaves the stored overlay ID untouched.
    /// </summary>
    public IdNameItem SelectedAppDefaultMapOverlay
    {
        get
        {
            return this.selectedAppDefaultMapOverlay;
        }
        set
        {
            if (this.selectedAppDefaultMapOverlay != value)
            {
                this.selectedAppDefaultMapOverlay = value;
                RaisePropertyChanged("SelectedAppDefaultMapOverlay");
                if (value != null)
                {
                    // Only the overlay ID is saved in the territory model; the item itself stays
                    // in this view model.
                    this.congregationData.CongregationTerritory.AppTerritoryMapOverlayID = value.ID;
                }
            }
        }
    }

    /// <summary>
    /// Numeric date format code for not-at-home times; a change also refreshes the sample display.
    /// </summary>
    public int SelectedTerritoryNotHomeDateFormat
    {
        get
        {
            return this.congregationData.CongregationTerritory.TerritoriesNotHomeDateFormat;
        }
        set
        {
            if (this.congregationData.CongregationTerritory.TerritoriesNotHomeDateFormat != value)
            {
                this.congregationData.CongregationTerritory.TerritoriesNotHomeDateFormat = value;
                RaisePropertyChanged("SelectedTerritoryNotHomeDateFormat");
                RaisePropertyChanged("TerritoryNotHomeDisplayExample");
            }
        }
    }

    /// <summary>
    /// Numeric time format code, paired with the date format above; it too refreshes the sample
    /// display.
    /// </summary>
    public int SelectedTerritoryNotHomeTimeFormat
    {
        get
        {
            return this.congregationData.CongregationTerritory.TerritoriesNotHomeTimeFormat;
        }
        set
        {
            if (this.congregationData.CongregationTerritory.TerritoriesNotHomeTimeFormat != value)
            {
                this.congregationData.CongregationTerritory.TerritoriesNotHomeTimeFormat = value;
                RaisePropertyChanged("SelectedTerritoryNotHomeTimeFormat");
                RaisePropertyChanged("TerritoryNotHomeDisplayExample");
            }
        }
    }

    /// <summary>
    /// Formats one fixed sample timestamp with the chosen date and time formats, so the user can
    /// preview the result; it is recomputed on every read.
    /// </summary>
    public string TerritoryNotHomeDisplayExample => HelperMethods.FormatScheduleDateTime(this.congregationData, new DateTime(2018, 1, 20, 10, 44, 0, 0), this.SelectedTerritoryNotHomeDateFormat, this.SelectedTerritoryNotHomeTimeFormat);

    /// <summary>
    /// Changing the edited territory type re-raises every property that reads a per-type copy, so
    /// the view shows the settings of the newly chosen type.
    /// </summary>
    public int TerritorSettingsSelectedTerritoryTypeIndex
    {
        get
        {
            return this.selectedTerritoryTypeIndex;
        }
        set
        {
            if (this.selectedTerritoryTypeIndex != value)
            {
                this.selectedTerritoryTypeIndex = value;
                RaisePropertyChanged("TerritorSettingsSelectedTerritoryTypeIndex");
                // Raises a property that this class does not define, so any binding to it must be
                // resolved elsewhere.
                RaisePropertyChanged("TerritoryAddressLanguagesExamples");
                RaisePropertyChanged("AppTerritoryShowMapAtHomeButton");
                RaisePropertyChanged("AppTerritoryShowMapNotHomeButton");
                RaisePropertyChanged("AppTerritoryShowMapDoNotCallButton");
                RaisePropertyChanged("AppTerritoryAddressShowSuburb");
                RaisePropertyChanged("AppTerritoryAddressShowPostalCode");
                RaisePropertyChanged("AppTerritoryShowMapCustom1Button");
                RaisePropertyChanged("AppTerritoryShowMapCustom2Button");
                RaisePropertyChanged("AppTerritoryShowMapCustom3Button");
                RaisePropertyChanged("AppTerritoryAddressSort");
                RaisePropertyChanged("AppTerritoryShowAddressLanguageNWPublisher");
                // The sort selectors depend on the per-type sort list, so they are refreshed too,
                // under the guard flag.
                RefreshAddressSortProperties();
            }
        }
    }

    /// <summary>
    /// Direct cast of the index; an index with no matching enum value falls through to the Business
    /// copy in the boolean properties and to the InPerson list for sorting.
    /// </summary>
    public TerritoryTypes TerritorSettingsSelectedTerritoryType => (TerritoryTypes)this.TerritorSettingsSelectedTerritoryTypeIndex;

    /// <summary>
    /// Reads the copy for the selected type; any type other than InPerson, Phone or LetterWriting
    /// reads the Business copy.
    /// </summary>
    public bool AppTerritoryShowMapAtHomeButton
    {
        get
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonInPerson;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonPhone;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonLetterWriting;
            }
            return this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonBusiness;
        }
        // Writes only the selected type's copy and only when the value differs; a type outside the
        // four named ones writes nothing.
        set
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonInPerson)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonInPerson = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonPhone)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonPhone = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonLetterWriting)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonLetterWriting = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Business && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonBusiness)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapAtHomeButtonBusiness = value;
            }
            // Raised on every set, even without a change, so the control always rereads the stored
            // value.
            RaisePropertyChanged("AppTerritoryShowMapAtHomeButton");
        }
    }

    /// <summary>
    /// Same per-type pattern as the at-home button, applied to the not-at-home map button flags.
    /// </summary>
    public bool AppTerritoryShowMapNotHomeButton
    {
        get
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonInPerson;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonPhone;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonLetterWriting;
            }
            return this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonBusiness;
        }
        set
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonInPerson)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonInPerson = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonPhone)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonPhone = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonLetterWriting)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonLetterWriting = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Business && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonBusiness)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapNotHomeButtonBusiness = value;
            }
            RaisePropertyChanged("AppTerritoryShowMapNotHomeButton");
        }
    }

    /// <summary>
    /// Same per-type pattern, applied to the do-not-call map button flags.
    /// </summary>
    public bool AppTerritoryShowMapDoNotCallButton
    {
        get
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonInPerson;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonPhone;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonLetterWriting;
            }
            return this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonBusiness;
        }
        set
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonInPerson)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonInPerson = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonPhone)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonPhone = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonLetterWriting)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonLetterWriting = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Business && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonBusiness)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonBusiness = value;
            }
            RaisePropertyChanged("AppTerritoryShowMapDoNotCallButton");
        }
    }

    /// <summary>
    /// Same per-type pattern, applied to the first custom map button flags.
    /// </summary>
    public bool AppTerritoryShowMapCustom1Button
    {
        get
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonInPerson;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonPhone;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonLetterWriting;
            }
            return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonBusiness;
        }
        set
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonInPerson)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonInPerson = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonPhone)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonPhone = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonLetterWriting)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonLetterWriting = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Business && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonBusiness)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom1ButtonBusiness = value;
            }
            RaisePropertyChanged("AppTerritoryShowMapCustom1Button");
        }
    }

    /// <summary>
    /// Same per-type pattern, applied to the second custom map button flags.
    /// </summary>
    public bool AppTerritoryShowMapCustom2Button
    {
        get
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonInPerson;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonPhone;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonLetterWriting;
            }
            return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonBusiness;
        }
        set
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonInPerson)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonInPerson = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonPhone)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonPhone = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonLetterWriting)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonLetterWriting = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Business && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonBusiness)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom2ButtonBusiness = value;
            }
            RaisePropertyChanged("AppTerritoryShowMapCustom2Button");
        }
    }

    /// <summary>
    /// Same per-type pattern, applied to the third custom map button flags.
    /// </summary>
    public bool AppTerritoryShowMapCustom3Button
    {
        get
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonInPerson;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonPhone;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonLetterWriting;
            }
            return this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonBusiness;
        }
        set
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonInPerson)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonInPerson = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonPhone)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonPhone = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonLetterWriting)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonLetterWriting = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Business && value != this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonBusiness)
            {
                this.congregationData.CongregationTerritory.AppTerritoryShowMapCustom3ButtonBusiness = value;
            }
            RaisePropertyChanged("AppTerritoryShowMapCustom3Button");
        }
    }

    /// <summary>
    /// Same per-type pattern, applied to whether the suburb appears in displayed addresses.
    /// </summary>
    public bool AppTerritoryAddressShowSuburb
    {
        get
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbInPerson;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbPhone;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbLetterWriting;
            }
            return this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbBusiness;
        }
        set
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson && value != this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbInPerson)
            {
                this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbInPerson = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone && value != this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbPhone)
            {
                this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbPhone = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting && value != this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbLetterWriting)
            {
                this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbLetterWriting = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Business && value != this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbBusiness)
            {
                this.congregationData.CongregationTerritory.AppTerritoryAddressShowSuburbBusiness = value;
            }
            RaisePropertyChanged("AppTerritoryAddressShowSuburb");
        }
    }

    /// <summary>
    /// Same per-type pattern, applied to whether the postal code appears in displayed addresses.
    /// </summary>
    public bool AppTerritoryAddressShowPostalCode
    {
        get
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodeInPerson;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodePhone;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting)
            {
                return this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodeLetterWriting;
            }
            return this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodeBusiness;
        }
        set
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson && value != this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodeInPerson)
            {
                this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodeInPerson = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone && value != this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodePhone)
            {
                this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodePhone = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting && value != this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodeLetterWriting)
            {
                this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodeLetterWriting = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Business && value != this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodeBusiness)
            {
                this.congregationData.CongregationTerritory.AppTerritoryAddressShowPostalCodeBusiness = value;
            }
            RaisePropertyChanged("AppTerritoryAddressShowPostalCode");
        }
    }

    /// <summary>
    /// Ordered list of sort keys for the selected territory type; the first, second and third
    /// selectors read positions 0, 1 and 2 of it.
    /// </summary>
    public List<TerritoryAddressSortFields> AppTerritoryAddressSort
    {
        get
        {
            // Unknown types fall back to the InPerson list, matching the setter's default branch.
            return this.TerritorSettingsSelectedTerritoryType switch
            {
                TerritoryTypes.InPerson => this.congregationData.CongregationTerritory.AppTerritoryAddressSortInPerson,
                TerritoryTypes.LetterWriting => this.congregationData.CongregationTerritory.AppTerritoryAddressSortLetterWriting,
                TerritoryTypes.Phone => this.congregationData.CongregationTerritory.AppTerritoryAddressSortPhone,
                TerritoryTypes.Business => this.congregationData.CongregationTerritory.AppTerritoryAddressSortBusiness,
                _ => this.congregationData.CongregationTerritory.AppTerritoryAddressSortInPerson,
            };
        }
        // Replaces the whole list for the selected type instead of changing it in place, then
        // refreshes every sort selector and option list.
        set
        {
            switch (this.TerritorSettingsSelectedTerritoryType)
            {
                case TerritoryTypes.InPerson:
                    this.congregationData.CongregationTerritory.AppTerritoryAddressSortInPerson = value;
                    break;
                case TerritoryTypes.LetterWriting:
                    this.congregationData.CongregationTerritory.AppTerritoryAddressSortLetterWriting = value;
                    break;
                case TerritoryTypes.Phone:
                    this.congregationData.CongregationTerritory.AppTerritoryAddressSortPhone = value;
                    break;
                case TerritoryTypes.Business:
                    this.congregationData.CongregationTerritory.AppTerritoryAddressSortBusiness = value;
                    break;
                default:
                    this.congregationData.CongregationTerritory.AppTerritoryAddressSortInPerson = value;
                    break;
            }
            this.RefreshAddressSortProperties();
        }
    }

    /// <summary>
    /// Raises the three sort values, their option lists and the visibility of the third selector
    /// while the guard flag is on.
    /// </summary>
    private void RefreshAddressSortProperties()
    {
        // While set, the three sort setters ignore incoming values, so a selector that pushes back
        // a value when its option list changes cannot rewrite the stored order.
        this.isRefreshingAddressSort = true;
        try
        {
            RaisePropertyChanged("AddressSortFirst");
            RaisePropertyChanged("AddressSortSecond");
            RaisePropertyChanged("AddressSortThird");
            RaisePropertyChanged("AddressSortThirdOptions");
            RaisePropertyChanged("AddressSortSecondOptions");
            RaisePropertyChanged("AddressSortFirstOptions");
            RaisePropertyChanged("ShowAddressSortThird");
        }
        finally
        {
            // Cleared in finally so an exception from a handler cannot leave the sort selectors
            // stuck ignoring input.
            this.isRefreshingAddressSort = false;
        }
    }

    /// <summary>
    /// Reads index 0 directly, so the list for the selected type must hold at least one key.
    /// </summary>
    public TerritoryAddressSortFields AddressSortFirst
    {
        get
        {
            return this.AppTerritoryAddressSort[0];
        }
        set
        {
            TerritoryAddressSortFields territoryAddressSortFields = value;
            // A chosen key is moved to the front, and the other keys keep their relative order.
            if (!this.isRefreshingAddressSort && territoryAddressSortFields != this.AddressSortFirst)
            {
                // Example: with order [A, B, C], choosing C gives [A, B] here and [C, A, B] after
                // the insert.
                List<TerritoryAddressSortFields> list = (from a in this.AppTerritoryAddressSort
                                                         where a != territoryAddressSortFields
                                                         select a).ToList();
                list.Insert(0, territoryAddressSortFields);
                this.AppTerritoryAddressSort = list;
            }
        }
    }

    /// <summary>
    /// Returns null when the list has only one key, which the selector shows as the None entry.
    /// </summary>
    public TerritoryAddressSortFields? AddressSortSecond
    {
        get
        {
            if (this.AppTerritoryAddressSort.Count > 1)
            {
                return this.AppTerritoryAddressSort[1];
            }
            return null;
        }
        set
        {
            TerritoryAddressSortFields? value2 = value;
            // Skips writes during a refresh and writes of the value already in second place.
            if (this.isRefreshingAddressSort || value2 == this.AddressSortSecond)
            {
                return;
            }
            // Keeps only the first key, then adds the new second key and the rest of the old tail
            // without duplicates.
            List<TerritoryAddressSortFields> list = this.AppTerritoryAddressSort.Take(1).ToList();
            // Example: [A, B, C] with C chosen gives [A, C, B]. Choosing None, or the key already
            // first, leaves only [A], dropping every later key.
            if (value2.HasValue && !list.Contains(value2.Value))
            {
                list.Add(value2.Value);
                list.AddRange((from a in this.AppTerritoryAddressSort.Skip(1)
                               where a != value2.Value && !list.Contains(a)
                               select a).ToList());
            }
            this.AppTerritoryAddressSort = list;
        }
    }

    /// <summary>
    /// Returns null when fewer than three keys are stored.
    /// </summary>
    public TerritoryAddressSortFields? AddressSortThird
    {
        get
        {
            if (this.AppTerritoryAddressSort.Count > 2)
            {
                return this.AppTerritoryAddressSort[2];
            }
            return null;
        }
        set
        {
            TerritoryAddressSortFields? value2 = value;
            if (!this.isRefreshingAddressSort && value2 != this.AddressSortThird)
            {
                // Keeps the first two keys and adds the new third one if it is not among them;
                // choosing None trims the list to two keys, and any key past the third is dropped.
                List<TerritoryAddressSortFields> list = this.AppTerritoryAddressSort.Take(2).ToList();
                if (value.HasValue && !list.Contains(value.Value))
                {
                    list.Add(value.Value);
                }
                this.AppTerritoryAddressSort = list;
            }
        }
    }

    /// <summary>
    /// The third selector is offered only once a second key exists.
    /// </summary>
    public bool ShowAddressSortThird => this.AppTerritoryAddressSort.Count > 1;

    /// <summary>
    /// Lists every sort field with its localized label, without a None entry, since a first key is
    /// always needed.
    /// </summary>
    public List<KeyValuePair<TerritoryAddressSortFields?, string>> AddressSortFirstOptions => (from a in Enum.GetValues(typeof(TerritoryAddressSortFields)).Cast<TerritoryAddressSortFields>()
                                                                                               select new KeyValuePair<TerritoryAddressSortFields?, string>(a, UiLabelResolver.GetAddressSortLabel(this.congregationData.ProgramUI, a))).ToList();

    /// <summary>
    /// Every field except the current first key, plus a None entry with a null key; the list is
    /// rebuilt on each read.
    /// </summary>
    public List<KeyValuePair<TerritoryAddressSortFields?, string>> AddressSortSecondOptions => ((from a in Enum.GetValues(typeof(TerritoryAddressSortFields)).Cast<TerritoryAddressSortFields>()
                                                                                                where a != this.AddressSortFirst
                                                                                                select new KeyValuePair<TerritoryAddressSortFields?, string>(a, UiLabelResolver.GetAddressSortLabel(this.congregationData.ProgramUI, a))).Concat(new KeyValuePair<TerritoryAddressSortFields?, string>[1]
                                                                                                {
                                                                                                    new KeyValuePair<TerritoryAddressSortFields?, string>(null, this.congregationData.ProgramUI.None)
                                                                                                })).ToList();

    /// <summary>
    /// Every field not already among the first two keys, plus a None entry with a null key.
    /// </summary>
    public List<KeyValuePair<TerritoryAddressSortFields?, string>> AddressSortThirdOptions => ((from a in Enum.GetValues(typeof(TerritoryAddressSortFields)).Cast<TerritoryAddressSortFields>()
                                                                                               where !this.AppTerritoryAddressSort.Take(2).Contains(a)
                                                                                               select new KeyValuePair<TerritoryAddressSortFields?, string>(a, UiLabelResolver.GetAddressSortLabel(this.congregationData.ProgramUI, a))).Concat(new KeyValuePair<TerritoryAddressSortFields?, string>[1]
                                                                                               {
                                                                                                   new KeyValuePair<TerritoryAddressSortFields?, string>(null, this.congregationData.ProgramUI.None)
                                                                                               })).ToList();

    /// <summary>
    /// Same per-type pattern, applied to whether publishers see the address language for the
    /// selected territory type.
    /// </summary>
    public bool AppTerritoryShowAddressLanguageNWPublisher
    {
        get
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson)
            {
                return this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherInPerson;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone)
            {
                return this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherPhone;
            }
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting)
            {
                return this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherLetterWriting;
            }
            return this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherBusiness;
        }
        set
        {
            if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.InPerson && value != this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherInPerson)
            {
                this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherInPerson = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Phone && value != this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherPhone)
            {
                this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherPhone = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.LetterWriting && value != this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherLetterWriting)
            {
                this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherLetterWriting = value;
            }
            else if (this.TerritorSettingsSelectedTerritoryType == TerritoryTypes.Business && value != this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherBusiness)
            {
                this.congregationData.CongregationTerritory.ShowAddressLanguageNWPublisherBusiness = value;
            }
            RaisePropertyChanged("AppTerritoryShowAddressLanguageNWPublisher");
        }
    }

    /// <summary>
    /// No change notification, so it must be set before the edit window binds to it.
    /// </summary>
    public string EmailMessage
    {
        get
        {
            return this.emailMessage;
        }
        set
        {
            this.emailMessage = value;
        }
    }

    /// <summary>
    /// Each read of a command property builds a new RelayCommand instance.
    /// </summary>
    public ICommand EditAppTerritoryNotificationEmailMessage => new RelayCommand((Action)EditNotificationEmailMessage);

    /// <summary>
    /// Adding a language is enabled only for users with edit access to territories.
    /// </summary>
    public ICommand NewLanguage => new RelayCommand(AddLanguage, CanEditLanguages);

    /// <summary>
    /// Deleting needs a selected language as well as edit access.
    /// </summary>
    public ICommand DeleteLanguage => new RelayCommand(DeleteSelectedLanguage, CanDeleteLanguage);

    public ICommand OpenMapCacheFolder => new RelayCommand((Action)OpenMapCache);

    /// <summary>
    /// Clearing the cache runs without an enablement check.
    /// </summary>
    public ICommand ClearMapCache => new RelayCommand(ClearMapCacheFiles);

    /// <summary>
    /// Builds the overlay options and selects the one whose ID matches the stored overlay ID; if
    /// none matches, the selection stays null and the stored ID is left as is.
    /// </summary>
    public TerritorySettingsViewModel(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
        // Creates the handler delegate once so every subscription uses the same instance.
        this.languageChangedHandler = OnAddressLanguagePropertyChanged;
        this.MapOverlays = LookupViewModel.BuildNamedOptions().ToList();
        this.SelectedAppDefaultMapOverlay = this.MapOverlays.FirstOrDefault((IdNameItem d) => d.ID == congregationData.CongregationTerritory.AppTerritoryMapOverlayID);
    }

    /// <summary>
    /// The sender and arguments are ignored; any property change on a subscribed language triggers
    /// the same territory update.
    /// </summary>
    private void OnAddressLanguagePropertyChanged(object a, PropertyChangedEventArgs d)
    {
        this.congregationData.CongregationTerritory.LanguageChanged();
    }

    /// <summary>
    /// Edits the notification email text in a modal window bound to this view model, then stores
    /// the text.
    /// </summary>
    private void EditNotificationEmailMessage()
    {
        // Copied into the working property before the window opens, because that property raises
        // no change event.
        this.EmailMessage = this.congregationData.CongregationTerritory.AppTerritoryNotificationEmailMessage;
        new PrimaryWindow
        {
            Owner = System.Windows.Application.Current.MainWindow,
            DataContext = this
        }.ShowDialog();
        // Runs after the modal window closes and saves the working text whatever the dialog result
        // was.
        this.congregationData.CongregationTerritory.AppTerritoryNotificationEmailMessage = this.EmailMessage;
    }

    /// <summary>
    /// Shared enablement check for language editing, based on the user's territory access level.
    /// </summary>
    private bool CanEditLanguages()
    {
        return this.congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
    }

    /// <summary>
    /// Creates a language with the next free ID, selects it and adds it to the territory model.
    /// </summary>
    private void AddLanguage()
    {
        Language language = new Language();
        // The new ID is computed by the helper from the IDs of the existing address languages.
        language.ID = HelperMethods.GetNextID(from a in this.congregationData.TerritoryAddressLanguages
                                              select a.ID);
        // The default name wraps the localized language label between two resolved strings.
        language.Name = StringResolver.GetString(-280926410) + this.congregationData.ProgramUI.Language + StringResolver.GetString(-280926402);
        // Selected before it is added, so the change handler is attached by the time the territory
        // model holds it.
        this.SelectedAddressLanguage = language;
        this.congregationData.CongregationTerritory.AddLanguage(this.SelectedAddressLanguage);
    }

    /// <summary>
    /// Needs a selected language, and then edit access.
    /// </summary>
    private bool CanDeleteLanguage()
    {
        if (this.SelectedAddressLanguage != null)
        {
            return this.congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }
        return false;
    }

    /// <summary>
    /// Asks for confirmation, then removes the selected language by its ID; a declined or closed
    /// dialog removes nothing.
    /// </summary>
    private void DeleteSelectedLanguage()
    {
        if (new MessageDialog4(this.congregationData.ProgramUI.NotSendIndividually, this.congregationData.ProgramUI.AreYouSure, string.Empty)
        {
            Owner = System.Windows.Application.Current.MainWindow,
            DataContext = this
        }.ShowDialog().GetValueOrDefault())
        {
            this.congregationData.CongregationTerritory.RemoveLanguage(this.SelectedAddressLanguage.ID);
        }
    }

    /// <summary>
    /// After confirmation, empties the map cache folder: top-level files first, then each subfolder
    /// with its contents, keeping the folder itself.
    /// </summary>
    private void ClearMapCacheFiles()
    {
        if (new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty)
        {
            Owner = System.Windows.Application.Current.MainWindow,
            DataContext = this
        }.ShowDialog().GetValueOrDefault())
        {
            try
            {
                // Any error, such as a missing folder or a file in use, stops the remaining
                // deletions, and items already deleted stay deleted.
                DirectoryInfo directoryInfo = new DirectoryInfo(ProgramConstants.MAP_CACHE_FOLDER);
                FileInfo[] files = directoryInfo.GetFiles();
                foreach (FileInfo fileInfo in files)
                {
                    fileInfo.Delete();
                }
                DirectoryInfo[] directories = directoryInfo.GetDirectories();
                for (int i = 0; i < directories.Length; i++)
                {
                    directories[i].Delete(recursive: true);
                }
            }
            catch (Exception ex)
            {
                // The full exception text is shown in a dialog through the application dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(((Action)delegate
                {
                    new ExceptionDialog(ex.ToString())
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }));
            }
        }
    }

    /// <summary>
    /// Opens the map cache folder with the operating system's default handler for folders.
    /// </summary>
    private void OpenMapCache()
    {
        Process process = new Process();
        process.StartInfo.FileName = ProgramConstants.MAP_CACHE_FOLDER;
        process.StartInfo.Verb = string.Empty;
        // Shell execution is what lets a folder path be opened, since it is not an executable; the
        // empty verb asks for the default action.
        process.StartInfo.UseShellExecute = true;
        try
        {
            process.Start();
        }
        catch (Exception)
        {
            // If the folder cannot be opened, a file open error dialog is shown through the
            // dispatcher instead of letting the exception escape.
            System.Windows.Application.Current.Dispatcher.Invoke(((Action)delegate
            {
                new FileOpenErrorDialog(this.congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }));
        }
    }
}
