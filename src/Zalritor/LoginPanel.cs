using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	/// <summary>The Splash screen's login form; its mode tells phpLogin whether to log in or make an account.</summary>
	public class LoginPanel : MonoBehaviour {
		public enum LoginPanelMode { Login, NewAccount }

		public static LoginPanel s;
		public Text txtInfo;
		public InputField inputLogin, inputPass, inputNickname;
		public GameObject lockFormsObj;

		void Awake () {
			s = this;
		}//Awake

		public void SetMode (LoginPanelMode mode) {
			phpLogin.s.guiMode = mode == LoginPanelMode.NewAccount ? "newAccount" : "login";
			inputNickname.gameObject.SetActive(mode == LoginPanelMode.NewAccount);
		}//SetMode
	}//LoginPanel
}//Zalritor
