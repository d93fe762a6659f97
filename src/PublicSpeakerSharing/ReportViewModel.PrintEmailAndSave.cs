/*
 * Builds a report in the background, then prints it, hands it to the email composer as an
 * attachment, or saves it to a file the user picks. Each entry point first checks
 * ValidateReportRequest, settles on an export path and awaits RequestConfirmationAsync. That
 * method runs GenerateReport on a worker thread and returns true, false or null, and every caller
 * returns silently on null. The shared cancellationSource is created only for the talk outline
 * availability report, and it is disposed and cleared after each run. IsProcessing is raised while
 * generation runs and reset afterwards.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DialogResult = System.Windows.Forms.DialogResult;
using PrintDialog = System.Windows.Forms.PrintDialog;

namespace PublicSpeakerSharing
{
    internal sealed partial class ReportViewModel : ObservableObject
    {
        /// <summary>
        /// When true, SaveReport skips the unsaved-report warning after a false result; nothing in
        /// this part sets it.
        /// </summary>
        private bool reportCanceled;
        #region Print

        private async void PrintReport()
        {
            // Cleared so the report goes to the single file path built below, as EmailReport does
            // when this flag is false.
            SendIndividually = false;
            // ValidateReportRequest returning true means the request is abandoned; the same check
            // opens all three entry points.
            if (ValidateReportRequest()) return;

            // Printing always goes through a Docx written to the updates folder, whatever output
            // format is configured.
            string filePath = ProgramConstants.UPDATES_FOLDER + GetReportFileName() + StringResolver.GetString(-280814911);
            bool? created = await RequestConfirmationAsync(filePath, ExportFormat.Docx);
            // Null covers both cancellation and an error that RequestConfirmationAsync has already
            // reported, so nothing more is shown here.
            if (!created.HasValue) return;

            if (created.Value)
            {
                try
                {
                    Document document = new Document();
                    document.LoadFromFile(filePath);
                    PrintDialog printDialog = new PrintDialog
                    {
                        AllowPrintToFile = true,
                        AllowCurrentPage = true,
                        AllowSomePages = true,
                        UseEXDialog = true
                    };
                    // Attaching the dialog lets the document's PrintDocument use the printer and
                    // page choices made in it.
                    document.PrintDialog = printDialog;
                    PrintDocument printDocument = document.PrintDocument;
                    if (printDialog.ShowDialog() == DialogResult.OK)
                    {
                        printDocument.Print();
                    }
                }
                catch
                {
                    // Any failure while loading or printing, not only a printer fault, ends up in
                    // this message.
                    new MessageDialog(appContext.ProgramUI.DefaultPrinterHasProblems, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                    IsProcessing = false;
                }
            }
            else
            {
                new MessageDialog(appContext.ProgramUI.ErrorReportCouldNotBeCreated, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }

            // Reached after both the success and the failure branch, so the temporary Docx is
            // removed from the updates folder only after a five-second pause.
            await Task.Delay(5000);
            fileWriter.ClearUpdatesFolder(true);
        }

        #endregion

        #region Email

        internal async void EmailReport(RecipientGroups? recipientGroup)
        {
            if (ValidateReportRequest()) return;

            // Sending one combined email when individual sending is possible needs an explicit
            // yes; dismissing the dialog counts as no.
            if (CanSendIndividually && !SendIndividually)
            {
                bool confirmed = new MessageDialog4(appContext.ProgramUI.NotSendIndividually, appContext.ProgramUI.AreYouSure, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog().GetValueOrDefault();
                if (!confirmed) return;
            }

            // Emptied first so attachments from an earlier run cannot end up alongside the new
            // ones.
            fileWriter.ClearAttachmentsFolder(true);
            string attachmentPath = ProgramConstants.ATTACHMENTS_FOLDER;
            // With individual sending, the folder itself becomes the export path; otherwise it is
            // one file named from the template and date, with the extension for the configured
            // format.
            if (!SendIndividually)
            {
                attachmentPath = ProgramConstants.ATTACHMENTS_FOLDER + GetReportFileName() + HelperMethods.GetAttachmentExtension((ExportFormat)appContext.Settings.FileOutputFormatIndex);
            }

            bool? created = await RequestConfirmationAsync(attachmentPath, (ExportFormat)appContext.Settings.FileOutputFormatIndex);
            if (!created.HasValue) return;

            if (created.Value)
            {
                // Five territory-specific types keep the group the caller passed. Other types in
                // the Territory category go to Everyone. EveryoneInReport is narrowed to
                // PublicTalkCoordinatorsInReport for the three speaker invitation and exchange
                // types; for example, EveryoneInReport with PublicSpeakersExchangeSummary becomes
                // PublicTalkCoordinatorsInReport.
                if (SelectedReportType != ReportType.TerritoriesAssigned &&
                    SelectedReportType != ReportType.TerritoryCards &&
                    SelectedReportType != ReportType.TerritoryAddresses &&
                    SelectedReportType != ReportType.PhoneWitnessingMaps &&
                    SelectedReportType != ReportType.LetterWritingMaps)
                {
                    if (SelectedReportCategory == ReportCategories.Territory)
                    {
                        recipientGroup = RecipientGroups.Everyone;
                    }
                    else if (recipientGroup.GetValueOrDefault() == RecipientGroups.EveryoneInReport)
                    {
                        if (SelectedReportType == ReportType.VisitingSpeakerInvitations ||
                            SelectedReportType == ReportType.PublicSpeakersExchangeHistory ||
                            SelectedReportType == ReportType.PublicSpeakersExchangeSummary)
                        {
                            recipientGroup = RecipientGroups.PublicTalkCoordinatorsInReport;
                        }
                    }
                }

                EmailSpecialFilter = recipientGroup.Value;
                Attachment = new ExportItem
                {
                    Name = GetReportFileName(),
                    FilePath = attachmentPath,
                    MultiplePersons = SendIndividually,
                    ShowGroupName = SeparateByGroup
                };
                // Set to true only after a successful build and always reset to false before the
                // method ends, so the flag is left false after every call.
                CreateNewEmail = true;
            }
            else
            {
                // Marshaled to the UI thread because the code after the await may resume
                // elsewhere.
                Application.Current.Dispatcher.Invoke(ShowUnsavedReportNotice);
            }

            CreateNewEmail = false;
        }

        #endregion

        #region Save

        private async void SaveReport()
        {
            if (ValidateReportRequest()) return;

            // S21 cards with graphs are refused for more than 15 selected persons; for example, 16
            // selected shows the message and nothing is generated. Cast<object> lets Count work on
            // the non-generic collection.
            if (SelectedReportType == ReportType.S21PublisherCards && IncludeGraphs && SelectedPersonObjects.Cast<object>().Count() > 15)
            {
                Application.Current.Dispatcher.Invoke(ShowGraphsExcludedMessage);
                return;
            }

            SendIndividually = false;
            string outputPath = ChooseOutputFile();
            // An empty string from ChooseOutputFile stops the save before anything is generated.
            if (outputPath == string.Empty) return;

            bool? saved = await RequestConfirmationAsync(outputPath, (ExportFormat)appContext.Settings.FileOutputFormatIndex);
            if (!saved.HasValue) return;

            if (saved.Value)
            {
                // The user is asked whether to open the file; dismissing the dialog is treated as
                // no.
                bool openNow = new MessageDialog4(appContext.ProgramUI.SavedSuccessfully, appContext.ProgramUI.OpenNow, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog().GetValueOrDefault();

                if (openNow)
                {
                    Process process = new Process();
                    process.StartInfo.FileName = outputPath;
                    // Through the shell, an empty verb opens the file with its default associated
                    // program.
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.Verb = string.Empty;
                    try
                    {
                        process.Start();
                    }
                    catch (Exception)
                    {
                        // A failed launch, such as a file with no associated program, shows a
                        // message instead of propagating.
                        Application.Current.Dispatcher.Invoke(ShowFileOpenErrorMessage);
                        IsProcessing = false;
                    }
                }
            }
            else if (!reportCanceled)
            {
                Application.Current.Dispatcher.Invoke(ShowUnsavedReportWarning);
            }
        }

        #endregion

        #region Report Generation

        /// <summary>
        /// Returns the generator's own result. Null comes from a cancelled token, an
        /// OperationCanceledException, or any other exception; that exception is reported only
        /// after the finally block has reset IsProcessing and the token source.
        /// </summary>
        private async Task<bool?> RequestConfirmationAsync(string exportPath, ExportFormat format)
        {
            Exception error = null;
            try
            {
                appContext.WaitingProgressPercent = 0d;
                if (SelectedReportType == ReportType.PublicTalkOutlineAvailability)
                {
                    // Only this report type can be cancelled; all others run with
                    // CancellationToken.None.
                    cancellationSource = new CancellationTokenSource();
                }
                // The notification is raised before and after the run so bindings on that property
                // see the token source appear and be cleared.
                RaisePropertyChanged(StringResolver.GetString(-280706797));
                IsProcessing = true;

                CancellationToken token = cancellationSource?.Token ?? CancellationToken.None;
                bool succeeded = await Task.Run(() => GenerateReport(exportPath, format, token));

                // Checked even when the generator returned normally, so a cancelled run yields
                // null rather than its partial result.
                if (token.IsCancellationRequested) return null;

                // Progress jumps to 100 only for a cancellable run that succeeded; other reports
                // leave it where generation put it.
                if (cancellationSource != null & succeeded)
                {
                    appContext.WaitingProgressPercent = 100d;
                }
                return succeeded;
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                IsProcessing = false;
                cancellationSource?.Dispose();
                cancellationSource = null;
                RaisePropertyChanged(StringResolver.GetString(-280706797));
                // Forces WPF commands to re-evaluate CanExecute now that IsProcessing has changed.
                CommandManager.InvalidateRequerySuggested();
            }

            HelperMethods.ReportException(error, appContext.ProgramUI);
            return null;
        }

        private bool GenerateMeetingAttendanceReport(string outputPath, ExportFormat format)
        {
            // Both charts use the first year marked selected; the writer receives that year object
            // through the same lookup.
            byte[] attendanceTemplate = chartRenderer.RenderMidweekAttendanceChart(SelectedMeetingAttendanceType, SelectedLanguageGroup, YearsList.FirstOrDefault(year => year.IsSelected).Number);
            byte[] summaryTemplate = chartRenderer.RenderWeekendAttendanceChart(SelectedMeetingAttendanceType, SelectedLanguageGroup, YearsList.FirstOrDefault(year => year.IsSelected).Number);
            return new AttendanceReportWriter(appContext).FillAttendanceDocument(SelectedMeetingAttendanceType, SelectedLanguageGroup, YearsList.FirstOrDefault(year => year.IsSelected), attendanceTemplate, summaryTemplate, CombinedMeetingAttendance, SelectedTemplate.FilePath, outputPath, format);
        }

        private bool GenerateMonthlyReport(string outputPath, ExportFormat format)
        {
            // The chart is drawn for the selected month's date and passed to the exporter with the
            // template path.
            byte[] monthlyTemplate = chartRenderer.RenderBibleStudiesChart(SelectedMonth.Date);
            return new FieldServiceReportExporter3(appContext).ExportReport(SelectedMonth, monthlyTemplate, SelectedTemplate.FilePath, outputPath, format);
        }

        private bool GenerateTerritoryReport(string outputPath, ExportFormat format)
        {
            // The completion chart is rendered without arguments; the exporter applies the type,
            // category and area filters.
            byte[] territoryTemplate = chartRenderer.RenderTerritoryCompletionChart();
            return new TerritoryReportExporter(appContext).GenerateReport(territoryTemplate, SelectedTerritoryTypeIndex, SelectedTerritoryCategory, SelectedTerritoryAreaIndex, SelectedTemplate.FilePath, outputPath, format);
        }

        /// <summary>
        /// The circuit overseer report carries the meeting attendance chart and the Bible studies
        /// chart of the last selected month.
        /// </summary>
        private bool GenerateCircuitOverseerReport(string outputPath, ExportFormat format)
        {
            byte[] attendanceChart = chartRenderer.RenderMeetingAttendanceChart(SelectedLanguageGroup);
            byte[] bibleStudiesChart = chartRenderer.RenderBibleStudiesChart(SelectedEndMonth.Date);
            // The name format comes from the stored settings index, cast to NameFormat.
            return new FieldServiceReportExporter2(appContext).ExportReport(SelectedStartMonth.Date, SelectedEndMonth.Date, attendanceChart, bibleStudiesChart, (NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, outputPath, format);
        }

        /// <summary>
        /// The report's file name without extension: the template name and today's date.
        /// </summary>
        private string GetReportFileName()
        {
            // The template name and date are joined with a space and passed through CleanFileName
            // before use.
            return HelperMethods.CleanFileName(SelectedTemplate.Name + " " + DateTime.Now.ToString("yyyy-MM-dd"));
        }

        private void ShowMissingTemplateError()
        {
            // The message joins the not-found text, resolved separator strings, the expecting
            // label and the template path the program looked for.
            new MessageDialog(appContext.ProgramUI.TemplateNotExist + StringResolver.GetString(-280913476) + appContext.ProgramUI.Expecting + StringResolver.GetString(-280916254) + SelectedTemplate.FilePath, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        #endregion
    }
}
