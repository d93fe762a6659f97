/*
 * Editor-side helpers for the weekend schedule. The two public export methods hand every argument
 * to a fresh PublicTalkSchedulePrinter and return its success flag, casting the name format to the
 * printer's own enum by its underlying value. The private helpers pick the display text for a
 * public talk slot, show a file-already-exists dialog owned by the main window, and match a
 * language against the current other group.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System.Windows;

internal sealed class WeekendScheduleEditor
{
    private readonly CongregationDataViewModel congregationData;
    private NWS_Desktop.Models.OtherGroup currentOtherGroup;

    public WeekendScheduleEditor(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
    }

    // The list layout prints one table per weekend, the table layout one row per weekend.
    public bool ExportPublicTalkScheduleList(OtherGroup selectedLanguageGroup, Month startMonth, Month endMonth, bool showOutlineNumbers, bool includeHospitality, bool includeAwaySpeakers, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat format)
    {
        // The list layout is produced by SaveAlternateSchedule, while the table layout below uses
        // SaveSchedule with the same arguments.
        return new NWS_Desktop.ReportPrinters.PublicTalks.PublicTalkSchedulePrinter(congregationData).SaveAlternateSchedule(selectedLanguageGroup, startMonth, endMonth, showOutlineNumbers, includeHospitality, includeAwaySpeakers, (NameFormats)nameFormat, templatePath, outputPath, format);
    }

    public bool ExportPublicTalkScheduleTable(OtherGroup selectedLanguageGroup, Month startMonth, Month endMonth, bool showOutlineNumbers, bool includeHospitality, bool includeAwaySpeakers, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat format)
    {
        return new NWS_Desktop.ReportPrinters.PublicTalks.PublicTalkSchedulePrinter(congregationData).SaveSchedule(selectedLanguageGroup, startMonth, endMonth, showOutlineNumbers, includeHospitality, includeAwaySpeakers, (NameFormats)nameFormat, templatePath, outputPath, format);
    }

    private string FormatPublicTalkOutputString(NWS_Desktop.Models.WeekendMeetingSchedule wms, Assignment assignment, NWS_Desktop.UI_Objects.ProgramUI programUI)
    {
        // A missing assignment gives an empty string instead of a name.
        var returnString = assignment != null ? congregationData.GetAssignmentAssigneeName(assignment) : string.Empty;

        // Without a schedule there is no hospitality status to check, so the name is returned as
        // is.
        if (wms == null)
        {
            return returnString;
        }

        // A hospitality status of 2 replaces the assignee name with the localized not-available
        // text.
        if (wms.HospitalityStatus == 2)
        {
            return programUI.NotAvailable;
        }

        return returnString;
    }
     
    private void ShowErrorMessage()
    {
        // The message comes from the program's localized text, and the title is left empty.
        PublicSpeakerSharing.MessageDialog messageBox = new PublicSpeakerSharing.MessageDialog(congregationData.ProgramUI.FileAlreadyExistsPleaseClose, string.Empty)
        {
            Owner = Application.Current.MainWindow,
            DataContext = this
        };
        // ShowDialog blocks until the user closes the dialog.
        messageBox.ShowDialog();
    }

    /// <summary>
    /// currentOtherGroup must be set before this is called, because its language code is read
    /// directly.
    /// </summary>
    private bool IsLanguage(LanguageInfo language) => language.Code == currentOtherGroup.LanguageCode;
}
