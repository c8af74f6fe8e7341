using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Networking;

//generic MonoBehavior to load assets from a path in the Steaming Assets folder
namespace Crazy {
	public class StreamTextures : MonoBehaviour {
		public List<string> textureNames;
		public List<Material> materials;

		public List<Texture> compressedTextures;

		void Start() {
			//if there's no StreamData singleton... create it
			if (StreamData.s == null) {
				GameObject allAssets = new GameObject("StreamData");
				allAssets.AddComponent<StreamData>();
			}

			StartCoroutine(loadTextures());
		}

		IEnumerator loadTextures() {
			//wait for the singleton to exist
			while (StreamData.s == null) {
				yield return null;
			}

			//if there's no .textures list, make one
			if (StreamData.s.textures == null) {
				StreamData.s.textures = new List<Texture2D>();
			}

			//go through the name list for textures
			int cTextureIndex = 0;
			while (cTextureIndex < textureNames.Count) {
				// Waits one frame per name, which spreads the loads over several frames.
				yield return null;

				//check to see ifthe singleton already has a texture with this name
				bool textureIsCached = false;

				if (StreamData.s.textures != null && StreamData.s.textures.Count > 0) {
					foreach (Texture2D cachedTex in StreamData.s.textures) {
						// Cached names have their last four characters cut off, so "rock.png"
						// matches a cached "rock". A name shorter than four characters throws
						// here.
						if (cachedTex.name == textureNames[cTextureIndex].Substring(0, textureNames[cTextureIndex].Length - 4)) {
							//texture already exists, so just use it!
							assignTexture(cachedTex);
							// The index moves on here, so the continue below skips the increment
							// at the end of the loop.
							textureIsCached = true;
							//goto next texture file name
							cTextureIndex++;
							//break out of foreach
							break;
						}
					}
					//if we broke out of the foreach, then skip this while loop and move on immediately since the texture is already cached
					if (textureIsCached)
						continue;
				}

				//******* below this line is only if the texture wasn't found *******

				//get full url
				string url = Application.dataPath + "/StreamingAssets/Textures/" + textureNames[cTextureIndex];
				byte[] imgData = null;

				//instantiate new (empty and useless) texture.... this seems to be necessary to do something with it before loading later
				Texture2D tex = new Texture2D(32, 32);
				tex.name = textureNames[cTextureIndex];

				//trim off file extension from name
				tex.name = tex.name.Substring(0, tex.name.Length - 4);

				//check to see if the path is a file or not
				if (url.Contains("://") || url.Contains(":///")) {
					UnityWebRequest www = UnityWebRequest.Get(url);
					yield return www.SendWebRequest();
					//if there is no error
					if (!www.isHttpError && !www.isNetworkError) {
						imgData = www.downloadHandler.data;
					} else {
						print(cTextureIndex + " MISSING: " + url);
					}
					www.Dispose();
				} else {
					if (File.Exists(url)) {
						imgData = File.ReadAllBytes(url);
					} else {
						print(cTextureIndex + " MISSING: '" + url + "'");
					}
				}

				// A missing or failed file is never cached, so each later StreamTextures tries to
				// load it again.
				if (imgData != null) {
					// LoadImage replaces the 32x32 size and contents with the decoded image.
					tex.LoadImage(imgData);

					//do a quick check to be sure this texture hasn't already been added to the list, cause that means there are multiple coroutines running trying to do this at the same time
					if (StreamData.s.textures.Exists(t => t.name == tex.name)) {
						Debug.LogError("OOPS! somehow this texture has already been added: " + tex.name);
					} else {
						//add texture to singleton
						StreamData.s.textures.Add(tex);
					}

					assignTexture(tex);
				}

				//goto next texture file name
				cTextureIndex++;
			}
		}

		void assignTexture(Texture2D tex) {
			//assign texture to appropriate materials
			int materialsAdded = 0;
			foreach (Material mat in materials) {
				//avoid null access
				if (mat.mainTexture == null)
					continue;

				// A material is updated only if it already holds a texture with the file's name
				// minus its extension.
				if (mat.mainTexture.name == tex.name) {
					mat.mainTexture = tex;
					materialsAdded++;
				}
			}
		}
	}
}
