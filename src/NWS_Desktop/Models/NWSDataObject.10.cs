using System;
using System.Collections.Generic;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
    }
