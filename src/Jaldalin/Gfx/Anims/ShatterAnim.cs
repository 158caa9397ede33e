/*
 * Breaks one frame of a sprite sheet into a grid of rectangular fragments and animates them flying
 * apart while fading out. shatter copies the source image's bounds, texture and frame, draws a
 * random speed per fragment, computes each fragment's texture coordinates, builds the intact mesh
 * and makes the object visible. Each update then rebuilds the whole mesh with larger offsets and
 * lower opacity. When the frame count reaches length, the object hides itself and stops.
 */
using Jaldalin.Utils;
using System;
using UnityEngine;

namespace Jaldalin.Gfx.Anims {
	public class ShatterAnim : AnimObject {
		public ShatterAnim(string name, int hrz, int vrt, int length = 30) : base(name) {
			// Grid counts are kept between 2 and 64 and rounded down to an even number: 7 becomes
			// 6, while 1 or 65 fall back to 2.
			this.hrz = hrz >= 2 && hrz <= 64 ? hrz - hrz % 2 : 2;
			this.vrt = vrt >= 2 && vrt <= 64 ? vrt - vrt % 2 : 2;
			// Lengths below 30 frames are raised to 30.
			this.length = length >= 30 ? length : 30;
			speeds = new float[this.hrz * this.vrt];
			meshFilter = gameObject.AddComponent<MeshFilter>();
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
			setVisible(false);
		}

		public override void destroy() {
			if (meshRenderer.material != null) {
				UnityEngine.Object.Destroy(meshRenderer.material);
			}
			if (meshFilter.sharedMesh != null) {
				UnityEngine.Object.Destroy(meshFilter.sharedMesh);
			}
			UnityEngine.Object.Destroy(meshRenderer);
			UnityEngine.Object.Destroy(meshFilter);
			base.destroy();
		}

		private void createUVs() {
			int numFragments = hrz * vrt;
			uvs = new Vector2[numFragments, 4];
			// The frame's cell in the sheet is column imageIndex % hrzImages and row imageIndex /
			// hrzImages. With 4 columns, frame 5 is column 1, row 1, so its u range is 0.25 to 0.5
			// before being split into hrz parts.
			int hrzIndex = imageIndex % hrzImages;
			int vrtIndex = imageIndex / hrzImages;
			float startWidth = (float) hrzIndex / (float) hrzImages;
			float startHeight = (float) vrtIndex / (float) vrtImages;
			float finChWidth = (float) (hrzIndex + 1) / (float) hrzImages;
			float finChHeight = (float) (vrtIndex + 1) / (float) vrtImages;
			float chWidth = (finChWidth - startWidth) / hrz;
			float chHeight = (finChHeight - startHeight) / vrt;
			for (int v = 0; v < vrt; v++) {
				for (int h = 0; h < hrz; h++) {
					int fragIndex = v * hrz + h;
					float left = startWidth + h * chWidth, bottom = startHeight + v * chHeight;
					float right = left + chWidth, top = bottom + chHeight;
					// V is taken as 1 minus the value, so sheet row 0 and fragment row 0 sit at
					// the top of the texture.
					uvs[fragIndex, 0] = new Vector2(left, 1f - bottom);
					uvs[fragIndex, 1] = new Vector2(right, 1f - bottom);
					uvs[fragIndex, 2] = new Vector2(left, 1f - top);
					uvs[fragIndex, 3] = new Vector2(right, 1f - top);
				}
			}
		}

		private void updateMesh(int frame) {
			this.frame = frame;
			// Sizes are converted to world units and the modeller pivot is set to the centre of
			// the whole image. After that, w and h become the size of one fragment.
			float w = gfx.getUnits(bounds.w), h = gfx.getUnits(bounds.h);
			Modeller modeller = new Modeller(new Vector3(w / 2f, h / 2f, 0f));
			w /= hrz;
			h /= vrt;
			Mesh mesh2destroy;
			if (frame > 0) {
				float cx = gfx.getUnits(2 * bounds.w) / 30f;
				float cy = gfx.getUnits(2 * bounds.h) / 30f;
				cx *= (float) bounds.w / (float) hrz;
				cy *= (float) bounds.h / (float) vrt;
				for (int v = 0; v < vrt; v++) {
					for (int h2 = 0; h2 < hrz; h2++) {
						int fragIndex = v * hrz + h2;
						// Each fragment's offset grows with its column and row distance from the
						// grid centre and with frame times its own speed, so outer fragments
						// travel farther. The y offset is negated because row 0 is placed at the
						// top.
						float percent = frame * speeds[fragIndex], x = (h2 - hrz / 2) * percent * cx, y = -(v - vrt / 2) * percent * cy;
						float left = h2 * w + x, bottom = (vrt - 1 -v) * h + y;
						float right = left + w, top = bottom + h;
						modeller.addRectangle(
							new Vector3(left, top, 0f), new Vector3(right, top, 0f),
							new Vector3(left, bottom, 0f), new Vector3(right, bottom, 0f),
							uvs[fragIndex, 0], uvs[fragIndex, 1],
							uvs[fragIndex, 2], uvs[fragIndex, 3]
						);
					}
				}
			} else {
				for (int v = 0; v < vrt; v++) {
					for (int h2 = 0; h2 < hrz; h2++) {
						int fragIndex = v * hrz + h2;
						// Frame 0 lays the fragments edge to edge with no offset, reproducing the
						// source image.
						float left = h2 * w, bottom = (vrt - 1 -v) * h;
						float right = left + w, top = bottom + h;
						modeller.addRectangle(
							new Vector3(left, top, 0f), new Vector3(right, top, 0f),
							new Vector3(left, bottom, 0f), new Vector3(right, bottom, 0f),
							uvs[fragIndex, 0], uvs[fragIndex, 1],
							uvs[fragIndex, 2], uvs[fragIndex, 3]
						);
					}
				}
			}
			// The previous mesh is destroyed only after the new one is assigned, so each rebuild
			// does not leave the old mesh behind.
			mesh2destroy = meshFilter.sharedMesh;
			meshFilter.mesh = modeller.createMesh("ShatterAnim", Axis.Y);
			if (mesh2destroy != null) {
				UnityEngine.Object.Destroy(mesh2destroy);
			}
		}

		public void shatter(ImageAnim anim) {
			shatter(anim.getBounds(), anim.getShader(), anim.getTexture(), anim.getHrzImageCount(), anim.getVrtImageCount(), anim.getImageIndex(), anim.getScaleX(), anim.getAngle());
		}

		public void shatter(AnimRect bounds, Shader shader, Texture2D texture, int hrzImages, int vrtImages, int imageIndex, float scale, int angle) {
			setBounds(bounds);
			this.shader = shader;
			this.texture = texture;
			this.hrzImages = hrzImages;
			this.vrtImages = vrtImages;
			this.imageIndex = imageIndex;
			for (int i = 0; i < hrz * vrt; i++) {
				// Each fragment gets speed (10 + RNG.random(90)) * 0.0001, so the pieces drift at
				// different rates.
				speeds[i] = (float) (10 + RNG.random(90)) * 0.0001f;
			}
			// Speeds and UVs must be filled before updateMesh reads them. updateMesh(0) also
			// resets the frame counter, so calling shatter restarts an animation that is already
			// running.
			createUVs();
			updateMesh(0);
			updateMaterial(shader, meshRenderer, texture);
			setScale(scale);
			setAngle(angle);
			setOpacity(1f);
			setVisible(true);
			running = true;
		}

		public override void update() {
			if (running) {
				updateMesh(++frame);
				// Opacity falls linearly: with length 30, frame 15 gives 0.5 and frame 30 gives 0,
				// at which point the object is hidden and reset.
				setOpacity(1f - (float) frame / length);
				if (frame == length) {
					setVisible(false);
					running = false;
					frame = 0;
				}
			}
		}

		protected int hrz;
		protected int vrt;
		protected Vector2[,] uvs;
		protected float[] speeds;
		private bool running;
		private int length;
		private int frame;
		protected int hrzImages;
		protected int vrtImages;
		protected int imageIndex;
		protected Shader shader;
		protected Texture2D texture;
		protected MeshFilter meshFilter;
		protected MeshRenderer meshRenderer;
	}
}
