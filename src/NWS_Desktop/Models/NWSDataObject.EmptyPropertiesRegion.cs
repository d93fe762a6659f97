using System;
using System.Collections.Generic;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using System.Linq;
using NWS_Desktop.Managers;
using NWS_Desktop.Models;

	public sealed partial class CongregationDataViewModel : ObservableObject
	{
		#region Properties

		#endregion


	}
