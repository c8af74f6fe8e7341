/*
 * Draws a centred 400 by 100 box showing an animated "Connecting" label and Photon's detailed
 * connection state. The component removes itself in single player and disables itself once the
 * player is in a room.
 */
using Zalritor;
using UnityEngine;

public class ShowStatusWhenConnecting : MonoBehaviour
{
    public GUISkin Skin;

    void Start()
    {
        if (Game.isSinglePlayer)
        {
            Destroy(this);
        }
    }

    void OnGUI()
    {
        if (Skin != null)
        {
            GUI.skin = Skin;
        }

        float width = 400;
        float height = 100;
        Rect rect = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);

        GUILayout.BeginArea(rect, GUI.skin.box);

        GUILayout.Label("Connecting" + GetConnectingDots(), GUI.skin.customStyles[0]);
        GUILayout.Label("Status: " + PhotonNetwork.connectionStateDetailed);

        GUILayout.EndArea();

        if (PhotonNetwork.inRoom)
        {
            this.enabled = false;
        }
    }
    
    string GetConnectingDots()
    {
        string dots = string.Empty;
        // Cycles from zero to three dots at three steps per second: at 1.2 s, floor(3.6) % 4 = 3
        // gives " . . .".
        for (int i = Mathf.FloorToInt(Time.timeSinceLevelLoad * 3) % 4; i > 0; i--)
        {
            dots += " .";
        }

        return dots;
    }
}
