using System.Collections.Generic;
using UnityEngine;

namespace Crazy {
	/// <summary>Keeps the textures that StreamTextures loaded, for every scene.</summary>
	public class StreamData : MonoBehaviour {
		public static StreamData s;
		public List<Texture2D> textures;

		void Awake() {
			s = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
