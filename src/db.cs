using UnityEngine;

/// <summary>Debug printing.</summary>
public class db {
	/// <summary>
	/// Goes through Debug.Log, so messages land in Unity's log.
	/// </summary>
	public static void p (object msg) {
		Debug.Log(msg);
	}//p
}//db
