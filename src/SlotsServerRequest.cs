/*
 * Fetches the list of promoted apps and their icons, each through a WWW request that a coroutine
 * waits out before answering through the events. sendAllAppsRequest puts the parameters in the
 * query string and passes on the list parsed from the reply text; fetchTexture hands back the
 * image with the caller's index. A failure of either request goes to OnServerError, and an event
 * with no subscriber is skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Talks to the promo server: the list of promoted apps and their icons, each a WWW request run in
/// a coroutine, answered through the events.
/// </summary>
public class SlotsServerRequest : MonoBehaviour
{
	public delegate void ComplexServerResponse (ICollection result);
	public delegate void ServerTextureResponse (Texture2D texture, int index);
	public delegate void ServerError (string message);

	/// <summary>
	/// Carries the List&lt;JSONObject&gt; of apps.
	/// </summary>
	public event ComplexServerResponse OnComplexServerResponse;
	public event ServerTextureResponse OnServerTextureResponse;
	public event ServerError OnServerError;

	[SerializeField]
	private string serverUrl = "http://127.0.0.1:8765/apps.json";

	public void sendAllAppsRequest (Dictionary<string, string> parameters)
	{
		// Keys and values are URL-escaped and joined with &; an empty dictionary leaves the bare
		// serverUrl with no ?.
		string query = string.Join ("&", parameters.Select (p => System.Uri.EscapeDataString (p.Key) + "=" + System.Uri.EscapeDataString (p.Value)));
		StartCoroutine (appsRequest (new WWW (query.Length > 0 ? serverUrl + "?" + query : serverUrl)));
	}

	public void fetchTexture (string url, int index)
	{
		StartCoroutine (textureRequest (new WWW (url), index));
	}

	IEnumerator appsRequest (WWW www)
	{
		yield return www;
		if (www.error != null)
			reportError (www.error);
		else if (OnComplexServerResponse != null)
			OnComplexServerResponse (new JSONObject (www.text).list);
	}

	IEnumerator textureRequest (WWW www, int index)
	{
		yield return www;
		Texture2D texture = www.error == null ? www.texture : null;
		if (texture == null)
			reportError (www.error ?? "not an image");
		else if (OnServerTextureResponse != null)
			OnServerTextureResponse (texture, index);
	}

	void reportError (string message)
	{
		if (OnServerError != null)
			OnServerError (message);
	}
}
