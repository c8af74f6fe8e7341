/*
 * Named values for modes, teams, vehicle types and axes, and the match states GameManager moves
 * through.
 */
namespace Zalritor {
	public enum PlayMode { Arena, Race }
	public enum TeamName { None, Red, Blue }
	public enum GameState { Waiting, Countdown, Battle, Results, GoalWon }
	public enum ArenaMode { TeamDeathMatch, CaptureTheFlag }
	public enum NetStatus { NotConnected, LoggedIn, DirectConnectEditor }
	public enum CarType { Car, Jet }
	public enum Axis { Forward, Right, Up }
}//Zalritor
