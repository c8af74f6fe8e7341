using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Zalritor {
	/// <summary>The chat: whether its input has the keyboard, and the lobby's player list on the game server.</summary>
	public class mgChat : MonoBehaviour {
		public static mgChat s;
		public InputField inputChat;
		public Text txtLobby;

		public bool isFocused => inputChat && inputChat.isFocused;

		void Awake () {
			s = this;
		}//Awake

		public void startAddLobbyPlayer () {
			StartCoroutine(addLobbyPlayer());
		}//startAddLobbyPlayer

		/// <summary>Adds the player to the lobby list and shows the list that comes back.</summary>
		IEnumerator addLobbyPlayer () {
			WWWForm form = new WWWForm();
			form.AddField("login", Game.login);
			form.AddField("nickname", phpLogin.formNickname);
			form.AddField("level", phpLogin.curLevel);
			UnityWebRequest www = UnityWebRequest.Post(phpLogin.phpChatPath + "addLobbyPlayer.php", form);
			yield return www.SendWebRequest();
			if (mgExtensions.hasError(www)) print("addLobbyPlayer error: " + www.error);
			else txtLobby.text = mgExtensions.text(www).Replace("~", "\n");
		}//addLobbyPlayer
	}//mgChat
}//Zalritor
