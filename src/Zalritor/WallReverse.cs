/*
 * Turns a client or bot player entering the trigger toward pointAt and launches them horizontally.
 */
using UnityEngine;

using Zalritor;
using Zalritor.Interface;

using Photon;

namespace Zalritor{
	public class WallReverse : UnityEngine.MonoBehaviour {
		public Transform pointAt;

		void OnTriggerEnter(Collider col){
			Vector3 dir;
			dir = (pointAt.position-col.transform.position).normalized;
			// Zeroing y after normalizing leaves horizontal speed below 130 when heights differ.
			dir.y = 0;
			PlayerEntity pE = col.transform.root.GetComponent<PlayerEntity>();

			if(pE){
				// Other players are left alone.
				if(pE.player.isClient || pE.player.isBot){
					pE.tf.LookAt(pointAt.position);
					pE.rb.velocity = 130f*dir;
				}
			}
				

		}
	}
}
