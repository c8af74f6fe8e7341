/*
 * Requests an ad on scene start after a finished round, and once after login, polled each frame.
 */
using UnityEngine;

namespace Zalritor
{
    public class ShowAd : MonoBehaviour
    {
        void Start()
        {
            if(Poki.s.finishedRound)
                Poki.s.RequestAd();
        }

        void Update()
        {
            if(!Poki.s.hasShownLogginAd && phpLogin.logged)
            {
                print("Show Loggin Ad!");
                // Setting the flag here keeps later frames out of this branch.
                Poki.s.hasShownLogginAd = true;
                Poki.s.RequestAd();
            }
        }
    }
}
