using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// This sets a hit record once on start and prints it every frame.
    /// </summary>
    public class TestInfo : MonoBehaviour
    {
        private HitInfo recentHitInfo;
        // Start is called before the first frame update
        void Start()
        {
            // These are fixed sample position and velocity values.
            assignRecentHitInfo(new Vector3(1, 1, 1), new Vector3(2, 2, 2));
        }

        public void assignRecentHitInfo(Vector3 pos, Vector3 vel)
        {
            recentHitInfo = new HitInfo(pos, vel);
            print($"assignRecentHitInfo: recentHitInfo={recentHitInfo}");   
        }
        // Update is called once per frame
        void Update()
        {
            print(recentHitInfo);    
        }
    }
}
