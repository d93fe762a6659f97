/*
 * Holds one public speaker request, with speaker ID, outline number, date and approval status, as
 * a bindable object. Each setter notifies only when the value differs, and the JSON uses the
 * single-letter keys "a" to "d", with the date passed through DateOnlyJsonConverter2.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects.Enums;
using System;

public sealed class PublicSpeakerRequest2 : ObservableObject
{
	public PublicSpeakerRequest2()
	{
	}

	/// <summary>
	/// Copies the four values through the setters; a null request throws NullReferenceException.
	/// </summary>
	public PublicSpeakerRequest2(PublicSpeakerRequest2 request)
	{
		SpeakerID = request.SpeakerID;
		Outline = request.Outline;
		Date = request.Date;
		Status = request.Status;
	}

	private int speakerId;
	private int outline;
	private DateTime date;
	private PublicSpeakerRequestApprovalStatuses status;

	[JsonProperty(PropertyName = "a")]
	public int SpeakerID
	{
		get => speakerId;
		set
		{
			if (speakerId != value)
			{
				speakerId = value;
				RaisePropertyChanged(nameof(SpeakerID));
			}
		}
	}

	[JsonProperty(PropertyName = "b")]
	public int Outline
	{
		get => outline;
		set
		{
			if (outline != value)
			{
				outline = value;
				RaisePropertyChanged(nameof(Outline));
			}
		}
	}

	[JsonProperty(PropertyName = "c")]
	[JsonConverter(typeof(DateOnlyJsonConverter2))]
	public DateTime Date
	{
		get => date;
		set
		{
			if (date != value)
			{
				date = value;
				RaisePropertyChanged(nameof(Date));
			}
		}
	}

	[JsonProperty(PropertyName = "d")]
	public PublicSpeakerRequestApprovalStatuses Status
	{
		get => status;
		set
		{
			if (status != value)
			{
				status = value;
				RaisePropertyChanged(nameof(Status));
			}
		}
	}
}
