/*
 * Picks an apartment's background brush from its visit status for a WPF multi-binding that passes
 * the apartment and the congregation data. Available addresses stay white, and so do not-home ones
 * below the congregation's attempt limit. Not-home addresses at or over the limit, home and
 * do-not-call each get a fixed colour. The three custom statuses use the congregation's configured
 * button brushes at 0.3 opacity. Any other status, wrong input types, or an exception during the
 * lookup give white.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PublicSpeakerSharing
{
    public sealed class TerritoryStatusBrushConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is TerritoryAddressApartment apartment && values[1] is CongregationDataViewModel congregationData)
            {
                try
                {
                    // The status is cast straight to the enum, so a number with no matching member
                    // reaches the final return and gets white.
                    var status = (AddressVisitStatuses)apartment.Status;
                    var attemptCount = apartment.NotHomeAttempt;
                    if (status == AddressVisitStatuses.Available)
                    {
                        return Brushes.White;
                    }
                    else if (status == AddressVisitStatuses.NotHome && attemptCount < congregationData.CongregationTerritory.TerritoriesNotAtHomeAttempts)
                    {
                        // With a limit of 3, attempts 0 to 2 stay white. From attempt 3 on, the
                        // next branch applies.
                        return Brushes.White;
                    }
                    else if (status == AddressVisitStatuses.NotHome)
                    {
                        return (Brush)new BrushConverter().ConvertFrom("#0076b3");
                    }
                    else if (status == AddressVisitStatuses.Home)
                    {
                        return (Brush)new BrushConverter().ConvertFrom("#51AA3D");
                    }
                    else if (status == AddressVisitStatuses.DoNotCall)
                    {
                        return (Brush)new BrushConverter().ConvertFrom("#C10011");
                    }
                    else if (status == AddressVisitStatuses.Custom1)
                    {
                        // The custom brushes come from the congregation's territory settings
                        // rather than being fixed here.
                        var brush = congregationData.CongregationTerritory.AppTerritoryMapCustom1ButtonColor;
                        brush.Opacity = 0.3;
                        return brush;
                    }
                    else if (status == AddressVisitStatuses.Custom2)
                    {
                        var brush = congregationData.CongregationTerritory.AppTerritoryMapCustom2ButtonColor;
                        brush.Opacity = 0.3;
                        return brush;
                    }
                    else if (status == AddressVisitStatuses.Custom3)
                    {
                        var brush = congregationData.CongregationTerritory.AppTerritoryMapCustom3ButtonColor;
                        brush.Opacity = 0.3;
                        return brush;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the cast or the lookups yields white instead of failing
                    // the binding.
                    return Brushes.White;
                }
            }

            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
