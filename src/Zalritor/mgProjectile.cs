/*
 * Drives one fired projectile from launch to removal. fire() sets its speed, direction, team trail
 * and enemy list, and marks it alive; until then Update does nothing. Each frame Update moves it,
 * checks for water, and, when explodeDistThresh is positive, checks whether it has passed its
 * closest approach to an enemy. Projectiles without a Rigidbody also cast a ray every fourth frame
 * along the path since the last cast. A qualifying hit records impactDir, hitPoint, hitRB and
 * hitPlayer, which impact() → explode() → doImpactForce() read later, and applies damage through a
 * hitbox, or through doAreaDamage → causeDamage for area blasts.
 */
using Photon.Pun;
using System.Collections.Generic;
using System.Linq;
using Terrax;
using UnityEngine;

namespace Zalritor
{
	public class mgProjectile : MonoBehaviour
	{

		public float damage = 4f;
		public int speed = 600;
		public float life = 8f;
		public float delayRemoveFX = 1f;
		public float impactForce = 200f;
		public float impactArea = 10f; 
		/// <summary>
		/// Distances to players are divided by the target's localScale.x times this value. A
		/// distance of 6 to a unit-scale target with the default of 2 counts as 3.
		/// </summary>
		public float scaleDistHitArea = 2;  
		/// <summary>
		/// When this is zero, the proximity check in Update is off. It is also added to areaDmgDist
		/// to give the area-damage radius in explode().
		/// </summary>
		public float explodeDistThresh = 0;
		public float areaDmgDist = 0; 
		public float hitBlastFXDur = 10;
		public float hitBlastForce = 50000;
		public float hitBlastPlayerForceCoef = 0.1f;
		public float hitBlastRadius = 20;
		public float hitBlastExtraDmg = 0;
		private float rayUpdateDistance = 40f;

		public bool showTeamColorBlastOnHit = true;
		public bool impactHoles = true;


		public GameObject hitBlastFX;
		public GameObject damageBlast;
		public GameObject[] damageBlasts;
		public GameObject damageBlastBIG;

		private GameObject bulletObj;
		private GameObject impactPrefab;
		public GameObject[] impactPrefabs;
		public List<GameObject> impactObjects = new List<GameObject>();

		[HideInInspector] public bool doDamage;
		[HideInInspector] public Vector3 velocity; 
		/// <summary>
		/// Differs from velocity only when firing from the camera. It then follows the camera's
		/// forward direction at the base speed.
		/// </summary>
		private Vector3 rayVelocity; 

		private Vector3 newPos; 
		private Vector3 newPosRay;
		/// <summary>
		/// Start of the next ray segment. It only moves forward when a ray is actually cast, so no
		/// stretch of the path is skipped.
		/// </summary>
		private Vector3 prevRayEndPoint;
		private bool hasHit;

		Game g;

		[HideInInspector] public Transform tf;
		[HideInInspector] public Rigidbody rb;
		[HideInInspector] public PlayerEntity pentity;
		[HideInInspector] public Player player;
		[HideInInspector] public bool alive;

		/// <summary>
		/// Never cleared once set, so checkArea keeps tracking the approach after the first enemy
		/// comes within range.
		/// </summary>
		private Player closestEnemy; 
		private float prevDist;
		/// <summary>
		/// impactDir, hitPoint and hitRB are filled only by a ray hit in Update and are reset
		/// before each ray pass.
		/// </summary>
		private Vector3? impactDir;
		private Vector3? hitPoint;
		private Rigidbody hitRB; 

		public GameObject fx_splash; 

		public GameObject blueFX;
		public GameObject redFX;

		[HideInInspector] public PlayerEntity enemyTargetForShowOnly;

		private List<Player> teamEnemies;

		private ArmControllerScript armController;

		private bool ignoreImpactForce;

		/// <summary>
		/// Frame counter used to space out the raycasts.
		/// </summary>
		private int cFrame;
		private Player hitPlayer;

		/// <summary>
		/// Caches the game singleton, transform and Rigidbody before fire() uses them.
		/// </summary>
		void Awake()
		{
			g = Game.s; 
			tf = transform; 
			rb = GetComponent<Rigidbody>();
		}

		/// <summary>
		/// Trails stop emitting at once, and the objects are deactivated delayRemoveFX seconds
		/// later. Only blueFX is tested, so redFX is expected to exist whenever blueFX does.
		/// </summary>
		void removeFX()
		{
			if (blueFX)
			{
				blueFX.GetComponent<TrailRenderer>().enabled = false;
				redFX.GetComponent<TrailRenderer>().enabled = false;
			}
			Invoke("doRemoveFX", delayRemoveFX);
		}
		void doRemoveFX()
		{
			if (blueFX)
			{
				blueFX.SetActive(false);
				redFX.SetActive(false);
			}
		}

		/// <summary>
		/// Removal after life seconds is scheduled first, so even a shot with a null player
		/// expires. That shot stays not alive, and Update ignores it.
		/// </summary>
		public void fire(Player _player, GameObject bulletObj, bool raycastFromCamera = false)
		{
			this.bulletObj = bulletObj;
			prevDist = 999999;
			Destroy(gameObject, life);

			if (_player == null) return;
			player = _player;
			assignTeamName(player.teamName);
			pentity = player.curEntity;
			if (player.isBot)
			{
				showTeamColorBlastOnHit = true;
				// Bot shots are scaled by the bot's bulletVelocityCoef, rounded to a whole speed.
				speed = Mathf.RoundToInt(speed * pentity.botBrain.bulletVelocityCoef);
			}

			if (player.isClient && blueFX)
			{
				// Because the outer test already requires isClient, this reduces to an average
				// frame rate below 50. In that case the trail lights are switched off.
				if ((player.isClient && Game.s.fpsAvg < 50) || (!player.isClient && Game.s.fpsAvg < 60))
				{
					blueFX.GetComponent<Light>().enabled = false;
					redFX.GetComponent<Light>().enabled = false;
				}
			}

			velocity = speed * tf.forward;
			if (pentity != null && pentity.rb != null)
			{
				// The shooter's rigidbody speed, after ClampY0, is added to the muzzle speed.
				// Example: 600 plus 10 gives 610 along forward.
				float velocityMag = velocity.magnitude + pentity.rb.velocity.ClampY0().magnitude;
				velocity = velocity.normalized * velocityMag;
			}


			newPos = tf.position; 

			// A camera-based ray starts at the camera and ignores the shooter-speed boost. Only
			// the visible projectile carries that boost.
			if (raycastFromCamera)
			{
				newPosRay = Camera.main.transform.position;
				rayVelocity = speed * Camera.main.transform.forward;
			}
			else
			{
				newPosRay = newPos;
				rayVelocity = velocity;
			}
			prevRayEndPoint = newPosRay;

			if (rb != null)
			{
				// Rigidbody projectiles are launched with a single impulse of 40 times the
				// velocity. After that, collisions drive them instead of rays.
				rb.AddForce(velocity * 40, ForceMode.Impulse);
			}

			alive = true;
			updateTeamEnemies();
		}

		
		/// <summary>
		/// Only "blue" and "red" turn on a trail; any other name leaves both off.
		/// </summary>
		public void assignTeamName(string teamName)
		{
			if (blueFX == null) return;
			if (teamName == "blue")
			{
				blueFX.SetActive(true);
			}
			else if (teamName == "red")
			{
				redFX.SetActive(true);
			}
		}
		/// <summary>
		/// Ends the flight at water without calling explode, so no damage or force is applied.
		/// </summary>
		public void splash()
		{
			removeFX();
			hasHit = true;
			alive = false;
			Instantiate(fx_splash, tf.position + Vector3.up * 0.05f, Quaternion.Euler(-90, 0, 0));
		}

		public void updateTeamEnemies()
		{
			teamEnemies = player.getTeamEnemies();
		}

		/// <summary>
		/// Looks for the first enemy whose scaled distance is under explodeDistThresh. It returns
		/// true once that distance stops shrinking, meaning the closest approach has passed.
		/// Example: scaled distances of 3, then 2, then 2 make the third frame return true. If the
		/// projectile leaves range, smallest stays infinite, which is at least prevDist, so it also
		/// returns true.
		/// </summary>
		public bool checkArea()
		{
			if (teamEnemies == null) updateTeamEnemies();

			float dist;
			float smallest = float.PositiveInfinity;
			foreach (Player p in teamEnemies)
			{
				if (p != null && p.tf != null && p.isActive) 
				{
					dist = Vector3.Distance(tf.position, p.tf.position);
					dist /= p.tf.localScale.x * scaleDistHitArea;
					if (dist < explodeDistThresh && dist <= smallest)
					{

						closestEnemy = p; 
						smallest = dist; 
						break;
					}
				}
			}
			if (closestEnemy != null)
			{
				if (smallest >= prevDist)
				{
					return true;
				}
				prevDist = smallest;
			}
			
			return false;
		}

		public void impact(bool showTeamColorBlast = true)
		{
			// With two or more prefabs, index 0 is used for Blue and index 1 for any other team.
			// Otherwise a previously chosen prefab, or none, is used.
			if (showTeamColorBlast && impactPrefabs.Length > 1)
			{
				if (player.teamNameEnum == TeamName.Blue)
				{
					impactPrefab = impactPrefabs[0];
				}
				else
				{
					impactPrefab = impactPrefabs[1];
				}
			}

			if (impactPrefab)
			{
				GameObject go = Instantiate(impactPrefab, tf.position, tf.rotation);
				Destroy(go, 2);
			}

			if (TerraGen.s != null)
			{
				TerraGen.s.digCrater(tf.position, damage * 0.1f, 0.5f);
			}

			if (g.cam != null && g.cam.shakeEnabled)
			{
				// Shake falls off with the squared distance to the camera. With damage 4 at 10
				// units, the shake is 320 / 100 = 3.2.
				g.cam.shakeCam((80f * damage) / Vector3.SqrMagnitude(Camera.main.transform.position - tf.position));
			}
			

			explode();

		}

		void OnCollisionEnter(UnityEngine.Collision collision)
		{
			// Only Rigidbody projectiles reach this path in practice. Hits with the Debri layer
			// are ignored.
			if (!alive || collision.gameObject.layer == LayerMask.NameToLayer("Debri")) return;
			impact();
		}

		public void explode()
		{
			// Clearing alive here makes the rest of explode run at most once per projectile.
			if (!alive || pentity == null) return;
			alive = false;
			if (g == null || pentity == null) { Destroy(gameObject); return; }
			GameObject go;
			Explosion ex;
			if (hitBlastFX)
			{
				go = Instantiate(hitBlastFX, tf.position, tf.rotation);
				ex = go.GetComponent<Explosion>();
				ex.init(hitBlastForce, hitBlastPlayerForceCoef, hitBlastRadius, hitBlastExtraDmg, velocity);
				Destroy(go, hitBlastFXDur);
			}
			
			bool hit = false;
			// A zero total skips area damage entirely.
			float dmgArea = explodeDistThresh + areaDmgDist;
			if (dmgArea > 0)
			{
				hit = doAreaDamage(dmgArea);
			}
			doImpactForce();
			if (GetComponent<Renderer>())
			{
				GetComponent<Renderer>().enabled = false;
			}

			if (tf.childCount > 0 && tf.GetChild(0).GetComponent<Renderer>() != null)
			{
				tf.GetChild(0).GetComponent<Renderer>().enabled = false;
			}

			if (bulletObj)
			{
				if (bulletObj.GetComponent<Renderer>())
				{
					bulletObj.GetComponent<Renderer>().enabled = false;
				}

				if (bulletObj.GetComponent<Rigidbody>())
				{
					bulletObj.GetComponent<Rigidbody>().isKinematic = true;
				}
				
				// The bullet object and this object are destroyed with a delay, leaving spawned
				// effects time to play.
				Destroy(bulletObj, 1.5f);
			}
			Destroy(gameObject, 2);
		}

		/// <summary>
		/// Does nothing when an IHitable target was struck or when no local client exists. It
		/// pushes rigidbodies within impactArea except the local client and soldiers. It then
		/// applies the recorded ray-hit impulse, unless the hit player has a soldier.
		/// </summary>
		private void doImpactForce()
		{
			if (ignoreImpactForce) return;
			if (!g.hasClient) return;
			if (impactArea > 0)
			{
				Collider[] hitObjCenteredOnExplosion = Physics.OverlapSphere(tf.position, impactArea, -1, QueryTriggerInteraction.Ignore);

				foreach (Collider hit in hitObjCenteredOnExplosion)
				{
					if (hit.transform.root == g.client.tf) continue; //dont push player to feel more death
					if (hit.transform.root.GetComponent<mgSoldier>() != null) continue; //dont push player to feel more death

					Rigidbody rb = hit.attachedRigidbody;
					if (rb)
					{
						print("push: " + rb.name);

					//RB constraints handling
						if (rb.constraints == RigidbodyConstraints.FreezeAll)
						{
							rb.constraints = RigidbodyConstraints.None;
						}
						rb.AddExplosionForce(impactForce, tf.position, impactArea, 1f);
					}
				}
			}

			bool hitCarGoingToExplode = (hitPlayer != null && hitPlayer.soldier != null);
			if (hitRB && !hitCarGoingToExplode)
			{
				if (impactDir != null)
				{
					if (hitPoint != null)
					{
						if (hitRB.constraints == RigidbodyConstraints.FreezeAll)
						{
							hitRB.constraints = RigidbodyConstraints.None;
						}
						hitRB.AddForceAtPosition(impactDir.Value * impactForce, hitPoint.Value, ForceMode.Impulse);

						// In a Soccar game, a ball hit by the local client's bullet triggers the
						// ball's clientBulletHit after 0.1 s.
						if (GameData.s.settings.isSoccarGame && player.isClient && hitRB == SoccarBall.s.rb)
						{
							SoccarBall.s.Invoke("clientBulletHit", 0.1f);
						}
					}
				}
			}
		}

		/// <summary>
		/// Damage is negative and divided by a tenth of the scaled distance. With damage 4 and no
		/// upgrade, a distance of 5 gives -8, a distance of 20 gives -2, and a distance of 0 leaves
		/// -4. The result is true once any target is in range, even if this machine does not apply
		/// the damage.
		/// </summary>
		private bool doAreaDamage(float dmgArea)
		{
			bool didDamage = false;

			// do area damage
			if (teamEnemies != null)
			{
				float dist;
				foreach (Player p in teamEnemies)
				{
					if (p == null || !p.isActive) continue;
					if (p.isInCar && !p.drivingCar.isAlive) continue;
					// Human players inside the spawn-protection window are skipped; bots never
					// are.
					if (p.curEntity.isSpawnProtectable && !p.isBot && p.secsSinceKilled < g.spawnProtectionSecs)
						continue;

					dist = Vector3.Magnitude(tf.position - p.tf.position);
					dist /= p.tf.localScale.x * scaleDistHitArea;
					if (dist <= dmgArea)
					{
						float dmg = 0;
						dmg = -(damage + (damage * pentity.damageUpgrade) * GameData.s.settings.damageUpgradeInfluence);
						if (dist > 0)
						{
							dmg /= (dist * 0.1f);
						}
						if (dmg > 0)
						{
							dmg = 0;
						}
						else
						{
							didDamage = true;
							
							if (p.isInCar)
							{
								p.drivingCar.assignRecentHitInfo(tf.position - pentity.tf.position, velocity);
								// Damage to a player in a car is first logged on the car, then
								// scaled by the car's armorCoef.
								dmg *= p.drivingCar.armorCoef;
							}
						}

						bool localPlayer = false;
						bool isBot = false;
						if (pentity.player != null && pentity.player.isClient)
						{
							localPlayer = true;
						}
						else if (pentity.player.isBot)
						{
							isBot = true;
						}

						// Area damage is applied only when the shooter is the local client or a
						// bot.
						if (localPlayer || isBot)
						{
							if (dmg < 0 && p.curEntity.health > 0)
							{ 
								Vector3 relativePos = tf.position - p.tf.position;
								causeDamage(player.curEntity, p.curEntity, dmg, relativePos);
							}
						}
					}
				}
			}

			return didDamage;
		}
		/// <summary>
		/// Expects negative damage and clamps it to at most -1, so -0.4 becomes -1. It picks one
		/// blast effect: a big one if the hit is lethal, a team-indexed one, one per HitBox for
		/// "Blood", or a generic one.
		/// </summary>
		public void causeDamage(PlayerEntity fromEntity, PlayerEntity damagedEntity, float _dmg, Vector3 relativePos)
		{
			if (_dmg > -1)
			{
				_dmg = -1;
			}

			// Spawn Protect Cases
			if (damagedEntity.isSpawnProtectable && !damagedEntity.player.isBot && damagedEntity.player.secsSinceKilled < g.spawnProtectionSecs)
			{
				g.inform("(Spawn Protected)");
				return;
			}

			if (damageBlast != null || damageBlasts.Length > 0)
			{
				GameObject go = null;

				if (damageBlastBIG != null && damagedEntity.health + _dmg <= 0)
				{
					go = Instantiate(damageBlastBIG, damagedEntity.tf.position, tf.rotation);
				}
				else if (damageBlasts.Length > 0)
				{
					int teamIdx = 0;
					if (fromEntity.player.teamNameEnum == TeamName.Blue)
					{
						teamIdx = 0;
					}
					else
					{
						teamIdx = 1;
					}
					go = Instantiate(damageBlasts[teamIdx], tf.position, tf.rotation);
				}
				else if (damageBlast.name == "Blood")
				{
					foreach (HitBox hb in damagedEntity.tf.GetComponentsInChildren<HitBox>())
					{
						Instantiate(damageBlast,
									hb.transform.position,
									hb.transform.rotation);
					}
				}
				else
				{
					go = Instantiate(damageBlast, tf.position, tf.rotation);
				}
				if (go)
				{

					Destroy(go, 2);
				}
			}

			Vector3 pos = damagedEntity.tf.position;

			float dmgSust = 0;
			// Pickup vehicles are damaged through CarManager, which leaves dmgSust at 0, so no
			// damage number is shown for them.
			if (damagedEntity.isPickUp && damagedEntity.isVehicle)
			{
				CarManager.s.causeDamage(damagedEntity, _dmg);
			}
			else
			{
				dmgSust = player.doDamage(damagedEntity.player, _dmg, relativePos);
			}

			if (!damagedEntity.player.isClient)
			{
				if (dmgSust != 0)
				{
					// Shown damage is ten times the sustained value, rounded, and only for targets
					// other than the local client.
					g.informDmg(Mathf.RoundToInt(dmgSust * 10), pos, damagedEntity.rb.velocity);
				}
			}
		}

		/// <summary>
		/// The checks run in a fixed order: hit or dead, owner gone, movement, water, proximity.
		/// Rigidbody projectiles stop before the ray step and rely on OnCollisionEnter.
		/// </summary>
		void Update()
		{
			if (hasHit || !alive) return;
			if (pentity == null)
			{
				print("DESTROY");
				Destroy(gameObject);
				return;
			}

			
			if (rb)
			{
				newPos = tf.position; 
			}
			else
			{
				// The visible position and the ray position advance separately, since they can
				// start from different points.
				newPos += velocity * Time.deltaTime;
				tf.position = newPos;
				newPosRay += rayVelocity * Time.deltaTime;
			}

			// water check
			cFrame++;
			if (g.worldHasWater && !pentity.insideUnderwaterTunnel)
			{
				bool hitWater = false;
				if (g.hasPlanet)
				{
					Vector3 posRelCurr = newPos - g.planet.tf.position;
					float distFromPlanetCenter = posRelCurr.magnitude;
					hitWater = distFromPlanetCenter < g.planet.waterRadius;

				}
				else
				{
					// On a flat world, the shot splashes once it falls bulletWaterDepth below the
					// water level.
					hitWater = newPos.y < Game.s.waterY - Game.s.bulletWaterDepth ;

				}

				if (hitWater) { splash(); return; }
			}
			if (explodeDistThresh > 0 && checkArea())
			{
				removeFX();
				impact(showTeamColorBlastOnHit);
				return;
			}
			
			
			if (rb) return; 

			// ray

			// update end point with new velocity
			Vector3 rayStep = newPosRay - prevRayEndPoint;
			// The segment spans everything since the last cast, so casting only every fourth frame
			// still covers the full path.
			float dist = rayStep.magnitude;

			float rayStepDist = 1;

			// Cleared so a later explode does not reuse a hit from an earlier frame.
			impactDir = null;
			hitPoint = null;
			hitRB = null;
			if (cFrame % 4 == 0)
			{
				// Segments shorter than one unit wait until they grow longer.
				if (dist >= rayStepDist)
				{
					// RaycastAll gives no ordering, so hits are sorted nearest first. That way the
					// first damaging hit is the real one.
					RaycastHit[] hits = Physics.RaycastAll(prevRayEndPoint, rayStep.normalized, dist, GameData.s.settings.bulletLayerMask).OrderBy(h => h.distance).ToArray();

					foreach (RaycastHit h in hits)
					{
						// UNDERWATER CHECK
						if (h.collider.tag == "Water")
						{
							splash(); 
							return;

						}

						bool causeDamage = false;

						Quaternion q = Quaternion.FromToRotation(Vector3.up, h.normal);

						
						PlayerEntity hitPlayerEntity = h.transform.root.GetComponent<PlayerEntity>();
						hitPlayer = null;
						HitBox hitbox = null;
						if (hitPlayerEntity)
						{
							hitPlayer = hitPlayerEntity.player;
						}

						// Soldier players take damage only through a HitBox collider. Other
						// players take damage when active and not the local client.
						if (hitPlayer)
						{
							if (hitPlayer.soldier)
							{
								hitbox = h.collider.GetComponent<HitBox>();
								if (hitbox != null)
								{
									causeDamage = true;
								}
								else
								{
									causeDamage = false;
								}
							}
							else
							{
								if (hitPlayer.isActive && !hitPlayer.isClient)
								{
									causeDamage = true;
								}
								else
								{
									causeDamage = false;
								}
							}
							
						}

						Collider c = h.collider;

						bool shouldIgnore = false;

						// Colliders tagged with a "ForceField" prefix are faded later if they are
						// hit.
						if (c.tag.Length >= 10 && c.tag.Substring(0, 10) == "ForceField")
						{
							shouldIgnore = true;
						}
						
						// can't shoot yourself
						if (hitPlayer != null && hitPlayer == player)
						{
							causeDamage = false;
						}
						else if (impactHoles)
						{
							// A collider whose tag equals an impactObjects name counts as a hit. A
							// mark is spawned 0.02 units off the surface and parented to targets
							// that carry a rigidbody.
							for (int i = 0; i < impactObjects.Count; i++)
							{
								if (impactObjects[i] == null) continue;
								if (h.collider.tag == impactObjects[i].name)
								{
									causeDamage = true;

									GameObject go = Instantiate(impactObjects[i],
																h.point + (h.normal * 0.02f),
																q);
									if (h.transform.gameObject.GetComponentInChildren<Rigidbody>())
									{
										go.transform.parent = h.transform;
									}

									IHitable hitable = h.transform.GetComponent<IHitable>();
									if (hitable != null)
									{
										// An IHitable target handles its own reaction, so the
										// impact push is skipped.
										ignoreImpactForce = true;
										hitable.Hit();
									}
									break;
								}
							}
						}
						

						// DAMAGE - On Player or Building
						if (causeDamage)
						{						
							// The projectile snaps to the hit point, and hasHit stops all later
							// Update work.
							newPos = h.point; 
							hasHit = true;

							
							impactDir = tf.forward;
							hitPoint = h.point;
							hitRB = h.rigidbody;
							tf.position = newPos;


							// RigidBody 
							if (hitRB != null && c.tag == "Blood" && hitPlayer)
							{
								hitPlayer.curEntity.bulletForce((impactDir.Value * impactForce), h.point - hitRB.position, c);
							}

							if (!hitPlayer)
							{
								Building b = h.transform.GetComponentInParent<Building>();
								if (b)
								{
									b.addHealth(-1);
								}
							}


							if (c.tag == "Asteroid")
							{
								Asteroid ast = c.gameObject.GetComponent<Asteroid>();
								if (ast) ast.doHit(damage);
							}
							else if (c.tag == "ExplosiveMine")
							{
								ExplosiveMine mine = c.transform.root.GetComponent<ExplosiveMine>();
								if (mine.timeAlive > 2)
								{
									mine.explode();
								}
								else
								{
									// A mine younger than 2 seconds ends processing here with
									// hasHit set. The projectile then waits for its lifetime
									// removal, without impact or explode.
									return;
								}
							}
							else if (shouldIgnore)
							{
								c.gameObject.GetComponent<FadeShader>().setAlpha(0.5f);
							}

							removeFX();

							if (hitPlayer != null)
							{
								impact(showTeamColorBlastOnHit);
							}
							else // modeled objects: includes bot hitting soccar ball to show color
							{
								impact(true);
							}

							// Only bot or local-client shots resolve damage, and bot-on-bot hits
							// are excluded. Only soldier hits carry a hitbox, so for other players
							// this block can only show messages.
							if ((player.isBot || (g.client && player == g.client)))													// Bots or Client caused damage; always (to avoid accuracy differentials)
							{
								if (hitPlayer != null)
								{
									if (!player.isBot || !hitPlayer.isBot) // wall off damage occurring from bots; still do hit effects with impluese
									{
										if (hitPlayer.curEntity.isSpawnProtectable && hitPlayer.secsSinceKilled < g.spawnProtectionSecs) // Spawn Protection
										{
											g.inform("(Spawn Protected)");
										}
										else if (hitPlayer.teamName == player.teamName) // Teammate
										{
											print($"{hitPlayer.name} hitPlayer.isEnemy={hitPlayer.isEnemy}");
											if (hitPlayer.drivingCar != null && hitPlayer.drivingCar.isPickUp)
											{

											}
											else
											{
												if (hitPlayer.curEntity.showTeammateProtected)
												{
													g.inform("(TeamMate Protected)");
													g.informDmg(-999999, tf.position, Vector3.zero);
												}
											}
										}
										else if (hitbox)
										{
											hitbox.applyDamage(damage, this); // could be more damage due to upgrade settings view
										}
									}
								}
							}
						}
						// Hits that cause no damage are passed through, and the next hit along the
						// ray is checked.
						if (causeDamage)
						{
							break;
						}
					}

					// Moved only after a cast, so the next segment starts where this one ended.
					prevRayEndPoint = newPosRay;
				}

			}

		}
	}
}
