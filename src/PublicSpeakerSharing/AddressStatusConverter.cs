/*
 * Turns an address or apartment record, plus the congregation view model, into a short
 * visit-status text for display. The record in the first binding value supplies the status and
 * dates. The view model in the second value supplies format settings and UI strings, and without
 * it the result is empty. An address whose apartments have a first visit date shows the shared
 * multiple-apartments text instead. Not-home entries list up to three formatted date-times
 * separated by bars, and any other status shows only the first date in the short date format. Only
 * the forward direction is supported, since ConvertBack throws.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class AddressStatusConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string summary = string.Empty;
            TerritoryAddress address = null;
            CongregationDataViewModel programVM = null;
            // These defaults apply when the first value is neither record type: status Available
            // and no dates, so the text ends up empty.
            AddressVisitStatuses status = AddressVisitStatuses.Available;
            DateTime? date1 = null;
            DateTime? date2 = null;
            DateTime? date3 = null;
            DateTime? date4 = null;
            DateTime? date5 = null;

            if (value[0] is TerritoryAddress)
            {
                address = (TerritoryAddress)value[0];
                status = (AddressVisitStatuses)address.Status;
                date1 = address.Date1;
                date2 = address.Date2;
                date3 = address.Date3;
                date4 = address.Date4;
                date5 = address.Date5;
            }
            else if (value[0] is NWS_Desktop.Models.TerritoryAddressApartment)
            {
                // An apartment leaves address null, so the multiple-apartments check below never
                // applies to apartments.
                NWS_Desktop.Models.TerritoryAddressApartment apartment = (NWS_Desktop.Models.TerritoryAddressApartment)value[0];
                status = (AddressVisitStatuses)apartment.Status;
                date1 = apartment.Date1;
                date2 = apartment.Date2;
                date3 = apartment.Date3;
                date4 = apartment.Date4;
                date5 = apartment.Date5;
            }

            if (value[1] is CongregationDataViewModel)
            {
                programVM = (CongregationDataViewModel)value[1];
            }
            else
            {
                return summary;
            }

            // This check comes before the status: if any apartment of this address has Date1 set,
            // the whole address reads as multiple, whatever its own status.
            if (address != null && address.HasApartments && programVM.TerritoryAddressApartments.Any(x => x.TerritoryAddressID == address.ID && x.Date1 != null))
            {
                return programVM.ProgramUI.Multiple;
            }
            if (status == AddressVisitStatuses.NotHome)
            {
                if (date1 != null)
                {
                    summary = HelperMethods.FormatScheduleDateTime(programVM, date1, programVM.CongregationTerritory.TerritoriesNotHomeDateFormat, programVM.CongregationTerritory.TerritoriesNotHomeTimeFormat);
                }
                // Each later date adds a separator whether or not earlier parts were written, so
                // with only date2 set the text starts with " | ".
                if (date2 != null)
                {
                    summary = summary + " | " + HelperMethods.FormatScheduleDateTime(programVM, date2, programVM.CongregationTerritory.TerritoriesNotHomeDateFormat, programVM.CongregationTerritory.TerritoriesNotHomeTimeFormat);
                }
                if (date3 != null)
                {
                    summary = summary + " | " + HelperMethods.FormatScheduleDateTime(programVM, date3, programVM.CongregationTerritory.TerritoriesNotHomeDateFormat, programVM.CongregationTerritory.TerritoriesNotHomeTimeFormat);
                }
            }
            else if (date1 != null)
            {
                summary = ((DateTime)date1).ToString(programVM.Settings.ShortDateFormat);
            }
            return summary;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
