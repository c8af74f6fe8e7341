using UnityEngine;

namespace Zalritor {
	/// <summary>The game's settings, the same in every scene, reached through GameData.s.settings.</summary>
	public class GameData {
		/// <summary>
		/// One shared instance; Scenes writes the prefabs and car tables straight into its
		/// settings.
		/// </summary>
		public static GameData s = new GameData();
		public GameSettings settings = new GameSettings();
	}//GameData

	[System.Serializable]
	public class GameSettings {
		/// <summary>The game's web server; the scripts' PHP lives under host/games/title/phpFolder/.</summary>
		public string host = "http://127.0.0.1";
		public string displayTitle = "Team Battle";
		public bool isSoccarGame;
		public GameObject[] carPrefabs = new GameObject[0];
		public int[] carLevelOrder = new int[0], reqLevelCars = new int[0], reqRankCars = new int[0];
		public int startCash = 500, bucksPerLevel = 100, xpEarnedForGoal = 10;
		public float earnXPcoef = 1, worldScaleCoef = 1;
		/// <summary>
		/// Both team colours are half transparent, with alpha 0.5.
		/// </summary>
		public Color colorTeamRed = new Color(1, 0.2f, 0.2f, 0.5f), colorTeamBlue = new Color(0.2f, 0.4f, 1, 0.5f);
		public GameObject nametagPrefab;
		public float nametagYPos = 2, nametagDistYcoef = 0.01f;
		public bool alwaysShowNicknames = true, alwaysShowBotNames = true;
		public float rechargeGunUpgradeInfluence = 5, damageUpgradeInfluence = 0.1f;
		/// <summary>
		/// -1 sets every bit, so the mask includes all 32 layers.
		/// </summary>
		public int bulletLayerMask = -1;
	}//GameSettings
}//Zalritor
