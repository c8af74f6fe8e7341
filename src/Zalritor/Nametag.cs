/*
 * Gives a player a floating nametag and a canvas info tag. assignTeam must run before anything
 * else, because it builds the head label for non-client players, tints it by team and registers
 * the info tag. It then starts slowUpdate, which refreshes the info tag's stats text every second.
 * OnDestroy removes the tag and the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
    public class Nametag : MonoBehaviour {

        float nametagYPos;
        float nametagDistYcoef;
        public Text nameText { get; private set; }
        /// <summary>
        /// Set to 5 by showEnemyTag.
        /// </summary>
        public float cShowName { get; private set; }
        GameObject nameTextObj;
        Infotag playerInfoTag;
        string teamName = string.Empty;
        Transform tf;
        Transform tfCam;
        RectTransform rectTF;
        Game g;
        Player player;

        void Awake() {
            g = Game.s;
            tf = transform;
            player = GetComponent<Player>();
            nametagYPos = GameData.s.settings.nametagYPos;
            nametagDistYcoef = GameData.s.settings.nametagDistYcoef;
            // tfCam stays null when no camera is tagged main.
            if (Camera.main) {
                tfCam = Camera.main.transform;
            }
        }

        /// <summary>
        /// The label is parented under the entity's NametagPos, not this object, so it must be
        /// destroyed explicitly.
        /// </summary>
        void OnDestroy() {
            if (CanvasGame.s) {
                CanvasGame.s.infotags.removeTag(playerInfoTag);
            }
            if (nameText) {
                Destroy(nameText.gameObject);
            }
        }

        /// <summary>
        /// Runs once a second from assignTeam. For a player "Ann" with 3 kills at level 2 in the
        /// default mode, the nickname becomes "Ann\nKills: 3  Lvl: 2".
        /// </summary>
        void slowUpdate() {
            if (CanvasGame.s) {
                // Cleared each pass, so only capture-the-flag mode can turn the flag marker on.
                playerInfoTag.showFlag = false;
                if (player) {
                    if (Game.arenaMode == ArenaMode.CaptureTheFlag) {
                        playerInfoTag.nickname = player.nickname + "\nK: " + player.killsWon + "  F: " + player.flagsWon + "  Lvl: " + player.curLevel;
                        playerInfoTag.showFlag = player.curEntity.flagAttached;
                    } else if (GameData.s.settings.isSoccarGame) {
                        playerInfoTag.nickname = player.nickname + "\nG: " + player.goalsWon + "  K: " + player.killsWon + "  Lvl: " + player.curLevel;
                    } else {
                        playerInfoTag.nickname = player.nickname + "\nKills: " + player.killsWon + "  Lvl: " + player.curLevel;
                    }
                }
            }
        }

        public void assignTeam(string _teamName, PlayerEntity pentity) {
            teamName = _teamName;
            // Client players get an info tag but no head label, so nameText stays null for them.
            if (!player.isClient) {
                nameTextObj = Instantiate(GameData.s.settings.nametagPrefab);
                Transform tfHead = null;
                if (pentity.tf.Find("NametagPos")) {
                    tfHead = pentity.tf.Find("NametagPos").transform;
                } else {
                    Debug.LogError("NametagPos is missing on PlayerEntity: " + pentity);
                }
                if (tfHead) {
                    nameTextObj.transform.SetParent(tfHead);
                    var followObj = nameTextObj.GetComponentInChildren<UIFollowObj>();
                    followObj.followTF = tfHead;
                    nameText = followObj.GetComponentInChildren<Text>();
                    nameText.text = player.nickname;
                }
                rectTF = nameTextObj.GetComponent<RectTransform>();
                var image = nameTextObj.GetComponentInChildren<Image>();
                // Any team name other than "red" gets blue colours.
                if (teamName == "red") {
                    nameText.color = GameData.s.settings.colorTeamRed;
                    var col = GameData.s.settings.colorTeamRed;
                    // The background image takes the team colour at 15% opacity.
                    col.a = 0.15f;
                    image.color = col;
                } else {
                    nameText.color = GameData.s.settings.colorTeamBlue;
                    var col = GameData.s.settings.colorTeamBlue;
                    col.a = 0.15f;
                    image.color = col;
                }
            }
            if (CanvasGame.s) {
                playerInfoTag = CanvasGame.s.infotags.addTag(teamName, player.isClient);
            }
            // Applies the nickname when settings ask for names, or bot names, to always show.
            if ((!player.isClient && GameData.s.settings.alwaysShowNicknames) || (player.isBot && GameData.s.settings.alwaysShowBotNames)) {
                nameText.text = player.nickname;
            }
            // Starts immediately and repeats every second until the object is destroyed.
            InvokeRepeating("slowUpdate", 0, 1);
        }

        public void showEnemyTag() {
            cShowName = 5;
        }

    }
}
