// Stand-in for the Unity engine's render and audio parts: nothing is drawn or heard; renderers,
// meshes, materials, lights and cameras keep their values, and audio sources record what they played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Materials, meshes and renderers keep plain values only; Renderer.material makes its copy
	/// once per renderer and a clone starts over, while meshes are never copied.
	/// </summary>
	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Takes a PNG's size from its header; other data is refused.</summary>
		public bool LoadImage(byte[] data)
		{
			// Unity's LoadImage also takes JPEG and decodes the pixels; this stub keeps only a
			// PNG's width and height.
			if (data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			int be(int i) => data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
			width = be(16);
			height = be(20);
			return true;
		}
	}

	public class Sprite : Object { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		List<int[]> submeshes = new List<int[]> { new int[0] };
		public int subMeshCount => submeshes.Count;
		public int[] triangles { get => submeshes.SelectMany(t => t).ToArray(); set => submeshes = new List<int[]> { value }; }
		public int[] GetTriangles(int submesh) => submeshes[submesh];
		public void SetTriangles(int[] triangles, int submesh)
		{
			while (submeshes.Count <= submesh) submeshes.Add(new int[0]);
			submeshes[submesh] = triangles;
		}
		public void Clear() { vertices = new Vector3[0]; submeshes = new List<int[]> { new int[0] }; }
		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return default;
				Vector3 lo = vertices[0], hi = vertices[0];
				foreach (var v in vertices)
					for (int i = 0; i < 3; i++) { lo[i] = Math.Min(lo[i], v[i]); hi[i] = Math.Max(hi[i], v[i]); }
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Unity's mesh getter gives the filter its own copy of the shared mesh; this one returns
		/// the shared mesh itself, making a new one only when there is none.
		/// </summary>
		public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh()); set => sharedMesh = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		bool instanced;

		public Material sharedMaterial
		{
			get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
			set { if (sharedMaterials.Length > 0) sharedMaterials[0] = value; else sharedMaterials = new[] { value }; }
		}

		/// <summary>As in Unity, reading the material gives this renderer its own copy.</summary>
		public Material material
		{
			get
			{
				if (!instanced)
				{
					var m = sharedMaterial ?? new Material();
					sharedMaterials = (Material[])sharedMaterials.Clone();
					sharedMaterial = new Material(m) { name = m.name + " (Instance)" };
					instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}

		internal override void cloned() { base.cloned(); instanced = false; }

		/// <summary>The world box of the mesh, or of a unit cube when there is none; empty, as in Unity, while the object is inactive.</summary>
		public Bounds bounds
		{
			get
			{
				if (!gameObject.activeInHierarchy) return default;
				var mf = GetComponent<MeshFilter>();
				var b = mf && mf.sharedMesh != null && mf.sharedMesh.vertices.Length > 0 ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				var m = transform.localToWorldMatrix;
				Vector3 lo = Vector3.one * float.MaxValue, hi = -lo;
				for (int k = 0; k < 8; k++)
				{
					var p = m.MultiplyPoint3x4(b.center + Vector3.Scale(b.extents, new Vector3((k & 1) * 2 - 1, (k & 2) - 1, (k & 4) / 2 - 1)));
					for (int i = 0; i < 3; i++) { lo[i] = Math.Min(lo[i], p[i]); hi[i] = Math.Max(hi[i], p[i]); }
				}
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1;
	}

	public class Camera : Behaviour
	{
		public float nearClipPlane = 0.3f, fieldOfView = 60;

		/// <summary>The first enabled camera on an object tagged MainCamera.</summary>
		public static Camera main => GameObject.scene().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

		float focal => Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(Screen.width * 0.5f + l.x * focal / l.z, Screen.height * 0.5f + l.y * focal / l.z, l.z);
		}

		public Ray ScreenPointToRay(Vector3 position) =>
			new Ray(transform.position, transform.TransformDirection(new Vector3(position.x - Screen.width * 0.5f, position.y - Screen.height * 0.5f, focal)));
	}

	public class AudioClip : Object
	{
		public float length = 1;
	}

	public enum AudioRolloffMode { Logarithmic }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		public float dopplerLevel = 1, spatialBlend, minDistance = 1, maxDistance = 500;
		public AudioRolloffMode rolloffMode;
		/// <summary>Every clip this source played, in order.</summary>
		public List<AudioClip> played = new List<AudioClip>();
		public static readonly List<AudioClip> playedAtPoint = new List<AudioClip>();
		float startedAt = -1, length;

		public bool isPlaying => startedAt >= 0 && Time.time - startedAt < length;
		public float time => isPlaying ? Time.time - startedAt : 0;

		public void PlayOneShot(AudioClip clip, float volumeScale = 1)
		{
			played.Add(clip);
			startedAt = Time.time;
			length = clip ? clip.length : 0;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => playedAtPoint.Add(clip);

		internal override void cloned() { base.cloned(); played = new List<AudioClip>(); }
	}
}
