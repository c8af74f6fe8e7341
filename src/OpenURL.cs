/*
 * Passes the URL field to Application.OpenURL whenever open is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenURL : MonoBehaviour 
{
    public string URL = string.Empty;
    public void open()
    {
        Application.OpenURL(URL);
    }
}
