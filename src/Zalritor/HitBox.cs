using UnityEngine;

namespace Zalritor {
	/// <summary>A hit zone of a soldier: a projectile's damage times dmgCoef goes to the soldier.</summary>
	public class HitBox : MonoBehaviour {
		public float dmgCoef = 1;

		public void applyDamage (float dmg, mgProjectile projectile) {
			PlayerEntity entity = GetComponentInParent<PlayerEntity>();
			projectile.causeDamage(projectile.pentity, entity, -dmg * dmgCoef, transform.position - entity.tf.position);
		}//applyDamage
	}//HitBox
}//Zalritor
