/*
 * Defines two observable view models used for sending email and showing the results. Email
 * describes one recipient: identifiers, names, address, the Cc and Bcc flags, and the result of
 * the send. EmailReport describes one row of a send report: the recipient's name and address,
 * gender, privilege, the result as an enum and as text, an attachment path, and a ProgramUI object
 * for the congregation's language. Neither class carries JSON attributes or the syncable
 * bookkeeping fields of the other models, and each setter raises a change notification only when
 * the value changes.
 */
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// One recipient entry; the bindings in the UI depend on the notifications raised by each
    /// setter.
    /// </summary>
    public class Email : ObservableObject
    {
        bool sendCc;
        bool sendBcc;
        int personID;
        int legacyPersonID;
        string congregationID = string.Empty;
        string displayName = string.Empty;
        string firstName = string.Empty;
        string lastName = string.Empty;
        string emailAddress = string.Empty;
        EmailResultTypes result;

        public Email() { }

        /// <summary>
        /// Setting SendCc does not change SendBcc; the two flags are independent here.
        /// </summary>
        public bool SendCc
        {
            get { return sendCc; }
            set
            {
                if (sendCc != value)
                {
                    sendCc = value;
                    RaisePropertyChanged(nameof(SendCc));
                }
            }
        }

        public bool SendBcc
        {
            get { return sendBcc; }
            set
            {
                if (sendBcc != value)
                {
                    sendBcc = value;
                    RaisePropertyChanged(nameof(SendBcc));
                }
            }
        }

        /// <summary>
        /// The string passed to RaisePropertyChanged must match the property name exactly, or
        /// bindings will not refresh. Renaming the property means updating this literal as well,
        /// because unlike nameof it is not checked by the compiler.
        /// </summary>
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

        /// <summary>
        /// Stored next to PersonID as a separate number; nothing in this class links the two
        /// values.
        /// </summary>
        public int LegacyPersonID
        {
            get { return legacyPersonID; }
            set
            {
                if (legacyPersonID != value)
                {
                    legacyPersonID = value;
                    RaisePropertyChanged("LegacyPersonID");
                }
            }
        }

        public string CongregationID
        {
            get { return congregationID; }
            set
            {
                if (congregationID != value)
                {
                    congregationID = value;
                    RaisePropertyChanged("CongregationID");
                }
            }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName != value)
                {
                    displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                if (firstName != value)
                {
                    firstName = value;
                    RaisePropertyChanged("FirstName");
                }
            }
        }

        public string LastName
        {
            get { return lastName; }
            set
            {
                if (lastName != value)
                {
                    lastName = value;
                    RaisePropertyChanged("LastName");
                }
            }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                if (emailAddress != value)
                {
                    emailAddress = value;
                    RaisePropertyChanged(nameof(EmailAddress));
                }
            }
        }

        /// <summary>
        /// Holds the send outcome as an EmailResultTypes value, which starts at the enum's zero
        /// value until it is assigned.
        /// </summary>
        public EmailResultTypes Result
        {
            get { return result; }
            set
            {
                if (result != value)
                {
                    result = value;
                    RaisePropertyChanged("Result");
                }
            }
        }
    }

    /// <summary>
    /// One line of a send report. The setters notify only on real changes, so setting the same
    /// value twice raises a single event.
    /// </summary>
    public class EmailReport : ObservableObject
    {
        int emailReportID;
        /// <summary>
        /// Starts as a fresh ProgramUI instance, so it is not null unless a caller sets it to null.
        /// </summary>
        ProgramUI congregationLanguageUI = new ProgramUI();
        string displayName = string.Empty;
        string email = string.Empty;
        /// <summary>
        /// New reports default to Gender.Female until a value is assigned.
        /// </summary>
        Gender gender = Gender.Female;
        Privilege privilege;
        EmailResultTypes result;
        string resultString = string.Empty;
        string attachmentPath = string.Empty;

        public EmailReport() { }

        /// <summary>
        /// Replacing the object raises no change notification, so a binding that is already showing
        /// the old instance will not update.
        /// </summary>
        public ProgramUI CongregationLanguageUI
        {
            get { return congregationLanguageUI; }
            set { congregationLanguageUI = value; }
        }

        /// <summary>
        /// Backed by the emailReportID field and exposed under the name ID.
        /// </summary>
        public int ID
        {
            get { return emailReportID; }
            set
            {
                if (emailReportID != value)
                {
                    emailReportID = value;
                    RaisePropertyChanged(nameof(ID));
                }
            }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName != value)
                {
                    displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
                if (email != value)
                {
                    email = value;
                    RaisePropertyChanged(nameof(Email));
                }
            }
        }

        public Gender Gender
        {
            get { return gender; }
            set
            {
                if (gender != value)
                {
                    gender = value;
                    RaisePropertyChanged(nameof(Gender));
                }
            }
        }

        public Privilege Privilege
        {
            get { return privilege; }
            set
            {
                if (privilege != value)
                {
                    privilege = value;
                    RaisePropertyChanged("Privilege");
                }
            }
        }

        public EmailResultTypes Result
        {
            get { return result; }
            set
            {
                if (result != value)
                {
                    result = value;
                    RaisePropertyChanged("Result");
                }
            }
        }

        /// <summary>
        /// Text form of the result, kept separately from Result; neither setter updates the other.
        /// </summary>
        public string ResultString
        {
            get { return resultString; }
            set
            {
                if (resultString != value)
                {
                    resultString = value;
                    RaisePropertyChanged(nameof(ResultString));
                }
            }
        }

        /// <summary>
        /// Starts empty; an empty string means no path has been set on this entry.
        /// </summary>
        public string AttachmentPath
        {
            get { return attachmentPath; }
            set
            {
                if (attachmentPath != value)
                {
                    attachmentPath = value;
                    RaisePropertyChanged("AttachmentPath");
                }
            }
        }
    }
}
