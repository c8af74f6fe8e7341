/*
 * Runs the game's entry point end to end against a local test server, then checks for exit code 0,
 * a bot log line containing killsWon, and three bots.
 */
using UnityEngine;
using Xunit;

namespace Zalritor.Tests
{
	public class StartTests : World
	{
		[Fact]
		public void The_example_logs_in_as_a_guest_goes_through_the_garage_and_plays_a_match_with_bots()
		{
			var server = startServer();
			var exit = typeof(Play.Scenes).Assembly.EntryPoint.Invoke(null, new object[] { new[] { server.url, "20" } });
			Assert.Equal(0, exit);
			Assert.Contains(Loop.log, l => l.StartsWith("Bot") && l.Contains("killsWon"));
			Assert.Equal(3, BotManager.s.bots.Count);
		}
	}
}
