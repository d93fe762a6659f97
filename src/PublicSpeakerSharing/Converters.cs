/*
 * Supplies WPF binding converters for the public speaker sharing views. EqualityValueConverter
 * maps a bound value to a bool by comparing it with the converter parameter, and writes the
 * parameter back when the target becomes true. RequestStatusMultiConverter takes a request and a
 * view model from a multibinding and returns a status label, choosing where the label comes from
 * by the runtime types of both values.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    #region One Way Converters
    public sealed class EqualityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A false target yields Binding.DoNothing, so the source keeps its value; only the
            // control that turns true writes its parameter back.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
    #endregion

    #region Multibinding Converters
    public sealed class RequestStatusMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            PublicSpeakerRequestItem schedule;
            if (value[0] is PublicSpeakerRequestItem && value[1] is PublicSpeakerSharingViewModel2)
            {
                ProgramUI programUI = ((NwsApplication)Application.Current).NWSDataObject.ProgramUI;

                schedule = (PublicSpeakerRequestItem)value[0];
                PublicSpeakerSharingViewModel2 congregation = (PublicSpeakerSharingViewModel2)value[1];
                // The viewing congregation is the initiator when its ID hash matches the requester
                // ID.
                bool isInitiator = schedule.RequesterCongregationID == congregation.CongregationIDHash;

                // An initiator's unsent request shows the Unsent label whatever its RequestStatus.
                if (isInitiator && !schedule.Sent)
                {
                    return programUI.Unsent;
                }

                return UiLabelResolver.GetSpeakerRequestStatusLabel(programUI, schedule.RequestStatus, isInitiator, schedule.ActionRequired);
            }

            PublicSpeakerRequest publicSpeakerRequest;
            CongregationDataViewModel congregationData;

            // The parameter must parse as "true" (case-insensitive) to take this branch; any other
            // or missing parameter falls to the helper call below.
            if (value[0] is PublicSpeakerRequest && value[1] is CongregationDataViewModel && bool.TryParse(parameter?.ToString(), out bool senderCongregation) && senderCongregation)
            {
                publicSpeakerRequest = (PublicSpeakerRequest)value[0];
                congregationData = (CongregationDataViewModel)value[1];

                ProgramUI programUI = congregationData.ProgramUI;
                bool isInitiator = publicSpeakerRequest.RequesterCongregationID == congregationData.Congregation.ID;

                return UiLabelResolver.GetSpeakerRequestStatusLabel(programUI, publicSpeakerRequest.RequestStatus, isInitiator, publicSpeakerRequest.ActionRequired);
            }
            else if (value[0] is PublicSpeakerRequest && value[1] is CongregationDataViewModel)
            {
                return HelperMethods.GetPublicSpeakerRequestStatusText((CongregationDataViewModel)value[1], (PublicSpeakerRequest)value[0], false);
            }

            // Any other pair of value types yields an empty label.
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion
}
