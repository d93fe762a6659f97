/*
 * Handles a request to connect sharing with the selected congregation: one already approved only
 * gets an information dialog, otherwise the user must accept a notice dialog before the connector
 * is called. The sharing status reads Connecting while that call is awaited, then takes the
 * returned status and error.
 */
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
		/// Being async void, it cannot be awaited by its caller.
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

				// A null or false dialog result counts as declined, so nothing is sent.
				if (noticeDialog.ShowDialog().GetValueOrDefault(false))
				{
					string email = this.appContext.PublicSpeakerSharingConnector.accu(this.SelectedPublicSpeakerCongregation.EncryptedPTCEmail, this.SelectedPublicSpeakerCongregation.ID);
					this.SharingStatus = SharingRequestStates.Connecting;
					var (status, error) = await this.appContext.PublicSpeakerSharingConnector.accl(this.SelectedCircuit.ID, this.SelectedPublicSpeakerCongregation, email);
					this.SharingStatus = status;
					this.ErrorMessage = error;

					if (this.SharingStatus == SharingRequestStates.Connected)
					{
						// The circuit status is refreshed only after a successful connection.
						await this.GetCircuitStatusAsync(this.SelectedCircuit);
					}
				}
			}
		}
	}
}
