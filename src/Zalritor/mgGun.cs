/*
 * Aims and fires a gun for the local client, a bot or a vehicle, and hands each shot to the
 * selected WeaponLauncher. init must run first: it picks the transform to rotate (the turret's aim
 * dummy, rotateObj or this transform), finds the owning entity, player and rigidbody, and sets
 * isEnabled. Each frame, Update turns the client's mouse buttons into isFiring and panning,
 * recomputes shootDelay and calls shoot while isFiring. LateUpdate then runs updateAim, which
 * builds a ray from the camera or panned transform for the client, or decides by chance whether a
 * tracking bot fires and where, and slerps tf toward the result. shoot rate-limits and reports
 * over the network, while showFire replays a shot at a given aim point.
 */
using UnityEngine;
using viva;
using System.Linq;

namespace Zalritor
{
	public class mgGun : Photon.MonoBehaviour {
		internal Game g;
		GameObject clientGunsParent;
		public bool debugMode;
		/// <summary>
		/// Distance along the aim ray used as the aim point while the client drives a tank, in
		/// place of a raycast hit.
		/// </summary>
		public float tankAimForwardDist = 100;
		[Space(10)] public bool isShootController = true;
		internal bool mouseAimEnabled = true;
		public float speedRotClient = 45;
		public float speedRotOther = 2;
		public float panSensitivity = 20;
		/// <summary>
		/// Seconds added to shootDelay per point of turbo juice below 100, for non-bot players in a
		/// car.
		/// </summary>
		public float shootDelayTurboJuiceCoef;
		public GameObject rotateObj;
		public Axis rotateObjAxis;
		/// <summary>
		/// Set only when rotateObj is used without a turret; LateUpdate then also turns the root
		/// toward the aim and takes rotateObjAxis as the up vector.
		/// </summary>
		bool useRotateObj;
		public Transform firePoint;  
		float shootDelay;
		[HideInInspector] public Player player;
		[HideInInspector] public Rigidbody rb;
		/// <summary>
		/// Written by showFire only.
		/// </summary>
		[HideInInspector] public float timeOfLastShowFire;
				
		public WeaponLauncher[] weapons;

		/// <summary>
		/// Index into weapons; init sets it to 0, so weapons needs at least one entry before any
		/// shot.
		/// </summary>
		[HideInInspector] private int curWeaponNum;
		[HideInInspector] public PlayerEntity pentity;
		[HideInInspector] internal Transform tf;
		internal float xmove, ymove;
		[HideInInspector] public bool isFiring;
		[HideInInspector] public bool isPanning;
		protected float aimPosLimitDownY = -10;
		/// <summary>
		/// Point the client's tf turns toward; aimPos can differ from it when snapped to a raycast
		/// hit.
		/// </summary>
		Vector3 rotateTowardPos;
		[HideInInspector] public Vector2 mousePos = new Vector2(0, 0);		
		[HideInInspector] protected Ray ray = new Ray();
		[HideInInspector] public Vector3 aimPos = new Vector3(0, 0, 0);
		[HideInInspector] protected float damageUpgrade;
		[HideInInspector] public bool isEnabled;


		/// <summary>
		/// Scales how far ahead of the moving client a bot aims.
		/// </summary>
		public float enemyFireAheadCoef = 1;
		public bool isPanningEnabled = true;
		protected int layerMask;

		GunTurret turret;
		public void init()
		{
			g = Game.s;
			turret = GetComponent<GunTurret>();
			if (turret)
			{
				tf = turret.aimDummyTF;
			}
			else
			{
				if (rotateObj != null)
				{
					tf = rotateObj.transform;
					useRotateObj = true;
				}
				else
				{
					tf = transform;		
				}				
			}

			// Destroy on a component takes effect later in the frame, so the return keeps the rest
			// of init from running.
			if (!g.isPlayLevel)
			{				
				print("DESTROY!");
				Destroy(this);
				return;
			}

			// If the root has no PlayerEntity (a soldier), the player comes from mgSoldier and the
			// entity is that player's current one.
			pentity = tf.root.GetComponent<PlayerEntity>();
			
			if (pentity != null)
			{
				player = pentity.player;
				rb = pentity.rb;
			}
			else
			{
				player = tf.root.GetComponent<mgSoldier>().player;
				pentity = player.curEntity;
				rb = tf.root.GetComponent<Rigidbody>();
			}
			
			if (player.isClient)
			{
				// нужно оключить тут, чтобы после вылезания 
				Zalritor.CarCam.viewModeCockpit = false;
			}

			reset();

			setType(0);
			
			// Disabled guns skip Update, but LateUpdate checks only tf and still aims.
			if (g == null || g.client == null || pentity.isPickUp)
			{
				isEnabled = false;
			}
			else
			{
				isEnabled = true;
			}			
		}

		void setType(int newTypeNum)
		{
			curWeaponNum = newTypeNum;
		}
		
		public void reset()
		{
			isFiring = false;
			
			if (pentity != null)
			{
				if (pentity != null && player != null)
				{
					if (player.isClient)
					{
						setPanning(false);
					}
				}
			}
		}

		bool isGUIenabled()
		{
			return isEnabled && !Game.optionsMenuVisible && g.client.cFreezeMode == 0 && mouseAimEnabled;
		}
		
		void Update()
		{
			if (!isEnabled) {
				return;
			}
			
			if (player.isClient)
			{
				if (Game.optionsMenuVisible)
				{
					return;
				}
				
				if (g.client.cFreezeMode > 0)
				{
					return;
				}
			}
			else
			{
				if (!player.isBot) {
					return;
				}				
			}
			
			// Upgrades shorten the delay, floored at 0.1 s; e.g. base 0.5, upgrade 10, influence 2
			// gives 0.5 - 10*2*0.012 = 0.26 s.
			shootDelay = Mathf.Clamp(pentity.baseShootDelay - pentity.gunRechargeUpgrade * GameData.s.settings.rechargeGunUpgradeInfluence * 0.012f, 0.1f, Mathf.Infinity);				
			if (!player.isBot && player.isInCar) {
				// E.g. turbo juice 40 and coef 0.01 add (100 - 40) * 0.01 = 0.6 s.
				shootDelay += (100 - player.drivingCar.turboJuice) * shootDelayTurboJuiceCoef;
			}		
			
			if (player.isActive) {
				if (player.isBot || player.isClient)  {			
					// Update runs before LateUpdate, so this aims at the aimPos left by the
					// previous frame's updateAim.
					if (isFiring && isShootController) {
						shoot((aimPos - firePoint.position).normalized);																																
					}
				}
			}
		
			// For the client isFiring simply follows the left button each frame; for bots
			// updateAim sets it.
			if (player.isClient && mouseAimEnabled)
			{
				isFiring = false;				
				if (Input.GetMouseButton(0))
				{
					isFiring = true;					
				}
				
				if (isPanningEnabled)
				{
					// C toggles the cockpit view only in a jet with a cockpit and chat not
					// focused; otherwise holding the right button pans.
					if (!mgChat.s.isFocused && g.client.drivingCar.carType == Zalritor.CarType.Jet && g.client.drivingCar.jetParams.cockpitEnabled && Input.GetKeyDown(KeyCode.C))
					{
						setPanning(!isPanning);
					}
					else
					if (Input.GetMouseButtonDown(1))
					{
						setPanning(true);			
					}
					else
					if (Input.GetMouseButtonUp(1))
					{
						setPanning(false);
					}
				}
			}							
		}

		/// <summary>
		/// In a jet with a cockpit, panning means cockpit view: near clip set to 2, cockpit object
		/// shown, and the clip restored from g.cam on leaving. Other cars lock the cursor while
		/// panning and clear mousePos. viewModeAimed follows only when cockpit view is off.
		/// </summary>
		public void setPanning(bool _bool)
		{			
			if (g.client.isInCar)
			{
				if (g.client.drivingCar.carType == Zalritor.CarType.Jet)
				{
					if (g.client.drivingCar.jetParams.cockpitEnabled)
					{
						Zalritor.CarCam.viewModeCockpit = _bool;
						if (_bool)
						{
							Camera.main.nearClipPlane = 2;
						}
						else
						{
							Camera.main.nearClipPlane = g.cam.nearClip;
						}
						g.client.drivingCar.cockpit.gameObject.SetActive(_bool);	
					}
				}
				else
				{
					Game.setCursor(false);
					Cursor.lockState = _bool == false ? CursorLockMode.None : CursorLockMode.Locked;
					mousePos = Vector2.zero;
				}
			}

			if (!Zalritor.CarCam.viewModeCockpit)
			{
				Zalritor.CarCam.viewModeAimed = _bool;
			}
			
			isPanning = _bool;			
		}

		public ArmControllerScript curArmControllerScript { get; set; }

		void updateAim()
		{
			
			if (player.isClient)
			{
				if (Game.optionsMenuVisible)
				{
					return;
				}
				
				if (g.client.cFreezeMode > 0)
				{
					return;
				}
				
				if (Zalritor.CarCam.viewModeCockpit)
				{
					g.cam.updateCockpitPos();
				}
			}
			
			// Cleared each call; only the panning branch below fills it, and LateUpdate recomputes
			// it after.
			targetRotation = Quaternion.identity;	
			
			// Runs only with a local client and a tracking bot; isFiring is cleared so the bot
			// fires only when a check below sets it.
			if (g.hasClient && player.isBot && pentity.isTrackingPlayer)
			{
				isFiring = false;
				
				if (player.botIsFinished) {
					return;
				}

				if (g.client.curEntity.isSpawnProtectable && g.client.secsSinceKilled < g.spawnProtectionSecs) {
					return;
				}

				if (g.client.tf == null) {
					return;
				}
				
				float dist = Vector3.Distance(tf.position, g.client.tf.position);
				
				if (g.client.curEntity.isAlive)
				{
					if (pentity != null && pentity.isVehicle && pentity.player.drivingCar.isRaceBot)
					{
						// Negative when the bot has a higher path index than the client; the bot
						// is then slowed each frame, e.g. -100 gives 0.97, and -200 gives 0.94,
						// raised to 0.95.
						int pathNumDif = g.client.drivingCar.curPathNum - pentity.curPathNum;
						int pathNumDifAbs = Mathf.Abs(pathNumDif);
						
						float pathShootDistLimit = 10;
						float pathShootDistLimitMin = 0.5f;

						if (pathNumDif < 0)
						{
							float velCoef = 1 + pathNumDif * 0.0003f;
							if (velCoef < 0.95f){
								velCoef =    0.95f;
							}						
							pentity.rb.velocity *= velCoef;
						}

						
						// Fires only for a path gap of 1 to 9 and a random roll in 0..dist*health
						// below 90; e.g. dist 30 and health 10 give about a 30% chance.
						if (Mathf.Abs(pathNumDif) < 10)
						if (pathNumDifAbs > pathShootDistLimitMin && pathNumDifAbs < pathShootDistLimit)
						if (UnityEngine.Random.Range(0, dist * pentity.health) < 90) {
							isFiring = true;	
						}
					}
					else
					if (Game.cframe % pentity.botBrain.shootPlayerFreq == 0)
					{
						
						// Other bots test only on frames that are multiples of shootPlayerFreq;
						// each anger point widens range by 20% (fireDist 50, anger 2 gives 70),
						// and the chance per test is (anger + minAnger) * 0.1, e.g. 30% for 2 + 1.
						float dist2fire = pentity.botBrain.fireDist * (1 + pentity.botBrain.anger * 0.2f);
						
						if (dist <= dist2fire)
						if (pentity.isTrackingPlayer)
						if (UnityEngine.Random.value < (pentity.botBrain.anger + pentity.botBrain.minAnger)* 0.1f)
						{
							Vector3 aimToPos = g.client.tf.position;
							
							// The client must lie within shootingRangeAngle of the entity's
							// forward direction.
							float angleFB = Vector3.Angle(pentity.tf.forward, (aimToPos - tf.position).normalized);
							
							if (Mathf.Abs(angleFB) < pentity.shootingRangeAngle)
							if (!pentity.botBrain.onlyShootInViewOfClient ||
								(pentity.botBrain.onlyShootInViewOfClient	&& g.client.tf.InverseTransformPoint(pentity.tf.position).z > 0))
							{								
								// проверка что нет препятствий
								bool hasObstacle = false;
								// Starts 0.8 behind firePoint and aims 1 unit above the client;
								// any hit that is neither under the client's entity nor the bot's
								// own transform blocks the shot.
								Ray checkRay = new Ray(firePoint.position - tf.forward*0.8f, (g.client.tf.position + Vector3.up - firePoint.position).normalized);
								RaycastHit[] hits = Physics.RaycastAll(checkRay, dist, GameData.s.settings.bulletLayerMask);
								
								foreach (RaycastHit hit in hits)
								{
									if (hit.collider)
									{
										if (hit.collider.transform.root != g.client.curEntity.tf && hit.collider.transform != pentity.tf)
										{
											hasObstacle = true;
											break;
										}
									}
								}
								
								if (!hasObstacle)
								{
									isFiring = true;
								}									
							}
						}
					}
				}
				
				if (isFiring)
				{
					Player clientPlayer = g.client;
					Vector3 vel = clientPlayer.curEntity.rb.velocity;
					float aheadCoef = enemyFireAheadCoef;
					// Below speed 2 there is no lead; at dist 100, speed 20 and coef 1, the offset
					// is (20*100 + 100) * 0.001 = 2.1 units ahead.
					if (clientPlayer.curEntity.curVelocityMag < 2)
					{
						aheadCoef = 0;
					}
					aimPos = clientPlayer.tf.position + (vel*dist*aheadCoef + clientPlayer.tf.forward*dist*aheadCoef) * 0.001f;
					
					// Height is fixed 1 above the client, then a random spread of badAim * dist *
					// 0.001 is added.
					aimPos.y = clientPlayer.tf.position.y + 1;
					
					aimPos += Game.getRndVector(pentity.botBrain.badAim * dist * 0.001f);
				}
				else
				{
					// Not firing: aim 100 units straight ahead of the player.
					ray = new Ray(firePoint.position, player.tf.forward);					
					aimPos = ray.GetPoint(100);
				}
			}
			else {
				// запоминание позиции перед поворотом камерой
				ray = new Ray(tf.position, tf.forward);									
				
				if (mouseAimEnabled)
				{					
					// Mouse deltas rotate tf only long enough to build the ray, then startRot is
					// put back, leaving the real turn to LateUpdate's slerp. With a turret, yaw
					// comes from this frame's delta alone instead of being added to the current
					// yaw.
					if (isPanning && pentity.isVehicle && (pentity as mgCar).carType != CarType.Jet) {
						Quaternion startRot = tf.localRotation;
						mousePos = new Vector2(-Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y"));

						if (turret) {
						targetRotation = 
							Quaternion.Euler(
								tf.localRotation.eulerAngles.x + mousePos.y * panSensitivity,
								-mousePos.x * panSensitivity, 0);
						} else {
						targetRotation = 
							Quaternion.Euler(
								tf.localRotation.eulerAngles.x + mousePos.y * panSensitivity,
								tf.localRotation.eulerAngles.y - mousePos.x * panSensitivity, 0);
						}								

						tf.localRotation = targetRotation;								
						ray = new Ray(tf.position, tf.forward);
						tf.localRotation = startRot;
					}
					else
					if (player.isInCar)
					{						
						// In a car the ray goes through the cursor; on foot it follows the
						// camera's center.
						ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					}
					else
					{
						ray.origin = Camera.main.transform.position;
						ray.direction = Camera.main.transform.forward;
					}
				}
			}

			if (player.isClient)
			{
				if (player.isInCar && player.drivingCar.isTank)
				{
					// Tanks use a fixed distance with no raycast.
					rotateTowardPos = aimPos = ray.GetPoint(tankAimForwardDist);
					
				}
				else
				{
					rotateTowardPos = ray.GetPoint(1000);
					aimPos = rotateTowardPos;
					
					if (player.isClient) {
						// Hits run near to far and each valid one updates aimPos; the loop stops
						// at the first valid hit in front of the entity (local z >= 0), so with
						// none in front aimPos ends on the farthest valid hit.
						foreach (RaycastHit hit in Physics.RaycastAll(ray, Mathf.Infinity, GameData.s.settings.bulletLayerMask).OrderBy(h=>h.distance).ToArray())
						{
							if (hit.collider)
							{
								if (hit.collider.transform.root != g.client.curEntity.tf && hit.collider.transform != pentity.tf)
								{
									aimPos = hit.point;
									
									if (pentity.tf.InverseTransformPoint(hit.point).z >= 0) {
										break;
									}
								}  
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the world direction of the chosen local axis, and world up for any other value.
		/// </summary>
		Vector3 getLocalRotAxis(Transform localTF, Axis axis)
		{
			Vector3 rotAxis = Vector3.up;
			switch (axis) {
				case Axis.Forward: rotAxis = localTF.forward; break;
				case Axis.Right: rotAxis = localTF.right; break;
				case Axis.Up: rotAxis = localTF.up; break;
			}
			return rotAxis;
		}

		Quaternion targetRotation;		
		
		void LateUpdate()
		{
			if (!tf) {
				return;
			}
			
			if (player.isActive) {
				if (player.isBot || player.isClient)  {		
					updateAim();
				}
			}
			
			// Bots aim at aimPos turning with speedRotOther; the client turns toward
			// rotateTowardPos with speedRotClient. The slerp fraction is speedRot * deltaTime,
			// e.g. 45 * 0.016 = 0.72 of the remaining angle per frame.
			Vector3 aimPosLocal = aimPos;
			float speedRot = speedRotOther;

			if (player.isClient) {
				aimPosLocal = rotateTowardPos;	
				speedRot = speedRotClient;
			}

				/* Куда надо выруливать */
				Quaternion oldRootRot = tf.root.rotation;

				// Roll is copied from the root so the gun does not roll on its own.
				if (!useRotateObj) {
					targetRotation = Quaternion.LookRotation(aimPosLocal - tf.position, tf.root.up);			
					targetRotation.eulerAngles = new Vector3(targetRotation.eulerAngles.x, targetRotation.eulerAngles.y, tf.root.rotation.eulerAngles.z);				
				} else {
					// The root is yawed toward the aim (pitch and roll zeroed) only for this
					// calculation; oldRootRot is restored at the end.
					tf.root.LookAt(aimPosLocal); 
					tf.root.localEulerAngles = new Vector3(0, tf.root.localEulerAngles.y, 0);

					targetRotation = Quaternion.LookRotation(aimPosLocal - tf.position, getLocalRotAxis(tf, rotateObjAxis));	
				}

				/* Плавный поворот туда */
				tf.rotation = Quaternion.Slerp(tf.rotation, targetRotation, 
					speedRot * Time.deltaTime);

				// Clears local roll left by the slerp.
				tf.localEulerAngles = new Vector3(tf.localEulerAngles.x, tf.localEulerAngles.y, 0);
				
				tf.root.rotation = oldRootRot;
		}
		
		/// <summary>
		/// Only a shoot controller is rate-limited, but timeOfLastShot is updated on every call. In
		/// multiplayer the client reports the aim and direction through netPlayer before the weapon
		/// fires.
		/// </summary>
		public void shoot(Vector3 dir)
		{
			
			if (isShootController) {
				if (Time.time - timeOfLastShot < shootDelay) {
					return;
				}
			}

			timeOfLastShot = Time.time;

			if (!Game.isSinglePlayer && player.isClient) {
				g.client.netPlayer.showFireAim(aimPos, dir);
				g.client.timeOfLastActivity = Time.time;
			}
			
			weapons[curWeaponNum].shoot(this, dir);

			if (turret)
			{
				turret.recoilTurret();
			}
		}

		public float timeOfLastShot;

		
		/// <summary>
		/// Replays a shot at the given aim point with no delay check and without touching
		/// timeOfLastShot; dir may be null.
		/// </summary>
		public void showFire(Vector3 _aimPos, Vector3? dir)
		{
			if (curArmControllerScript) {
				curArmControllerScript.showFire();
			}

			aimPos = _aimPos;
			

			weapons[curWeaponNum].shoot(this, dir);
			timeOfLastShowFire = Time.time;
			if (turret)
			{
				turret.recoilTurret();
			}
		}
	}		
}
