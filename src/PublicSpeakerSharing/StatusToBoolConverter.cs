/*
 * A two-way binding converter that turns a dictionary of topic offer levels into a flag for the
 * one topic passed as the converter parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing;

#region StatusToBoolConverter

public class StatusToBoolConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		var status = (Dictionary<HelpTopics, HelpOfferLevel>)value;
		var helpTopic = (HelpTopics)parameter;

		// The value must be that dictionary and the parameter a boxed HelpTopics; a topic missing
		// from the dictionary gives false, as does any level other than None.
		return status.TryGetValue(helpTopic, out var offerLevel) && offerLevel == HelpOfferLevel.None;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Only a true value writes back, and it returns the topic itself; otherwise
		// Binding.DoNothing leaves the source as it was.
		return value.Equals(true) ? parameter : Binding.DoNothing;
	}

}

#endregion
