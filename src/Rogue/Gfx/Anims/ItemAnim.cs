/*
 * Shows one item as a framed image. The texture, frame grid, mesh and frame are chosen from the
 * item's size, type, stack count and damage. Six quad meshes are static and shared by every
 * instance, one per footprint from 1x1 to 2x3 cells of 64 units. They are created as needed by the
 * constructor and released by destroyMeshes. setItem does all the work and reads the world flag,
 * so setWorld has to be called before setItem for the flag to affect the frame.
 */
using System;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic.Items;
using UnityEngine;

namespace Rogue.Gfx.Anims
{
    public class ItemAnim : ImageAnim
    {
        /// <summary>
        /// Selects the in-world image count and the coin frame offset; only setItem reads it.
        /// </summary>
        private Item item;
        private bool world;
        /// <summary>
        /// Shared quads with 64 units per cell; the suffix gives width by height in cells.
        /// </summary>
        private static Mesh MESH_1X1;
        private static Mesh MESH_1X2;
        private static Mesh MESH_1X3;
        private static Mesh MESH_2X1;
        private static Mesh MESH_2X2;
        private static Mesh MESH_2X3;

        /// <summary>
        /// Starts on item texture 0 with a 32 by 32 frame grid, the same grid setItem uses for 1x1
        /// items on that texture.
        /// </summary>
        public ItemAnim(string name, int x, int y, AnimObject.Align align) : base(name, ImageDefines.ITEM_TEXTURES[0], x, y, 32, 32, align)
        {
            // Each mesh is created only while its field is null, so the first instance builds them
            // and later ones reuse them, including after destroyMeshes has run.
            if ((MESH_1X1 == null))
            {
                MESH_1X1 = Modeller.createMesh("ItemAnim", AnimObject.gfx.getUnits(64), AnimObject.gfx.getUnits(64), Jaldalin.Gfx.Axis.Y);
            }
            if ((MESH_1X2 == null))
            {
                MESH_1X2 = Modeller.createMesh("ItemAnim", AnimObject.gfx.getUnits(64), AnimObject.gfx.getUnits(128), Jaldalin.Gfx.Axis.Y);
            }
            if ((MESH_1X3 == null))
            {
                MESH_1X3 = Modeller.createMesh("ItemAnim", AnimObject.gfx.getUnits(64), AnimObject.gfx.getUnits(192), Jaldalin.Gfx.Axis.Y);
            }
            if ((MESH_2X1 == null))
            {
                MESH_2X1 = Modeller.createMesh("ItemAnim", AnimObject.gfx.getUnits(128), AnimObject.gfx.getUnits(64), Jaldalin.Gfx.Axis.Y);
            }
            if ((MESH_2X2 == null))
            {
                MESH_2X2 = Modeller.createMesh("ItemAnim", AnimObject.gfx.getUnits(128), AnimObject.gfx.getUnits(128), Jaldalin.Gfx.Axis.Y);
            }
            if ((MESH_2X3 == null))
            {
                MESH_2X3 = Modeller.createMesh("ItemAnim", AnimObject.gfx.getUnits(128), AnimObject.gfx.getUnits(192), Jaldalin.Gfx.Axis.Y);
            }
        }

        /// <summary>
        /// Destroys each shared mesh and nulls its field, so the next constructor call recreates
        /// it.
        /// </summary>
        public static void destroyMeshes()
        {
            if ((MESH_1X1 != null))
            {
                UnityEngine.Object.Destroy(MESH_1X1);
                MESH_1X1 = null;
            }
            if ((MESH_1X2 != null))
            {
                UnityEngine.Object.Destroy(MESH_1X2);
                MESH_1X2 = null;
            }
            if ((MESH_1X3 != null))
            {
                UnityEngine.Object.Destroy(MESH_1X3);
                MESH_1X3 = null;
            }
            if ((MESH_2X1 != null))
            {
                UnityEngine.Object.Destroy(MESH_2X1);
                MESH_2X1 = null;
            }
            if ((MESH_2X2 != null))
            {
                UnityEngine.Object.Destroy(MESH_2X2);
                MESH_2X2 = null;
            }
            if ((MESH_2X3 != null))
            {
                UnityEngine.Object.Destroy(MESH_2X3);
                MESH_2X3 = null;
            }
        }

        public Item getItem()
        {
            return item;
        }

        public bool isWorld()
        {
            return world;
        }

        /// <summary>
        /// A null item only hides the anim; otherwise the mesh, texture and frame are picked and
        /// the anim is shown.
        /// </summary>
        public void setItem(Item item)
        {
            this.item = item;
            if (item != null)
            {
                Texture2D texture = ImageDefines.ITEM_TEXTURES[0];
                Mesh sharedMesh = null;
                // Width 2 picks a two-cell-wide mesh, and any other width a one-cell one. Height 3
                // or 2 picks that height, and any other height one cell.
                if (item.getWidth() == 2)
                {
                    if (item.getHeight() == 3)
                    {
                        sharedMesh = MESH_2X3;
                    }
                    else if (item.getHeight() == 2)
                    {
                        sharedMesh = MESH_2X2;
                    }
                    else
                    {
                        sharedMesh = MESH_2X1;
                    }
                }
                else if (item.getHeight() == 3)
                {
                    sharedMesh = MESH_1X3;
                }
                else if (item.getHeight() == 2)
                {
                    sharedMesh = MESH_1X2;
                }
                else
                {
                    sharedMesh = MESH_1X1;
                }
                int x = getX();
                int y = getY();
                AnimObject.Align align = getAlign();
                // Frame grid for texture 0: a two-cell side uses 16 frames and any other side 32.
                // Arrows, bolts, coins and three-cell-tall items replace this below.
                int frameColumns = (item.getWidth() == 2) ? 16 : 32;
                int frameRows = (item.getHeight() == 2) ? 16 : 32;
                if (item is Arrow)
                {
                    if (((Arrow)item).isBolt())
                    {
                        texture = ImageDefines.ITEM_TEXTURES[3];
                        frameColumns = 10;
                        frameRows = 2;
                    }
                    else
                    {
                        texture = ImageDefines.ITEM_TEXTURES[2];
                        frameColumns = 10;
                        frameRows = 3;
                    }
                }
                else if (item is Coin)
                {
                    texture = ImageDefines.ITEM_TEXTURES[4];
                    frameColumns = 10;
                    frameRows = 6;
                }
                else if (item.getHeight() == 3)
                {
                    // Three-cell-tall items use texture 1 with 8 rows and keep the column count
                    // taken from their width.
                    texture = ImageDefines.ITEM_TEXTURES[1];
                    frameRows = 8;
                }
                // The anim is rebuilt only when the texture or grid changes. Frame size is texture
                // size over the grid: a width of 1024 over 16 columns gives 64-pixel frames.
                if (this.texture != texture || hrzImages != frameColumns || vrtImages != frameRows)
                {
                    this.texture = texture;
                    hrzImages = frameColumns;
                    vrtImages = frameRows;
                    setBounds(x, y, texture.width / frameColumns, texture.height / frameRows, align);
                    meshRenderer.material.mainTexture = texture;
                    // This destroys the mesh the filter holds unless it is one of the shared
                    // static meshes.
                    Mesh current = meshFilter.sharedMesh;
                    if (current != null && !isSharedMesh(current))
                    {
                        UnityEngine.Object.Destroy(current);
                    }
                    meshFilter.mesh = sharedMesh;
                }
                if (item is Stackable)
                {
                    int spriteOffset = item is Coin && world ? 50 : 0;
                    int itemCount = ((Stackable)item).getItemCount();
                    int imageCount = ((Stackable)item).getImageCount(world);
                    // The frame within the row is the stack count minus one, capped at the last
                    // image: 7 items with 5 images give 4, and 3 items give 2. A world coin with
                    // image index 1 and a count of 2 lands on 50 + 1 * 10 + 1 = 61.
                    int index = (itemCount >= imageCount) ? (imageCount - 1) : (itemCount - 1);
                    // Each stackable item owns one row of frameColumns frames, and coins shown in the world
                    // start 50 frames further on.
                    setImageIndex(spriteOffset + item.getImageIndex() * frameColumns + index, 0, 0);
                }
                else if (item.isDamagable() && item.isDamaged())
                {
                    // A damaged item uses the frame right after its normal one.
                    setImageIndex(item.getImageIndex() + 1, 0, 0);
                }
                else
                {
                    setImageIndex(item.getImageIndex(), 0, 0);
                }
                setVisible(true);
                return;
            }
            setVisible(false);
        }

        public void setWorld(bool world)
        {
            this.world = world;
        }

        /// <summary>
        /// Compares by reference against the six static meshes.
        /// </summary>
        private static bool isSharedMesh(Mesh mesh)
        {
            return mesh == MESH_1X1 || mesh == MESH_1X2 || mesh == MESH_1X3
                || mesh == MESH_2X1 || mesh == MESH_2X2 || mesh == MESH_2X3;
        }
    }
}
