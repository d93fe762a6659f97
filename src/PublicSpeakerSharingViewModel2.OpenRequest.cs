using System.Linq;
using MicroMvvm;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    /// <summary>
    /// Opens an outgoing request (one this congregation sent) from the local public talks schedule.
    /// </summary>
    public void SetNewSpeakerPublisher(int requestId, bool loadRequest) => OpenRequest(requestId, true, loadRequest);

    /// <summary>
    /// Opens an incoming request (one sent to this congregation) from the away talks schedule.
    /// </summary>
    public void SelectPublicSpeakerRequest(int requestId, bool loadRequest) => OpenRequest(requestId, false, loadRequest);

    /// <summary>
    /// Switches to the outgoing or incoming list and selects the request with this ID. An ID of 0
    /// or one not in the list only switches the list.
    /// </summary>
    private void OpenRequest(int requestId, bool outgoing, bool loadRequest)
    {
        OutgoingRequestsSelected = outgoing;
        SelectedPublicSpeakerRequest = RequestsList.FirstOrDefault(r => r.ID == requestId);
        if (loadRequest && outgoing && SelectedPublicSpeakerRequest != null) LoadSelectedOutgoingRequest();
        RaiseAllSharingProperties();
    }
}
