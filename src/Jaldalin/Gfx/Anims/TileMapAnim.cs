using UnityEngine;

namespace Jaldalin.Gfx.Anims
{
  /// <summary>
  /// The TileMapAnim class defines a two-dimensional matrix of vertically and horizontally dissecting tiles
  /// within a Bounds area, and overlays the texture with that of a texture image. This creates the perception
  /// of a board or table that may be rearranged contextually by means of reassigning the texture coordinates of each
  /// specific tile to another texture region. The effect is that of a chess board, with piece images that know
  /// the coordinates of the board.
  /// <para>
  /// It should generally be assumed that the last vertically dissecting line marks the bottom of the TileMapAnim
  /// rectangular area, and the last horizontally dissecting line marks the right side of the TileMapAnim area.
  /// Thus a 4x8 TileMapAnim occupies a rectangular area (0, 0) - (w, h) where w is 4-tiles wide and 8-tiles high.
  /// </para>
  /// <para>
  /// A tile is similar to the texture sprite sheet, in that tile texture images are assumed rectangular patches read
  /// from left to right, top to bottom. Thus a 4x4 tile map with image {0}, {1}, {2}, ... {15} looks like this:
  /// <code>
  ///    [ 0  1  2  3  ]
  ///    [ 4  5  6  7  ]
  ///    [ 8  9 10 11  ]
  ///    [12 13 14 15  ]
  /// </code>
  /// Similarly, your image spite sheet, which has a number of images 0, 1, 2, etc., evenly arranged from left to right
  /// and top to bottom as well, will combine with your tile map to create the resulting texture mapping.
  /// </para>
  /// </summary>
  public class TileMapAnim : AnimObject
  {
    /// <summary>
    /// The horizontal tile count.
    /// </summary>
    private int hrzTiles;

    /// <summary>
    /// The vertical tile count.
    /// </summary>
    private int vrtTiles;

    /// <summary>
    /// The horizontal sprite sheet image count.
    /// </summary>
    private int hrzImages;

    /// <summary>
    /// The vertical sprite sheet image count.
    /// </summary>
    private int vrtImages;

    /// <summary>
    /// The UV texture coordinates for tile map.
    /// </summary>
    private Vector2[] uvs;

    /// <summary>
    /// The image indexes, one for each tile.
    /// </summary>
    protected int[] imageIndexes;

    /// <summary>
    /// The shader.
    /// </summary>
    protected Shader shader;

    /// <summary>
    /// The texture.
    /// </summary>
    protected Texture2D texture;

    /// <summary>
    /// The Unity MeshFilter.
    /// </summary>
    protected MeshFilter meshFilter;

    /// <summary>
    /// The Unity MeshRenderer.
    /// </summary>
    protected MeshRenderer meshRenderer;

    /// <summary>
    /// The Unity MeshCollider.
    /// </summary>
    protected MeshCollider meshCollider;

    /// <summary>
    /// Constructs the TileMapAnim using the given parameters, and sets the component alignment of
    /// <c>Align.Center</c> by default.
    /// <para>
    /// The arguments <c>x</c> and <c>y</c> specify where in the parent container the local origin
    /// coordinates of this object should be, in keeping with the specified alignment. The <c>align</c>
    /// arguments may be <c>Align.Left</c>, <c>Align.TopLeft</c> and so forth. See AnimObject.Align for other
    /// supported alignment modes.
    /// </para>
    /// <para>
    /// The texture indirectly specifies the bounds of the TileMapAnim at this time.
    /// The TileMapAnim inherits the bounds (w, h) dimensions from the combination of the texture image, the
    /// texture scale factor, and the horizontal and vertical tile size of the TileMapAnim.
    /// </para>
    /// </summary>
    /// <param name="name">The named string identifier.</param>
    /// <param name="file">The Texture tile image filename.</param>
    /// <param name="x">The x position relative to the origin of the parent container.</param>
    /// <param name="y">The y position relative to the origin of the parent container.</param>
    /// <param name="hrzImages">The horizontal image count.</param>
    /// <param name="vrtImages">The vertical image count.</param>
    /// <param name="hrzTiles">The horizontal tile count.</param>
    /// <param name="vrtTiles">The vertical tile count.</param>
    /// <param name="align">The alignment relative to (x, y).</param>
    public TileMapAnim(string name, string file, int x, int y, int hrzImages, int vrtImages,
      int hrzTiles, int vrtTiles, Align align = Align.Center)
      : this(name, (Texture2D) Resources.Load(file), x, y, hrzImages, vrtImages, hrzTiles, vrtTiles, align)
    {
    } // TileMapAnim

    /// <summary>
    /// Constructs the TileMapAnim using the given parameters, and sets the component alignment of
    /// <c>Align.Center</c> by default.
    /// <para>
    /// The arguments <c>x</c> and <c>y</c> specify where in the parent container the local origin
    /// coordinates of this object should be, in keeping with the specified alignment. The <c>align</c>
    /// arguments may be <c>Align.Left</c>, <c>Align.TopLeft</c> and so forth. See AnimObject.Align for other
    /// supported alignment modes.
    /// </para>
    /// <para>
    /// The texture indirectly specifies the bounds of the TileMapAnim at this time.
    /// The TileMapAnim inherits the bounds (w, h) dimensions from the combination of the texture image, the
    /// texture scale factor, and the horizontal and vertical tile size of the TileMapAnim.
    /// </para>
    /// </summary>
    /// <param name="name">The named string identifier.</param>
    /// <param name="texture">The Texture tile image.</param>
    /// <param name="x">The x position relative to the origin of the parent container.</param>
    /// <param name="y">The y position relative to the origin of the parent container.</param>
    /// <param name="hrzImages">The horizontal image count.</param>
    /// <param name="vrtImages">The vertical image count.</param>
    /// <param name="hrzTiles">The horizontal tile count.</param>
    /// <param name="vrtTiles">The vertical tile count.</param>
    /// <param name="align">The alignment relative to (x, y).</param>
    public TileMapAnim(string name, Texture2D texture, int x, int y, int hrzImages, int vrtImages,
      int hrzTiles, int vrtTiles, Align align = Align.Center)
      : base(name)
    {
      this.texture = texture;
      this.hrzTiles = hrzTiles;
      this.vrtTiles = vrtTiles;
      this.hrzImages = hrzImages;
      this.vrtImages = vrtImages;
      imageIndexes = new int[hrzTiles * vrtTiles];

      // The size comes from the sprite cell size times the tile count, using integer division. A
      // 256-wide sheet with 4 images across and 8 tiles across gives 256 / 4 * 8 = 512. A zero
      // image count throws here.
      setBounds(x, y, texture.width / hrzImages * hrzTiles, texture.height / vrtImages * vrtTiles, align);

      meshFilter = gameObject.AddComponent<MeshFilter>();
      meshRenderer = gameObject.AddComponent<MeshRenderer>();
      meshCollider = gameObject.AddComponent<MeshCollider>();

      float w = gfx.getUnits(bounds.w), h = gfx.getUnits(bounds.h);
      // Each tile is one equal cell of the mesh, in world units.
      float tw = w / hrzTiles, th = h / vrtTiles;
      // The modeller is given the centre of the mesh, with w and h halved, which puts the mesh
      // pivot at its middle.
      Modeller m = new Modeller(new Vector3(w / 2, h / 2, 0));
      for (int i = 0; i < vrtTiles; i++)
      {
        for (int j = 0; j < hrzTiles; j++)
        {
          // Rows are emitted top down with y measured from the top, so tile index i * hrzTiles + j
          // follows the left to right, top to bottom order.
          float left = j * tw, top = h - i * th;
          m.addRectangle(new Vector3(
            left, top, 0),
            new Vector3(left + tw, top, 0),
            new Vector3(left, top - th, 0),
            new Vector3(left + tw, top - th, 0));
        }
      }
      meshFilter.mesh = m.createMesh("TileMapAnim", Axis.Y);
      // uvs is the modeller's UV array, and each tile owns six entries of it, as
      // updateUVCoords(int) assumes.
      uvs = m.getUVs();

      setShader(DEFAULT_SHADER);

      // Every tile starts on image 0. The mesh is updated on each call.
      for (int i = 0; i < imageIndexes.Length; i++)
      {
        setImageIndex(i, 0, true);
      }
    } // TileMapAnim

    /// <summary>
    /// Destroy the game component in the TileMapAnim such that it is removed from the animation system,
    /// and its asset layer components are removed from it.
    /// </summary>
    public override void destroy()
    {
      // The collider's mesh reference is cleared before the shared mesh is destroyed.
      meshCollider.sharedMesh = null;
      UnityEngine.Object.Destroy(meshRenderer.material);
      UnityEngine.Object.Destroy(meshFilter.sharedMesh);
      UnityEngine.Object.Destroy(meshCollider);
      UnityEngine.Object.Destroy(meshRenderer);
      UnityEngine.Object.Destroy(meshFilter);
      base.destroy();
    } // destroy

    /// <summary>
    /// Returns the group texture.
    /// </summary>
    /// <returns>The group texture (or null laer).</returns>
    public Texture2D getTexture()
    {
      return (Texture2D) meshRenderer.material.mainTexture;
    } // getTexture

    /// <summary>
    /// Returns the group material.
    /// </summary>
    /// <returns>The group material (or null laer).</returns>
    public Material getMaterial()
    {
      return meshRenderer.material;
    } // getMaterial

    /// <summary>
    /// Returns the tile count for the group (rows * cols).
    /// </summary>
    /// <returns>The tile count.</returns>
    public int getTileCount()
    {
      return hrzTiles * vrtTiles;
    } // getTileCount

    /// <summary>
    /// Returns the horizontal (column) tile count.
    /// </summary>
    /// <returns>The horizontal tile count.</returns>
    public int getHrzTileCount()
    {
      return hrzTiles;
    } // getHrzTileCount

    /// <summary>
    /// Returns the vertical (row) tile count.
    /// </summary>
    /// <returns>The vertical tile count.</returns>
    public int getVrtTileCount()
    {
      return vrtTiles;
    } // getVrtTileCount

    /// <summary>
    /// Returns the image count for the sprite sheet (rows * cols).
    /// </summary>
    /// <returns>The image count.</returns>
    public int getImageCount()
    {
      return hrzImages * vrtImages;
    } // getImageCount

    /// <summary>
    /// Returns the horizontal (column) image count for the original sprite sheet.
    /// </summary>
    /// <returns>The horizontal image count.</returns>
    public int getHrzImageCount()
    {
      return hrzImages;
    } // getHrzImageCount

    /// <summary>
    /// Returns the vertical (row) image count for the original sprite sheet.
    /// </summary>
    /// <returns>The vertical image count.</returns>
    public int getVrtImageCount()
    {
      return vrtImages;
    } // getVrtImageCount

    /// <summary>
    /// Returns the tile image.
    /// </summary>
    /// <param name="tileIndex">The index>=0 of the tile whose image is returned.</param>
    /// <returns>The image index >= 0, or -1 if the tile index is invalid.</returns>
    public int getImageIndex(int tileIndex)
    {
      return (tileIndex >= 0 && tileIndex < imageIndexes.Length) ? imageIndexes[tileIndex] : -1;
    } // getImageIndex

    /// <summary>
    /// Returns the shader.
    /// </summary>
    /// <returns>The shader.</returns>
    public Shader getShader()
    {
      return shader;
    } // getShader

    /// <summary>
    /// Sets the shader to apply the texture to materials in the TileMapAnim group in each tile.
    /// </summary>
    /// <param name="shader">The shader to apply.</param>
    public void setShader(Shader shader)
    {
      this.shader = shader;
      updateMaterial(shader, meshRenderer, texture);
    } // setShader

    /// <summary>
    /// Sets whether the component is focusable to the input focus manager. The component must also
    /// be enabled to recieve input focus events. If the component has the current focus when this
    /// flag is set to false, the current focus will be cleared.
    /// </summary>
    /// <param name='focusable'><code>true</code> if the component can accept the input focus.</param>
    public override void setFocusable(bool focusable)
    {
      this.focusable = focusable;
      if (focusable)
      {
        // The collider is needed for either focus or clicking, so it is removed only when neither
        // flag is set.
        meshCollider.sharedMesh = meshFilter.mesh;
      }
      else
      {
        if (!clickable)
        {
          meshCollider.sharedMesh = null;
        }
      }
    } // setFocusable

    /// <summary>
    /// Sets whether the component can receive input events (clicks, drags, inputs). If not set, the
    /// submit event is not processed by the Input system.
    /// </summary>
    /// <param name='clickable'><code>true</code> if the component can be clicked.</param>
    public override void setClickable(bool clickable)
    {
      this.clickable = clickable;
      if (clickable)
      {
        // The collider is removed only if the widget is also not focusable, mirroring
        // setFocusable.
        meshCollider.sharedMesh = meshFilter.mesh;
      }
      else
      {
        if (!focusable)
        {
          meshCollider.sharedMesh = null;
        }
      }
    } // setClickable

    /// <summary>
    /// Sets a tile image to the given index. Tells the render graph to update the UV texture mapping
    /// for the tile.
    /// </summary>
    /// <param name="tileIndex">The index >= 0 of the tile.</param>
    /// <param name="imageIndex">The image >= 0 in the sprite sheet.</param>
    /// <param name="updateUV">Whether to update the UV mapping in this call.</param>
    public void setImageIndex(int tileIndex, int imageIndex, bool updateUV = true)
    {
      // Out of range tile or image indexes are ignored without any error.
      if (tileIndex >= 0 && tileIndex < imageIndexes.Length && imageIndex >= 0
        && imageIndex < hrzImages * vrtImages)
      {
        imageIndexes[tileIndex] = imageIndex;
        // This only patches the cached UV array. The mesh itself changes only once
        // updateUVCoords() is called, which lets a batch of tiles pass false and push once at the
        // end.
        updateUVCoords(tileIndex);
        if (updateUV)
        {
          updateUVCoords();
        }
      }
    } // setImageIndex

    /// <summary>
    /// Sets all the tile indexes to the given image. Tells the render graph to update the UV texture mapping
    /// for the tile map.
    /// </summary>
    /// <param name="imageIndex">The index >= 0 of the image in the sprite sheet.</param>
    /// <param name="updateUV">Whether to update the UV mapping in this call.</param>
    public void setImageIndexes(int imageIndex, bool updateUV = true)
    {
      // Unlike setImageIndex, the image index is not range checked here.
      for (int i = 0; i < imageIndexes.Length; i++)
      {
        imageIndexes[i] = imageIndex;
        updateUVCoords(i);
      }
      if (updateUV)
      {
        updateUVCoords();
      }
    } // setImageIndexes

    /// <summary>
    /// Clears all the tile image indexes.
    /// </summary>
    public virtual void clearImageIndexes()
    {
      for (int i = 0; i < imageIndexes.Length; i++)
      {
        imageIndexes[i] = 0;
        updateUVCoords(i);
      }
      updateUVCoords();
    } // clearImageIndexes

    /// <summary>
    /// Updates UV coordinates for the tile map.
    /// </summary>
    public void updateUVCoords()
    {
      // The whole cached UV array is pushed to the mesh in one step.
      meshFilter.mesh.uv = uvs;
    } // updateUVCoords

    /// <summary>
    /// Update the UV coordinates for the given tile.
    /// </summary>
    /// <param name="tileIndex">The index >= 0 of the tile.</param>
    private void updateUVCoords(int tileIndex)
    {
      // Despite its name, imageRow holds the column in the sprite sheet and imageCol holds the
      // row. With 4 images across, image 6 gives a column of 2 and a row of 1, so u spans 0.5 to
      // 0.75.
      int imageRow = imageIndexes[tileIndex] % hrzImages;
      int imageCol = imageIndexes[tileIndex] / hrzImages;
      float u0 = (float) imageRow / (float) hrzImages;
      float v0 = (float) imageCol / (float) vrtImages;
      float u1 = (float) (imageRow + 1) / (float) hrzImages;
      float v1 = (float) (imageCol + 1) / (float) vrtImages;
      // Each tile takes six UV entries, two triangles of three vertices each. Entries 3 and 5
      // repeat the shared corners 1 and 2.
      int uvIndex = tileIndex * 6;
      // V is flipped because sprite sheet rows count downward from the top, while texture V runs
      // upward.
      uvs[uvIndex + 0] = new Vector2(u0, 1 - v0);
      uvs[uvIndex + 1] = new Vector2(u1, 1 - v0);
      uvs[uvIndex + 2] = new Vector2(u0, 1 - v1);
      uvs[uvIndex + 3] = uvs[uvIndex + 1];
      uvs[uvIndex + 4] = new Vector2(u1, 1 - v1);
      uvs[uvIndex + 5] = uvs[uvIndex + 2];
    } // updateUVCoords
  } // TileMapAnim
} // Jaldalin.Gfx.Anims
