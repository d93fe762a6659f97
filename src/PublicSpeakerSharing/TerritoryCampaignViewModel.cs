/*
 * A view model for territory campaigns. It keeps the selected campaign and, on every change to a
 * non-null selection, recounts that campaign's assignments, formats the assigned and completed
 * totals with their share of all territories, and rebuilds a three-slice chart. Commands add a new
 * campaign, which also becomes the selection, or delete the selected one after confirmation. Both
 * commands need edit access to territories and a registration that has not expired.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using MicroMvvm;

namespace PublicSpeakerSharing;

public class TerritoryCampaignViewModel(CongregationDataViewModel dataViewModel) : ObservableObject
{
	#region Variables

	/// <summary>
	/// These two counts are filled in by the selection handler and then read by the chart builder,
	/// so they always describe the selection that was last non-null.
	/// </summary>
	private int TerritoryCampaignAssignedCount;
	private int TerritoryCampaignCompletedCount;
	private readonly CongregationDataViewModel DataViewModel = dataViewModel;
	private TerritoryCampaign _selectedTerritoryCampaign;
	private string _selectedTerritoryCampaignTerritoriesAssignedText;
	private string _selectedTerritoryCampaignTerritoriesCompletedText;
	public ObservableCollection<ColorOption> _campaignChartData = [];

	#endregion

	#region Properties

	public TerritoryCampaign SelectedTerritoryCampaign
	{
		get => _selectedTerritoryCampaign;
		set
		{
			if (_selectedTerritoryCampaign != value)
			{
				_selectedTerritoryCampaign = value;
				// IsTerritoryCampaignSelected is derived from this property, so it is raised here
				// too so bindings to it update.
				RaisePropertyChanged("SelectedTerritoryCampaign");
				RaisePropertyChanged("IsTerritoryCampaignSelected");
				// Runs only when the value actually changes, so setting the same campaign again
				// does not recount.
				TerritoryCampaignSelectionChanged();
			}
		}
	}

	public bool IsTerritoryCampaignSelected => SelectedTerritoryCampaign is not null;

	public string SelectedTerritoryCampaignTerritoriesAssignedText
	{
		get => _selectedTerritoryCampaignTerritoriesAssignedText;
		set
		{
			if (_selectedTerritoryCampaignTerritoriesAssignedText != value)
			{
				_selectedTerritoryCampaignTerritoriesAssignedText = value;
				RaisePropertyChanged("SelectedTerritoryCampaignTerritoriesAssignedText");
			}
		}
	}

	public string SelectedTerritoryCampaignTerritoriesCompletedText
	{
		get => _selectedTerritoryCampaignTerritoriesCompletedText;
		set
		{
			if (_selectedTerritoryCampaignTerritoriesCompletedText != value)
			{
				_selectedTerritoryCampaignTerritoriesCompletedText = value;
				RaisePropertyChanged("SelectedTerritoryCampaignTerritoriesCompletedText");
			}
		}
	}

	public ObservableCollection<ColorOption> CampaignChartData
	{
		get => _campaignChartData;
		set
		{
			if (_campaignChartData != value)
			{
				_campaignChartData = value;
				RaisePropertyChanged("CampaignChartData");
			}
		}
	}

	#endregion

	#region Methods

	private void TerritoryCampaignSelectionChanged()
	{
		// A null selection skips the recount and leaves the previous texts and chart in place.
		if (SelectedTerritoryCampaign is not null)
		{
			// An assignment counts as in progress when it has an assigned date but no completed
			// date.
			TerritoryCampaignAssignedCount = DataViewModel.TerritoryAssignmentsList.Count(a => a.CampaignID == SelectedTerritoryCampaign.ID && a.DateAssigned != null && a.DateCompleted == null);
			// Any assignment with a completed date counts as completed, whether or not an assigned
			// date is set.
			TerritoryCampaignCompletedCount = DataViewModel.TerritoryAssignmentsList.Count(a => a.CampaignID == SelectedTerritoryCampaign.ID && a.DateCompleted != null);
			// Both percentages are taken against the number of all territories, with two decimals:
			// 5 assigned out of 20 territories gives "5 (25.00 %)". The counts must be set before
			// InitializeCampaignChart, which reads them.
			SelectedTerritoryCampaignTerritoriesAssignedText = $"{TerritoryCampaignAssignedCount} ({(double)TerritoryCampaignAssignedCount / DataViewModel.TerritoriesList.Count * 100:0.00} %)";
			SelectedTerritoryCampaignTerritoriesCompletedText = $"{TerritoryCampaignCompletedCount} ({(double)TerritoryCampaignCompletedCount / DataViewModel.TerritoriesList.Count * 100:0.00} %)";
			InitializeCampaignChart();
		}
	}

	private void InitializeCampaignChart()
	{
		// The collection is cleared and refilled rather than replaced, so bindings to the same
		// instance get change notifications.
		CampaignChartData.Clear();
		CampaignChartData.Add(new ColorOption { Name = DataViewModel.ProgramUI.Completed, Value = TerritoryCampaignCompletedCount});
		CampaignChartData.Add(new ColorOption { Name = DataViewModel.ProgramUI.Assigned, Value = TerritoryCampaignAssignedCount });
		// Unassigned is what remains of all territories: 20 territories with 5 assigned and 3
		// completed leave 12. Only this slice gets an explicit colour.
		CampaignChartData.Add(new ColorOption { Name = DataViewModel.ProgramUI.Unassigned, Value = DataViewModel.TerritoriesList.Count - TerritoryCampaignAssignedCount - TerritoryCampaignCompletedCount, Color = Brushes.Gray});
	}

	#endregion

	#region Commands

	public ICommand AddTerritoryCampaign => new RelayCommand(() =>
	{
		// Assigning through the property makes the new campaign the selection and triggers the
		// recount and chart rebuild before it is saved. The campaign starts now, ends 21 days
		// later and is active.
		SelectedTerritoryCampaign = new TerritoryCampaign
		{
			ID = DataViewModel.GenerateCampaignId(),
			Name = "New Campaign",
			StartDate = DateTime.Now,
			EndDate = DateTime.Now.AddDays(21),
			Active = true
		};

		DataViewModel.SaveCampaign(SelectedTerritoryCampaign, false);
	}, CanAddTerritoryCampaign);

	private bool CanAddTerritoryCampaign()
	{
		// Adding needs edit access to territories and is not allowed while the registration has
		// expired.
		return DataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && DataViewModel.UserAccess is not null && DataViewModel.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
	}

	public ICommand DeleteTerritoryCampaign => new RelayCommand(() =>
	{
		// The confirmation dialog is owned by the main window and bound to this view model.
		var dialog = new NoticeDialog(DataViewModel.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };

		// The campaign is deleted only when the dialog returns true; a false or null result leaves
		// it in place.
		if (dialog.ShowDialog() == true)
		{
			DataViewModel.DeleteCampaign(SelectedTerritoryCampaign.ID);
		}
	}, CanDeleteTerritoryCampaign);

	private bool CanDeleteTerritoryCampaign()
	{
		// The same rules as for adding, plus a selected campaign, whose ID the delete reads.
		return SelectedTerritoryCampaign is not null && DataViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && DataViewModel.UserAccess is not null && DataViewModel.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
	}

	#endregion
}
