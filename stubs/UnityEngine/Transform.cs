// Stand-in for the Unity engine: Transform and RectTransform, position, rotation and scale in a
// parent hierarchy, with only the members the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each transform stores only local position, rotation and scale, and works out world values by
	/// walking up its parent chain on every read.
	/// </summary>
	public enum Space { World, Self }

	public class Transform : Component
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => _parent ? _parent.TransformPoint(lp) : lp;
			set => lp = _parent ? _parent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => _parent ? _parent.rotation * lr : lr;
			set => lr = _parent ? Quaternion.Inverse(_parent.rotation) * value : value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Unity folds parent rotation into lossyScale; this multiplies the scales axis by axis and
		/// ignores rotation.
		/// </summary>
		public Vector3 lossyScale => _parent ? Vector3.Scale(_parent.lossyScale, ls) : ls;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Transform parent { get => _parent; set => SetParent(value); }
		public Transform root => _parent ? _parent.root : this;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// A root object gets 0 here, where Unity gives its index among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => _parent ? _parent.children.IndexOf(this) : 0;

		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (!t) return null;
			}
			return t;
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			bool was = gameObject.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				ls = p ? Vector3.Scale(ws, inverse(p.lossyScale)) : ws;
			}
			gameObject.changed(was);
		}

		static Vector3 inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

		public Matrix4x4 localToWorldMatrix => (_parent ? _parent.localToWorldMatrix : Matrix4x4.identity) * Matrix4x4.TRS(lp, lr, ls);

		public Matrix4x4 worldToLocalMatrix =>
			Matrix4x4.TRS(Vector3.zero, Quaternion.identity, inverse(ls)) * Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(lr), Vector3.one)
			* Matrix4x4.TRS(-lp, Quaternion.identity, Vector3.one) * (_parent ? _parent.worldToLocalMatrix : Matrix4x4.identity);

		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);

		public void LookAt(Transform target) { if (target) LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) lr = lr * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}

		/// <summary>The angle is in radians, as in Unity's old RotateAroundLocal.</summary>
		public void RotateAroundLocal(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);

		internal RectTransform toRect()
		{
			if (this is RectTransform r) return r;
			r = new RectTransform { go = go, lp = lp, lr = lr, ls = ls, _parent = _parent, children = children };
			if (_parent) _parent.children[_parent.children.IndexOf(this)] = r;
			foreach (var c in children) c._parent = r;
			go.setTransform(r);
			return r;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin, anchorMax, offsetMin, offsetMax;
	}
}
