using UnityEngine;

namespace Zalritor {
	/// <summary>The race rules of a race map: how fast the bots drive.</summary>
	public class GameManagerRace : MonoBehaviour {
		public static GameManagerRace s;
		public float baseBotSpeedCoef = 0.8f, botSpeedSeparation = 0.05f;

		void Awake () {
			s = this;
		}//Awake
	}//GameManagerRace
}//Zalritor
