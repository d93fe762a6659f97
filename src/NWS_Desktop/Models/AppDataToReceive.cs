/*
 * Holds one item of app data offered for import, such as a person's record, in an observable form
 * that a list view can bind to. Each setter raises PropertyChanged only when the value really
 * changes. IsSelected tracks the user's choice in the UI and is kept out of JSON.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models
{
    public class AppDataToReceive : ObservableObject
    {
        AppDataToReceiveTypes type;
        int personID;
        string dataID;
        string data;
        /// <summary>
        /// Description and Preview start as empty strings, while DataID and Data stay null until
        /// they are set, so views that read them need to handle null.
        /// </summary>
        string description = string.Empty;
        string preview = string.Empty;
        bool isSelected;

        public AppDataToReceive() { }

        public AppDataToReceiveTypes Type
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

        public int PersonID
        {
            get { return personID; }
            set
            {
                if (personID != value)
                {
                    personID = value;
                    RaisePropertyChanged("PersonID");
                }
            }
        }

        public string DataID
        {
            get { return dataID; }
            set
            {
                if (dataID != value)
                {
                    dataID = value;
                    RaisePropertyChanged("DataID");
                }
            }
        }

        public string Data
        {
            get { return data; }
            set
            {
                if (data != value)
                {
                    data = value;
                    RaisePropertyChanged("Data");
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        public string Preview
        {
            get { return preview; }
            set
            {
                if (preview != value)
                {
                    preview = value;
                    RaisePropertyChanged("Preview");
                }
            }
        }

        /// <summary>
        /// JsonIgnore keeps the selection state out of serialized data, so a round trip through
        /// JSON always gives back an unselected item.
        /// </summary>
        [JsonIgnore()]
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
