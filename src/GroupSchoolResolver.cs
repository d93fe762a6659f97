/*
 * Uses one congregation view model to export school worksheets and to count the schools held on a
 * date. The export passes all its arguments to the worksheet printer and turns the printer's
 * result into person IDs, and the school count reads that day's assignments.
 */
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class GroupSchoolResolver
{
    private readonly CongregationDataViewModel Direct;
    private Document _doc;
    private List<int> _idList;
    private OtherGroup _otherGroup;

    public GroupSchoolResolver(CongregationDataViewModel _aua)
    {
        Direct = _aua;
    }

    public (bool, List<int>) ExportSchoolWorksheets(OtherGroup selectedLanguageGroup, List<ServiceWeek> weeks, bool sendIndividually, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat format)
    {
        return ReportPersonKeys.ToPersonIDs(new NWS_Desktop.ReportPrinters.LifeAndMinistryMeeting.SchoolWorksheetsPrinter(Direct).SaveSchedule(selectedLanguageGroup, weeks, sendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormats)nameFormat, templatePath, outputPath, format));
    }

    /// <summary>
    /// Checks the highest school number first. A date with assignments in schools 2 and 3 gives 3,
    /// a date with only school 2 gives 2, and a group with a positive ID gives 1.
    /// </summary>
    private int GetSchoolCount(DateTime _date)
    {
        if (_otherGroup.ID > 0)
            return 1;

        if (Direct.CLMAssignmentsList.Any(a => a.Date == _date && a.School == 3))
            return 3;

        if (Direct.CLMAssignmentsList.Any(a => a.Date == _date && a.School == 2))
            return 2;

        return 1;
    }

    private void ShowNoInformationToPrint()
    {
        var window = new InformationDialog(Direct.ProgramUI.NoInformationToPrintCheckEvents)
        {
            Owner = System.Windows.Application.Current.MainWindow,
            DataContext = this
        };

        window.ShowDialog();
    }
}
