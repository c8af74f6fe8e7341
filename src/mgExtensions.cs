/*
 * Shared helpers: thousands grouping for UI numbers, matching error checks and body reads for both
 * WWW and UnityWebRequest replies, and Vector3 copies with y replaced.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

public static class mgExtensions {
	/// <summary>1234567 reads "1,234,567".</summary>
	public static string commas (int n) {
		// The invariant culture keeps commas whatever the device locale.
		return n.ToString("#,0", CultureInfo.InvariantCulture);
	}//commas

	public static bool hasError (WWW www) {
		return !string.IsNullOrEmpty(www.error);
	}//hasError

	public static bool hasError (UnityWebRequest www) {
		return www.isNetworkError || www.isHttpError;
	}//hasError

	public static string text (WWW www) {
		return www.text;
	}//text

	public static string text (UnityWebRequest www) {
		return www.downloadHandler.text;
	}//text

	/// <summary>
	/// Sets y to zero rather than clamping it.
	/// </summary>
	public static Vector3 ClampY0 (this Vector3 v) {
		return new Vector3(v.x, 0, v.z);
	}//ClampY0

	public static Vector3 newY (this Vector3 v, float y) {
		return new Vector3(v.x, y, v.z);
	}//newY
}//mgExtensions
