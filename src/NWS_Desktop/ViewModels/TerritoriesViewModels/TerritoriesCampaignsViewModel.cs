/*
 * Backs the territory campaign screen. Selecting a campaign recounts that campaign's assignments
 * as assigned-but-open and completed. The counts become "count (percent%)" text measured against
 * all territories and fill a three-slice chart. Add and delete commands both need a licence that
 * is not expired and Edit access to territories. Delete also needs a selected campaign and a
 * confirmed prompt.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.ViewModels.CongregationViewModels;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace NWS_Desktop.ViewModels.TerritoriesViewModels
{
	public class TerritoriesCampaignsViewModel : ObservableObject
	{

		/// <summary>
		/// These counts are cached by SetTerritoryCampaignStatistics for LoadChartData, so the
		/// chart must be filled after they are computed.
		/// </summary>
		private int _territoriesAssigned;
		private int _territoriesCompleted;

		readonly NWSDataObject _nwsDataObject;

		private TerritoryCampaign _selectedTerritoryCampaign;
		public TerritoryCampaign SelectedTerritoryCampaign
		{
			get { return _selectedTerritoryCampaign; }
			set
			{
				// Setting the same campaign again does nothing and does not recount.
				if (_selectedTerritoryCampaign != value)
				{
					_selectedTerritoryCampaign = value;
					RaisePropertyChanged(nameof(SelectedTerritoryCampaign));
					RaisePropertyChanged(nameof(IsTerritoryCampaignSelected));

					// A null selection leaves the previous text and chart as they were, because
					// the statistics method only acts on a non-null campaign.
					SetTerritoryCampaignStatistics();
				}
			}
		}

		public bool IsTerritoryCampaignSelected
		{
			get { return SelectedTerritoryCampaign != null; }
		}

		private string _selectedTerritoryCampaignTerritoriesAssignedText;
		public string SelectedTerritoryCampaignTerritoriesAssignedText
		{
			get { return _selectedTerritoryCampaignTerritoriesAssignedText; }
			set
			{
				if (_selectedTerritoryCampaignTerritoriesAssignedText != value)
				{
					_selectedTerritoryCampaignTerritoriesAssignedText = value;
					RaisePropertyChanged(nameof(SelectedTerritoryCampaignTerritoriesAssignedText));
				}
			}
		}

		private string _selectedTerritoryCampaignTerritoriesCompletedText;
		public string SelectedTerritoryCampaignTerritoriesCompletedText
		{
			get { return _selectedTerritoryCampaignTerritoriesCompletedText; }
			set
			{
				if (_selectedTerritoryCampaignTerritoriesCompletedText != value)
				{
					_selectedTerritoryCampaignTerritoriesCompletedText = value;
					RaisePropertyChanged(nameof(SelectedTerritoryCampaignTerritoriesCompletedText));
				}
			}
		}

		/// <summary>
		/// The chart collection is cleared and refilled in place, so bindings to it see the new
		/// slices without the property being replaced.
		/// </summary>
		public ObservableCollection<ChartModel> _campaignChartData = new ObservableCollection<ChartModel>();

		public ObservableCollection<ChartModel> CampaignChartData
		{
			get
			{
				return _campaignChartData;
			}

			set
			{
				if (_campaignChartData != value)
				{
					_campaignChartData = value;
					RaisePropertyChanged(nameof(CampaignChartData));
				}
			}
		}

		public TerritoriesCampaignsViewModel(NWSDataObject nwsDataObject)
		{
			_nwsDataObject = nwsDataObject;
		}

		private void SetTerritoryCampaignStatistics()
		{
			if (SelectedTerritoryCampaign != null)
			{
				// An assignment counts as assigned only while it has a DateAssigned and no
				// DateCompleted. Any DateCompleted makes it completed instead, so no assignment is
				// counted twice.
				_territoriesAssigned = (_nwsDataObject.TerritoryAssignmentsList.Count(x => x.CampaignID == SelectedTerritoryCampaign.ID && x.DateAssigned != null && x.DateCompleted == null));
				_territoriesCompleted = (_nwsDataObject.TerritoryAssignmentsList.Count(x => x.CampaignID == SelectedTerritoryCampaign.ID && x.DateCompleted != null));

				// The percentage uses the count of all territories. With 6 assigned out of 40
				// territories, 6 / 40.0 * 100 = 15, giving "6 (15%)".
				SelectedTerritoryCampaignTerritoriesAssignedText = _territoriesAssigned + " (" + ((_territoriesAssigned / (double)_nwsDataObject.TerritoriesList.Count) * 100).ToString("0") + "%)";
				SelectedTerritoryCampaignTerritoriesCompletedText = _territoriesCompleted + " (" + ((_territoriesCompleted / (double)_nwsDataObject.TerritoriesList.Count) * 100).ToString("0") + "%)";

				LoadChartData();
			}
		}

		private void LoadChartData()
		{
			CampaignChartData.Clear();

			CampaignChartData.Add(new ChartModel() { Name = _nwsDataObject.ProgramUI.Completed, Value = _territoriesCompleted });
			CampaignChartData.Add(new ChartModel() { Name = _nwsDataObject.ProgramUI.Assigned, Value = _territoriesAssigned });
			// Unassigned is all territories minus both counts. With 40 territories, 6 assigned and
			// 10 completed, this gives 24, drawn in gray.
			CampaignChartData.Add(new ChartModel() { Name = _nwsDataObject.ProgramUI.Unassigned, Value = _nwsDataObject.TerritoriesList.Count - _territoriesAssigned - _territoriesCompleted, Color = Brushes.Gray });

		}
		#region Commands

		#region Add Campaign

		public ICommand AddTerritoryCampaign
		{
			get
			{
				// Each read of the property builds a new RelayCommand around the same execute and
				// can-execute methods.
				return new RelayCommand(AddTerritoryCampaignExecute, CanAddTerritoryCampaignExecute);
			}
		}

		private bool CanAddTerritoryCampaignExecute()
		{
			// Adding a campaign needs a licence that has not expired and edit access to territories.
			if (_nwsDataObject.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
				return false;

			if (_nwsDataObject.UserAccess == null)
				return false;

			return (_nwsDataObject.UserAccess.TerritoriesAccess == UI_Objects.Enums.ViewAccessTypes.Edit);
		}

		private void AddTerritoryCampaignExecute()
		{
			// The new campaign is selected before it is saved, so its statistics and chart are
			// computed at once. It starts active and runs 21 days from now.
			SelectedTerritoryCampaign = new TerritoryCampaign()
			{
				ID = _nwsDataObject.GenerateCampaignId(),

				Name = "<NAME>",
				StartDate = DateTime.Now,
				EndDate = DateTime.Now.AddDays(21),
				Active = true
			};

			_nwsDataObject.SaveCampaign(SelectedTerritoryCampaign, false);
		}
		#endregion

		#region Delete Campaign

		public ICommand DeleteTerritoryCampaign
		{
			get
			{
				return new RelayCommand(DeleteTerritoryCampaignExecute, CanDeleteTerritoryCampaignExecute);
			}
		}

		private bool CanDeleteTerritoryCampaignExecute()
		{
			if (SelectedTerritoryCampaign == null)
				return false;

			if (_nwsDataObject.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
				return false;

			if (_nwsDataObject.UserAccess == null)
				return false;

			return (_nwsDataObject.UserAccess.TerritoriesAccess == UI_Objects.Enums.ViewAccessTypes.Edit);
		}

		private void DeleteTerritoryCampaignExecute()
		{
			// The campaign is deleted only on an explicit true result. A cancelled or closed
			// prompt leaves it in place, and the selection is not cleared here.
			bool? result = new CustomAreYouSure() { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();

			if (result == true)
			{
				_nwsDataObject.DeleteCampaign(SelectedTerritoryCampaign.ID);
			}
		}
		#endregion

		#endregion
	}
}
