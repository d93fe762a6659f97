using MicroMvvm;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
    }
