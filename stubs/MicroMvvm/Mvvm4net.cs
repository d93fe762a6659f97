// Stand-in for the MicroMvvm library: the MicroMvvm.Mvvm4net calendar clock.
using System;

namespace MicroMvvm.Mvvm4net
{
    public static class Calendar
    {
        /// <summary>The current date, with the time of day zero.</summary>
        public static DateTime Today => DateTime.Today;
    }
}
