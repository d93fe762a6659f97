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
