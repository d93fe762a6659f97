using NWS_Desktop.Models;
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Used to convert a territory ID to the brush colour that should be used to highlight the territory's most recent assignment
    /// </summary>
    public class TerritoryAssignmentBrushConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Interface Implementation

        /// <summary>
        /// Convert territory ID to due date highlight colour.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Priority: a self-assign assignment wins over the others. Otherwise the newest by
            // DateAssigned decides: no assignment, unassigned or completed gives white; within the
            // overdue period gives campaign blue or green; past it gives red.
            if (values[0] is int && values[1] is CongregationDataViewModel) //Make sure the first value is an integer and the second is the main view model
            {
                try
                {
                    var tAssignmentID = (int)values[0]; //Territory ID
                    var mainVM = (CongregationDataViewModel)values[1]; //Main window view model
                    // OrderByDescending on the self-assign flag puts self-assign assignments
                    // first; ThenByDescending on DateAssigned then picks the newest, with a null
                    // DateAssigned ordered last.
                    var tAssignment = mainVM.TerritoryAssignments.Where(tA => !tA.Deleted && tA.TerritoryID == tAssignmentID).OrderByDescending(dt => dt.AllowSelfAssign == true).ThenByDescending(tA => tA.DateAssigned).FirstOrDefault(); //Most recent territory assignment object
                    
                    if(tAssignment == null) //No assignments available, return brush colour White
                        return Brushes.White;

                    if (tAssignment.AllowSelfAssign == true) //Self assign territories turns the first column background into blue
                        return (Brush)new BrushConverter().ConvertFrom("#FF8AE0FF");

                    if (tAssignment.DateAssigned == null || tAssignment.DateCompleted != null) //Territory is not assigned or already completed
                        return Brushes.White;

                    // Example: with an overdue period of 4 months, an assignment made on 1 March
                    // is overdue from 1 July onwards.
                    if (tAssignment.DateAssigned.Value.AddMonths(mainVM.CongregationTerritory.TerritoriesOverduePeriod) > DateTime.Now) //Territory is assigned and not completed and has not reached the overdue period
                    {
                        if (tAssignment.CampaignID > 0) //Territory is assigned and not completed and has not reached the overdue period and is part of a campaign
                            return (Brush)new BrushConverter().ConvertFrom("#FF0090FF");
                        
                        return (Brush)new BrushConverter().ConvertFrom("#FF07e340");
                    }

                    return (Brush)new BrushConverter().ConvertFrom("#FFff7272"); //Territory is assigned and not completed and has reached the overdue period
                }
                catch { return Brushes.White; }
            }
            else
            {
                return Brushes.White;
            }
        }

        /// <summary>
        /// Not implemented - Not needed.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
