/*
 * Code-behind for a territory selector. When a multi-select drop-down closes, its selected items
 * go to the TerritoriesViewModel of the MainViewModel DataContext: the primary box sets field
 * service groups and the secondary box sets publishers. Closing the other drop-down moves focus to
 * a text box.
 */
using MicroMvvm;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace PublicSpeakerSharing;

public sealed partial class TerritorySelector : UserControl
{
	public TerritorySelector()
	{
		InitializeComponent();
	}

	private void PrimaryComboBox_DropDownClosed(object a, EventArgs d)
	{
		// If DataContext is not a MainViewModel, its TerritoriesViewModel is null, or the sender
		// is not a ComboBoxAdv, nothing is updated.
		if (base.DataContext is MainViewModel { TerritoriesViewModel: { } vm } && a is ComboBoxAdv c)
		{
			vm.SetShowToFieldServiceGroups(c.SelectedItems);
		}
	}

	private void SecondaryComboBox_DropDownClosed(object a, EventArgs d)
	{
		if (base.DataContext is MainViewModel { TerritoriesViewModel: { } vm } && a is ComboBoxAdv c)
		{
			vm.SetShowToPublishers(c.SelectedItems);
		}
	}

	private void OtherComboBox_DropDownClosed(object a, EventArgs d)
	{
		FocusSinkTextBox.Focus();
	}
}
