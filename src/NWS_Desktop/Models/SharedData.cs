/*
 * Plain record describing one shared data item: its own ID, a string DataID and a DataTypes kind
 * that name the item, the SharedDataActions step applied to it, when the data changed and when it
 * was sent or received, and the SharedPersonID it concerns. It has no base class and raises no
 * change events, so it only holds values.
 */
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.Models
{
    public class SharedData
    {
        private int id;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// DataID has no initializer, so it stays null until set, while the three strings further
        /// down start out empty.
        /// </summary>
        private string dataId;
        public string DataID
        {
            get { return dataId; }
            set { dataId = value; }
        }

        private DataTypes dataType;
        public DataTypes Type
        {
            get { return dataType; }
            set { dataType = value; }
        }

        private SharedDataActions action;
        public SharedDataActions Action
        {
            get { return action; }
            set { action = value; }
        }

        /// <summary>
        /// Both dates are plain DateTime and hold DateTime.MinValue until assigned.
        /// </summary>
        private DateTime dataChangeDate;
        public DateTime DataChangeDate
        {
            get { return dataChangeDate; }
            set { dataChangeDate = value; }
        }

        private DateTime dataSendReceiveDate;
        public DateTime DataSendReceiveDate
        {
            get { return dataSendReceiveDate; }
            set { dataSendReceiveDate = value; }
        }

        private int sharedPersonId;
        public int SharedPersonID
        {
            get { return sharedPersonId; }
            set { sharedPersonId = value; }
        }

        private string programVersion = string.Empty;
        public string ProgramVersion
        {
            get { return programVersion; }
            set { programVersion = value; }
        }

        private string description = string.Empty;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private string displayName = string.Empty;
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }
    }
}
