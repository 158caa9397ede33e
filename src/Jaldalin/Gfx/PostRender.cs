/*
 * Applies one full-screen post effect to a camera's rendered image. Awake builds the shared
 * materials from named shaders and applies the inspector's defaultEffect. setEffect maps an effect
 * to one of those materials, and OnRenderImage uses that material and strength to blur, brighten
 * or greyscale the image, or copies it unchanged when no material is set.
 */
namespace Jaldalin.Gfx {

	using UnityEngine;

	public class PostRender : MonoBehaviour {

		// POST RENDER PROPERTIES -------------------------------------------------------------------

		private static Material BOX_BLUR;
		/// <summary>
		/// The materials are static and are built by the first Awake that finds them missing, so
		/// all instances share one set.
		/// </summary>
		private static Material BRIGHTEN;
		private static Material GREYSCALE;

		public RenderEffect defaultEffect;
		/// <summary>
		/// strength sets the blur pass count and resolution and the brighten factor; the greyscale
		/// effect ignores it.
		/// </summary>
		[Range(0, 100)]
		public int strength;

		private RenderEffect effect;
		private Material material;

		// POST RENDER PUBLIC METHODS ---------------------------------------------------------------

		public RenderEffect getEffect() {
			return effect;
		}

		public void setEffect(RenderEffect effect) {
			// Materials are taken from the statics, so an effect set before any Awake has built
			// them leaves material null and the image passes through unchanged.
			switch (effect) {
				case RenderEffect.None:
					material = null; break;
				case RenderEffect.BoxBlur:
					material = BOX_BLUR; break;
				case RenderEffect.Brighten:
					material = BRIGHTEN; break;
				case RenderEffect.Greyscale:
					material = GREYSCALE; break;
			}
			this.effect = effect;
		}

		// POST RENDER INTERFACE METHODS ------------------------------------------------------------

		private void Awake() {
			if (BOX_BLUR == null) BOX_BLUR = new Material(Shader.Find("Jaldalin/BoxBlur"));
			if (BRIGHTEN == null) BRIGHTEN = new Material(Shader.Find("Jaldalin/Brighten"));
			if (GREYSCALE == null) GREYSCALE = new Material(Shader.Find("Jaldalin/Greyscale"));
			setEffect(defaultEffect);
		}

		private void OnRenderImage(RenderTexture src, RenderTexture dst) {
			if (material != null) {
				if (material == BOX_BLUR) {
					// Below 30, strength/10 passes run at full size; from 30, (strength-30)/10
					// passes run at half size. For example 25 gives 2 passes at full size, 55
					// gives 2 at half size and 100 gives 7 at half size.
					int iter = (strength < 30) ? strength / 10 : (strength - 30) / 10;
					int res = (strength < 30) ? 0 : 1;
					int width = src.width >> res;
					int height = src.height >> res;
					RenderTexture tmp1 = RenderTexture.GetTemporary(width, height);
					Graphics.Blit(src, tmp1);
					// Each pass blurs into a fresh temporary and releases the previous one, so at
					// most two temporaries are held at once.
					for (int i = 0; i < iter; i++) {
						RenderTexture tmp2 = RenderTexture.GetTemporary(width, height);
						Graphics.Blit(tmp1, tmp2, material);
						RenderTexture.ReleaseTemporary(tmp1);
						tmp1 = tmp2;
					}
					// With zero passes this is a plain copy, downscaled first when strength is 30
					// or more.
					Graphics.Blit(tmp1, dst);
					RenderTexture.ReleaseTemporary(tmp1);
				} else if (material == BRIGHTEN) {
					// Maps strength 0 to 100 onto a factor from 1.0 to 2.0, e.g. 50 sets 1.5.
					material.SetFloat("_Strength", 1f + strength * 0.01f);
					Graphics.Blit(src, dst, material);
				} else {
					Graphics.Blit(src, dst, material);
				}
			} else {
				Graphics.Blit(src, dst);
			}
		}

		// POST RENDER INNER CLASSES ----------------------------------------------------------------

		public enum RenderEffect {
			None,
			BoxBlur,
			Brighten,
			Greyscale
		}

	}

}
