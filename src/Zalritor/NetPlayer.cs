using UnityEngine;

namespace Zalritor {
	/// <summary>
	/// The client's part in the network game: room properties, its goals, and the ball touches and shots
	/// that the other clients receive by RPC.
	/// </summary>
	[RequireComponent(typeof(Photon.Pun.PhotonView))]
	public class NetPlayer : Photon.MonoBehaviour {
		Player player;

		void Awake () {
			player = GetComponent<Player>();
		}//Awake

		/// <summary>Records in the room who holds team's flag; nobody is 0.</summary>
		public void updateRoomPropFlagOwner (string team, Player owner) {
			GameManager.s.setMyRoomProp(team + "FlagOwner", owner ? owner.photonID : 0);
		}//updateRoomPropFlagOwner

		public void goalWon () {
			player.goalsWon++;
			Game.s.addTeamGoal(player.teamNameEnum, player);
			Game.s.inform("You Scored! +1 " + player.teamName + " Team!");
			player.addXPearned(Mathf.RoundToInt(GameData.s.settings.xpEarnedForGoal * GameData.s.settings.earnXPcoef));
		}//goalWon

		/// <summary>The client touched the ball last into its own team's loss: the other team scores.</summary>
		public void goalLose () {
			Game.s.addTeamGoal(player.teamNameEnum == TeamName.Red ? TeamName.Blue : TeamName.Red, null);
			Game.s.inform("Own Goal! +1 " + player.enemyTeamName + " Team!");
		}//goalLose

		public void touchBall (Vector3 vel, Vector3 angVel, Vector3 pos) {
			photonView.RPC("RPCUpdateBallAccordingToMasterToucher", PhotonTargets.Others, vel, angVel, pos);
		}//touchBall

		void RPCUpdateBallAccordingToMasterToucher (Vector3 vel, Vector3 angVel, Vector3 pos) {
			SoccarBall.s.updatePhysics(vel, angVel, pos, 0);
		}//RPCUpdateBallAccordingToMasterToucher

		public void showFireAim (Vector3 aimPos, Vector3 dir) {
			photonView.RPC("RPCshowFireAim", PhotonTargets.Others, aimPos, dir);
		}//showFireAim

		void RPCshowFireAim (Vector3 aimPos, Vector3 dir) {
			GetComponentInChildren<mgGun>().showFire(aimPos, dir);
		}//RPCshowFireAim
	}//NetPlayer
}//Zalritor
