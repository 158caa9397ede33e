using UnityEngine;

namespace Jaldalin.Gfx.Anims {

  /// <summary>
  /// Solid-colour rectangle whose size starts at zero; it has no mesh until setSize gets a positive
  /// width and height.
  /// </summary>
  public class ColorAnim : AnimObject {
    struct ColorTexture {
      public Color color;
      public Texture2D texture;
      public ColorTexture (Color color, Texture2D texture) {
        this.color = color;
        this.texture = texture;
      }
    }

    /// <summary>
    /// Shared cache of 4x4 colour textures, one per colour, reused by every instance and never
    /// freed here.
    /// </summary>
    static System.Collections.Generic.List<ColorTexture> colorTextures =
      new System.Collections.Generic.List<ColorTexture>();

    protected Texture2D texture;
    protected MeshFilter meshFilter;
    protected MeshRenderer meshRenderer;

    public ColorAnim (string name, Color color, Align align = Align.Center)
        : base(name)
    {
      // first, look for a pre-existing texture with the same color
      for (int ii = 0; ii < colorTextures.Count; ii++) {
        ColorTexture ctex = colorTextures [ii];
        // No break, so if the same colour were listed twice the last match would win; Add below
        // runs only when nothing matched.
        if (ctex.color.Equals(color)) {
          texture = colorTextures[ii].texture;
        }
      }

      // if we didn't find a pre-existing texture, create a suitable one
      if (texture == null) {
        texture = Texturer.createTexture(4, 4, color, true);
        colorTextures.Add (new ColorTexture (color, texture));
      }

      meshFilter = gameObject.AddComponent<MeshFilter>();
      meshRenderer = gameObject.AddComponent<MeshRenderer>();

      meshRenderer.material = new Material(DEFAULT_SHADER);
      meshRenderer.material.mainTexture = texture;

      // set a default bounds
      setBounds(0, 0, 0, 0, align);
    }

    /// <summary>
    /// The texture itself is not destroyed, since other instances may share it through the colour
    /// cache.
    /// </summary>
    public override void destroy() {
      // destroy our created mesh (must kill this manually since it is created
      // at runtime, not from Resources)
      UnityEngine.Object.Destroy(meshRenderer.material);
      if (meshFilter.sharedMesh != null) {
        UnityEngine.Object.Destroy(meshFilter.sharedMesh);
      }

      UnityEngine.Object.Destroy(meshRenderer);
      UnityEngine.Object.Destroy(meshFilter);

      base.destroy();
    }

    public void setSize (int w, int h) {
      if (w > 0 && h > 0) {
        // update our bounds, and construct our new mesh
        setBounds(bounds.x, bounds.y, w, h, bounds.align);
        updateMesh();

      } else {
        // update our bounds, and destroy our mesh if we erase it entirely
        setBounds(bounds.x, bounds.y, 0, 0, bounds.align);

        // A zero or negative size in either dimension drops the mesh entirely rather than building
        // a degenerate one.
        Mesh mesh = meshFilter.sharedMesh;
        if (mesh != null) {
          // Clear the filter before destroying, so it never holds a reference to a destroyed mesh.
          meshFilter.mesh = null;
          UnityEngine.Object.Destroy(mesh);
        }
      }
    }

    // internal bits
    void updateMesh () {
      float wu = gfx.getUnits (bounds.w);
      float hu = gfx.getUnits (bounds.h);

      // The pivot is the rectangle's centre, e.g. 2 by 1 units gives (1, 0.5, 0).
      Modeller m = new Modeller (new Vector3 (wu / 2f, hu / 2f, 0f));
      m.addRectangle (new Vector3 (0f, hu, 0f), new Vector3 (wu, hu, 0f),
                      new Vector3 (0f, 0f, 0f), new Vector3 (wu, 0f, 0f));

      // Keep the old mesh until the new one is assigned, then free it, so exactly one mesh stays
      // alive per instance.
      Mesh oldMesh = meshFilter.sharedMesh;
      meshFilter.mesh = m.createMesh ("ColorAnim", Axis.Y);
      if (oldMesh != null) {
        UnityEngine.Object.Destroy(oldMesh);
      }
    }
  }
}
