/*
 * Turns territory addresses, apartments and people into display text, background brushes and a
 * boolean for WPF bindings. Nearly every converter takes a shared NWSDataObject as its last
 * binding value and reads from it the translated labels, the status names, the congregation's
 * not-at-home attempt limit, the apartment list and the device list. The address, apartment and
 * building converters share one rule: a NotHome entry whose NotHomeAttempt is below
 * TerritoriesNotAtHomeAttempts still counts as available. Most ConvertBack methods throw, so those
 * bindings must be one-way. The two log-type brush converters map a true value back to their
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Helpers
{
    #region MULTIVALUE CONVERTORS

    /// <summary>
    /// Builds the status text for one territory address. A building with apartments gets a summary
    /// of its apartments in place of its own status.
    /// </summary>
    public class TerritoryAddressStatusConvertor : IMultiValueConverter
    {
        /// <summary>
        /// Returns the NewFromPublisher label first if it applies. Otherwise it looks up the
        /// translated status name by using the numeric Status as an index into
        /// nwsdo.TerritoryAddressStatusTypes. An index out of range yields null from
        /// ElementAtOrDefault, so the text then shows only the suffix, if there is one.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both bindings must have resolved to the expected types. Anything else, including
            // null, falls through to the empty string at the end.
            if (values[0] is TerritoryAddress && values[1] is NWSDataObject)
            {
                //0-TerritoryAddress, 1-NWSDataObject
                TerritoryAddress address = (TerritoryAddress)values[0];
                NWSDataObject nwsdo = (NWSDataObject)values[1];

                // If address is marked as NewFromPublisher, display translated text
                if (address.Status == (int)TerritoryAddressStatusTypes.NewFromPublisher)
                {
                    // This check comes before the apartment branch, so an address flagged
                    // NewFromPublisher shows that label even when it has apartments.
                    return nwsdo.ProgramUI.NewFromPublisher;
                }

                // Translate status
                string status = nwsdo.TerritoryAddressStatusTypes.ElementAtOrDefault(address.Status);

                // When HasApartments is set, the apartments are found by matching
                // TerritoryAddressID to this address's ID. The address's own Status is then
                // ignored.
                if (address.HasApartments)
                {
                    // Get status from all apartments
                    IEnumerable<TerritoryAddressApartment> apartments = nwsdo.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == address.ID);

                    // A building flagged as having apartments, but with none in the list, shows
                    // nothing at all rather than its own status.
                    if (apartments.Count() == 0)
                    {
                        return "";
                    }
                    else if (apartments.Count() == 1)
                    {
                        // When only one apartment, display it's status
                        status = nwsdo.TerritoryAddressStatusTypes.ElementAtOrDefault(apartments.First().Status);

                        // If not home return attempts as well
                        if (apartments.First().Status == (int)(TerritoryAddressStatusTypes.NotHome))
                        {
                            // For example, a single apartment with status NotHome and
                            // NotHomeAttempt 2 shows the NotHome name followed by " (2)".
                            return status + " (" + apartments.First().NotHomeAttempt + ")";
                        }
                        else
                        {
                            return status;
                        }
                    }
                    else
                    {
                        // Show the available count if any apartment is available, otherwise the at home and not at home counts
                        int available = 0;
                        int atHome = 0;
                        int notAtHome = 0;

                        // Only Available, Home and NotHome apartments are counted. DoNotCall,
                        // Custom and NewFromPublisher apartments add to no total.
                        foreach (TerritoryAddressApartment apartment in apartments)
                        {
                            // Add status to totals
                            if (apartment.Status == (int)(TerritoryAddressStatusTypes.Available))
                            {
                                available = available + 1;
                            }
                            else if (apartment.Status == (int)(TerritoryAddressStatusTypes.Home))
                            {
                                atHome = atHome + 1;
                            }
                            else if (apartment.Status == (int)(TerritoryAddressStatusTypes.NotHome))
                            {
                                // With a limit of 3 attempts, an apartment at attempt 2 still
                                // counts as available, and one at attempt 3 counts as not at home.
                                if(apartment.NotHomeAttempt < nwsdo.CongregationTerritory.TerritoriesNotAtHomeAttempts)
                                {
                                    available = available + 1;
                                }
                                else
                                {
                                    notAtHome = notAtHome + 1;
                                }
                            }
                        }

                        // Available takes priority. With a limit of 2, the set Home, NotHome at
                        // attempt 1 and NotHome at attempt 2 gives available=1, so the result is
                        // the Available label with " (1)", even though one apartment is home and
                        // one is not at home.
                        if (available > 0)
                        {
                            return nwsdo.ProgramUI.Available + " (" + available + ")";
                        }
                        else
                        {
                            string aptStatus = "";
                            // With no available apartments, the text lists the home count and then
                            // the not-at-home count. For example, two Home and one exhausted
                            // NotHome give the AtHome abbreviation " (2) " followed by the NotHome
                            // abbreviation " (1)". Home alone leaves a trailing space.
                            if (atHome > 0)
                            {
                                aptStatus = aptStatus + nwsdo.ProgramUI.AtHomeAbbreviation + " (" + atHome + ") ";
                            }
                            if (notAtHome > 0)
                            {
                                aptStatus = aptStatus + nwsdo.ProgramUI.NotHomeAbbreviation + " (" + notAtHome + ")";
                            }
                            // This is empty when every apartment has an uncounted status, such as
                            // all DoNotCall.
                            return aptStatus;
                        }
                    }
                }
                else
                {
                    // If not home return attempts as well
                    if ((TerritoryAddressStatusTypes)address.Status == TerritoryAddressStatusTypes.NotHome)
                    {
                        // For an address without apartments, only NotHome adds the attempt count.
                        // Every other status is shown as its translated name alone.
                        return status + " (" + address.NotHomeAttempt + ")";
                    }
                    else
                    {
                        return status;
                    }
                }
            }
            // Reached only when the binding values are not a TerritoryAddress and an
            // NWSDataObject.
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Converting status text back to data is not supported, so bindings using this
            // converter must be one-way.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Builds the status text for one apartment from its raw status and attempt count, without
    /// applying the attempt limit.
    /// </summary>
    public class TerritoryAddressApartmentStatusConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The status and the attempt count must both arrive as boxed ints, and the
            // NWSDataObject must come third. Any other types give an empty string.
            if (values[0] is int && values[1] is int && values[2] is NWSDataObject)
            {
                //0-status, 1-notAtHomeCount, 2-nwsdo
                TerritoryAddressStatusTypes status = (TerritoryAddressStatusTypes)values[0];
                int notAtHomeCount = (int)values[1];
                NWSDataObject nwsdo = (NWSDataObject)values[2];

                // If not home, display count
                if (status == TerritoryAddressStatusTypes.NotHome)
                {
                    // For example, status NotHome with a count of 1 gives the translated NotHome
                    // name plus " (1)". Other statuses give the name only, or null if the index is
                    // out of range.
                    return nwsdo.TerritoryAddressStatusTypes.ElementAtOrDefault((int)status) + " (" + notAtHomeCount + ")";
                }
                else
                {
                    return nwsdo.TerritoryAddressStatusTypes.ElementAtOrDefault((int)status);
                }

            }
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Chooses the background brush for an address. A house is coloured by its own status, and any
    /// other address type by the mix of its apartments' statuses.
    /// </summary>
    public class TerritoryAddressStatusColorConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is TerritoryAddress && values[1] is NWSDataObject)
            {
                // The whole choice is wrapped so that any exception, such as a missing
                // CongregationTerritory or an unreadable custom colour, gives a white background
                // instead of breaking the binding.
                try
                {
                    //0-TerritoryAddress, 1-NWSDataObject
                    NWSDataObject nwsdo = (NWSDataObject)values[1];

                    TerritoryAddress address = (TerritoryAddress)values[0];
                    TerritoryAddressStatusTypes status = (TerritoryAddressStatusTypes)address.Status;

                    // NewFromPublisher wins before the address type is checked. The same brush is
                    // used for apartments and buildings that hold a NewFromPublisher apartment.
                    if (status == TerritoryAddressStatusTypes.NewFromPublisher)
                    {
                        return (SolidColorBrush)new BrushConverter().ConvertFrom("#ebf4f9");
                    }

                    // This branch tests AddressType rather than HasApartments. Every non-House
                    // type goes to the apartment summary, even if it has no apartments in the
                    // list.
                    if (address.AddressType == (int)TerritoryAddressTypes.House)
                    {
                        var notHomeAttempts = address.NotHomeAttempt;

                        // If status is available or not at home with attempts less than configured attempts, return white
                        if (status == TerritoryAddressStatusTypes.Available || (status == TerritoryAddressStatusTypes.NotHome && notHomeAttempts < nwsdo.CongregationTerritory.TerritoriesNotAtHomeAttempts))
                        {
                            // For example, with a limit of 3, a house that is NotHome at attempt 1
                            // is still white, like an Available house.
                            return Brushes.White;
                        }
                        else if (status == TerritoryAddressStatusTypes.NotHome)
                        {
                            // Reached only when NotHome has reached or passed the attempt limit,
                            // because the lower attempts were caught by the white case above.
                            return (SolidColorBrush)new BrushConverter().ConvertFrom("#ffe5b8");
                        }
                        else if (status == TerritoryAddressStatusTypes.Home)
                        {
                            return (SolidColorBrush)new BrushConverter().ConvertFrom("#d7ffcd");
                        }
                        else if (status == TerritoryAddressStatusTypes.DoNotCall)
                        {
                            return (SolidColorBrush)new BrushConverter().ConvertFrom("#66e62300");
                        }
                        else if (status == TerritoryAddressStatusTypes.Custom1)
                        {
                            var brush = nwsdo.CongregationTerritory.AppTerritoryMapCustom1ButtonColor;
                            // Each read gives a new brush made from the stored colour, so the
                            // Opacity set here stays on this copy. A colour that cannot be read
                            // throws here, which the catch turns into white.
                            brush.Opacity = 0.3;
                            return brush;
                        }
                        else if (status == TerritoryAddressStatusTypes.Custom2)
                        {
                            var brush = nwsdo.CongregationTerritory.AppTerritoryMapCustom2ButtonColor;
                            brush.Opacity = 0.3;
                            return brush;
                        }
                        else if (status == TerritoryAddressStatusTypes.Custom3)
                        {
                            var brush = nwsdo.CongregationTerritory.AppTerritoryMapCustom3ButtonColor;
                            brush.Opacity = 0.3;
                            return brush;
                        }
                    }
                    else
                    {
                        // Get status from all apartments
                        var apartments = nwsdo.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == address.ID);

                        // A non-house address with no apartments in the list gets LightGray, which
                        // sets it apart from every status colour.
                        if (apartments.Count() == 0)
                        {
                            return Brushes.LightGray;
                        }
                        else
                        {
                            int available = 0;
                            int atHome = 0;
                            int notAtHome = 0;
                            int newFromPublisher = 0;
                            int custom1 = 0;
                            int custom2 = 0;
                            int custom3 = 0;

                            // Apartments are sorted into totals with the same attempt-limit rule
                            // as the house branch. DoNotCall and any other status are not counted.
                            foreach (TerritoryAddressApartment apartment in apartments)
                            {
                                if (apartment.Status == (int)(TerritoryAddressStatusTypes.Available))
                                {
                                    available = available + 1;
                                }
                                else if (apartment.Status == (int)(TerritoryAddressStatusTypes.Home))
                                {
                                    atHome = atHome + 1;
                                }
                                else if (apartment.Status == (int)(TerritoryAddressStatusTypes.NotHome))
                                {
                                    if (apartment.NotHomeAttempt < nwsdo.CongregationTerritory.TerritoriesNotAtHomeAttempts)
                                    {
                                        available = available + 1;
                                    }
                                    else
                                    {
                                        notAtHome = notAtHome + 1;
                                    }
                                }
                                else if (apartment.Status == (int)(TerritoryAddressStatusTypes.NewFromPublisher))
                                {
                                    newFromPublisher = newFromPublisher + 1;
                                }
                                else if (apartment.Status == (int)(TerritoryAddressStatusTypes.Custom1))
                                {
                                    custom1 = custom1 + 1;
                                }
                                else if (apartment.Status == (int)(TerritoryAddressStatusTypes.Custom2))
                                {
                                    custom2 = custom2 + 1;
                                }
                                else if (apartment.Status == (int)(TerritoryAddressStatusTypes.Custom3))
                                {
                                    custom3 = custom3 + 1;
                                }
                            }

                            // The colour priority is NewFromPublisher, then Custom1, Custom2,
                            // Custom3, then available, then home, and NotHome last. For example,
                            // Home, Custom2 and NotHome at attempt 0 give the Custom2 brush,
                            // although one apartment is still available.
                            if (newFromPublisher > 0)
                            {
                                return (SolidColorBrush)new BrushConverter().ConvertFrom("#ebf4f9");
                            }
                            else if (custom1 > 0)
                            {
                                var brush = nwsdo.CongregationTerritory.AppTerritoryMapCustom1ButtonColor;
                                brush.Opacity = 0.3;
                                return brush;
                            }
                            else if (custom2 > 0)
                            {
                                var brush = nwsdo.CongregationTerritory.AppTerritoryMapCustom2ButtonColor;
                                brush.Opacity = 0.3;
                                return brush;
                            }
                            else if (custom3 > 0)
                            {
                                var brush = nwsdo.CongregationTerritory.AppTerritoryMapCustom3ButtonColor;
                                brush.Opacity = 0.3;
                                return brush;
                            }
                            else if (available > 0)
                            {
                                // White
                                return Brushes.White;
                            }
                            else if (atHome > 0)
                            {
                                // Green
                                return (SolidColorBrush)new BrushConverter().ConvertFrom("#d7ffcd");
                            }
                            else
                            {
                                // Orange
                                return (SolidColorBrush)new BrushConverter().ConvertFrom("#ffe5b8");
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while choosing a brush falls back to white, the same as an
                    // available address.
                    return Brushes.White;
                }
            }
            // Reached when the binding types do not match, or when a house's status matches none
            // of the branches above and leaves the try block without returning.
            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Chooses the background brush for a single apartment. It uses the same status-to-colour rules
    /// and the same attempt limit as a house in the address converter.
    /// </summary>
    public class TerritoryApartmentStatusColorConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is TerritoryAddressApartment && values[1] is NWSDataObject)
            {
                try
                {
                    //0-Apt, 1-NWSDataObject
                    NWSDataObject nwsdo = (NWSDataObject)values[1];

                    TerritoryAddressApartment apartment = (TerritoryAddressApartment)values[0];
                    TerritoryAddressStatusTypes status = (TerritoryAddressStatusTypes)apartment.Status;
                    // NotHomeAttempt is compared with the congregation's
                    // TerritoriesNotAtHomeAttempts below. An apartment under the limit is shown as
                    // available.
                    var notHomeAttempts = apartment.NotHomeAttempt;

                    if (status == TerritoryAddressStatusTypes.NewFromPublisher)
                    {
                        return (SolidColorBrush)new BrushConverter().ConvertFrom("#ebf4f9");
                    }
                    else if (status == TerritoryAddressStatusTypes.Available || (status == TerritoryAddressStatusTypes.NotHome && notHomeAttempts < nwsdo.CongregationTerritory.TerritoriesNotAtHomeAttempts))
                    {
                        return Brushes.White;
                    }
                    else if (status == TerritoryAddressStatusTypes.NotHome)
                    {
                        return (SolidColorBrush)new BrushConverter().ConvertFrom("#ffe5b8");
                    }
                    else if (status == TerritoryAddressStatusTypes.Home)
                    {
                        return (SolidColorBrush)new BrushConverter().ConvertFrom("#d7ffcd");
                    }
                    else if (status == TerritoryAddressStatusTypes.DoNotCall)
                    {
                        return (SolidColorBrush)new BrushConverter().ConvertFrom("#66e62300");
                    }
                    else if (status == TerritoryAddressStatusTypes.Custom1)
                    {
                        var brush = nwsdo.CongregationTerritory.AppTerritoryMapCustom1ButtonColor;
                        brush.Opacity = 0.3;
                        return brush;
                    }
                    else if (status == TerritoryAddressStatusTypes.Custom2)
                    {
                        var brush = nwsdo.CongregationTerritory.AppTerritoryMapCustom2ButtonColor;
                        brush.Opacity = 0.3;
                        return brush;
                    }
                    else if (status == TerritoryAddressStatusTypes.Custom3)
                    {
                        var brush = nwsdo.CongregationTerritory.AppTerritoryMapCustom3ButtonColor;
                        brush.Opacity = 0.3;
                        return brush;
                    }
                    
                }
                catch (Exception)
                {
                    // A missing CongregationTerritory or an unreadable custom colour gives white
                    // instead of an error.
                    return Brushes.White;
                }
            }
            // This also covers any status value not listed above, which falls out of the try block
            // without a brush.
            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Builds the date text for an address or an apartment. NotHome entries list their visit dates
    /// with date and time, and other statuses show one short date.
    /// </summary>
    public class TerritoryDateConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Every early exit and every entry with no usable dates returns this empty string.
            string dates = "";

            TerritoryAddress address = null;
            NWSDataObject nwsdo = null;

            // Stays Available when values[0] is neither an address nor an apartment, so that case
            // ends in the short-date branch with no date and returns "".
            TerritoryAddressStatusTypes status = TerritoryAddressStatusTypes.Available;

            DateTime? date1 = null;
            DateTime? date2 = null;
            DateTime? date3 = null;
            DateTime? date4 = null;
            DateTime? date5 = null;

            if (values[0] is TerritoryAddress)
            {
                address = (TerritoryAddress)values[0];
                status = (TerritoryAddressStatusTypes)address.Status;
                date1 = address.Date1;
                date2 = address.Date2;
                date3 = address.Date3;
                date4 = address.Date4;
                date5 = address.Date5;
            }
            else if (values[0] is TerritoryAddressApartment)
            {
                TerritoryAddressApartment apartment = (TerritoryAddressApartment)values[0];
                status = (TerritoryAddressStatusTypes)apartment.Status;
                date1 = apartment.Date1;
                date2 = apartment.Date2;
                date3 = apartment.Date3;
                date4 = apartment.Date4;
                date5 = apartment.Date5;
            }

            // Without the NWSDataObject no format settings are available, so nothing is shown.
            if (values[1] is NWSDataObject)
            {
                nwsdo = (NWSDataObject)values[1];
            }
            else
            {
                return dates;
            }

            // Applies only to an address, never to an apartment. A building shows the Multiple
            // label as soon as any of its apartments has a Date1, whatever the building's own
            // status.
            if (address != null && address.HasApartments)
            {
                // If any of it's aparments meet the criteria return multiple
                if (nwsdo.TerritoryAddressApartments.Any(x => x.TerritoryAddressID == address.ID && x.Date1.HasValue))
                {
                    return nwsdo.ProgramUI.Multiple;
                }
            }

            // For NotHome, up to the first three dates are formatted by
            // HelperMethods.FormatScheduleDateTime with the not-home date and time formats.
            if (status == TerritoryAddressStatusTypes.NotHome)
            {
                if (date1.HasValue)
                {
                    dates = HelperMethods.FormatScheduleDateTime(nwsdo, date1, nwsdo.CongregationTerritory.TerritoriesNotHomeDateFormat, nwsdo.CongregationTerritory.TerritoriesNotHomeTimeFormat);
                }
                if (date2.HasValue)
                {
                    // Entries are joined with "|". For example, Date1 and Date2 both set give the
                    // formatted Date1, then "|", then the formatted Date2.
                    dates = dates + "|" + HelperMethods.FormatScheduleDateTime(nwsdo, date2, nwsdo.CongregationTerritory.TerritoriesNotHomeDateFormat, nwsdo.CongregationTerritory.TerritoriesNotHomeTimeFormat);
                }
                if (date3.HasValue)
                {
                    dates = dates + "|" + HelperMethods.FormatScheduleDateTime(nwsdo, date3, nwsdo.CongregationTerritory.TerritoriesNotHomeDateFormat, nwsdo.CongregationTerritory.TerritoriesNotHomeTimeFormat);
                }
            }
            else
            {
                if (date1.HasValue)
                {
                    // Any other status shows only Date1, in the settings' short date format. The
                    // later dates are not shown.
                    dates = date1.Value.ToString(nwsdo.Settings.ShortDateFormat);
                }
            }

            return dates;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion

    /// <summary>
    /// Colours a log-type selector. The entry whose type matches the converter parameter gets a red
    /// brush, and every other entry gets the fixed blue-toned brush.
    /// </summary>
    public class SelectedSharingLogDataTypeToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //Check if the value is of SharedDataType enum.
            if (value is SharedDataTypes)
            {
                // The parameter must hold the text name of a SharedDataTypes member. Enum.Parse
                // throws if the name is unknown, and a null parameter throws on ToString.
                SharedDataTypes sharedDataType = (SharedDataTypes)Enum.Parse(typeof(SharedDataTypes), parameter.ToString());

                //If the value is of type SharedDataType and doesn't match the selected shared data log type which is passed through the parameter, show blue color.
                if (!((SharedDataTypes)value).Equals(sharedDataType))
                {
                    return new BrushConverter().ConvertFrom("#328FC4");
                }

                //If the value is of type SharedDataType and matches the selected shared data log type which is passed through the parameter, show red color.
                return (new SolidColorBrush(Colors.Red)); ;
            }
            // Values that are not SharedDataTypes get the same unselected brush as a non-matching
            // type.
            return new BrushConverter().ConvertFrom("#328FC4");

        }

        /// <summary>
        /// Maps a true value back to the converter parameter, which is returned as given and not
        /// parsed into the enum.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here, because Equals is called on value itself.
            if (value.Equals(true))
            {
                return parameter;
            }
            else
            {
                // Binding.DoNothing leaves the source unchanged, so an unchecked control does not
                // clear the selection.
                return System.Windows.Data.Binding.DoNothing;
            }
        }
    }

    /// <summary>
    /// Works the same way as the shared-data selector, but against AppDataToSendTypes. The matching
    /// type is red, and others and non-enum values get the blue-toned brush.
    /// </summary>
    public class SelectedAppLogDataTypeToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //Check if the value is of AppDataToSendTypes enum.
            if (value is AppDataToSendTypes)
            {
                // The parameter must name an AppDataToSendTypes member. Enum.Parse throws
                // otherwise.
                AppDataToSendTypes sharedDataType = (AppDataToSendTypes)Enum.Parse(typeof(AppDataToSendTypes), parameter.ToString());

                //If the value is of type AppDataToSendTypes and doesn't match the selected app log type which is passed through the parameter, show blue color.
                if (!((AppDataToSendTypes)value).Equals(sharedDataType))
                {
                    return new BrushConverter().ConvertFrom("#328FC4");
                }

                //If the value is of type AppDataToSendTypes and matches the selected app log type which is passed through the parameter, show red color.
                return (new SolidColorBrush(Colors.Red)); ;
            }
            return new BrushConverter().ConvertFrom("#328FC4");

        }

        /// <summary>
        /// True returns the parameter unchanged. Anything else returns Binding.DoNothing, and a
        /// null value throws on Equals.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.Equals(true))
            {
                return parameter;
            }
            else
            {
                return System.Windows.Data.Binding.DoNothing;
            }
        }
    }

    /// <summary>
    /// Builds a person's app connection text: the Delegated label, the NotConnected label, or the
    /// device count with either the latest version or the old-version label.
    /// </summary>
    public class AppConnectedDevicesConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is Person && values[1] is NWSDataObject)
            {
                //0=Person, 1=NWSDataObject
                Person person = (Person)values[0];
                NWSDataObject nwsdo = (NWSDataObject)values[1];

                // A person whose PersonID equals 1000000 gets an empty label before delegation or
                // devices are checked.
                if(person.PersonID == 1000000)
                {
                    return "";
                }

                // hasLatestVersion starts true and can only be turned off, so one outdated device
                // is enough to mark the person old.
                int connectedDevices = 0;
                bool hasLatestVersion = true;
                if (person.DelegateID > 0)
                {
                    // Delegates cannot connect to app on user's behalf any more
                    return nwsdo.ProgramUI.Delegated;
                }
                else if (nwsdo.Devices != null && nwsdo.Devices.Count() > 0)
                {
                    // Each device whose PersonID matches is counted. A null or empty device list
                    // leaves the count at zero.
                    foreach (Device device in nwsdo.Devices.Where(x => x.PersonID == person.PersonID))
                    {
                        connectedDevices = connectedDevices + 1;
                        // A device counts as current when its major and minor components match
                        // those of LatestAppVersion, so "2.4.1" and "2.4.7" both pass
                        // against "2.4.0". Missing or shorter-than-three version strings count as
                        // old; one old device marks the whole person old.
                        if (string.IsNullOrWhiteSpace(device.Version) || device.Version.Length < 3 || HelperMethods.MajorMinorVersion(device.Version) != HelperMethods.MajorMinorVersion(nwsdo.Settings.LatestAppVersion))
                        {
                            hasLatestVersion = false;
                        }
                    }
                }

                if(connectedDevices > 0)
                {
                    if (hasLatestVersion)
                    {
                        // For example, two devices both on 2.4.x against a LatestAppVersion of
                        // "2.4.0" give "2 (2.4.0)". The version shown is the configured latest
                        // one, not a device's own version.
                        return connectedDevices + " (" + nwsdo.Settings.LatestAppVersion + ")";
                    }
                    else
                    {
                        // One outdated device gives, for example, "2" followed by the
                        // OldAppVersion label in brackets.
                        return connectedDevices + " (" + nwsdo.ProgramUI.OldAppVersion + ")";
                    }
                }
                else
                {
                    // Shown when no device belongs to the person, including when the device list
                    // is null.
                    return nwsdo.ProgramUI.NotConnected;
                }
            }
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns true when a person's app is up to date. It follows the same device and version rules
    /// as the connection label, but gives a boolean.
    /// </summary>
    public class AppPersonHasLatestVersionConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is Person && values[1] is NWSDataObject)
            {
                //0=Person, 1=NWSDataObject
                Person person = (Person)values[0];
                NWSDataObject nwsdo = (NWSDataObject)values[1];

                int connectedDevices = 0;
                bool hasLatestVersion = true;
                // A delegated person counts as up to date, so a binding that flags old versions
                // leaves them unflagged.
                if (person.DelegateID > 0)
                {
                    // Delegates cannot connect to app on user's behalf any more
                    return true;
                }
                else if (nwsdo.Devices != null && nwsdo.Devices.Count() > 0)
                {
                    foreach (Device device in nwsdo.Devices.Where(x => x.PersonID == person.PersonID))
                    {
                        connectedDevices = connectedDevices + 1;
                        // Same rule as the connected-devices label: the major and minor components
                        // must match LatestAppVersion, and one device with a blank or short
                        // version makes the result false.
                        if (string.IsNullOrWhiteSpace(device.Version) || device.Version.Length < 3 || HelperMethods.MajorMinorVersion(device.Version) != HelperMethods.MajorMinorVersion(nwsdo.Settings.LatestAppVersion))
                        {
                            hasLatestVersion = false;
                        }
                    }
                }

                // Only when the person is connected to at least one device and all devices have the latest version, return true
                return connectedDevices > 0 && hasLatestVersion;
            }
            // A binding that does not resolve to a Person and an NWSDataObject is treated as not
            // up to date.
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
