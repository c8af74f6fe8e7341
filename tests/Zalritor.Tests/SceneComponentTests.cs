/*
 * Drives single scene components through a stepped game loop and checks what each leaves on
 * transforms, renderers, physics bodies, audio, the cursor, the screen and the shared log. Tests
 * build objects, advance time with Loop.Frame or Loop.Run, then assert on the result. Several
 * objects are kept inactive while they are set up, so the component's start-up code already sees
 * the final position or prefab when they are switched on. Static results, such as
 * EnemyFinder.closestEnemy, Screen, Cursor, Application.dataPath and StreamData.s, are read
 * directly.
 */
using System.IO;
using Crazy;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Zalritor.Tests
{
	public class SceneComponentTests : World
	{
		[Fact]
		public void BoneAnim_swings_only_while_the_root_moves_and_resets_when_disabled()
		{
			var root = new GameObject("root");
			var bone = add<BoneAnim>("bone");
			bone.transform.SetParent(root.transform);
			bone.magnitude = 10;
			// Standing still for 0.2 s must leave the bone at zero rotation, so the swing depends
			// on the root moving and not on time alone.
			Loop.Run(0.2f);
			near(Vector3.zero, bone.transform.eulerAngles);
			// Twenty-five frames of one unit each to the right give the root steady motion, and
			// the yaw must then pass one degree.
			for (int i = 0; i < 25; i++) { root.transform.position += Vector3.right; Loop.Frame(); }
			Assert.True(bone.transform.eulerAngles.y > 1);
			// Disabling the component alone, with no extra frame, must put the rotation back to
			// zero.
			bone.enabled = false;
			near(Vector3.zero, bone.transform.eulerAngles);
		}

		[Fact]
		public void CamFollow_keeps_dist_behind_the_travel_direction_and_height_above()
		{
			var target = add<Rigidbody>("target");
			target.useGravity = false;
			target.velocity = new Vector3(0, 0, 10);
			var cam = add<CamFollow>("cam");
			cam.target = target.transform;
			cam.targetRB = target;
			// The target sits at the origin and moves along +z, so dist 4 behind and height 4
			// above give (0, 4, -4), and the camera must face the travel direction.
			Loop.Frame();
			near(new Vector3(0, 4, -4), cam.transform.position);
			Assert.True(cam.transform.forward.z > 0);
		}

		[Fact]
		public void CamFollowMe_moves_the_main_camera_at_a_rate_by_speed_and_stops_at_rest()
		{
			var cam = mainCamera(new Vector3(0, 10, 0));
			var target = add<Rigidbody>("target");
			target.useGravity = false;
			target.velocity = new Vector3(0, 0, 25);
			var follow = add<CamFollowMe>();
			follow.target = target.transform;
			follow.targetRB = target;
			// The camera starts 10 up and reaches (0, 7, -2) after one frame at speed 25; a second
			// frame with the body at rest must leave it there.
			Loop.Frame();
			near(new Vector3(0, 7, -2), cam.transform.position);
			target.velocity = Vector3.zero;
			Loop.Frame();
			near(new Vector3(0, 7, -2), cam.transform.position);
		}

		[Fact]
		public void ChanceDisable_starts_off_then_either_switches_off_again_or_plays_after_a_delay()
		{
			var player = new GameObject("plays");
			var clip = new AudioClip();
			player.AddComponent<AudioSource>().clip = clip;
			// Adding the component to an active object must switch it off at once, so chance and
			// delay are set before it is switched back on.
			var playing = player.AddComponent<ChanceDisable>();
			Assert.False(player.activeSelf);
			playing.disableChance = 0;
			playing.delaySecsRange = 0.5f;
			player.SetActive(true);
			// A zero chance keeps it on, and 0.6 s outlasts the 0.5 s delay range, so the clip
			// must have played exactly once.
			Loop.Run(0.6f);
			Assert.True(player.activeSelf);
			Assert.Equal(new[] { clip }, player.GetComponent<AudioSource>().played);

			var quiet = add<AudioSource>("quiet").gameObject.AddComponent<ChanceDisable>();
			// A chance of 1 must switch the object off again inside SetActive, without any frame
			// passing.
			quiet.disableChance = 1;
			quiet.gameObject.SetActive(true);
			Assert.False(quiet.gameObject.activeSelf);
		}

		[Fact]
		public void DeadTime_destroys_its_object_after_its_life_time()
		{
			var dead = add<DeadTime>();
			dead.LifeTime = 1;
			// 0.9 s is under the one-second life and 1.1 s is over it; the destroyed object then
			// tests false through Unity's object-to-bool conversion.
			Loop.Run(0.9f);
			Assert.True(dead.gameObject);
			Loop.Run(0.2f);
			Assert.False(dead.gameObject);
		}

		[Fact]
		public void EnableOnStart_turns_on_its_behaviours_and_renderers()
		{
			var rotate = add<RotateObject>();
			var renderer = add<MeshRenderer>();
			// Both start disabled, so one frame must switch the listed behaviour and renderer back
			// on.
			rotate.enabled = renderer.enabled = false;
			var e = add<EnableOnStart>();
			e.components = new MonoBehaviour[] { rotate };
			e.renderers = new Renderer[] { renderer };
			Loop.Frame();
			Assert.True(rotate.enabled && renderer.enabled);
		}

		[Fact]
		public void EnemyFinder_tracks_the_enemy_closest_to_the_camera()
		{
			var cam = mainCamera();
			var far = new GameObject("far") { tag = "Enemy" };
			var close = new GameObject("close") { tag = "Enemy" };
			far.transform.position = Vector3.forward * 10;
			close.transform.position = Vector3.forward * 5;
			add<EnemyFinder>();
			// With the camera at the origin, the enemy 5 away wins over the one 10 away.
			Loop.Frame();
			Assert.Same(close, EnemyFinder.closestEnemy);
			// Moving the camera to z 12 leaves far 2 away and close 7 away; the finder runs 0.3 s
			// before the check, and the change must also be logged.
			cam.transform.position = Vector3.forward * 12;
			Loop.Run(0.3f);
			Assert.Same(far, EnemyFinder.closestEnemy);
			Assert.Contains("NEW Closest Enemy = far (UnityEngine.GameObject)", Loop.log);
			// Once far is destroyed it must drop out of the search, and close wins again from the
			// origin.
			Object.Destroy(far);
			cam.transform.position = Vector3.zero;
			Loop.Run(0.3f);
			Assert.Same(close, EnemyFinder.closestEnemy);
		}

		[Fact]
		public void ExploderTest_explodes_its_object_a_second_after_start()
		{
			var obj = add<Exploder.ExploderObject>().gameObject;
			obj.AddComponent<ExploderTest>();
			// The object must still be active at 0.9 s and inactive by 1.1 s, which pins the
			// one-second delay.
			Loop.Run(0.9f);
			Assert.True(obj.activeSelf);
			Loop.Run(0.2f);
			Assert.False(obj.activeSelf);
		}

		[Fact]
		public void FlareFade_dims_the_flare_by_distance_and_fades_it_past_maxDist()
		{
			mainCamera();
			var flare = add<LensFlare>("flare");
			flare.brightness = 2;
			flare.transform.position = Vector3.forward * 400;
			flare.gameObject.AddComponent<FlareFade>();
			// The expected brightness depends on distance alone: a brightness of 2 must read 0.125
			// at 400 units and 0.1125 at 2000, which is past maxDist.
			Loop.Frame();
			Assert.Equal(0.125f, flare.brightness, 4);
			flare.transform.position = Vector3.forward * 2000;
			Loop.Frame();
			Assert.Equal(0.1125f, flare.brightness, 4);
		}

		[Fact]
		public void FlashLight_dims_its_light_each_physics_step()
		{
			var light = add<FlashLight>().GetComponent<Light>();
			// 0.81 equals 0.9 × 0.9, the value that two dimming steps of 0.9 each would give from
			// an intensity of 1 within 0.04 s.
			Loop.Run(0.04f);
			Assert.Equal(0.81f, light.intensity, 4);
		}

		[Fact]
		public void FollowRotation_copies_the_local_rotation()
		{
			var lead = new GameObject("lead").transform;
			lead.localRotation = Quaternion.Euler(0, 30, 0);
			var f = add<FollowRotation>();
			f.followTF = lead;
			// One frame must copy the lead's local 30 degree yaw onto this object's local
			// rotation.
			Loop.Frame();
			near(new Vector3(0, 30, 0), f.transform.localEulerAngles);
		}

		[Fact]
		public void FollowYpos_sets_local_y_from_the_followed_object_and_its_parents_start_height()
		{
			var parent = new GameObject("parent").transform;
			parent.localPosition = Vector3.up * 2;
			var lead = new GameObject("lead").transform;
			lead.SetParent(parent, false);
			lead.localPosition = Vector3.up * 3;
			var f = add<FollowYpos>();
			f.transform.localPosition = new Vector3(5, 0, 7);
			f.followObj = lead;
			f.yOffset = 1;
			// The expected local y of 6 is the parent's 2 plus the lead's local 3 plus a yOffset
			// of 1, while x 5 and z 7 must stay as they were.
			Loop.Frame();
			near(new Vector3(5, 6, 7), f.transform.localPosition);
		}

		[Fact]
		public void ForceNativeScreenRes_goes_fullscreen_at_the_largest_resolution_and_says_so()
		{
			var ui = add<SplashUI>();
			// SplashUI supplies the text field that the component writes its resolution message
			// to.
			ui.txtDebug = add<Text>();
			add<ForceNativeScreenRes>();
			Loop.Frame();
			Assert.True(Screen.fullScreen);
			Assert.Equal((1920, 1080), (Screen.width, Screen.height));
			Assert.Equal("SetResolution: 1920:1080", ui.txtDebug.text);
		}

		[Fact]
		public void HideCursor_locks_and_hides_the_cursor()
		{
			add<HideCursor>();
			Loop.Frame();
			Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
			Assert.False(Cursor.visible);
		}

		[Fact]
		public void HideOnAwake_hides_its_objects_at_start()
		{
			var obj = new GameObject("shown");
			add<HideOnAwake>().objs = new[] { obj };
			Loop.Frame();
			Assert.False(obj.activeSelf);
		}

		[Fact]
		public void InfotagsDynamic_stacks_tags_per_team_and_realigns_after_a_removal()
		{
			var tags = add<InfotagsDynamic>();
			tags.panelRedTeam = new GameObject("red").transform;
			tags.panelBlueTeam = new GameObject("blue").transform;
			// The red prefab carries the tag red and the blue one has none; the panel child counts
			// below are the component's copies of these prefabs.
			tags.playerInfoTxtObjRed = new GameObject("redTag", typeof(Text)) { isPrefab = true, tag = "red" };
			tags.playerInfoTxtObjBlue = new GameObject("blueTag", typeof(Text)) { isPrefab = true };
			Loop.Frame();
			Assert.Equal(2, tags.panelRedTeam.childCount);
			Assert.Equal(7, tags.panelBlueTeam.childCount);
			var firstBlue = tags.panelBlueTeam.GetChild(0).GetComponent<Text>();
			Assert.Equal("Zalritor Games4\nK:123  F:123", firstBlue.text);
			// Tags stack 40 units apart below a 20 unit margin from 720: the first blue row sits
			// at 720 − 20 − 40 = 660 and the second red row at 720 − 20 − 80 = 620.
			Assert.Equal(720 - 20 - 40, firstBlue.rectTransform.offsetMax.y);
			Assert.Equal(720 - 20 - 2 * 40, tags.panelRedTeam.GetChild(1).GetComponent<Text>().rectTransform.offsetMax.y);
		}

		[Fact]
		public void InheritVelocity_moves_by_a_velocity_that_friction_wears_down()
		{
			var v = add<InheritVelocity>();
			v.init(new Vector3(10, 0, 0), 0.5f);
			// 0.15 matches two steps that each halve the velocity before moving by it for 0.02 s:
			// 5 × 0.02 + 2.5 × 0.02 = 0.1 + 0.05.
			Loop.Run(0.04f);
			near(new Vector3(0.15f, 0, 0), v.transform.position);
		}

		[Fact]
		public void InstaFab_puts_an_instance_of_its_prefab_on_its_pivot()
		{
			var prefab = new GameObject("part") { isPrefab = true };
			prefab.transform.localScale = Vector3.one * 3;
			var holder = new GameObject("holder");
			// The holder is inactive while the prefab is assigned, so switching it on creates the
			// instance with the prefab already set.
			holder.SetActive(false);
			holder.transform.position = new Vector3(1, 2, 3);
			holder.AddComponent<InstaFab>()._prefab = prefab;
			holder.SetActive(true);
			var part = holder.transform.GetChild(0);
			Assert.Equal("part(Clone)", part.name);
			near(new Vector3(1, 2, 3), part.position);
			// The prefab's scale of 3 must not carry over: the clone sits at the pivot with unit
			// scale.
			near(Vector3.one, part.localScale);
		}

		[Fact]
		public void LateScale_sets_a_uniform_scale_after_the_frames_other_changes()
		{
			var s = add<LateScale>();
			// A scale of 5 set before the frame must be replaced by 0.1 on every axis.
			s.transform.localScale = Vector3.one * 5;
			Loop.Frame();
			near(Vector3.one * 0.1f, s.transform.localScale);
		}

		[Fact]
		public void LerpTransform_blends_from_its_start_pose_toward_the_goal_by_amount()
		{
			var goal = new GameObject("goal").transform;
			goal.localPosition = new Vector3(10, 0, 0);
			goal.localScale = Vector3.one * 3;
			var lerp = add<LerpTransform>();
			lerp.goalTF = goal;
			lerp.amount = 1;
			// An amount of 1 lands halfway: position 5 of 10 and scale 2 between 1 and 3.
			Loop.Frame();
			near(new Vector3(5, 0, 0), lerp.transform.localPosition);
			near(Vector3.one * 2, lerp.transform.localScale);
			lerp.amount = 2;
			// An amount of 2 must reach the goal position fully, 10 on x.
			Loop.Frame();
			near(new Vector3(10, 0, 0), lerp.transform.localPosition);
		}

		[Fact]
		public void LockOrientation_points_forward_straight_up()
		{
			var l = add<LockOrientation>();
			l.transform.rotation = Quaternion.Euler(10, 20, 30);
			// Any starting rotation, here (10, 20, 30), must end with forward equal to world up.
			Loop.Frame();
			near(Vector3.up, l.transform.forward);
		}

		[Fact]
		public void MouseEvents_relay_each_mouse_message_to_its_event()
		{
			var m = add<MouseEvents>();
			var heard = new System.Collections.Generic.List<string>();
			void listen(UnityEvent e, string name) => e.AddListener(() => heard.Add(name));
			listen(m.onMouseEnter, "enter"); listen(m.onMouseExit, "exit"); listen(m.onMouseDown, "down");
			listen(m.onMouseUp, "up"); listen(m.onMouseOver, "over"); listen(m.onMouseDrag, "drag");
			// The messages go out in a different order from the listener setup, so the heard list
			// checks that each message reaches its own event.
			foreach (var msg in new[] { "OnMouseEnter", "OnMouseOver", "OnMouseDown", "OnMouseDrag", "OnMouseUp", "OnMouseExit" }) m.SendMessage(msg);
			Assert.Equal(new[] { "enter", "over", "down", "drag", "up", "exit" }, heard);
		}

		[Fact]
		public void NavMeshController_freezes_the_body_and_walks_the_agent_to_the_camera()
		{
			mainCamera(Vector3.up * 1.7f);
			var npc = new GameObject("npc");
			// The npc is inactive while it is positioned, so the component starts with the body at
			// x 10.
			npc.SetActive(false);
			npc.transform.position = new Vector3(10, 0, 0);
			var rb = npc.AddComponent<Rigidbody>();
			npc.AddComponent<NavMeshController>();
			npc.SetActive(true);
			var agent = npc.GetComponent<UnityEngine.AI.NavMeshAgent>();
			// Agent speed 0.5 and a kinematic body must already hold right after activation,
			// before any frame runs.
			Assert.Equal(0.5f, agent.speed);
			Assert.True(rb.isKinematic);
			Loop.Run(2.1f);
			// After 2.1 s the destination is within 1 of the origin, under the camera at (0, 1.7,
			// 0), and the npc has moved more than half a unit toward it.
			Assert.True(agent.destination.magnitude < 1);
			Assert.True(npc.transform.position.x < 9.5f);
		}

		[Fact]
		public void OpenURL_and_Link_open_their_urls()
		{
			var open = add<OpenURL>();
			open.URL = "https://example.com/a";
			open.open();
			var link = add<UI.LinksWebGL.Link>();
			link.url = "https://example.com/b";
			link.OpenLinkJSPlugin();
			// One Link call must log its own line and then an OpenURL line for the same address,
			// so it adds two entries.
			Assert.Equal(new[] { "OpenURL: https://example.com/a", "OpenLinkJSPlugin: https://example.com/b", "OpenURL: https://example.com/b" }, Loop.log);
		}

		[Fact]
		public void ResetBoundary_puts_the_whole_entering_object_back_at_the_reset_point()
		{
			var resetPos = new GameObject("reset").transform;
			resetPos.position = new Vector3(0, 5, 0);
			var car = new GameObject("car").transform;
			var wheel = add<BoxCollider>("wheel");
			wheel.transform.SetParent(car);
			car.position = new Vector3(50, 0, 0);
			var boundary = add<ResetBoundary>();
			boundary.resetPos = resetPos;
			// Only the wheel collider enters, yet the car it belongs to must be moved from x 50 to
			// the reset point.
			boundary.SendMessage("OnTriggerEnter", wheel);
			near(new Vector3(0, 5, 0), car.position);
		}

		[Fact]
		public void RotateObject_turns_at_its_axis_speed_per_second()
		{
			var r = add<RotateObject>();
			r.axisSpeed = new Vector3(0, 90, 0);
			Loop.Run(0.5f);
			// Turning at 90 degrees a second for 0.5 s gives 45 degrees of yaw.
			near(new Vector3(0, 45, 0), r.transform.eulerAngles, 0.01f);
		}

		[Fact]
		public void SpawnOnDestroy_leaves_its_prefab_where_it_was()
		{
			var s = add<SpawnOnDestroy>();
			s.spawnPrefab = new GameObject("smoke") { isPrefab = true };
			s.transform.position = new Vector3(3, 0, 0);
			Object.Destroy(s.gameObject);
			// One frame lets the destruction run, and the clone must then sit at x 3, where the
			// object was.
			Loop.Frame();
			near(new Vector3(3, 0, 0), GameObject.Find("smoke(Clone)").transform.position);
		}

		[Fact]
		public void TriggerEvent_calls_its_events_with_the_collider_that_entered_or_left()
		{
			var t = add<TriggerEvent>();
			var other = add<BoxCollider>("other");
			Collider seen = null;
			// Reading otherCol inside the listener checks that it is set before onEnter fires.
			t.onEnter.AddListener(() => seen = t.otherCol);
			t.SendMessage("OnTriggerEnter", other);
			Assert.Same(other, seen);
			int exits = 0;
			t.onExit.AddListener(() => exits++);
			t.SendMessage("OnTriggerExit", other);
			Assert.Equal(1, exits);
		}

		[Fact]
		public void WorldspaceOnStart_detaches_in_place_and_removes_itself()
		{
			var parent = new GameObject("parent").transform;
			parent.position = new Vector3(0, 0, 5);
			parent.localScale = Vector3.one * 2;
			var w = add<WorldspaceOnStart>();
			w.transform.SetParent(parent, false);
			Loop.Frame();
			Assert.Null(w.transform.parent);
			// The z position of 5 and the scale of 2 that came from the parent must survive the
			// detach, and the component must be gone afterwards.
			near(new Vector3(0, 0, 5), w.transform.position);
			near(Vector3.one * 2, w.transform.lossyScale);
			Assert.Null(w.GetComponent<WorldspaceOnStart>());
		}

		[Fact]
		public void dbLookAt_faces_its_target()
		{
			var target = new GameObject("t").transform;
			target.position = new Vector3(10, 0, 0);
			var l = add<dbLookAt>();
			l.lookAtTF = target;
			Loop.Frame();
			// A target 10 along x must turn forward to world right.
			near(Vector3.right, l.transform.forward);
		}

		[Fact]
		public void dbObjEvents_logs_each_lifecycle_message_in_order()
		{
			var e = add<dbObjEvents>("traced");
			Loop.Frame();
			Object.Destroy(e.gameObject);
			Loop.Frame();
			var name = "traced (dbObjEvents)";
			// Destroy must produce OnDisable before OnDestroy, after the Awake, OnEnable and Start
			// of the first frame; name is how the log prints the component.
			Assert.Equal(new[] { "Awake " + name, "OnEnable " + name, "Start " + name, "OnDisable " + name, "OnDestroy " + name }, Loop.log);
		}

		[Fact]
		public void lockToOrigRot_keeps_its_world_rotation_when_the_parent_turns()
		{
			var parent = new GameObject("parent").transform;
			var l = add<lockToOrigRot>();
			l.transform.SetParent(parent);
			// Turning the parent 90 degrees would swing a plain child's forward to +x, but the
			// component must keep it on +z.
			parent.rotation = Quaternion.Euler(0, 90, 0);
			Loop.Frame();
			near(Vector3.forward, l.transform.forward);
		}

		/// <summary>
		/// Builds a child under parent with its own filter and renderer, so the combiner finds one
		/// mesh and one material list per child.
		/// </summary>
		static MeshFilter meshChild(GameObject parent, Vector3 pos, Mesh mesh, params Material[] materials)
		{
			var mf = add<MeshFilter>("part");
			mf.transform.SetParent(parent.transform);
			mf.transform.localPosition = pos;
			mf.sharedMesh = mesh;
			mf.gameObject.AddComponent<MeshRenderer>().sharedMaterials = materials;
			return mf;
		}

		[Fact]
		public void mgCombineChildren_merges_child_meshes_into_this_objects_space_one_mesh_per_material()
		{
			var tri = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
			var stone = new Material { name = "stone" };
			var combiner = add<mgCombineChildren>();
			// The combiner sits at x 100 so that world and local coordinates differ, and the
			// combined vertices must be in the combiner's own space.
			combiner.transform.position = new Vector3(100, 0, 0);
			var a = meshChild(combiner.gameObject, Vector3.zero, tri, stone);
			meshChild(combiner.gameObject, new Vector3(0, 0, 5), tri, stone);
			combiner.updateMesh();
			var mesh = combiner.GetComponent<MeshFilter>().mesh;
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
			// Vertex 4 is the second child's Vector3.right moved by its local (0, 0, 5), which
			// gives (1, 0, 5) and not 101 on x.
			near(new Vector3(1, 0, 5), mesh.vertices[4]);
			Assert.Same(stone, combiner.GetComponent<Renderer>().material);
			// The source renderers are switched off once they are merged.
			Assert.False(a.GetComponent<Renderer>().enabled);
		}

		[Fact]
		public void mgCombineChildren_gives_each_material_its_own_child_with_that_submesh()
		{
			var quad = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.one } };
			quad.SetTriangles(new[] { 0, 1, 2 }, 0);
			quad.SetTriangles(new[] { 1, 3, 2 }, 1);
			var combiner = add<mgCombineChildren>();
			// The first child carries two submeshes with materials a and b and the second child
			// uses c, which gives three materials and so three combined children.
			meshChild(combiner.gameObject, Vector3.zero, quad, new Material { name = "a" }, new Material { name = "b" });
			meshChild(combiner.gameObject, Vector3.up, quad, new Material { name = "c" });
			combiner.updateMesh();
			var combined = combiner.GetComponentsInChildren<MeshFilter>();
			Assert.Equal(3, System.Array.FindAll(combined, f => f.name == "Combined mesh").Length);
			var b = System.Array.Find(combined, f => f.name == "Combined mesh" && f.GetComponent<Renderer>().sharedMaterial.name == "b");
			// Material b's child holds only the second submesh; the first child's vertices come
			// first, so its indices stay 1, 3, 2.
			Assert.Equal(new[] { 1, 3, 2 }, b.mesh.triangles);
		}

		[Fact]
		public void mgMarsCamOrbit_speeds_in_from_behind_then_coasts_past_to_the_logo()
		{
			var mars = new GameObject("mars");
			var orbit = add<mgMarsCamOrbit>();
			orbit.mars = mars;
			orbit.transform.position = new Vector3(0, 0, -20);
			Loop.Run(3);
			// At 3 s the orbit is still on its way, and by 13 s it must be ready and have turned
			// mars about y.
			Assert.False(orbit.readyForLogo);
			Loop.Run(10);
			Assert.True(orbit.readyForLogo);
			Assert.NotEqual(0, mars.transform.eulerAngles.y);
		}

		[Fact]
		public void testForce_pushes_its_body_every_physics_step()
		{
			var rb = add<Rigidbody>();
			rb.useGravity = false;
			var f = rb.gameObject.AddComponent<testForce>();
			f.dir = new Vector3(0, 0, 2);
			f.offset = Vector3.up;
			Loop.Run(0.06f);
			// A velocity of 6 on z equals three pushes of 2 in 0.06 s, and the offset one unit up
			// makes each push also spin the body around x.
			near(new Vector3(0, 0, 6), rb.velocity);
			Assert.True(rb.angularVelocity.x > 0);
		}

		[Fact]
		public void StreamTextures_loads_named_textures_once_caches_them_and_skips_missing_files()
		{
			// A fresh temporary data path per run keeps files from other runs out of the folder
			// that the component reads.
			Application.dataPath = Path.Combine(Path.GetTempPath(), "stream" + System.Guid.NewGuid());
			var dir = Directory.CreateDirectory(Path.Combine(Application.dataPath, "StreamingAssets", "Textures")).FullName;
			File.WriteAllBytes(Path.Combine(dir, "rock.png"), new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 4, 0, 0, 0, 2 });
			Material material() => new Material { mainTexture = new Texture2D(1, 1) { name = "rock" } };
			var first = add<StreamTextures>();
			first.textureNames = new System.Collections.Generic.List<string> { "rock.png", "gone.png" };
			first.materials = new System.Collections.Generic.List<Material> { material() };
			Loop.Run(0.2f);
			// The loaded texture replaces the 1 by 1 placeholder named rock in the material and
			// must report 4 by 2.
			var rock = first.materials[0].mainTexture;
			Assert.Equal((4, 2), (rock.width, rock.height));
			// The missing name is logged with a count and its path, and the other texture still
			// loads.
			Assert.Contains(Loop.log, l => l.StartsWith("1 MISSING: '") && l.EndsWith("gone.png'"));
			var second = add<StreamTextures>();
			second.textureNames = new System.Collections.Generic.List<string> { "rock.png" };
			second.materials = new System.Collections.Generic.List<Material> { material() };
			// The second component asks for rock.png again and must get the same texture object,
			// with only one entry in the shared cache.
			Loop.Run(0.2f);
			Assert.Same(rock, second.materials[0].mainTexture);
			Assert.Single(StreamData.s.textures);
		}

		[Fact]
		public void mgLOD_hides_models_far_from_the_camera_and_shows_them_when_it_comes_near()
		{
			add<Game>();
			var cam = mainCamera();
			var lod = add<mgLOD>();
			lod.gameObject.AddComponent<MeshRenderer>();
			lod.transform.position = new Vector3(0, 0, 200);
			var model = add<MeshRenderer>("model");
			model.transform.SetParent(lod.transform);
			model.transform.position = new Vector3(0, 0, 200);
			model.transform.localScale = Vector3.one * 10;
			// With the camera at the origin, the model 200 away must be hidden after one frame.
			Loop.Frame();
			Assert.False(model.gameObject.activeSelf);
			cam.transform.position = new Vector3(0, 0, 140);
			// At 60 away, after 0.4 s, the model must be shown again and the LOD object itself
			// must stay active.
			Loop.Run(0.4f);
			Assert.True(model.gameObject.activeSelf && lod.gameObject.activeSelf);
		}

		[Fact]
		public void CullRB_stops_far_bodies_from_colliding()
		{
			mainCamera();
			var near = add<Rigidbody>("near");
			var far = add<Rigidbody>("far");
			near.transform.position = Vector3.forward * 100;
			far.transform.position = Vector3.forward * 400;
			near.gameObject.AddComponent<CullRB>();
			far.gameObject.AddComponent<CullRB>();
			// Bodies 100 and 400 from the camera at the origin must end up on opposite sides of
			// the culling distance after one frame.
			Loop.Frame();
			Assert.True(near.detectCollisions);
			Assert.False(far.detectCollisions);
		}

		[Fact]
		public void TestInfo_records_a_hit_and_prints_it_each_frame()
		{
			add<TestInfo>();
			Loop.Run(0.04f);
			// One assignment line is logged first, then one print of the hit per frame, two of
			// them within 0.04 s.
			Assert.Equal(new[] { "assignRecentHitInfo: recentHitInfo=Zalritor.HitInfo", "Zalritor.HitInfo", "Zalritor.HitInfo" }, Loop.log);
		}

		[Fact]
		public void LookUp_faces_the_planets_point_for_its_position_or_else_down()
		{
			add<Game>();
			// Without a Planet, the component must point forward straight down.
			Assert.Equal(Vector3.down, add<LookUp>().transform.forward);
			add<Planet>();
			var onPlanet = new GameObject("on planet");
			// The object is inactive while it is positioned, so the component sees x 10 at start;
			// it must then face toward the origin, along -x.
			onPlanet.SetActive(false);
			onPlanet.transform.position = new Vector3(10, 0, 0);
			onPlanet.AddComponent<LookUp>();
			onPlanet.SetActive(true);
			near(-Vector3.right, onPlanet.transform.forward);
		}

		[Fact]
		public void DoorHingeAudio_plays_a_clip_by_hinge_speed_and_not_again_within_0_3_s()
		{
			AudioClip soft = new AudioClip(), mid = new AudioClip(), hard = new AudioClip();
			// The game's audio holds three clips ordered soft, mid and hard, for the component to
			// pick by hinge speed.
			add<Game>().gaudio.doorHingeClips = new[] { soft, mid, hard };
			var hinge = add<HingeJoint>("door");
			var door = hinge.gameObject.AddComponent<DoorHingeAudio>();
			Loop.Frame();
			var played = door.GetComponents<AudioSource>()[0].played;
			hinge.velocity = 5;
			// All three collisions arrive with no time passing, so the 0.3 s hold lets through a
			// single clip, and mid must be the only one played.
			door.SendMessage("OnCollisionEnter", null);
			hinge.velocity = 400;
			door.SendMessage("OnCollisionEnter", null);
			door.SendMessage("OnCollisionEnter", null);
			Assert.Equal(new[] { mid }, played);
		}

		[Fact]
		public void DoorHingeAudio_removes_itself_without_a_game()
		{
			var door = add<DoorHingeAudio>();
			Loop.Frame();
			// Without a Game, the component destroys itself within one frame, and the destroyed
			// reference tests false.
			Assert.False(door);
		}

		[Fact]
		public void ButtonHover_shows_the_hover_cursor_and_white_text_while_over_an_interactable_button()
		{
			var button = add<Button>();
			var text = add<Text>();
			text.transform.SetParent(button.transform);
			text.color = new Color(1, 0, 0);
			var hover = button.gameObject.AddComponent<ButtonHover>();
			Loop.Frame();
			// Entering over an interactable button sets the hover cursor and white text, and a
			// click restores the default cursor and the text's own red.
			hover.OnPointerEnter(null);
			Assert.Equal("Cursor-Hover", Cursor.texture.name);
			Assert.Equal(Color.white, text.color);
			hover.OnPointerClick(null);
			Assert.Null(Cursor.texture);
			Assert.Equal(new Color(1, 0, 0), text.color);
			// On a button that is not interactable, entering must leave the cursor unset.
			button.interactable = false;
			hover.OnPointerEnter(null);
			Assert.Null(Cursor.texture);
		}

		[Theory]
		[InlineData(KeyCode.None)]
		[InlineData(KeyCode.W)]
		[InlineData(KeyCode.S)]
		[InlineData(KeyCode.LeftShift)]
		[InlineData(KeyCode.Mouse0)]
		public void InstructionsPanel_shrinks_away_over_half_a_second_after_the_countdown_or_a_key(KeyCode key)
		{
			var game = add<Game>();
			var panel = new GameObject("panel", typeof(RectTransform)).AddComponent<InstructionsPanel>();
			// 0.1 s with no trigger must leave the panel at full scale.
			Loop.Run(0.1f);
			Assert.Equal(Vector3.one, panel.transform.localScale);
			// KeyCode.None stands for the countdown trigger, and every other case holds that key
			// down.
			if (key == KeyCode.None) game.gameState = GameState.Countdown;
			else Input.SetKey(key, true);
			Loop.Run(0.1f);
			Assert.True(panel.transform.localScale.x < 1);
			// Half a second more finishes the shrink and deactivates the panel.
			Loop.Run(0.5f);
			Assert.False(panel.gameObject.activeSelf);
		}
	}
}
