/*
 * An observable entry pairing a data type with a count and a selection flag, for choosing which
 * kinds of data are sent to the app.
 */
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models
{
    public class AppDataToSend : ObservableObject
    {
        DataTypes type;
        int count;
        bool isSelected;

        public AppDataToSend() { }

        public DataTypes Type
        {
            get { return type; }
            set {
                if (type != value)
                {
                    type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        public int Count
        {
            get { return count; }  
            // Unlike the other setters, this one raises no PropertyChanged, so a bound view does
            // not see a later change to Count.
            set { count = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }
    }
}
