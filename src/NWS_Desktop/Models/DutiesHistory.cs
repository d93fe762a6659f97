/*
 * Records one past duty: its date, its DutyTypes kind and the person's name, as a plain holder
 * with no checks, so Name starts null and Date at default.
 */
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.Models
{
    public class DutiesHistory
    {
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        private DutyTypes type;

        public DutyTypes Type
        {
            get { return type; }
            set { type = value; }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
