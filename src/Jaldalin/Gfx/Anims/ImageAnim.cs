/*
 * Draws one cell of a texture split into a grid of hrzImages by vrtImages frames, on a quad sized
 * to a single cell. The constructor sizes the bounds from the texture and the grid, builds the
 * quad, applies the shader, then selects frame 0, which writes the UVs. The texture must be stored
 * before setShader and setImageIndex, since both read it. The mesh collider holds the mesh only
 * while the image is clickable or focusable. destroy releases the material, mesh and components
 * added here before the base teardown runs.
 */
using UnityEngine;

namespace Jaldalin.Gfx.Anims {

public class ImageAnim : AnimObject
{
  public ImageAnim (string name, string file, int x, int y, AnimObject.Align align = Align.Center)
    : this(name, (Texture2D) Resources.Load(file), x, y, 1, 1, align) {}

  public ImageAnim (string name, string file, int x, int y,
                    int hrzImages, int vrtImages, Align align = Align.Center)
    : this(name, (Texture2D) Resources.Load(file), x, y, hrzImages, vrtImages, align) {}

  public ImageAnim (string name, Texture2D texture, int x, int y,
                    int hrzImages, int vrtImages, Align align = Align.Center)
    : base(name)
  {
    this.texture = texture;
    this.hrzImages = hrzImages;
    this.vrtImages = vrtImages;
    // Bounds are one cell in pixels: a 256×128 texture with 4×2 frames gives 64×64. Integer
    // division drops any remainder.
    setBounds(x, y, texture.width / hrzImages, texture.height / vrtImages, align);

    meshFilter = gameObject.AddComponent<MeshFilter>();
    meshRenderer = gameObject.AddComponent<MeshRenderer>();
    meshCollider = gameObject.AddComponent<MeshCollider>();

    float wu = gfx.getUnits (bounds.w);
    float hu = gfx.getUnits (bounds.h);

    Modeller m = new Modeller (new Vector3 (wu / 2f, hu / 2f, 0f));
    m.addRectangle (new Vector3 (0f, hu, 0f), new Vector3 (wu, hu, 0f),
                    new Vector3 (0f, 0f, 0f), new Vector3 (wu, 0f, 0f));
    meshFilter.mesh = m.createMesh("ImageAnim", Axis.Y);

    setShader (AnimObject.DEFAULT_SHADER);
    setImageIndex (0, 0, 0);
  }

  public override void destroy ()
  {
    // kill our mesh collider connection
    meshCollider.sharedMesh = null;

    // destroy our assets
    UnityEngine.Object.Destroy(meshRenderer.material);
    UnityEngine.Object.Destroy(meshFilter.sharedMesh);
    UnityEngine.Object.Destroy(meshCollider);
    UnityEngine.Object.Destroy(meshRenderer);
    UnityEngine.Object.Destroy(meshFilter);

    // destroy the rest of our data
    base.destroy();
  }

  public Texture2D getTexture () {
    return (Texture2D) meshRenderer.material.mainTexture;
  }

  public Material getMaterial () {
    return meshRenderer.material;
  }

  public int getImageCount () {
    return hrzImages * vrtImages;
  }

  public int getHrzImageCount ()
  {
    return hrzImages;
  }

  public int getVrtImageCount ()
  {
    return vrtImages;
  }

  public int getImageIndex ()
  {
    return imageIndex;
  }

  public Shader getShader ()
  {
    return shader;
  }

  public void setTexture (string file, bool release) {
    setTexture((Texture2D) Resources.Load(file), release);
  }

  public void setTexture (Texture2D texture, bool release)
  {
    if (texture != null) {
      // A null texture is ignored. With release set, unused assets are unloaded after the swap, so
      // the old texture can be freed.
      meshRenderer.material.mainTexture = texture;
      if (release) {
        Resources.UnloadUnusedAssets();
      }
      this.texture = texture;
    }
  }

  public void setShader (Shader shader)
  {
    this.shader = shader;
    updateMaterial(shader, meshRenderer, texture);
  }

  public override void setFocusable (bool focusable) {
    this.focusable = focusable;
    if (focusable) {
      // The collider shares the rendered mesh, so hits match the visible quad. It is cleared only
      // when the image is neither clickable nor focusable.
      meshCollider.sharedMesh = meshFilter.mesh;
    } else if (!clickable) {
      meshCollider.sharedMesh = null;
    }
  }

  public override void setClickable (bool clickable) {
    this.clickable = clickable;
    if (clickable) {
      meshCollider.sharedMesh = meshFilter.mesh;
    } else if (!focusable) {
      meshCollider.sharedMesh = null;
    }
  }

  public void setImageIndex (int imageIndex, int dx = 0, int dy = 0)
  {
    // An index outside the grid is ignored, and the current frame and offset stay as they are.
    if (imageIndex >= 0 && imageIndex < hrzImages * vrtImages) {
      this.imageIndex = imageIndex;
      this.uvOffset = new Position(dx, dy);
      updateUVCoords();
    }
  }

  void updateUVCoords () {
    // Frames are counted row by row. With 4×2 frames, index 5 gives ix = 1 and iy = 1, so l =
    // 0.25, r = 0.5, t = 0.5 and b = 1.0.
    int ix = imageIndex % hrzImages;
    int iy = imageIndex / hrzImages;

    Vector2[] uvs = new Vector2[6];
    // The pixel offset is turned into a fraction of the texture: dx = 2 on a 256-wide texture
    // shifts U by about 0.0078.
    float du = ((float) uvOffset.x) / texture.width;
    float dv = ((float) uvOffset.y) / texture.height;
    float l = ((float) ix) / hrzImages + du;
    float t = ((float) iy) / vrtImages + dv;
    float r = ((float) (ix + 1)) / hrzImages + du;
    float b = ((float) (iy + 1)) / vrtImages + dv;

    // The six UVs cover two triangles: top-left, top-right, bottom-left, then top-right,
    // bottom-right, bottom-left. V is flipped because grid row 0 is at the top of the texture,
    // while texture V increases upward.
    uvs[0] = new Vector2(l, 1 - t);
    uvs[1] = new Vector2(r, 1 - t);
    uvs[2] = new Vector2(l, 1 - b);

    uvs[3] = uvs[1];
    uvs[4] = new Vector2(r, 1 - b);
    uvs[5] = uvs[2];

    meshFilter.mesh.uv = uvs;
  }

  protected int hrzImages, vrtImages;
  protected int imageIndex;
  Position uvOffset;

  protected Shader shader;
  protected Texture2D texture;
  protected MeshFilter meshFilter;
  protected MeshRenderer meshRenderer;
  protected MeshCollider meshCollider;
}
}
