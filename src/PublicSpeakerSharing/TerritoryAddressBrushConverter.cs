/*
 * A multi-binding converter that picks a background brush for a territory address from its visit
 * status. It expects the address first and the congregation view model second; anything else gets
 * white. A single address is coloured from its own status, while an apartment building is coloured
 * from the combined statuses of its apartments. Custom statuses use the configured custom colours
 * at 0.3 opacity. Any exception during the lookup also falls back to white.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing;

#region TerritoryAddressBrushConverter

public class TerritoryAddressBrushConverter : IMultiValueConverter
{
	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		if (values[0] is TerritoryAddress address && values[1] is CongregationDataViewModel appBase)
		{
			try
			{
				var status = (AddressVisitStatuses)address.Status;

				// Every case in this switch returns, including the default, so the apartment path
				// below is reached only when the address type is Apartment.
				if (address.AddressType != (int)TerritoryAddressTypes.Apartment)
				{
					var notHomeAttempts = address.NotHomeAttempt;

					switch (status)
					{
						case AddressVisitStatuses.Available:
							return Brushes.White;
						// A NotHome address still counts as open until its attempts reach the
						// configured limit: with a limit of 3, two attempts give white and three
						// give the NotHome colour.
						case AddressVisitStatuses.NotHome when notHomeAttempts < appBase.CongregationTerritory.TerritoriesNotAtHomeAttempts:
							return Brushes.White;
						case AddressVisitStatuses.NotHome:
							return (Brush)new BrushConverter().ConvertFrom("#EDE79E");
						case AddressVisitStatuses.Home:
							return (Brush)new BrushConverter().ConvertFrom("#B1DBB0");
						case AddressVisitStatuses.DoNotCall:
							return (Brush)new BrushConverter().ConvertFrom("#DB9EAD");
						case AddressVisitStatuses.Custom1:
							// The brush comes from the territory settings and has its opacity set
							// to 0.3 before it is returned.
							var custom1Brush = appBase.CongregationTerritory.AppTerritoryMapCustom1ButtonColor;
							custom1Brush.Opacity = 0.3;
							return custom1Brush;
						case AddressVisitStatuses.Custom2:
							var custom2Brush = appBase.CongregationTerritory.AppTerritoryMapCustom2ButtonColor;
							custom2Brush.Opacity = 0.3;
							return custom2Brush;
						case AddressVisitStatuses.Custom3:
							var custom3Brush = appBase.CongregationTerritory.AppTerritoryMapCustom3ButtonColor;
							custom3Brush.Opacity = 0.3;
							return custom3Brush;
						default:
							return Brushes.White;
					}
				}

				// Apartments are matched to this building by TerritoryAddressID equal to the
				// address ID.
				var apartmentForTerritoryAddress = appBase.TerritoryAddressApartments.Where(a => a.TerritoryAddressID == address.ID);

				// A building with no apartments on record is shown in light gray.
				if (!apartmentForTerritoryAddress.Any())
					return Brushes.LightGray;

				int unassignedCounter = 0, notHomeCounter = 0, homeCounter = 0, custom1Counter = 0, custom2Counter = 0, custom3Counter = 0;

				foreach (var apartment in apartmentForTerritoryAddress)
				{
					// Each apartment is tallied once by status; DoNotCall and any status without a
					// case here adds to no counter. NotHome uses the same attempt limit as single
					// addresses.
					switch ((AddressVisitStatuses)apartment.Status)
					{
						case AddressVisitStatuses.Available:
							unassignedCounter += 1;
							break;
						case AddressVisitStatuses.Home:
							homeCounter += 1;
							break;
						case AddressVisitStatuses.NotHome:
							{
								if (apartment.NotHomeAttempt < appBase.CongregationTerritory.TerritoriesNotAtHomeAttempts)
								{
									unassignedCounter += 1;
								}
								else
								{
									notHomeCounter += 1;
								}

								break;
							}
						case AddressVisitStatuses.Custom1:
							custom1Counter += 1;
							break;
						case AddressVisitStatuses.Custom2:
							custom2Counter += 1;
							break;
						case AddressVisitStatuses.Custom3:
							custom3Counter += 1;
							break;
					}
				}

				// The checks below set the priority: custom 1, then custom 2, then custom 3, then
				// any open apartment, then any Home. For example, two Home apartments plus one
				// NotHome at the limit give the Home colour, while adding one Available apartment
				// gives white.
				if (custom1Counter > 0)
				{
					var custom1Brush = appBase.CongregationTerritory.AppTerritoryMapCustom1ButtonColor;
					custom1Brush.Opacity = 0.3;
					return custom1Brush;
				}

				if (custom2Counter > 0)
				{
					var custom2Brush = appBase.CongregationTerritory.AppTerritoryMapCustom2ButtonColor;
					custom2Brush.Opacity = 0.3;
					return custom2Brush;
				}

				if (custom3Counter > 0)
				{
					var custom3Brush = appBase.CongregationTerritory.AppTerritoryMapCustom3ButtonColor;
					custom3Brush.Opacity = 0.3;
					return custom3Brush;
				}

				if (unassignedCounter > 0)
					return Brushes.White;

				if (homeCounter > 0)
					return (Brush)new BrushConverter().ConvertFrom("#B1DBB0");

				// Reached when nothing above matched, so both a building of only limit-reached
				// NotHome apartments and one whose apartments are all DoNotCall end here.
				return (Brush)new BrushConverter().ConvertFrom("#EDE79E");
			}
			catch (Exception)
			{
				return Brushes.White;
			}
		}

		return Brushes.White;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		// The converter is one-way; a brush cannot be turned back into an address.
		throw new NotSupportedException();
	}
}
#endregion
