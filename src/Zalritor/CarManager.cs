using UnityEngine;

namespace Zalritor {
	/// <summary>Keeps the empty vehicles waiting to be picked up; a shot one is wrecked at zero health.</summary>
	public class CarManager : MonoBehaviour {
		public static CarManager s;

		void Awake () {
			s = this;
		}//Awake

		public void causeDamage (PlayerEntity entity, float dmg) {
			entity.addHealth(dmg, PlayerEntity.InjuryCause.Shot);
			if (!entity.isAlive) Destroy(entity.gameObject);
		}//causeDamage
	}//CarManager
}//Zalritor
