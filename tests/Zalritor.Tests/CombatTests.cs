/*
 * Checks combat end to end by stepping the game loop: mouse aiming and firing, bots holding fire
 * during spawn protection, the reload delay, camera view modes, damage rules, area blasts,
 * teammate protection, water splashes, per-shot costs and effects, and hits on buildings,
 * asteroids, mines and soldier hitboxes. Each test builds a map with map(n), advances time with
 * Loop.Frame, Loop.Run or Loop.RunUntil, and then reads health, HUD text, GUI.drawn labels or
 * spawned clones. Projectiles that must be placed exactly are cloned from the bullet prefab by
 * shot() and fired for a chosen player, so damage is credited to that player and team rules apply.
 */
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

namespace Zalritor.Tests
{
	public class CombatTests : World
	{
		/// <summary>
		/// Reads the centre info text of the game canvas, where notices such as "(Spawn Protected)"
		/// are expected.
		/// </summary>
		static string info => CanvasGame.s.tInfoCenter.text;

		/// <summary>The bullet prefab the cars' guns fire.</summary>
		static mgProjectile bullet => GameData.s.settings.carPrefabs[0].GetComponentInChildren<WeaponLauncher>(true).projectilePrefab.GetComponent<mgProjectile>();

		/// <summary>
		/// Clones the bullet at the given pose and calls fire with the shooter and the clone's own
		/// GameObject, without any gun; callers then use the returned projectile to call
		/// causeDamage or explode, check alive or change its settings.
		/// </summary>
		static mgProjectile shot(Player from, Vector3 position, Quaternion rotation)
		{
			var p = Object.Instantiate(bullet.gameObject, position, rotation).GetComponent<mgProjectile>();
			p.fire(from, p.gameObject);
			return p;
		}

		[Fact]
		public void The_client_aims_with_the_mouse_and_its_shots_hurt_the_bot()
		{
			var bm = map(1);
			Loop.Frame();
			var bot = bm.spawnBot(1, "blue");
			Input.SetMouseButton(0, true);
			// Each loop step first moves the mouse onto the bot's current screen position, so the
			// held left button keeps aiming at it; the run succeeds once its health drops below
			// 100, within 8 seconds.
			Assert.True(Loop.RunUntil(() => { Input.mousePosition = Camera.main.WorldToScreenPoint(bot.tf.position); return bot.curEntity.health < 100; }, 8));
			// A full magazine reads "10", so a parsed count below 10 shows rounds were spent.
			Assert.True(int.Parse(CanvasGame.s.ammoTxt.text) < 10);
			// With isTank set, the mouse goes over a point 50 units to the client's left, and
			// after half a second the gun's forward must lie within 5 degrees of the line to
			// aimPos.
			client.drivingCar.isTank = true;
			var gun = client.GetComponentInChildren<mgGun>();
			Input.mousePosition = Camera.main.WorldToScreenPoint(client.tf.position - client.tf.right * 50);
			Loop.Run(0.5f);
			Assert.True(Vector3.Angle(gun.transform.forward, gun.aimPos - gun.transform.position) < 5);
		}

		[Fact]
		public void A_bot_in_range_fires_at_the_client_once_its_spawn_protection_is_over()
		{
			map(1);
			// secsSinceKilled is reset to 0 on every step, keeping the client spawn protected for
			// all 6 seconds; "if (client)" covers steps before the client exists, and the
			// predicate ends the run as soon as any projectile appears.
			Loop.RunUntil(() => { if (client) client.secsSinceKilled = 0; return Object.FindObjectOfType(typeof(mgProjectile)); }, 6);
			// No projectile may exist after that run, so the bot never fired at the protected
			// client.
			Assert.Null(Object.FindObjectOfType(typeof(mgProjectile)));
			// Once the resets stop, protection lapses and the bot must hurt the client within 8
			// seconds.
			Assert.True(Loop.RunUntil(() => client.curEntity.health < 100, 8));
		}

		[Fact]
		public void The_client_gun_reloads_two_seconds_after_running_dry()
		{
			map(0);
			Loop.Frame();
			Input.SetMouseButton(0, true);
			// Holding fire empties the magazine within 4 seconds.
			Assert.True(Loop.RunUntil(() => CanvasGame.s.ammoTxt.text == "0", 4));
			Loop.Run(0.3f);
			Input.SetMouseButton(0, false);
			Loop.Run(1.6f);
			// Counting from the frame the text first read "0", 0.3 + 1.6 = 1.9 s have passed and
			// it is still empty; at 2.3 s it reads "10", so the refill lands between the two.
			Assert.Equal("0", CanvasGame.s.ammoTxt.text);
			Loop.Run(0.4f);
			Assert.Equal("10", CanvasGame.s.ammoTxt.text);
		}

		[Fact]
		public void The_right_button_pans_into_the_aimed_view_and_C_toggles_a_jets_cockpit()
		{
			map(0);
			Loop.Frame();
			// Holding the right button for one frame turns on the aimed view and locks the cursor;
			// releasing it turns the view off.
			Input.SetMouseButton(1, true);
			Loop.Frame();
			Assert.True(CarCam.viewModeAimed && Cursor.lockState == CursorLockMode.Locked);
			Input.SetMouseButton(1, false);
			Loop.Frame();
			Assert.False(CarCam.viewModeAimed);
			// Makes the client's car a jet with its cockpit enabled and a "Cockpit" child 2 units
			// above the car.
			var car = client.drivingCar;
			car.carType = CarType.Jet;
			car.jetParams.cockpitEnabled = true;
			car.cockpit = Scenes.child(car.gameObject, "Cockpit").transform;
			car.cockpit.localPosition = Vector3.up * 2;
			Input.SetKey(KeyCode.C, true);
			Loop.Frame();
			Assert.True(CarCam.viewModeCockpit && car.cockpit.gameObject.activeSelf);
			// In the cockpit view the near clip plane is 2 and the camera sits on the cockpit;
			// leaving it restores 0.3.
			Assert.Equal(2, Camera.main.nearClipPlane);
			near(car.cockpit.position, Camera.main.transform.position);
			// C is released for a frame so the next press is a fresh key press, which toggles the
			// cockpit off.
			Input.SetKey(KeyCode.C, false);
			Loop.Frame();
			Input.SetKey(KeyCode.C, true);
			Loop.Frame();
			Assert.False(CarCam.viewModeCockpit || car.cockpit.gameObject.activeSelf);
			Assert.Equal(0.3f, Camera.main.nearClipPlane);
		}

		[Fact]
		public void Damage_is_at_least_a_point_spares_the_spawn_protected_shows_its_number_and_wrecks_empty_pickups()
		{
			var bm = map(0);
			Loop.Frame();
			var bot = bm.spawnBot(1, "blue");
			// The shot only serves as the caller of causeDamage; its flight is not used.
			var s = shot(bot, Vector3.zero, Quaternion.identity);
			// The client has just spawned, so this 50-point hit is refused, health stays 100 and
			// the protection notice shows.
			s.causeDamage(bot.curEntity, client.curEntity, -50, Vector3.zero);
			Assert.Equal(100, client.curEntity.health);
			Assert.Equal("(Spawn Protected)", info);
			client.secsSinceKilled = 5;
			// With protection over, a 0.3-point hit still costs a whole point, 100 to 99.
			s.causeDamage(bot.curEntity, client.curEntity, -0.3f, Vector3.zero);
			Assert.Equal(99, client.curEntity.health);
			// After the client's 4-point hit on the bot, the next frame must draw a label reading
			// "40".
			s.causeDamage(client.curEntity, bot.curEntity, -4, Vector3.zero);
			Loop.Frame();
			Assert.Contains(GUI.drawn, d => d.text == "40");
			// A car clone with its own Player, marked as a pickup that cannot be spawn protected;
			// with a CarManager in the scene, a 150-point hit must remove it within a frame.
			var pickup = Object.Instantiate(GameData.s.settings.carPrefabs[0]).AddComponent<Player>();
			pickup.init(false, 9, 9, 1, false);
			pickup.curEntity.isPickUp = true;
			pickup.curEntity.isSpawnProtectable = false;
			add<CarManager>();
			s.causeDamage(bot.curEntity, pickup.curEntity, -150, Vector3.zero);
			Loop.Frame();
			Assert.False(pickup);
		}

		[Fact]
		public void A_blast_hurts_enemies_in_cars_or_on_foot_more_the_closer_they_are_and_records_a_cars_hit()
		{
			var bm = map(0);
			Loop.Frame();
			// Builds a soldier prefab with physics, PlayerEntity, BotBrain and mgSoldier plus a
			// NametagPos child, and stores it in car slot 2, which spawnBot(3, …) is expected to
			// use.
			var soldierPrefab = Scenes.prefab("Soldier", typeof(Rigidbody), typeof(BoxCollider), typeof(PlayerEntity), typeof(BotBrain), typeof(mgSoldier));
			Scenes.child(soldierPrefab, "NametagPos");
			GameData.s.settings.carPrefabs[2] = soldierPrefab;
			var soldier = bm.spawnBot(3, "blue");
			var bot = bm.spawnBot(1, "blue");
			// The blast below is 5 units right of the bot, and so 4 units from the soldier
			// standing 9 units right of it.
			soldier.tf.position = bot.tf.position + Vector3.right * 9;
			shot(client, bot.tf.position + Vector3.right * 5, Quaternion.identity).explode();
			// Damage grows as distance shrinks: the bot at 5 units loses 16 points and the soldier
			// at 4 units loses 20.
			Assert.Equal(84, bot.curEntity.health, 3);
			Assert.Equal(80, soldier.curEntity.health, 3);
			// The bot's car records the hit with the shot's forward, +Z for an identity rotation,
			// times 200.
			Assert.Equal(new Vector3(0, 0, 1) * 200, bot.drivingCar.recentHitInfo.velocity);
			// A blast 10 units from the bot leaves it at 84.
			shot(client, bot.tf.position + Vector3.right * 10, Quaternion.identity).explode();
			Assert.Equal(84, bot.curEntity.health, 3);
		}

		[Fact]
		public void A_shot_that_meets_a_teammate_stops_there_and_does_no_harm()
		{
			var bm = map(0);
			Loop.Frame();
			var mate = bm.spawnBot(1, "red");
			// The red bot stands 30 units ahead with secsSinceKilled 10, so spawn protection
			// cannot be what spares it.
			mate.tf.position = client.tf.position + Vector3.forward * 30;
			mate.secsSinceKilled = 10;
			// Fired 3 units ahead of the client with identity rotation, the shot travels along +Z
			// toward the teammate.
			var s = shot(client, client.tf.position + Vector3.forward * 3, Quaternion.identity);
			Loop.Run(0.3f);
			Assert.Equal("(TeamMate Protected)", info);
			Assert.Equal(100, mate.curEntity.health);
			// The shot dies at the teammate instead of flying on, and a "Protected" label is
			// drawn.
			Assert.False(s.alive);
			Assert.Contains(GUI.drawn, d => d.text == "Protected");
		}

		[Fact]
		public void A_shot_into_water_splashes()
		{
			map(0);
			Loop.Frame();
			Game.s.worldHasWater = true;
			// Clearing the team effects on the prefab itself affects every later clone; the shot
			// starts 1 unit up and Euler(90, 0, 0) points it straight down.
			bullet.blueFX = bullet.redFX = null;
			var s = shot(client, Vector3.up, Quaternion.Euler(90, 0, 0));
			s.fx_splash = Scenes.prefab("Splash");
			Loop.Frame();
			Assert.False(s.alive);
			Assert.True(GameObject.Find("Splash(Clone)").transform.position.y < -0.5f);
		}

		[Fact]
		public void Each_shot_costs_turbo_recoils_the_car_flashes_the_team_muzzle_ejects_a_shell_and_waits_out_the_recharge()
		{
			map(0);
			Loop.Run(0.3f);
			var gun = client.GetComponentInChildren<mgGun>();
			var w = gun.weapons[0];
			// Muzzle prefabs are listed blue then red; the client is expected to flash the red
			// one, parented to the fire point.
			w.MuzzleColors = new[] { Scenes.prefab("BlueMuzzle"), Scenes.prefab("RedMuzzle") };
			w.shellObj = Scenes.prefab("Shell", typeof(Rigidbody));
			w.gunSounds = new[] { new AudioClip() };
			w.recoilForceMag = 1000;
			// Recharge upgrade 10 puts the wait between shots between 0.06 and 0.12 s: a second
			// shot at 0.06 s is refused and costs no turbo, a third at 0.12 s fires and takes
			// turbo from 99 to 98.
			client.curEntity.gunRechargeUpgrade = 10;
			Loop.Frame();
			// fire() sets aimPos 50 units ahead of the fire point and shoots along the client's
			// forward, so every call aims the same way.
			void fire() { gun.aimPos = gun.firePoint.position + client.tf.forward * 50; gun.shoot(client.tf.forward); }
			fire();
			Assert.Equal(99, client.drivingCar.turboJuice);
			near(-client.tf.forward, client.curEntity.rb.velocity);
			Assert.Same(gun.firePoint, GameObject.Find("RedMuzzle(Clone)").transform.parent);
			Assert.True(GameObject.Find("Shell(Clone)"));
			Assert.Single(w.GetComponent<AudioSource>().played);
			Loop.Run(0.06f);
			fire();
			Assert.Equal(99, client.drivingCar.turboJuice);
			Loop.Run(0.06f);
			fire();
			Assert.Equal(98, client.drivingCar.turboJuice);
		}

		[Fact]
		public void Shots_chip_buildings_break_asteroids_set_off_armed_mines_and_leave_impact_holes()
		{
			var bm = map(0);
			Loop.Frame();
			// target() makes an object named and tagged after a material, with a collider at (x,
			// 0, -70), and fires a shot at it from 27 units back along +Z; the impact prefabs
			// carry the same three names as the tags.
			GameObject target(string tag, float x, System.Type type)
			{
				var g = new GameObject(tag, type) { tag = tag };
				g.AddComponent<BoxCollider>();
				g.transform.position = new Vector3(x, 0, -70);
				var s = shot(client, new Vector3(x, 0, -97), Quaternion.identity);
				s.impactObjects = new[] { "Concrete", "Asteroid", "Metal" }.Select(n => Scenes.prefab(n)).ToList();
				return g;
			}
			var building = target("Concrete", 0, typeof(Building)).GetComponent<Building>();
			var asteroid = target("Asteroid", 10, typeof(Asteroid)).GetComponent<Asteroid>();
			var mine = target("Metal", -10, typeof(ExplosiveMine)).GetComponent<ExplosiveMine>();
			// timeAlive 3 arms the mine, so the hit sets it off.
			mine.timeAlive = 3;
			Loop.Run(0.3f);
			// One hit leaves the building at 9 and the asteroid at 16 and removes the mine; the
			// concrete hole sits at z -70.52, on the shooter's side of the target centre at -70.
			Assert.Equal((9f, 16f), (building.health, asteroid.health));
			Assert.False(mine);
			Assert.Equal(-70.52f, GameObject.Find("Concrete(Clone)").transform.position.z, 3);
		}

		[Fact]
		public void A_shot_hurts_a_soldier_only_through_a_hitbox()
		{
			var bm = map(0);
			Loop.Frame();
			var soldier = bm.spawnBot(1, "blue");
			soldier.soldier = soldier.gameObject.AddComponent<mgSoldier>();
			soldier.curEntity.botBrain.keepDist = 1000;
			soldier.secsSinceKilled = 10;
			var head = Scenes.add<HitBox>(soldier.gameObject, "Head");
			head.gameObject.AddComponent<BoxCollider>();
			head.dmgCoef = 2;
			foreach (float x in new[] { 1.2f, 0 })
			{
				var s = shot(client, new Vector3(x, 0, 60), Quaternion.identity);
				// Zero explodeDistThresh and areaDmgDist remove area damage, so of the two shots
				// at x 1.2 and 0 only contact with a collider counts; the head HitBox has dmgCoef
				// 2, and the total must be 8, 100 to 92.
				s.explodeDistThresh = s.areaDmgDist = 0;
			}
			Loop.Run(0.5f);
			Assert.Equal(92, soldier.curEntity.health);
		}
	}
}
