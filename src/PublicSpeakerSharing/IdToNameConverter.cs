/*
 * Multi-binding converter that turns a person ID and the congregation view model into a full name,
 * using the view model's GetPersonLabel with the FullNameFMLOrdered format, and gives an empty
 * string otherwise.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    public class IdToNameConverter : IMultiValueConverter
    {
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// An ID of 0 counts as no person, so it shows blank instead of being looked up.
			if(values[0] is int personId
				&& values[1] is CongregationDataViewModel viewModel
				&& personId != 0
				&& viewModel is not null)
			{
                return viewModel.GetPersonLabel(personId, NameFormat.FullNameFMLOrdered, false);
			}

			return string.Empty;
		}

		public Object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
