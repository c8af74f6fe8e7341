/*
 * Sets up a minion as its own player: on Awake it initialises its PlayerEntity and aims it at the
 * client's object. It then attaches a new Player with the next shared id and a numbered nickname,
 * and tags itself "Minion". Start then puts it on the client's enemy team.
 */
using UnityEngine;

namespace Zalritor
{
	public class Minion : MonoBehaviour
	{
		
		public static int cID = 1;
		public string nickname = "Minion";
		public AudioClip[] ouchClips;

		[HideInInspector] public Transform tf;
		[HideInInspector] public Rigidbody rb;


		int id;

		PlayerEntity curEntity;
		Player player;

		bool headingTowardGoal;
		bool withinGoal;

		AudioSource audioSrc;

		public void Awake ()
		{
			
			tf = transform;

			rb = GetComponent<Rigidbody> ();
			curEntity = GetComponent<PlayerEntity> ();
			audioSrc = GetComponent<AudioSource> ();

			curEntity.init ();
			curEntity.assignTarget (Game.s.client.gameObject);

			player = gameObject.AddComponent<Player> ();

			// The counter starts at 1 and is incremented before use, so the first minion is
			// numbered 2.
			cID++;
			id = cID;
			player.init (false, cID, cID, 1, true);
			player.nickname = nickname + " " + cID;
			curEntity.insertPlayer (player);

			gameObject.tag = "Minion";
		}

		void Start ()
		{
			
			player.assignTeam (Game.s.client.enemyTeamName, false);
		}
		void OnDestroy ()
		{
			StopAllCoroutines ();
		}

	}
}
