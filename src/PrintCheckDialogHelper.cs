using System.Windows;
using NWS_Desktop.Models;

// Helper used when checking the selected schedule dates before printing.
// Shows a dialog to the user when there is no information to print.
internal sealed class PrintCheckDialogHelper
{
    private readonly CongregationDataViewModel viewModel;
    private Spire.Doc.Document document;
    private OtherGroup languageGroup;

    public PrintCheckDialogHelper(CongregationDataViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    public (bool, System.Collections.Generic.List<int>) ExportChairmanOutline(OtherGroup selectedLanguageGroup, System.Collections.Generic.List<ServiceWeek> weeks, bool sendIndividually, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat format)
    {
        return ReportPersonKeys.ToPersonIDs(new NWS_Desktop.ReportPrinters.LifeAndMinistryMeeting.ChairmanOutlinePrinter(viewModel).SaveSchedule(selectedLanguageGroup, weeks, sendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormats)nameFormat, templatePath, outputPath, format));
    }

    // Informs the user that the selected dates hold nothing to print
    private void ShowNoInformationDialog()
    {
        // ShowDialog blocks until the user closes the dialog, so the print check goes on only
        // afterwards.
        new PublicSpeakerSharing.NoInformationToPrintDialog(viewModel.ProgramUI.NoInformationToPrintCheckEvents)
        {
            // Owning the dialog by the main window keeps it centred over it and modal to it; this
            // needs Application.Current to be set.
            Owner = Application.Current.MainWindow,
            DataContext = this
        }.ShowDialog();
    }
}
