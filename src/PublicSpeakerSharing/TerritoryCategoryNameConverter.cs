/*
 * Turns an integer territory category ID and a CongregationDataViewModel from a multi-binding into
 * that category's display name. It searches TerritoryCategories through a filter object whose
 * method is the FirstOrDefault predicate. When no category matches, the program UI's None text is
 * returned. When the bound values have other types, the result is an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    public sealed class TerritoryCategoryNameConverter : IMultiValueConverter
    {
        public TerritoryCategoryNameConverter()
        {
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is int && values[1] is CongregationDataViewModel)
            {
                TerritoryCategoryNameConverter.CategoryIdFilter filter = new TerritoryCategoryNameConverter.CategoryIdFilter();
                filter.CategoryId = (int)values[0];
                CongregationDataViewModel congregationData = (CongregationDataViewModel)values[1];
                TerritoryCategory category = congregationData.TerritoryCategories.FirstOrDefault(new Func<TerritoryCategory, bool>(filter.MatchesCategory));
                if ((object)category != null)
                {
                    return category.DisplayName;
                }

                return congregationData.ProgramUI.None;
            }

            return string.Empty;
        }
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
        private sealed class CategoryIdFilter
        {
            public int CategoryId;
            public CategoryIdFilter()
            {
            }
            internal bool MatchesCategory(TerritoryCategory category)
            {
                // IDs of zero or below never match, so an ID of 0 resolves to the None text even
                // if some category has ID 0.
                return CategoryId > 0 && category.ID == CategoryId;
            }
        }
    }
}
