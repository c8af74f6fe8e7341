using UnityEngine;

namespace Terrax {
	/// <summary>The terrain: a mesh that blasts dig craters into.</summary>
	[RequireComponent(typeof(MeshFilter))]
	public class TerraGen : MonoBehaviour {
		public static TerraGen s;

		void Awake () {
			s = this;
		}//Awake

		/// <summary>Lowers the mesh around pos: depth at the centre, nothing at radius.</summary>
		public void digCrater (Vector3 pos, float radius, float depth) {
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			Vector3[] vertices = mesh.vertices;
			Vector3 localPos = transform.InverseTransformPoint(pos);
			for (int i = 0; i < vertices.Length; i++) {
				float d = (vertices[i] - localPos).ClampY0().magnitude;
				if (d < radius) vertices[i].y -= depth * (1 - d / radius);
			}
			mesh.vertices = vertices;
		}//digCrater
	}//TerraGen
}//Terrax
