using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.UI_Objects.Windows;
using NWS_Desktop.Utilities;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;

namespace PublicSpeakerSharing
{
	internal sealed partial class ReportViewModel : MicroMvvm.ObservableObject
	{
		private readonly ProgramContext appContext;
		public NWS_Desktop.Models.CongregationEvent NextCOVisit
		{
			get;
			set;
		}
		private void LoadNextVisit()
		{
			// Takes the first matching event in list order, or null when none matches.
			NextCOVisit = System.Linq.Enumerable.FirstOrDefault<NWS_Desktop.Models.CongregationEvent>((System.Collections.Generic.IEnumerable<NWS_Desktop.Models.CongregationEvent>)appContext.CongregationEventsList, (System.Func<NWS_Desktop.Models.CongregationEvent, bool>)IsRecentCircuitOverseerEvent);
		}
		/// <summary>
		/// Shows a non-modal confirmation window and awaits the user's answer. Question maps to a
		/// question-mark icon with YesNo buttons, Error to a red exclamation icon; any other value
		/// passes nulls for both.
		/// </summary>
		private async System.Threading.Tasks.Task<bool?> RequestConfirmationAsync(string msg, NWS_Desktop.UI_Objects.Enums.ExportFormat icon)
		{
			(System.Windows.Controls.Control, NWS_Desktop.UI_Objects.Enums.ExportFormat)? tuple = icon switch
			{
				NWS_Desktop.UI_Objects.Enums.ExportFormat.Question => (new NWS_Desktop.UI_Objects.DarkThemes.Custom_Controls.Forms.DarkQuestionMark() { Width = 47.0, Height = 74.0, Margin = new System.Windows.Thickness(30.0, 16.0, 90.0, 0.0) }, NWS_Desktop.UI_Objects.Enums.ExportFormat.YesNo), 
				NWS_Desktop.UI_Objects.Enums.ExportFormat.Error => (new NWS_Desktop.UI_Objects.DarkThemes.Custom_Controls.Forms.DarkExclamationMarkRed() { Width = 47.0, Height = 74.0, Margin = new System.Windows.Thickness(30.0, 16.0, 90.0, 0.0) }, NWS_Desktop.UI_Objects.Enums.ExportFormat.Error), 
				_ => null, 
			};
			NWS_Desktop.UI_Objects.Windows.ConfirmationWindow confirm = new NWS_Desktop.UI_Objects.Windows.ConfirmationWindow(tuple?.Item1, tuple?.Item2);
			try
			{
				// Starts at zero so the wait blocks until one of the three handlers releases it.
				SemaphoreSlim signal = new SemaphoreSlim(0);
				bool? result = null;
				confirm.Confirmed += delegate
				{
					result = true;
					signal.Release();
				};
				confirm.Canceled += delegate
				{
					result = false;
					signal.Release();
				};
				// Closing the window without choosing counts as cancel, so the caller never waits
				// forever.
				confirm.Unloaded += delegate
				{
					result = false;
					signal.Release();
				};
				confirm.Show();
				// Returns the first handler's result; a later handler can still overwrite it
				// before the return runs.
				await ReportViewModel.WaitForReleaseAsync(signal);
				return result;
			}
			catch (Exception ex)
			{
				Exception exception = ex;
				ELog.Error(exception.Message + exception.StackTrace);
				// Any failure is logged and reported as a cancel rather than thrown.
				return false;
			}
		}
	}
}
