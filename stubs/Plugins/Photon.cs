// Stand-in for Photon PUN (a networking library) and its cloud game server: there are no other
// real clients. Connecting succeeds a couple of frames after ConnectUsingSettings; a room, once
// created, holds this client until the host has another client join, and an RPC reaches this
// client when its targets include it.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;

public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, cae, kr }
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum PhotonTargets { Others }

public class PhotonPlayer { }

public class ServerSettings
{
	public string AppID = string.Empty;
	public CloudRegionCode PreferredRegion;
}

public class Room
{
	public int PlayerCount = 1;
	public readonly Hashtable CustomProperties = new Hashtable();
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		foreach (var p in propertiesToSet) CustomProperties[p.Key] = p.Value;
	}
}

public static class PhotonNetwork
{
	public static readonly ServerSettings PhotonServerSettings = new ServerSettings();
	public static string playerName = string.Empty;
	public static Room room;
	static int connectFrame = -1;

	public static ConnectionState connectionState =>
		connectFrame < 0 ? ConnectionState.Disconnected : Time.frameCount >= connectFrame + 2 ? ConnectionState.Connected : ConnectionState.Connecting;
	public static string connectionStateDetailed => connectionState == ConnectionState.Connected ? (inRoom ? "Joined" : "ConnectedToMaster") : connectionState.ToString();
	public static bool connected => connectionState == ConnectionState.Connected;
	public static bool inRoom => room != null;
	public static bool isMasterClient => inRoom;

	public static bool ConnectUsingSettings(string gameVersion)
	{
		connectFrame = Time.frameCount;
		return true;
	}

	public static void Disconnect()
	{
		connectFrame = -1;
		room = null;
	}

	public static bool CreateRoom(string roomName)
	{
		if (!connected) return false;
		room = new Room();
		return true;
	}

	/// <summary>Host side: another client joins the room; the scene's scripts get OnPhotonPlayerConnected.</summary>
	public static PhotonPlayer OtherClientJoins()
	{
		var player = new PhotonPlayer();
		room.PlayerCount++;
		sendToScene("OnPhotonPlayerConnected", player);
		return player;
	}

	/// <summary>Host side: that client leaves the room; the scene's scripts get OnPhotonPlayerDisconnected.</summary>
	public static void OtherClientLeaves(PhotonPlayer player)
	{
		room.PlayerCount--;
		sendToScene("OnPhotonPlayerDisconnected", player);
	}

	static void sendToScene(string message, PhotonPlayer player)
	{
		foreach (var go in Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)).Select(b => ((Component)b).gameObject).Distinct())
			go.SendMessage(message, player);
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView => GetComponent<PhotonView>();
	}
}

namespace Photon.Pun
{
	public class PhotonView : UnityEngine.MonoBehaviour
	{
		/// <summary>Calls the named method on this object's scripts when the targets include this client.</summary>
		public void RPC(string methodName, PhotonTargets target, params object[] parameters)
		{
			if (target == PhotonTargets.Others) return;
			foreach (var c in GetComponents<UnityEngine.MonoBehaviour>())
				c.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == methodName)?.Invoke(c, parameters);
		}
	}
}

namespace ExitGames.Client.Photon
{
	/// <summary>A missing key reads null.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get => TryGetValue(key, out var v) ? v : null;
			set => base[key] = value;
		}
	}
}
