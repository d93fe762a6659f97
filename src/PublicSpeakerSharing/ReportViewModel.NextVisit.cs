/*
 * Picks the circuit overseer visit that is upcoming or recently started from the congregation's
 * events and stores it in NextCOVisit.
 */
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
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;

namespace PublicSpeakerSharing
{
	internal sealed partial class ReportViewModel : MicroMvvm.ObservableObject
	{
		private void LoadNextVisit()
		{
			// Compares dates only, so with today the 10th a visit starting on the 5th still
			// qualifies but the 4th does not; takes the first match in list order, null if none.
			NextCOVisit = System.Linq.Enumerable.FirstOrDefault<NWS_Desktop.Models.CongregationEvent>(appContext.CongregationEventsList, (System.Func<NWS_Desktop.Models.CongregationEvent, bool>)(a => a.Type == EventTypes.CircuitOverseer && a.StartDate is not null && a.StartDate.Value.Date >= DateTime.Now.AddDays(-5).Date));
		}
	}
}
