// Stand-in for the PlayHaven SDK (PlayHavenManager, PlayHaven.DismissType, PlayHaven.Error): no ad is ever
// shown; each content request is answered on the next frame as dismissed with no content.
using System.Collections.Generic;
using UnityEngine;

namespace PlayHaven
{
	public enum DismissType { NoContentTriggered = 4 }

	/// <summary>A request error; none is ever raised here, as no request reaches a server.</summary>
	public class Error { }

	public delegate void DismissHandler(int requestId, DismissType dismissType);
	public delegate void ErrorHandler(int requestId, Error error);
}

public class PlayHavenManager
{
	private static PlayHavenManager instance_;
	public static PlayHavenManager instance { get { return instance_ ?? (instance_ = new PlayHavenManager()); } }

	public event PlayHaven.DismissHandler OnDismissContent;
	public event PlayHaven.ErrorHandler OnErrorContentRequest;
	public event PlayHaven.ErrorHandler OnErrorOpenRequest;
	public event PlayHaven.ErrorHandler OnErrorMetadataRequest;

	/// <summary>The placements requested, in order (for tests).</summary>
	public readonly List<string> Requests = new List<string>();
	private int lastRequestId;

	/// <summary>
	/// Returns a new request id (never 0, which means an immediate error); on the next frame the request
	/// is answered through OnDismissContent with DismissType.NoContentTriggered.
	/// </summary>
	public int ContentRequest(string placement)
	{
		int requestId = ++lastRequestId;
		Requests.Add(placement);
		Debug.Log("[PlayHaven] content request " + requestId + " '" + placement + "': no content");
		NextFrame.Post(() =>
		{
			if (OnDismissContent != null) OnDismissContent(requestId, PlayHaven.DismissType.NoContentTriggered);
		});
		return requestId;
	}
}
