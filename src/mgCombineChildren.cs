/*
 * Merges the meshes of enabled child renderers into one mesh per material, expressed in this
 * object's local space. With a single material the result goes on this object's own MeshFilter and
 * renderer, adding them if absent; otherwise each material gets a new child object named "Combined
 * mesh". Source renderers are disabled so the geometry is not drawn twice. The work runs only when
 * updateMesh is called.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Mesh/mgCombineChildren")]
public class mgCombineChildren : MonoBehaviour 
{
	public bool generateTriangleStrips;

	public void updateMesh()
	{
		// Dropping this object's previous combined mesh first keeps a repeat call from folding it
		// back into the new result.
		if( transform.GetComponent<MeshFilter>() )
		{
			transform.GetComponent<MeshFilter>().mesh.Clear();
			transform.GetComponent<MeshFilter>().mesh = null;
		}
		
		Component[] filters = GetComponentsInChildren( typeof( MeshFilter ) );
		Matrix4x4  myTransform = transform.worldToLocalMatrix;
		Hashtable materialToMesh = new Hashtable();

		for (int i=0;i<filters.Length;i++) {
			MeshFilter filter = (MeshFilter)filters[i];
			Renderer curRenderer = filters[i].GetComponent<Renderer>() ;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				// Child-to-world then world-to-this-local maps each vertex into this object's
				// space.
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
	 
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++) {
					// Materials beyond the submesh count reuse the last submesh; e.g. 3 materials
					// on a 2-submesh mesh use submeshes 0, 1, 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
		
					ArrayList objects = (ArrayList)materialToMesh[materials[m]];
					if (objects != null) {
						objects.Add (instance);
					}
					else
					{
						objects = new ArrayList ();
						objects.Add (instance);
						materialToMesh.Add (materials[m], objects);
					}				
				}
		
				// Hiding the source keeps it from drawing on top of the combined copy.
				curRenderer.enabled = false;
			}
		}
 
		foreach (DictionaryEntry de in materialToMesh) {
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
	
			if (materialToMesh.Count == 1) {
				if(GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				if (!GetComponent("MeshRenderer"))
					gameObject.AddComponent<MeshRenderer>();

				MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
			    filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);

				GetComponent<Renderer>().material = (Material)de.Key;
				GetComponent<Renderer>().enabled = true;
			}
			else
			{
				GameObject go = new GameObject ("Combined mesh");
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent<MeshRenderer>();
				go.GetComponent<Renderer>().material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
			    filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);	 
			}
		}
	}
}
