// Stand-in for the WPF.EventCalendar library: a month grid of days.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WPF.EventCalendar
{
    /// <summary>
    /// Shows the month of CurrentDate as week rows starting on Monday, with buttons to step to
    /// the month before or after.
    /// </summary>
    public class CalendarMonth : UserControl
    {
        private readonly UniformGrid days = new UniformGrid { Columns = 7 };
        private readonly TextBlock title = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        public CalendarMonth()
        {
            Button previous = new Button { Content = "<" };
            Button next = new Button { Content = ">" };
            previous.Click += (sender, e) => { CurrentDate = CurrentDate.AddMonths(-1); DrawDays(); };
            next.Click += (sender, e) => { CurrentDate = CurrentDate.AddMonths(1); DrawDays(); };
            DockPanel header = new DockPanel();
            DockPanel.SetDock(previous, Dock.Left);
            DockPanel.SetDock(next, Dock.Right);
            header.Children.Add(previous);
            header.Children.Add(next);
            header.Children.Add(title);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            panel.Children.Add(header);
            panel.Children.Add(days);
            Content = panel;
            DrawDays();
        }

        public DateTime CurrentDate { get; set; } = DateTime.Today;

        public static readonly DependencyProperty EventsProperty = DependencyProperty.Register(
            nameof(Events), typeof(IEnumerable<ICalendarEvent>), typeof(CalendarMonth),
            new PropertyMetadata(null, (control, e) => ((CalendarMonth)control).DrawDays()));

        /// <summary>The events shown under each day they span.</summary>
        public IEnumerable<ICalendarEvent> Events
        {
            get => (IEnumerable<ICalendarEvent>)GetValue(EventsProperty);
            set => SetValue(EventsProperty, value);
        }

        /// <summary>Lays out the days of CurrentDate's month again.</summary>
        public void DrawDays()
        {
            DateTime first = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
            title.Text = first.ToString("Y", CultureInfo.CurrentCulture);
            days.Children.Clear();
            for (int blank = ((int)first.DayOfWeek + 6) % 7; blank > 0; blank--)
            {
                days.Children.Add(new Border());
            }
            for (int day = 1; day <= DateTime.DaysInMonth(first.Year, first.Month); day++)
            {
                DateTime date = first.AddDays(day - 1);
                StackPanel cell = new StackPanel { Margin = new Thickness(2) };
                cell.Children.Add(new TextBlock { Text = day.ToString(CultureInfo.CurrentCulture) });
                foreach (ICalendarEvent item in (Events ?? Enumerable.Empty<ICalendarEvent>()).Where(a => a.DateFrom?.Date <= date && date <= (a.DateTo ?? a.DateFrom)?.Date).ToList())
                {
                    cell.Children.Add(new TextBlock { Text = item.Label, TextTrimming = TextTrimming.CharacterEllipsis });
                }
                days.Children.Add(new Border
                {
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0.5),
                    Background = date == DateTime.Today ? SystemColors.HighlightBrush : null,
                    Child = cell
                });
            }
        }
    }
}
