/*
 * Shows a flat quad textured with a render texture that the render camera draws into, so whatever
 * that camera sees appears on the quad. The constructor builds the quad and material first, then
 * moves the main camera and retargets the render camera. The texture is the state all three share.
 * destroy frees the material, mesh, both components and the texture's GPU memory, then runs the
 * base teardown.
 */
using UnityEngine;
namespace Jaldalin.Gfx.Anims
{   
	public class RenderAnim: AnimObject
	{
		protected Shader shader;
		protected RenderTexture texture;
		protected MeshFilter meshFilter;
		protected MeshRenderer meshRenderer;

		public RenderAnim (string name): base (name)
		{
			// Sized to the logical screen (screenWidth × screenHeight) with a 24-bit depth buffer;
			// antialiasing is set before Create because Unity fixes it when the texture is
			// created.
			texture = new RenderTexture (screenWidth, screenHeight, 24);
			texture.antiAliasing = 2;
			texture.Create ();

			// Unlike the texture, the bounds use the real display size, Screen.width ×
			// Screen.height.
			setBounds (0, 5 * screenHeight, Screen.width, Screen.height, Align.Center);
			meshFilter = gameObject.AddComponent<MeshFilter> ();
			meshRenderer = gameObject.AddComponent<MeshRenderer> ();

			float w = gfx.getUnits (bounds.w);
			float h = gfx.getUnits (bounds.h);

			Modeller modeller = new Modeller (new Vector3 (w / 2.0f, h / 2.0f, 0));
			modeller.addRectangle (new Vector3 (0, h, 0), new Vector3 (w, h, 0), new Vector3 (0, 0, 0), new Vector3 (w, 0, 0));
			meshFilter.mesh = modeller.createMesh ("RenderAnim", Axis.Y);

			meshRenderer.material = new Material (Shader.Find ("Unlit/Texture"));
			meshRenderer.material.mainTexture = texture;

			// Moves the main camera to minus five logical screen heights in world units.
			gfx.getMainCamera ().transform.position = new Vector3 (0, -5.0f * gfx.getUnits (screenHeight), 0);

			gfx.getRenderCamera ().targetTexture = texture;
			gfx.getRenderCamera ().gameObject.SetActive (true);
			// Scales the default orthographic size of 5 by screenHeight / Screen.height; for
			// example a 540-pixel logical height on a 1080-pixel display gives 5 / 2 = 2.5.
			gfx.getRenderCamera ().orthographicSize = 5.0f / (((float)Screen.height) / ((float)screenHeight));
		}

		public override void destroy ()
		{
			Object.Destroy (meshRenderer.material);
			Object.Destroy (meshFilter.sharedMesh);

			Object.Destroy (meshRenderer);
			Object.Destroy (meshFilter);
			
			// Release frees the texture's GPU memory; the managed object itself is not destroyed
			// here.
			texture.Release ();
			base.destroy ();
		}

		public Material getMaterial ()
		{
			return meshRenderer.material;
		}
		
		public Texture getTexture ()
		{
			return texture;
		}
		
		public Shader getShader ()
		{
			return shader;
		}
	}
}
