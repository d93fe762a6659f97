using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System.Linq;
using System.Windows;


namespace PublicSpeakerSharing
{
	public sealed partial class PublicSpeakerSharingViewModel : ObservableObject
	{
		/// <summary>
		/// Turns sharing off only after confirmation, then resets every circuit and congregation to
		/// NotRequested, unlinks assignments from requests and hands each request to tbt.
		/// </summary>
		private async void DisableSharing()

		{
			// The extra prompt appears only while some circuit is still Approved; otherwise the
			// user goes straight to the general confirmation.
			if (this.appContext.CircuitsList.Any(a => a.Status == CircuitSharedCongregationStatuses.Approved))
			{
				MessageDialog4 leaveCircuitsDialog =
					new MessageDialog4(this.appContext.ProgramUI.PublicSpeakerSharingRecommendFirstLeaveAllCircuits, this.appContext.ProgramUI.PublicSpeakerSharingConfirmDisable, string.Empty)
					{
						Owner = Application.Current.MainWindow, DataContext = this
					};

				// A closed or cancelled dialog returns null, which counts as a refusal and leaves
				// all state unchanged.
				if (!leaveCircuitsDialog.ShowDialog().GetValueOrDefault(false))
				{
					return;
				}
			}

			var confirmDialog = new MessageDialog5(this.appContext.ProgramUI.DisablePublicSpeakerSharingMessage, this.appContext.ProgramUI.AreYouSure)
				{
					Owner = Application.Current.MainWindow, DataContext = this
				};

			if (!confirmDialog.ShowDialog().GetValueOrDefault(false))
			{
				return;
			}

			// ToList takes a snapshot, so the loop iterates over a copy of the list rather than
			// the live collection.
			foreach (Circuit circuit in this.appContext.CircuitsList.ToList())
			{
				circuit.Status = CircuitSharedCongregationStatuses.NotRequested;
			}

			foreach (PublicSpeakerCongregation congregation in this.appContext.PublicSpeakerCongregationsList.ToList())
			{
				congregation.Status = CircuitSharedCongregationStatuses.NotRequested;
				congregation.Shared = false;
			}

			// Zero marks an assignment with no linked request, so only linked ones are cleared.
			foreach (Assignment assignment in this.appContext.AssignmentsList.Where(a => a.RequestID != 0))
			{
				assignment.RequestID = 0;
			}

			foreach (PublicSpeakerRequest request in this.appContext.PublicSpeakerRequestsList)
			{
				this.appContext.tbt(request.ID);
			}

			this.appContext.CongregationSchedule.PublicSpeakerSharingEnabled = false;
			this.appContext.Settings.LastCountryCode = string.Empty;
			this.appContext.Settings.LastRegionCode = string.Empty;

			this.SharingStatus = SharingRequestStates.NotEnabled;
			this.listener = null;
			// isBusy ends up true when acbv reports failure.
			this.isBusy = !(await this.appContext.PublicSpeakerSharingConnector.acbv());
		}

		/// <summary>
		/// An already approved congregation only gets an information dialog; otherwise the user
		/// must accept the notice before connecting.
		/// </summary>
		private async void ConnectSharing()
		{
			if (this.SelectedPublicSpeakerCongregation.Status == CircuitSharedCongregationStatuses.Approved)
			{
				InfoDialog infoDialog =
					new InfoDialog(this.appContext.ProgramUI.PublicSpeakerSharingCongregationUnableToDenyAlreadyApproved1,
						this.appContext.ProgramUI.PublicSpeakerSharingCongregationUnableToDenyAlreadyApproved2, string.Empty)
					{
						Owner = Application.Current.MainWindow, DataContext = this
					};

				infoDialog.ShowDialog();
			}
			else
			{
				NoticeDialog noticeDialog =
					new NoticeDialog
					{
						Owner = Application.Current.MainWindow, DataContext = this
					};

				if (noticeDialog.ShowDialog().GetValueOrDefault(false))
				{
					string email = this.appContext.PublicSpeakerSharingConnector.accu(this.SelectedPublicSpeakerCongregation.EncryptedPTCEmail, this.SelectedPublicSpeakerCongregation.ID);
					this.SharingStatus = SharingRequestStates.Connecting;
					var (status, error) = await this.appContext.PublicSpeakerSharingConnector.accl(this.SelectedCircuit.ID, this.SelectedPublicSpeakerCongregation, email);
					this.SharingStatus = status;
					this.ErrorMessage = error;

					// The circuit status is refreshed only after a successful connection.
					if (this.SharingStatus == SharingRequestStates.Connected)
					{
						await this.GetCircuitStatusAsync(this.SelectedCircuit);
					}
				}
			}
		}
	}
}
