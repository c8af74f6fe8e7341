/*
 * Plain data for one player's info tag: flag, nickname, team, client.
 */
using UnityEngine;

namespace Zalritor {
	public class Infotag {
        public bool showFlag = false;
        public string nickname = string.Empty;
        public string teamName = string.Empty;
		public bool isClient = false;
	}
}
