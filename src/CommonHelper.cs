/*
 * Gathers shared helpers: flattening an exception chain into text, collection conversion and
 * checks, running work on a WPF dispatcher's thread, merging territories by ID, and a one-way
 * converter that turns an int into a family name through a view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

public static class CommonExtensions
{
    public static string ToDetailedString(this Exception exception)
    {
        // The counter is pre-incremented, so the outer exception is entry 1 and each inner one
        // follows as 2, 3 and so on.
        int num = 0;
        string str = global::StringResolver.GetString(-280816140);
        // The outer exception contributes its full ToString text, while each inner exception adds
        // only its Message after a resolved separator; an exception with one inner yields two
        // numbered entries.
        string text = string.Format(str, ++num, exception.ToString());
        for (Exception innerException = exception.InnerException; innerException != null; innerException = innerException.InnerException)
        {
            text = text + global::StringResolver.GetString(-280816183) + string.Format(str, ++num, innerException.Message);
        }
        return text;
    }

    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
    {
        return new ObservableCollection<T>(items);
    }

    // Runs the action at once when called on the dispatcher's thread, else waits while the
    // dispatcher runs it.
    public static void InvokeOrExecute(this Dispatcher dispatcher, Action action)
    {
        if (dispatcher.CheckAccess())
            action();
        else
            dispatcher.Invoke(action);
    }

    // Each incoming territory takes the place of the one with its ID, or is added when the ID is new.
    public static void ApplyBulkUpdate(this ObservableCollection<NWS_Desktop.Models.Territory> territories, IEnumerable<NWS_Desktop.Models.Territory> incoming)
    {
        foreach (NWS_Desktop.Models.Territory territory in incoming)
        {
            // The first item with the same ID is replaced in place, so it keeps its position; if
            // an ID repeats in the incoming items, the later one replaces the one already set or
            // added.
            NWS_Desktop.Models.Territory existing = territories.FirstOrDefault(t => t.ID == territory.ID);
            if (existing != null)
                territories[territories.IndexOf(existing)] = territory;
            else
                territories.Add(territory);
        }
    }
}

public static class CollectionHelpers
{
    // True when the collection is there and holds at least one item.
    public static bool HasElements<T>(IEnumerable<T> items)
    {
        return items != null && items.Any();
    }
}

public sealed class ProgramUIValueConverter : global::System.Windows.Data.IValueConverter
{
    private readonly global::CongregationDataViewModel context;

    public ProgramUIValueConverter(global::CongregationDataViewModel context)
    {
        this.context = context;
    }

    public object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
    {
        // Any value that is not a boxed int, null included, shows the view model's None text
        // instead of a name.
        int personID;
        if (value is int)
            personID = (int) value;
        else
            return this.context.ProgramUI.None;
        return this.context.GetFamilyName(personID);
    }

    public object ConvertBack(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
    {
        // Converting back is unsupported, so bindings using this converter can only flow from
        // source to target.
        throw new global::System.NotSupportedException();
    }
}
