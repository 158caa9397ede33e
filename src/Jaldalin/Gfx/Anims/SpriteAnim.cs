/*
 * Displays a render texture of the given pixel size on a single quad centred on its pivot, so
 * callers can clear it or blit textures into it and show the result. The mesh collider holds the
 * quad only while the sprite is focusable or clickable.
 */
using System;
using UnityEngine;

namespace Jaldalin.Gfx.Anims {
	public class SpriteAnim : AnimObject {
		public SpriteAnim(string name, int x, int y, int width, int height, Align align = Align.Center) : base(name) {
			texture = Texturer.createRenderTexture(width, height);
			setBounds(x, y, width, height, align);
			meshFilter = gameObject.AddComponent<MeshFilter>();
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
			meshCollider = gameObject.AddComponent<MeshCollider>();
			float w = gfx.getUnits(width), h = gfx.getUnits(height);
			Modeller modeller = new Modeller(new Vector3(w / 2f, h / 2f, 0f));
			modeller.addRectangle(new Vector3(0f, h, 0f), new Vector3(w, h, 0f), new Vector3(0f, 0f, 0f), new Vector3(w, 0f, 0f));
			meshFilter.mesh = modeller.createMesh("SpriteAnim", Axis.Y);
			setShader(DEFAULT_SHADER);
		}

		public override void destroy() {
			// The collider's reference to the quad is dropped before the mesh is destroyed, and
			// the render texture is released last.
			meshCollider.sharedMesh = null;
			UnityEngine.Object.Destroy(meshRenderer.material);
			UnityEngine.Object.Destroy(meshFilter.sharedMesh);
			UnityEngine.Object.Destroy(meshRenderer);
			UnityEngine.Object.Destroy(meshFilter);
			texture.Release();
			base.destroy();
		}

		public RenderTexture getTexture() {
			return (RenderTexture) meshRenderer.material.mainTexture;
		}

		public Material getMaterial() {
			return meshRenderer.material;
		}

		public Shader getShader() {
			return shader;
		}

		public void setShader(Shader shader) {
			this.shader = shader;
			updateMaterial(shader, meshRenderer, texture);
		}

		public override void setFocusable(bool focusable) {
			this.focusable = focusable;
			if (focusable) {
				// Either flag alone keeps the collider mesh; it is removed only when both flags
				// are off.
				meshCollider.sharedMesh = meshFilter.mesh;
			} else if (!clickable) {
				meshCollider.sharedMesh = null;
			}
		}

		public override void setClickable(bool clickable) {
			this.clickable = clickable;
			if (clickable) {
				meshCollider.sharedMesh = meshFilter.mesh;
			} else if (!focusable) {
				meshCollider.sharedMesh = null;
			}
		}

		public void clearAll(Color32 color) {
			// Leaves this render texture set as the active target after clearing both depth and
			// colour.
			RenderTexture.active = texture;
			GL.Clear(true, true, color);
		}

		public void blit(Texture2D texture, Material material = null) {
			// Without a material argument, the sprite's own material is used for the copy.
			Graphics.Blit(texture, this.texture, material ?? meshRenderer.material);
		}

		protected Shader shader;
		protected RenderTexture texture;
		protected MeshFilter meshFilter;
		protected MeshRenderer meshRenderer;
		protected MeshCollider meshCollider;
	}
}
