/*
 * Gives each test a fresh game state. On class load, the game assembly's writable static fields
 * are snapshotted, and each constructor writes them back before resetting data, networking and ad
 * flags. Dispose stops any server and fails the test if Loop recorded errors. Parallel runs are
 * disabled because every test shares these statics.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalritor.Tests
{
	/// <summary>Each test starts in an empty world with the game's statics as at start-up, and fails if a script threw.</summary>
	public abstract class World : IDisposable
	{
		Server server;

		/// <summary>
		/// Static constructors run before reading so the snapshot holds initialized values; const
		/// and readonly fields are skipped because they cannot be reassigned.
		/// </summary>
		static readonly (FieldInfo field, object value)[] statics = typeof(Game).Assembly.GetTypes()
			.Where(t => !t.IsGenericTypeDefinition && !t.IsDefined(typeof(CompilerGeneratedAttribute)))
			.SelectMany(t => { RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic); })
			.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

		protected World()
		{
			Loop.Reset();
			// Only references are restored, so objects changed in place keep their changes;
			// GameData is rebuilt and Poki's fields are reset separately.
			foreach (var (field, value) in statics) field.SetValue(null, value);
			GameData.s = new GameData();
			PhotonNetwork.Disconnect();
			Poki.s.finishedRound = Poki.s.hasShownLogginAd = false;
			Poki.s.adsRequested = 0;
		}

		protected static T add<T>(string name = "obj") where T : Component => new GameObject(name).AddComponent<T>();

		protected static Camera mainCamera(Vector3 position = default)
		{
			var cam = add<Camera>("Main Camera");
			cam.tag = "MainCamera";
			cam.transform.position = position;
			return cam;
		}

		protected static void near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
			Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");

		protected Server startServer()
		{
			server = new Server();
			// Runs after the constructor replaced GameData, so the host lands in the current
			// settings.
			GameData.s.settings.host = server.url;
			return server;
		}

		protected static Player client => Game.s.client;

		/// <summary>A map scene as the example builds it, before its first frame; bots spawn without delay.</summary>
		protected BotManager map(int bots = 1, bool soccer = false, bool single = true)
		{
			startServer();
			GameData.s.settings.isSoccarGame = soccer;
			Play.Scenes.build("Arena");
			Game.isSinglePlayer = single;
			BotManager.s.totalBots = bots;
			BotManager.s.botSpawnDelay = 0;
			return BotManager.s;
		}

		public virtual void Dispose()
		{
			server?.Dispose();
			// The server is disposed first so that a failing assertion does not leave it running.
			Assert.Empty(Loop.errors);
		}
	}
}
