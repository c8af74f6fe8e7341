using UnityEngine;

namespace Zalritor {
	/// <summary>Fades its object's material.</summary>
	public class FadeShader : MonoBehaviour {
		public void setAlpha (float alpha) {
			// Renderer.material is a per-renderer copy, so shared materials keep their alpha.
			Material m = GetComponent<Renderer>().material;
			Color c = m.color;
			c.a = alpha;
			m.color = c;
		}//setAlpha
	}//FadeShader
}//Zalritor
