using NWS_Desktop.UI_Objects;
using NWS_Desktop.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Offers the sources of the congregation's emergency contacts (a KHS file or a CSV file);
    /// each button runs the import command of the view model it is given as DataContext.
    /// </summary>
    public class ImportCongregationEmergencyContacts : Window
    {
        public ImportCongregationEmergencyContacts()
        {
            ProgramUI ui = CurrentAppViewModel.Instance.CurrentUser.ProgramUI;
            Title = ui.ImportEmergencyContacts;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(Choice(ui.FromKHS, "ImportEmergencyContactFromKHS"));
            panel.Children.Add(Choice(ui.FromCSVFile, "ImportEmergencyContactsFromCSV"));
            Content = panel;
        }

        private static Button Choice(string text, string command)
        {
            var button = new Button { Content = text, Margin = new Thickness(0, 0, 0, 10) };
            button.SetBinding(Button.CommandProperty, command);
            return button;
        }
    }
}
