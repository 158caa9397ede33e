using System.Collections.Generic;
using UnityEngine;

namespace Jaldalin.Gfx.Anims {

/// <summary>
/// One mesh of many rectangles over a sprite sheet split into hrzImages by vrtImages equal cells;
/// each rectangle shows its own cell. The rectangles are given in pixels with y growing upward,
/// x and y naming each rectangle's top-left corner; the anim's bounds are the box around all of
/// them.
/// </summary>
public class MultiRectAnim : AnimObject
{
  public MultiRectAnim (string name, string file, int x, int y, List<AnimRect> rects,
                        int hrzImages, int vrtImages, Align align = Align.Center)
    : base(name)
  {
    texture = (Texture2D) Resources.Load(file);
    this.hrzImages = hrzImages;
    this.vrtImages = vrtImages;
    imageIndexes = new int[rects.Count];

    // The box around all rectangles; e.g. rects with top edges 0 and 120, 60 high, span -60..120.
    int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue;
    for (int i = 0; i < rects.Count; i++) {
      minX = System.Math.Min(minX, rects[i].x);
      maxX = System.Math.Max(maxX, rects[i].x + rects[i].w);
      minY = System.Math.Min(minY, rects[i].y - rects[i].h);
      maxY = System.Math.Max(maxY, rects[i].y);
    }
    setBounds(x, y, maxX - minX, maxY - minY, align);

    meshFilter = gameObject.AddComponent<MeshFilter>();
    meshRenderer = gameObject.AddComponent<MeshRenderer>();
    meshCollider = gameObject.AddComponent<MeshCollider>();

    float wu = gfx.getUnits (bounds.w);
    float hu = gfx.getUnits (bounds.h);

    Modeller m = new Modeller (new Vector3 (wu / 2f, hu / 2f, 0f));
    for (int i = 0; i < rects.Count; i++) {
      float l = gfx.getUnits(rects[i].x - minX);
      float r = gfx.getUnits(rects[i].x + rects[i].w - minX);
      float t = gfx.getUnits(rects[i].y - minY);
      float b = gfx.getUnits(rects[i].y - rects[i].h - minY);
      m.addRectangle (new Vector3 (l, t, 0f), new Vector3 (r, t, 0f),
                      new Vector3 (l, b, 0f), new Vector3 (r, b, 0f));
    }
    meshFilter.mesh = m.createMesh("MultiRectAnim", Axis.Y);

    updateMaterial(DEFAULT_SHADER, meshRenderer, texture);
    updateUVCoords();
  }

  /// <summary>
  /// Detach the collider first so the mesh is no longer referenced when it is destroyed.
  /// </summary>
  public override void destroy ()
  {
    meshCollider.sharedMesh = null;

    UnityEngine.Object.Destroy(meshRenderer.material);
    UnityEngine.Object.Destroy(meshFilter.sharedMesh);
    UnityEngine.Object.Destroy(meshCollider);
    UnityEngine.Object.Destroy(meshRenderer);
    UnityEngine.Object.Destroy(meshFilter);

    base.destroy();
  }

  public int getImageIndex (int rect)
  {
    return imageIndexes[rect];
  }

  public override void setFocusable (bool focusable) {
    this.focusable = focusable;
    // As in ImageAnim, the collider stays while either focus or click needs it.
    if (focusable) {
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

  /// <summary>
  /// Shows a cell in one rectangle. Indices outside the sheet are ignored. With update false the
  /// mesh keeps its UVs until updateUVCoords, so many changes cost one rebuild.
  /// </summary>
  public void setImageIndex (int rect, int imageIndex, bool update)
  {
    if (imageIndex >= 0 && imageIndex < hrzImages * vrtImages) {
      imageIndexes[rect] = imageIndex;
      if (update) {
        updateUVCoords();
      }
    }
  }

  /// <summary>
  /// Shows the same cell in every rectangle.
  /// </summary>
  public void setImageIndexes (int imageIndex, bool update)
  {
    for (int i = 0; i < imageIndexes.Length; i++) {
      setImageIndex(i, imageIndex, false);
    }
    if (update) {
      updateUVCoords();
    }
  }

  /// <summary>
  /// Shows imageIndexes[i] in rectangle i, for as many rectangles as both have.
  /// </summary>
  public void setImageIndexes (int[] imageIndexes, bool update)
  {
    for (int i = 0; i < imageIndexes.Length && i < this.imageIndexes.Length; i++) {
      setImageIndex(i, imageIndexes[i], false);
    }
    if (update) {
      updateUVCoords();
    }
  }

  /// <summary>
  /// Six UVs a rectangle in the Modeller's vertex order; cells count row by row from the top
  /// left of the sheet, as in ImageAnim.
  /// </summary>
  public void updateUVCoords ()
  {
    Vector2[] uvs = new Vector2[imageIndexes.Length * 6];
    for (int i = 0; i < imageIndexes.Length; i++) {
      int ix = imageIndexes[i] % hrzImages;
      int iy = imageIndexes[i] / hrzImages;
      float l = ((float) ix) / hrzImages;
      float t = ((float) iy) / vrtImages;
      float r = ((float) (ix + 1)) / hrzImages;
      float b = ((float) (iy + 1)) / vrtImages;
      uvs[i * 6] = new Vector2(l, 1 - t);
      uvs[i * 6 + 1] = new Vector2(r, 1 - t);
      uvs[i * 6 + 2] = new Vector2(l, 1 - b);
      uvs[i * 6 + 3] = uvs[i * 6 + 1];
      uvs[i * 6 + 4] = new Vector2(r, 1 - b);
      uvs[i * 6 + 5] = uvs[i * 6 + 2];
    }
    meshFilter.mesh.uv = uvs;
  }

  protected int hrzImages, vrtImages;
  protected int[] imageIndexes;

  protected Texture2D texture;
  protected MeshFilter meshFilter;
  protected MeshRenderer meshRenderer;
  protected MeshCollider meshCollider;
}
}
