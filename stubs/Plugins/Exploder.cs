// Stand-in for the Exploder asset: no fragments are made; the object is hidden as they would
// replace it.
namespace Exploder
{
	public class ExploderObject : UnityEngine.MonoBehaviour
	{
		public void ExplodeObject(UnityEngine.GameObject obj) => obj.SetActive(false);
	}
}
