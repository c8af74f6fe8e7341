/*
 * Holds per-car player data: actor ID, nickname, kills and rank won, XP, level, and bot or client
 * flags.
 */
using UnityEngine;

public class CarInfo : MonoBehaviour {
	public int actorID;
	public string nickname = string.Empty;
	public int killsWon;
	public int rankWon;
	public double rankWonElapsedTime;
	public int xpEarned;
	public int curXP;
	public int curLevel;
	public bool isBot, isClient;
}//CarInfo
