using System.Linq;
using UnityEngine;

namespace Zalritor {
	/// <summary>A blast: pushes the bodies in its radius away (players' by playerForceCoef), hurts the entities there by extraDmg, and drifts on with the velocity it is given.</summary>
	public class Explosion : MonoBehaviour {
		public void init (float force, float playerForceCoef, float radius, float extraDmg, Vector3 velocity) {
			Collider[] cols = Physics.OverlapSphere(transform.position, radius);
			foreach (Rigidbody rb in cols.Select(c => c.attachedRigidbody).Where(r => r).Distinct())
				rb.AddExplosionForce(rb.GetComponent<PlayerEntity>() ? force * playerForceCoef : force, transform.position, radius);
			if (extraDmg > 0)
				foreach (PlayerEntity e in cols.Select(c => c.GetComponentInParent<PlayerEntity>()).Where(e => e).Distinct())
					e.addHealth(-extraDmg, PlayerEntity.InjuryCause.Shot);
			InheritVelocity iv = GetComponent<InheritVelocity>();
			if (iv) iv.init(velocity);
		}//init
	}//Explosion
}//Zalritor
