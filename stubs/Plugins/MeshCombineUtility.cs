// Small working replacement for Unity's standard-asset MeshCombineUtility: merges mesh instances
// into one mesh, each instance's vertices through its matrix and its submesh's triangles
// re-indexed. Triangle strips are not made.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		var vertices = new List<Vector3>();
		var triangles = new List<int>();
		foreach (var c in combines)
		{
			int offset = vertices.Count;
			foreach (var v in c.mesh.vertices) vertices.Add(c.transform.MultiplyPoint(v));
			foreach (var t in c.mesh.GetTriangles(c.subMeshIndex)) triangles.Add(t + offset);
		}
		return new Mesh { name = "Combined Mesh", vertices = vertices.ToArray(), triangles = triangles.ToArray() };
	}
}
