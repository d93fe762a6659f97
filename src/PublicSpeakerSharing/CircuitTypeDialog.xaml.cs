/*
 * Shows a dialog where the user decides whether a circuit being shared stays primary or becomes
 * shared. The caller builds it with both circuit names and shows it modally. After a true dialog
 * result, the caller reads the choice through GetSelectedCircuitType. The radio handler keeps the
 * stored choice and the hint texts in step.
 */
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PublicSpeakerSharing
{
    public sealed partial class CircuitTypeDialog : Window
    {
        /// <summary>
        /// An untouched dialog reports Primary, since only the radio handler changes this value.
        /// </summary>
        private CircuitSharedTypes circuitSelected = CircuitSharedTypes.Primary;

        public CircuitTypeDialog()
        {
            InitializeComponent();
        }

        public CircuitTypeDialog(string primaryCircuitName, string circuitToShareName) : this()
        {
            // True only when both names match after trimming, ignoring case: " Main " and "main"
            // give true, and a blank first name always gives false.
            var showOnly = !string.IsNullOrWhiteSpace(primaryCircuitName) && string.Equals(primaryCircuitName.Trim(), circuitToShareName?.Trim(), StringComparison.OrdinalIgnoreCase);
            // Replaces the default layout with the rename panel and lets the window height follow
            // that panel's content.
            this.RootGrid.Visibility = Visibility.Hidden;
            this.borderRename.Visibility = Visibility.Visible;
            this.Background = Brushes.Transparent;
            this.ClearValue(HeightProperty);
            this.SizeToContent = SizeToContent.Height;
            this.ExpectedValueText.Text = circuitToShareName;
            this.ExpectedValueText.Visibility = showOnly ? Visibility.Visible : Visibility.Collapsed;
            this.MismatchPanel.Visibility = showOnly ? Visibility.Collapsed : Visibility.Visible;

            if (!string.IsNullOrWhiteSpace(primaryCircuitName))
            {
                this.EnteredValueText.Text = primaryCircuitName;
            }
            this.ExpectedValueLabel.Text = circuitToShareName;
        }

        public CircuitSharedTypes GetSelectedCircuitType()
        {
            return this.circuitSelected;
        }

        private void SetCircuitSelected(CircuitSharedTypes selected)
        {
            this.circuitSelected = selected;
        }

        private void rdbNotRename_Checked(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as unchecked, which selects Shared and shows the primary
            // hint instead of the rename instructions.
            var notRename = rdbNotRename.IsChecked ?? false;
            SetCircuitSelected(notRename ? CircuitSharedTypes.Primary : CircuitSharedTypes.Shared);
            PrimaryHint.Visibility = notRename ? Visibility.Collapsed : Visibility.Visible;
            renameInstructions.Visibility = notRename ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnCancelRename_Click(object sender, RoutedEventArgs e)
        {
            // OK closes with a true result, and the choice is read afterwards through
            // GetSelectedCircuitType; Cancel and the corner button close with false.
            DialogResult = sender == ConfirmButton;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Any left press that reaches the window itself starts a window drag.
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
