using NWS_Desktop.Models;
using System;
using System.Linq;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Used to convert TerritoryArea.TerritoryAreaID to the name of the corresponding TerritoryArea
    /// </summary>
    public class TerritoryAreasNameConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Interface Implementation

        /// <summary>
        /// Convert territory area ID to name.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects values[0] to be an area ID (int) and values[1] the main view model. Anything
            // else, an ID of 0 or below, or an unknown ID gives an empty string.
            if (values[0] is int) //Make sure first value is an integer
                if (values[1] is CongregationDataViewModel) //Make sure last value is the main view model (which stores a list of all territories)
                {
                    var tAreaID = (int)values[0]; //Get the territory area ID that needs to be converted
                    var mainVM = (CongregationDataViewModel)values[1]; //Get a copy of the main window view model so we can find the territory area based on its ID
                    var pAreas = mainVM.TerritoryAreas.FirstOrDefault(tA => tAreaID > 0 && tA.ID == tAreaID); //Object stores information on territory area
                    if (pAreas != null) //If our search for the territory area returns a territory area then do this...
                        return pAreas.Name; //Return the name of the territory area
                }
            
            return string.Empty; //If all else fails return an empty string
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
