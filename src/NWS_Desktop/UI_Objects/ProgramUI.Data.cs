using System.Collections.Generic;

namespace NWS_Desktop.UI_Objects;

public partial class ProgramUI
{
    // Texts read from the language file by name, like the other plain texts of this class
    // (app and sharing connectors, task templates).
    public string FirestoreConnectionFailed { get; set; }
    public string ServerConnectionFailed { get; set; }
    public string ServerResponseFailed { get; set; }
    public string AppConnectionFailed { get; set; }
    public string NoSelectedServerAvailable { get; set; }
    public string NoResultReturned { get; set; }
    public string NoErrorMessage { get; set; }
    public string ResultColon { get; set; }
    public string ResponseMessageColon { get; set; }
    public string ErrorMessageColon { get; set; }
    public string MessageColon { get; set; }
    public string RestoreTerritoryFailed { get; set; }
    public string UpdateUsersRegistrationFailed { get; set; }
    public string ErrorMessageAppServerConnection { get; set; }
    public string ErrorMessageAppImportingData { get; set; }
    public string ErrorMessageAppPublicWitnessingReservationUpdate { get; set; }
    public string CongregationAnnouncementAttachmentNotExistMessage1 { get; set; }
    public string CongregationAnnouncementAttachmentNotExistMessage3 { get; set; }
    public string CongregationAnnouncementAttachmentNotExistMessage4 { get; set; }
    public string CongregationDocumentAttachmentNotExistMessage1 { get; set; }
    public string CongregationDocumentAttachmentNotExistMessage3 { get; set; }
    public string CongregationDocumentAttachmentNotExistMessage4 { get; set; }
    public string TaskSecretaryOneYearAfterBaptismName1 { get; set; }
    public string TaskSecretaryOneYearAfterBaptismDescription1 { get; set; }
    public string TaskSecretaryDPANewlyBaptizedDescription { get; set; }

    /// <summary>
    /// One label per AppDataSentLogCategories value, in the enum's order.
    /// </summary>
    public List<string> AppDataSentLogCategories => new List<string> { Congregation + SPACECHAR + Settings, InformationBoard, CongregationEvents, MidweekMeeting, WeekendMeeting, FieldService, Duties, PersonAuthentication, Persons, Territories };
}
