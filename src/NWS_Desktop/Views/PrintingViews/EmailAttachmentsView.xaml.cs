using System.Windows;

namespace NWS_Desktop.Views.PrintingViews
{
    /// <summary>
    /// Interaction logic for EmailAttachmentsView.xaml
    /// </summary>
    public partial class EmailAttachmentsView : Window
    {
        public EmailAttachmentsView()
        {
            InitializeComponent();
        }
    }
}
