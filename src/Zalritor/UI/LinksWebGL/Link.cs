/*
 * Logs the stored url to the console, then opens it through Application.OpenURL.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zalritor.UI.LinksWebGL
{
    public class Link : MonoBehaviour
    {
        /// <summary>
        /// "__Internal" binds to a function linked into the player build.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void openWindow(string url);

        public string url;

        public void OpenLinkJSPlugin()
        {
            print("OpenLinkJSPlugin: " + url);
            Application.OpenURL(url);
        }
    }
}
