/*
 * Draws a texture on a quad that fills the logical screen and can crop the texture's UVs so the
 * image covers the quad without stretching. The texture comes from a Resources path or is passed
 * in directly. The mesh collider starts without a mesh; setFocusable and setClickable attach the
 * quad mesh while either flag is set and detach it only when both are cleared. setShader swaps in
 * a new material that keeps the same texture.
 */
using UnityEngine;

namespace Jaldalin.Gfx.Anims
{
	public class ScreenAnim: AnimObject
	{
		protected Shader shader;
		protected Texture2D texture;
		protected MeshFilter meshFilter;
		protected MeshRenderer meshRenderer;
		protected MeshCollider meshCollider;

		public ScreenAnim (string name, string file, bool ignoreAspectRatio = false) : this (name, (Texture2D)Resources.Load (file), ignoreAspectRatio) {}

		public ScreenAnim (string name, Texture2D texture, bool ignoreAspectRatio = false) : base (name)
		{
			this.texture = texture;

			setBounds (0, 0, screenWidth, screenHeight, Align.Center);

			meshFilter = gameObject.AddComponent<MeshFilter> ();
			meshRenderer = gameObject.AddComponent<MeshRenderer> ();
			// No mesh is given to the collider here, so the quad takes no hits until setFocusable
			// or setClickable attaches one.
			meshCollider = gameObject.AddComponent<MeshCollider> ();

			float w = gfx.getUnits (bounds.w);
			float h = gfx.getUnits (bounds.h);

			Modeller modeller = new Modeller (new Vector3 (w / 2.0f, h / 2.0f, 0));
			modeller.addRectangle (new Vector3 (0, h, 0), new Vector3 (w, h, 0), new Vector3 (0, 0, 0), new Vector3 (w, 0, 0));
			meshFilter.mesh = modeller.createMesh ("ScreenAnim", Axis.Y);

			meshRenderer.material = new Material (DEFAULT_SHADER);
			meshRenderer.material.mainTexture = texture;

			// With this flag the whole texture is stretched over the quad through the mesh's
			// default UVs.
			if (ignoreAspectRatio) {
				return;
			}

			double textureAspectRatio = (double)texture.width / texture.height;
			double screenAspectRatio = (double)bounds.w / bounds.h;

			// A texture wider than the bounds is cropped equally left and right; for example a
			// ratio of 2.0 on a 1.5 screen gives hw = 0.5 / 2 / 2 = 0.125, so u runs 0.125–0.875
			// and the visible 0.75 of width gives 0.75 × 2.0 = 1.5.
			if (textureAspectRatio > screenAspectRatio) {
				Vector2[] uVs = new Vector2[6];
				float hw = (float)((textureAspectRatio - screenAspectRatio) / 2.0 / textureAspectRatio);
				float hwa = 1.0f - hw;
				float height = 1.0f;
				float depth = 0.0f;
				uVs[0] = new Vector2 (hw, height);
				uVs[1] = new Vector2 (hwa, height);
				uVs[2] = new Vector2 (hw, depth);
				// Entries 3 and 5 repeat entries 1 and 2, so the six entries name the quad's four
				// corners with two of them used twice.
				uVs[3] = uVs[1];
				uVs[4] = new Vector2 (hwa, depth);
				uVs[5] = uVs[2];
				meshFilter.mesh.uv = uVs;
			} else if (textureAspectRatio < screenAspectRatio) {
				Vector2[] uVs = new Vector2[6];
				float hw = 0.0f;
				float height = 1.0f;
				float depth = (float)((screenAspectRatio - textureAspectRatio) / 2.0 / screenAspectRatio);
				float hwa = 1.0f - depth;
				uVs[0] = new Vector2 (hw, hwa);
				uVs[1] = new Vector2 (height, hwa);
				uVs[2] = new Vector2 (hw, depth);
				uVs[3] = uVs[1];
				uVs[4] = new Vector2 (height, depth);
				uVs[5] = uVs[2];
				meshFilter.mesh.uv = uVs;
			}
		}

		public override void destroy ()
		{
			// The collider's reference to the mesh is dropped before the mesh itself is destroyed.
			meshCollider.sharedMesh = null;

			Object.Destroy (meshRenderer.material);
			Object.Destroy (meshFilter.sharedMesh);

			Object.Destroy (meshCollider);
			Object.Destroy (meshRenderer);
			Object.Destroy (meshFilter);
			
			base.destroy ();
		}

		public Material getMaterial ()
		{
			return meshRenderer.material;
		}

		public Shader getShader ()
		{
			return shader;
		}

		public void setShader (Shader shader)
		{
			// A null shader is stored as null, so getShader then returns null, but the material
			// falls back to DEFAULT_SHADER.
			this.shader = shader;
			Material old = meshRenderer.material;
			meshRenderer.material = new Material (shader ?? DEFAULT_SHADER);
			meshRenderer.material.mainTexture = texture;
			// The old material is destroyed only after the new one is in place and has been given
			// the texture.
			Object.Destroy (old);
		}
		
		public override void setFocusable (bool focusable)
		{
			this.focusable = focusable;
			if (focusable)
				meshCollider.sharedMesh = meshFilter.mesh;
			else if (!clickable)
				meshCollider.sharedMesh = null;
		}
		
		public override void setClickable (bool clickable)
		{
			this.clickable = clickable;
			if (clickable)
				meshCollider.sharedMesh = meshFilter.mesh;
			else if (!focusable)
				meshCollider.sharedMesh = null;
		}
	}
}
