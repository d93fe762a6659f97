/*
 * Turns a CLMAssignment and a CongregationDataViewModel from a WPF multi-binding into display text
 * through HelperMethods.DescribeAssignment, passing false as its last argument. Any other input
 * yields an empty string, and converting back is not supported.
 */
#region USINGS

using System;
using System.Globalization;
using System.Windows.Data;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.ViewModels;

#endregion

namespace PublicSpeakerSharing;

public sealed class AssignmentDisplayConverter : IMultiValueConverter
{
    public AssignmentDisplayConverter()
    {
    }
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // The two values must arrive in this order with these types; otherwise, such as while a
        // binding source is unset, an empty string is returned instead of throwing.
        if (values[0] is CLMAssignment && values[1] is CongregationDataViewModel)
        {
            CLMAssignment assignment = (CLMAssignment)values[0];
            CongregationDataViewModel congregationData = (CongregationDataViewModel)values[1];
            return HelperMethods.DescribeAssignment(congregationData, assignment, false);
        }

        return string.Empty;
    }
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
