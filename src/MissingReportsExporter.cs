/*
 * Builds a missing-reports document from a Word template for each named field service group. For
 * each group it lists the members who, in any of the last twelve months, have a publisher report
 * that MatchesReportOnDate accepts. GenerateReports walks the groups in name order, builds that
 * list as text and fills the template placeholders through HelperMethods.ReplaceDocumentText. It
 * then saves either one file per group into the attachments folder or one combined file at the
 * given path. The view model passed to the constructor supplies every list, label and setting, and
 * its progress value is raised once per group.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Methods and variables for checking field service groups for persons missing monthly field service reports
/// </summary>
internal sealed class MissingReportsExporter
{
    public MissingReportsExporter(CongregationDataViewModel w)
    {
        M = w;
    }

    #region Fields

    // the congregation data
    private readonly CongregationDataViewModel M;

    /// <summary>
    /// Applied to each finished document so that whatever text still matches after the placeholders
    /// are filled is removed.
    /// </summary>
    private readonly Regex leftoverTextRegex = new Regex(StringResolver.GetString(-280989252));

    private const ImageType PageImageType = (ImageType)7;

    #endregion

    /// <summary>
    /// Returns a success flag and the IDs of overseers of groups that listed at least one person.
    /// On an exception the flag is false and the IDs gathered so far are still returned.
    /// </summary>
    public (bool, List<int>) GenerateReports(bool appendPagePerGroup, bool includeInactive, bool fileForEachGroup, NameFormat nameFormat, string templatePath, string filePath, ExportFormat exportFormat)
    {
        var overseerIDs = new List<int>();
        try
        {
            // If no group has a non-blank name, this template is the one saved after the loop,
            // with only the leftover text removed.
            var document = new Document();
            document.LoadFromFile(templatePath);
            // i counts processed groups and goes into per-group file names; normal is the
            // placeholder number the current group fills in a shared document.
            int i = 0;
            int normal = 1;
            M.WaitingProgressPercent = 0;
            // The step is based on the count of all groups, including any skipped below for a
            // blank name.
            double progressPercentIncrement = 100.0 / M.FieldServiceGroupsList.Count();
            foreach (var FieldServiceGroup in M.FieldServiceGroupsList.Where(group => !string.IsNullOrWhiteSpace(group.Name)).OrderBy(group => group.Name))
            {
                M.WaitingProgressPercent += progressPercentIncrement;
                // Active members only, unless includeInactive replaces the list with every member
                // of the group.
                List<Person> persons = M.PersonsListReportHere.Where(Person => Person.FieldServiceGroupID == FieldServiceGroup.ID && Person.Active).ToList();
                if (includeInactive)
                {
                    persons = M.PersonsListReportHere.Where(Person => Person.FieldServiceGroupID == FieldServiceGroup.ID).ToList();
                }
                DateTime lastMonth = DateTime.Now.AddMonths(-1);
                // firstMonth is day 1 of the previous month, so reports are matched by the first
                // day of their month.
                var firstMonth = new DateTime(lastMonth.Year, lastMonth.Month, 1);
                string missingPersonsText = string.Empty;
                foreach (Person person in persons)
                {
                    string missingMonths = string.Empty;
                    DateTime month = firstMonth;
                    // Runs while month is later than firstMonth minus 12 months, so it checks
                    // offsets 0 through -11: twelve months, newest first.
                    while (month > firstMonth.AddMonths(-12))
                    {
                        // Only the first matching report for each month is used.
                        PublisherReport report = M.PublisherReportsList.FirstOrDefault(r => MatchesReportOnDate(person, r, month));
                        if (report != null)
                            missingMonths = missingMonths + report.Date.ToString(StringResolver.GetString(-280861259)) + StringResolver.GetString(-280914452);
                        month = month.AddMonths(-1);
                    }
                    // A person is added only when at least one month matched, and TrimEnd drops
                    // the trailing commas and spaces left by the last separator.
                    if (!string.IsNullOrWhiteSpace(missingMonths))
                        missingPersonsText = missingPersonsText + M.GetPersonLabel(person.ID, nameFormat, false) + StringResolver.GetString(-280916585) + missingMonths.TrimEnd(new char[] { ',', ' ' }) + StringResolver.GetString(-280914433) + Environment.NewLine;
                }
                Person overseer = null;
                if (!string.IsNullOrWhiteSpace(missingPersonsText))
                {
                    // The overseer is taken from PersonsListHere, not from the report list used
                    // above, and is looked up only when the group has people to list.
                    overseer = M.PersonsListHere.FirstOrDefault(Person => Person.FieldServiceGroupID == FieldServiceGroup.ID && Person.GroupResponsibility == GroupResponsibilities.Overseer);
                    if (overseer != null)
                        overseerIDs.Add(overseer.ID);
                }
                // The first group, and every group in per-file mode, starts from a freshly loaded
                // template. appendPagePerGroup appends another copy of the template, whose
                // unfilled placeholders still use number 1. Otherwise normal moves on to the next
                // numbered placeholder in the same page.
                if (i == 0 || fileForEachGroup)
                {
                    document = new Document();
                    document.LoadFromFile(templatePath);
                }
                else if (appendPagePerGroup)
                {
                    document.InsertTextFromFile(templatePath, FileFormat.Docx);
                }
                else
                {
                    normal++;
                }
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), M.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), M.CongregationLanguageUI.MissingReports);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), M.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(M.Settings.DateFormat));
                // The placeholder key is a resolved prefix, the number in normal and a resolved
                // suffix. For example, the third group in a shared page uses number 3.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280885820) + normal.ToString() + StringResolver.GetString(-280926402), FieldServiceGroup.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280885813) + normal.ToString() + StringResolver.GetString(-280926402), missingPersonsText);
                if (appendPagePerGroup)
                {
                    document.Replace(leftoverTextRegex, string.Empty);
                }
                if (fileForEachGroup)
                {
                    // A group file is written only when an overseer was found, which also means
                    // the group had people to list. The document is closed either way.
                    if (overseer != null && document != null)
                    {
                        document.Replace(leftoverTextRegex, string.Empty);
                        string fileName = HelperMethods.CleanFileName(overseer.ID.ToString() + StringResolver.GetString(-280919788) + FieldServiceGroup.Name + StringResolver.GetString(-280913476) + M.CongregationLanguageUI.MissingReports + StringResolver.GetString(-280913476) + i.ToString()) + HelperMethods.GetAttachmentExtension(exportFormat);
                        // The filePath argument is overwritten here, but in this mode it is not
                        // read again after the loop.
                        filePath = ProgramConstants.ATTACHMENTS_FOLDER + fileName;
                        switch (exportFormat)
                        {
                            case ExportFormat.Word:
                                document.SaveToFile(filePath, FileFormat.Docx);
                                break;
                            case ExportFormat.PDF:
                                document.SaveToFile(filePath, FileFormat.PDF);
                                break;
                            case ExportFormat.XPS:
                                document.SaveToFile(filePath, FileFormat.XPS);
                                break;
                            case ExportFormat.Image:
                                // Only the first page is rendered and saved as PNG.
                                Image image = document.SaveToImages(0, PageImageType);
                                image.Save(filePath, ImageFormat.Png);
                                break;
                        }
                    }
                    document.Close();
                }
                i++;
            } // loop
            // In combined mode the one document holding every group is saved at the caller's path.
            if (!fileForEachGroup && document != null)
            {
                document.Replace(leftoverTextRegex, string.Empty);
                switch (exportFormat)
                {
                    case ExportFormat.Word:
                        document.SaveToFile(filePath, FileFormat.Docx);
                        break;
                    case ExportFormat.PDF:
                        document.SaveToFile(filePath, FileFormat.PDF);
                        break;
                    case ExportFormat.XPS:
                        document.SaveToFile(filePath, FileFormat.XPS);
                        break;
                    case ExportFormat.Image:
                        Image image = document.SaveToImages(0, PageImageType);
                        image.Save(filePath, ImageFormat.Png);
                        break;
                }
                document.Close();
            }
            return (true, overseerIDs);
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, M.ProgramUI);
            return (false, overseerIDs);
        }
    }

    /// <summary>
    /// A report matches when it belongs to the person by either ID check and is dated on that
    /// month's first day. It must also have SharedInMinistry false and blank remarks. The person's
    /// first month must not be later than that month, and a reinstatement date, if any, must be on
    /// or before it.
    /// </summary>
    private static bool MatchesReportOnDate(Person person, PublisherReport report, DateTime month)
    {
        if (!person.MatchesPersonIDOrID(report.PersonID))
            return false;
        if (report.Date.Date != month.Date || report.SharedInMinistry || !string.IsNullOrWhiteSpace(report.Remarks))
            return false;
        if (person.DateOfFirstMonth.HasValue && person.DateOfFirstMonth.Value.Date > month.Date)
            return false;
        return !person.DateReinstated.HasValue || person.DateReinstated.Value.Date <= month.Date;
    }
}
