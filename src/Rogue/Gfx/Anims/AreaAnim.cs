/*
 * Draws one dungeon area as stacked layers. This map holds the wall and overlay images, child tile
 * maps hold the floor, chasm and fog images, and fixed pools of child anims show items, prefabs,
 * creatures, projectiles, shatter effects and movement effects, ordered by z offset. repaint
 * rebuilds the three tile maps, the item stack locations and creature visibility from
 * Singletons.area and the player's state. updateCreatureAnims binds creatures to pool slots, and
 * repaint and getCreatureAnim both depend on that binding. Tile positions use a 63-column grid
 * whose tile 31 sits at pixel 0, so tile and pixel coordinates convert by (tile - 31) * 64.
 */
using System.Collections.Generic;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;

namespace Rogue.Gfx.Anims
{
    public class AreaAnim : TileMapAnim
    {
        //
        // CONSTANTS
        //

        public const int TILE_SIZE = 64;

        /// <summary>
        /// Pool sizes are fixed when the constructor fills them and never grow, so callers of the
        /// get methods must handle null when every entry is busy. MAX_ITEM_STACKS also sizes both
        /// prefab pools, at 64 entries each.
        /// </summary>
        private const int MAX_SHATTERS = 10;
        private const int MAX_ITEM_STACKS = 64;
        private const int MAX_CREATURES = 64;
        private const int MAX_PARTICLES = 64;
        private const int MAX_PROJECTILES = 16;

        //
        // MEMBER VARIABLES
        //

        private bool editable;
        private TileMapAnim tileset;
        private ShatterAnim[] shatterAnims;
        private LayerAnim prefabSpawner;
        private ItemStackAnim[] itemStackAnims;
        private PrefabAnim[] floorPrefabs;
        private CreatureAnim bossAnim;
        private CreatureAnim[] creatureAnims;
        private PrefabAnim[] wallPrefabs;
        private TileMapAnim fogset;
        private ProjectileAnim[] projectileAnims;
        /// <summary>
        /// movementAnimA serves every creature except a Boss. movementAnimB is sized like bossAnim
        /// and serves Boss creatures, as getMovementAnim chooses.
        /// </summary>
        private MovementAnim movementAnimA;
        private MovementAnim movementAnimB;
        private TileMapAnim selection;

        //
        // CONSTRUCTORS
        //

        public AreaAnim () : base ("AreaAnim",
            "rogue/images/interface/defaultFloorset", 0, 0, 32, 20, 63, 63, AnimObject.Align.Center)
        {
            // creatureAnims is still null at this point, so the updateCreatureAnims call inside
            // the overridden setVisible does nothing here.
            setVisible (false);

            // Floor, chasm and editor grid images go here, indexed per tile like this map (y * 63
            // + x). It has no z offset of its own.
            tileset = new TileMapAnim ("TileLayer", "rogue/images/interface/defaultTileset",
                0, 0, 16, 16, 63, 63, AnimObject.Align.Center);
            addChild (tileset);

            shatterAnims = new ShatterAnim [MAX_SHATTERS];
            for (int i = 0; i < shatterAnims.Length; i++)
            {
                shatterAnims [i] = new ShatterAnim ("ShatterAnim" + i, 16, 16, 30);
                addChild (shatterAnims [i]);
            }

            // Stays hidden. movePrefabSpawnerTo positions it with the same tile-to-pixel formula
            // as getPixelPositionX.
            prefabSpawner = new LayerAnim ("PrefabSpawner", 0, 0, 0, 0, AnimObject.Align.Center);
            prefabSpawner.setVisible (false);
            addChild (prefabSpawner);

            LayerAnim itemLayer = new LayerAnim ("ItemLayer", 0, 0, 0, 0, AnimObject.Align.Center);
            addChild (itemLayer);

            itemStackAnims = new ItemStackAnim [MAX_ITEM_STACKS];
            for (int i = 0; i < itemStackAnims.Length; i++)
            {
                itemStackAnims [i] = new ItemStackAnim ();
                itemStackAnims [i].setVisible (false);
                // The stacks get z offsets 0.001 apart in slot order, with slot 63 at 0.063, so
                // overlapping stacks keep the order of the item repaint list.
                itemStackAnims [i].setZOffset (i * 0.001f);
                itemLayer.addChild (itemStackAnims [i]);
            }

            // Children get rising z offsets: floor prefabs 0.05, creatures 0.1, wall prefabs 0.2,
            // selection 0.25, fog 0.3, projectiles 0.4 and movement 0.5.
            LayerAnim floorLayer = new LayerAnim ("PrefabLayer", 0, 0, 0, 0, AnimObject.Align.Center);
            floorLayer.setZOffset (0.05f);
            addChild (floorLayer);

            floorPrefabs = new PrefabAnim [MAX_ITEM_STACKS];
            for (int i = 0; i < floorPrefabs.Length; i++)
            {
                floorPrefabs [i] = new PrefabAnim ("FloorPrefab" + i, (string)null, 0, 0, AnimObject.Align.Center);
                floorPrefabs [i].setVisible (false);
                floorLayer.addChild (floorPrefabs [i]);
            }

            LayerAnim creatureLayer = new LayerAnim ("CreatureLayer", 0, 0, 0, 0, AnimObject.Align.Center);
            creatureLayer.setZOffset (0.1f);
            addChild (creatureLayer);

            // A single 320x320 anim is reserved for a Boss. A creature of that type never occupies
            // a creatureAnims slot.
            bossAnim = new CreatureAnim ("BossAnim", 0, 0, 320, 320, AnimObject.Align.Center);
            bossAnim.setVisible (false);
            creatureLayer.addChild (bossAnim);

            creatureAnims = new CreatureAnim [MAX_CREATURES];
            for (int i = 0; i < creatureAnims.Length; i++)
            {
                creatureAnims [i] = new CreatureAnim ("CreatureAnim" + i, 0, 0, AnimObject.Align.Center);
                creatureAnims [i].setVisible (false);
                creatureLayer.addChild (creatureAnims [i]);
            }

            LayerAnim wallLayer = new LayerAnim ("PrefabLayer", 0, 0, 0, 0, AnimObject.Align.Center);
            wallLayer.setZOffset (0.2f);
            addChild (wallLayer);

            wallPrefabs = new PrefabAnim [MAX_ITEM_STACKS];
            for (int i = 0; i < wallPrefabs.Length; i++)
            {
                wallPrefabs [i] = new PrefabAnim ("WallPrefab" + i, (string)null, 0, 0, AnimObject.Align.Center);
                wallPrefabs [i].setVisible (false);
                wallLayer.addChild (wallPrefabs [i]);
            }

            fogset = new TileMapAnim ("FogLayer", "rogue/images/interface/defaultFogset",
                0, 0, 16, 16, 63, 63, AnimObject.Align.Center);
            fogset.setZOffset (0.3f);
            addChild (fogset);

            LayerAnim projectileLayer = new LayerAnim ("ProjectileLayer", 0, 0, 0, 0, AnimObject.Align.Center);
            projectileLayer.setZOffset (0.4f);
            addChild (projectileLayer);

            projectileAnims = new ProjectileAnim [MAX_PROJECTILES];
            for (int i = 0; i < projectileAnims.Length; i++)
            {
                projectileAnims [i] = new ProjectileAnim ("ProjectileAnim" + i, 0, 0, AnimObject.Align.Center);
                projectileAnims [i].setVisible (false);
                projectileLayer.addChild (projectileAnims [i]);
            }

            movementAnimA = new MovementAnim ("MovementAnimA", 204, 256);
            movementAnimA.setZOffset (0.5f);
            addChild (movementAnimA);
            movementAnimB = new MovementAnim ("MovementAnimB", 320, 320);
            movementAnimB.setZOffset (0.5f);
            addChild (movementAnimB);

            // Editor selection grid. setEditable clears it and shows or hides it to match the
            // editable flag.
            selection = new TileMapAnim ("SelectionLayer", "rogue/images/interface/mapSelection",
                0, 0, 4, 4, 63, 63, AnimObject.Align.Center);
            selection.setZOffset (0.25f);
            selection.setVisible (false);
            addChild (selection);
        }

        //
        // PRIVATE METHODS
        //

        private void fillVoid (int x, int y, int w, int h)
        {
            // Blanks a w by h block of tiles starting at (x, y) on all three maps: no wall image,
            // no floor image, and fog index 47, which repaint also fills everywhere when the
            // player is blinded. For example, fillVoid(31, 0, 32, 31) covers columns 31 to 62 of
            // rows 0 to 30.
            for (int ya = y; ya < y + h; ya++)
            {
                for (int xa = x; xa < x + w; xa++)
                {
                    int i = ya * 63 + xa;
                    setImageIndex (i, 0, false);
                    tileset.setImageIndex (i, 0, false);
                    fogset.setImageIndex (i, 47, false);
                }
            }
        }

        //
        // PUBLIC METHODS
        //

        public void repaint ()
        {
            Debugger.flood ("AreaAnim.repaint();");

            // Clear the TileMapAnim's
            clearImageIndexes ();
            // Every repaint starts from empty maps, so any tile the loops below skip stays blank.
            tileset.clearImageIndexes ();
            fogset.clearImageIndexes ();

            if (Singletons.area != null)
            {
                // At scale 1 only, the unused part of the 63 by 63 grid is blanked by map size.
                // Small keeps only columns and rows 0 to 30, Wide keeps rows 0 to 30 at full
                // width, Tall keeps columns 0 to 30 at full height, and any other size blanks
                // nothing. The loop below then overwrites every tile inside the area's own width
                // and height.
                if (getScaleX () == 1 && getScaleY () == 1)
                {
                    switch (Singletons.area.getMapSize ())
                    {
                        case MapSize.Small:
                            fillVoid (31, 0, 32, 31);
                            fillVoid (0, 31, 63, 32);
                            break;
                        case MapSize.Wide:
                            fillVoid (0, 31, 63, 32);
                            break;
                        case MapSize.Tall:
                            fillVoid (31, 0, 32, 63);
                            break;
                    }
                }

                int mapWidth = Singletons.area.getWidth ();
                int mapHeight = Singletons.area.getHeight ();

                if (!Singletons.player.isBlinded ())
                {
                    // These must run before the loop reads getFogOfWarTile and getShadowTile, so
                    // both values reflect the current state.
                    Singletons.area.createShadows ();
                    Singletons.area.createFogOfWar ();
                    for (int y = 0; y < mapHeight; y++)
                    {
                        for (int x = 0; x < mapWidth; x++)
                        {
                            int i = y * 63 + x;
                            int fogOfWar = Singletons.area.getFogOfWarTile (x, y);

                            // A tile is drawn in the editor, when it is known, or when it carries
                            // any fog of war. Every other tile falls to the blank branch further
                            // down.
                            if (editable || (Singletons.area.isKnown (x, y) || fogOfWar > 0))
                            {
                                // Set when the area is not revealed and this tile is hidden. While
                                // it is set, the tile's own floor image and small overlay images
                                // are skipped, and its wall may be drawn as overlay.
                                bool revealHiddenWalls = !Singletons.area.isRevealed () &&
                                    Singletons.area.isHidden (x, y);
                                int it = Singletons.area.getWallTile (x, y);

                                // Wall indexes 1 to 47 pick the image, which is then shifted into
                                // one of four 48-image variants by checkerboard position, (x % 2)
                                // * 48 + (y % 2) * 96. For example, wall 5 at (3, 4) becomes 5 +
                                // 48 + 0 = 53, or 53 + 192 = 245 in the overlay variant.
                                if (it > 0 && it <= 47)
                                {
                                    int oit = Singletons.area.getOverlayTile (x, y);
                                    bool drawAsOverlay = false;

                                    // A hidden wall is drawn as overlay when both horizontal
                                    // neighbours, or both vertical neighbours, are overlay. The
                                    // bounds checks keep those neighbour lookups inside the map.
                                    if (revealHiddenWalls)
                                    {
                                        if (x > 0 && x < Singletons.area.getWidth () - 1
                                               && Singletons.area.isOverlay (x - 1, y)
                                               && Singletons.area.isOverlay (x + 1, y))
                                        {
                                            drawAsOverlay = true;
                                        }
                                        if (y > 0 && y < Singletons.area.getHeight () - 1
                                               && Singletons.area.isOverlay (x, y - 1)
                                               && Singletons.area.isOverlay (x, y + 1))
                                        {
                                            drawAsOverlay = true;
                                        }
                                    }

                                    // Overlay indexes above 47 are used unchanged. Indexes 1 to 46
                                    // go to the overlay block starting at 384, plus the same
                                    // checkerboard shift. Indexes 0 and 47 fall through to the
                                    // wall image.
                                    if (oit > 47)
                                    {
                                        setImageIndex (i, oit, false);
                                    }
                                    else if (oit > 0 && oit < 47 && !revealHiddenWalls)
                                    {
                                        oit += 384 + (x % 2) * 48 + (y % 2) * 96;
                                        setImageIndex (i, oit, false);
                                    }
                                    else if (Singletons.area.isOverlay (x, y) | drawAsOverlay)
                                    {
                                        it += 192 + (x % 2) * 48 + (y % 2) * 96;
                                        setImageIndex (i, it, false);
                                    }
                                    else
                                    {
                                        it += (x % 2) * 48 + (y % 2) * 96;
                                        setImageIndex (i, it, false);
                                    }
                                }
                                else
                                {
                                    // No wall image is drawn for wall index 0 or for wall indexes
                                    // above 47.
                                    setImageIndex (i, 0, false);
                                }

                                Tile tile = Singletons.area.getTile (x, y);

                                // Lava chasms use images from 160 upward and water chasms from 208
                                // upward, offset by the chasm index. A Bridge tile over a chasm
                                // shows its own image instead.
                                int chasmImageIndex = Singletons.area.getChasmTile (x, y);
                                if (Singletons.area.getChasmType () == ChasmType.Lava &&
                                   chasmImageIndex > 0 && !(tile is Bridge))
                                {
                                    tileset.setImageIndex (i, 160 + chasmImageIndex, false);
                                }
                                else if (Singletons.area.getChasmType () == ChasmType.Water &&
                                   chasmImageIndex > 0 && !(tile is Bridge))
                                {
                                    tileset.setImageIndex (i, 208 + chasmImageIndex, false);
                                }
                                else if (tile != null && !revealHiddenWalls)
                                {
                                    int tileImageIndex = tile.getImageIndex ();
                                    tileset.setImageIndex (i, tileImageIndex, false);
                                }
                                else if (editable)
                                {
                                    // Editor grid: index 12 on ordinary tiles and 0 wherever x %
                                    // 16 or y % 16 equals 15. Each 16-tile period therefore shows
                                    // 15 grid cells and then one blank line.
                                    int gridImageIndex = (x % 16 == 15 || y % 16 == 15) ? 0 : 12;
                                    tileset.setImageIndex (i, gridImageIndex, false);
                                }
                                else
                                {
                                    tileset.setImageIndex (i, 0, false);
                                }
                            }
                            else
                            {
                                setImageIndex (i, 0, false);
                                // An unseen tile gets no wall image and, in the editor, the same
                                // grid pattern as above.
                                int gridImageIndex = (editable && x % 16 != 15 && y % 16 != 15) ? 12 : 0;
                                tileset.setImageIndex (i, gridImageIndex, false);
                            }

                            // Partial fog (1 to 46) is drawn from the block starting at 64, plus
                            // the checkerboard shift. Otherwise the shadow tile is shown, or
                            // nothing in the editor.
                            if (!editable && (fogOfWar > 0 && fogOfWar < 47))
                            {
                                fogset.setImageIndex (i, fogOfWar + 64 + (x % 2) * 48 + (y % 2) * 96, false);
                            }
                            else
                            {
                                int it = editable ? 0 : Singletons.area.getShadowTile (x, y);
                                fogset.setImageIndex (i, it, false);
                            }
                        }
                    }

                }
                else
                {
                    // When the player is blinded, nothing is drawn on the wall and floor maps and
                    // every fog tile gets 47.
                    fogset.setImageIndexes (47, false);
                }

                // Every setImageIndex call above passes false. These three calls follow once the
                // whole grid is set, so each map is updated once per repaint.
                updateUVCoords ();
                tileset.updateUVCoords ();
                fogset.updateUVCoords ();

                // n counts the item stack slots in use. Items fill slots in repaint-list order,
                // only on known visible tiles, and stop at 64.
                int n = 0;

                if (!Singletons.player.isBlinded ())
                {
                    List<Location> itemLocations = Singletons.area.getItemRepaintList ();
                    for (int i = 0; i < itemLocations.Count && n < itemStackAnims.Length; i++)
                    {
                        Location l = itemLocations [i];
                        if (isKnownAndVisibleTile (l.x, l.y))
                        {
                            itemStackAnims [n++].setLocation (l.x, l.y);
                        }
                    }
                }

                // Unused slots are parked at (-1, -1). When the player is blinded, n stays 0, so
                // every slot is parked.
                for (int i = n; i < itemStackAnims.Length; i++)
                {
                    itemStackAnims [i].setLocation (-1, -1);
                }

                if (!Singletons.player.isBlinded ())
                {
                    List<Creature> creatures = Singletons.area.getCreatureRepaintList ();
                    // This loop relies on updateCreatureAnims having bound creatures to anims, and
                    // skips a creature with no bound anim. Shown creatures get z offsets 0.01,
                    // 0.02 and so on in list order, skipping hidden ones, so the third shown
                    // creature gets 0.03. The player is shown even when invisible.
                    for (int i = 0, j = 1; i < creatures.Count && i < creatureAnims.Length; i++)
                    {
                        Creature c = creatures [i];
                        CreatureAnim a = getCreatureAnim (c);
                        if (a != null)
                        {
                            if (editable || (isKnownAndVisibleTile (c.getX (), c.getY ())
                                && (c == Singletons.player || !c.isInvisible ())))
                            {
                                a.setZOffset (j++ * 0.01f);
                                a.setVisible (true);
                            }
                            else
                            {
                                a.setVisible (false);
                            }
                        }
                    }
                }
                else
                {
                    bossAnim.setVisible (false);
                    for (int i = 0; i < creatureAnims.Length; i++)
                    {
                        creatureAnims [i].setVisible (false);
                    }
                }
            }
        }

        /// <summary>
        /// Binds each creature in the repaint list to a slot by list position. A Boss takes
        /// bossAnim, and every creature after it moves down one slot: for the list player, Boss,
        /// rat, the player gets slot 0, the Boss gets bossAnim and the rat gets slot 1. A creature
        /// is shown in the editor, or on a known visible tile when it is a Boss or
        /// AI.canSee(player, creature, false) is true.
        /// </summary>
        public void updateCreatureAnims ()
        {
            if (Singletons.area != null && creatureAnims != null)
            {
                bool bossFound = false;
                List<Creature> creatures = Singletons.area.getCreatureRepaintList ();
                for (int i = 0; i < creatures.Count && i < creatureAnims.Length; i++)
                {
                    Creature c = creatures [i];
                    // The slot is picked before the Boss check and is replaced by bossAnim when c
                    // is a Boss.
                    CreatureAnim a = creatureAnims [i - (bossFound ? 1 : 0)];

                    if (c is Boss)
                    {
                        bossFound = true;
                        a = bossAnim;
                    }

                    a.setCreature (c);
                    bool visible = editable;

                    if (isKnownAndVisibleTile (c.getX (), c.getY ()) &&
                        (c is Boss || AI.canSee (Singletons.player, c, false)))
                    {
                        visible = true;
                    }

                    a.setVisible (visible);
                }

                if (!bossFound)
                {
                    bossAnim.setVisible (false);
                }

                // Starts after the used slots, at the creature count minus one when a Boss took
                // bossAnim. Clearing the creature here stops getCreatureAnim from finding stale
                // bindings.
                for (int i = creatures.Count - (bossFound ? 1 : 0); i < creatureAnims.Length; i++)
                {
                    creatureAnims [i].setVisible (false);
                    creatureAnims [i].setCreature (null);
                }
            }
        }

        /// <summary>
        /// Always true in the editor. Otherwise the tile must be known, have a shadow index other
        /// than 47, not be hidden, and not be a Movable tile. Items and creatures use this test;
        /// tile images do not.
        /// </summary>
        private bool isKnownAndVisibleTile (int x, int y)
        {
            if (editable || Singletons.area.isKnown (x, y))
            {
                Tile tile = Singletons.area.getTile (x, y);
                int tileShadow = Singletons.area.getShadowTile (x, y);

                if ((editable || (tileShadow != 47 && !Singletons.area.isHidden (x, y)
                        && (tile == null || !(tile is Movable)))))
                {
                    return true;
                }
            }
            return false;
        }

        //
        // ACCESSOR METHODS
        //

        public bool isEditable ()
        {
            return editable;
        }

        /// <summary>
        /// Returns the first hidden shatter anim, or null when all 10 are playing. Both explode
        /// methods skip the effect on null.
        /// </summary>
        public ShatterAnim getShatterAnim ()
        {
            for (int i = 0; i < shatterAnims.Length; i++)
            {
                if (!shatterAnims [i].isVisible ())
                {
                    return shatterAnims [i];
                }
            }
            return null;
        }

        public AnimObject getPrefabSpawner ()
        {
            return prefabSpawner;
        }

        /// <summary>
        /// Converts a tile to a pixel offset from the map centre, where tile 31 is pixel 0. For
        /// example, x = 33 gives 128 and x = 0 gives -1984.
        /// </summary>
        public int getPixelPositionX (int x)
        {
            return (x - 31) * 64;
        }

        public int getPixelPositionY (int y)
        {
            return (y - 31) * 64;
        }

        /// <summary>
        /// Returns the first pool entry whose isAvailable is true, or null when none is.
        /// getWallPrefab does the same on the wall pool.
        /// </summary>
        public PrefabAnim getFloorPrefab ()
        {
            for (int i = 0; i < floorPrefabs.Length; i++)
            {
                if (floorPrefabs [i].isAvailable ())
                {
                    return floorPrefabs [i];
                }
            }
            return null;
        }

        public PrefabAnim getWallPrefab ()
        {
            for (int i = 0; i < wallPrefabs.Length; i++)
            {
                if (wallPrefabs [i].isAvailable ())
                {
                    return wallPrefabs [i];
                }
            }
            return null;
        }

        /// <summary>
        /// A Boss always maps to bossAnim, even before updateCreatureAnims runs. Any other creature
        /// maps to the slot bound to it, or to null.
        /// </summary>
        public CreatureAnim getCreatureAnim (Creature creature)
        {
            if (creature is Boss)
            {
                return bossAnim;
            }

            for (int i = 0; i < creatureAnims.Length; i++)
            {
                if (creatureAnims [i].getCreature () == creature)
                {
                    return creatureAnims [i];
                }
            }
            return null;
        }

        public ProjectileAnim getProjectileAnim ()
        {
            for (int i = 0; i < projectileAnims.Length; i++)
            {
                if (!projectileAnims [i].isVisible ())
                {
                    return projectileAnims [i];
                }
            }
            return null;
        }

        public MovementAnim getMovementAnim (Creature creature)
        {
            if (creature is Boss) { return movementAnimB; }
            else
            {
                return movementAnimA;
            }
        }

        /// <summary>
        /// Gives the tile distance between the current position and the position that would centre
        /// the player. For example, a player at x = 40 gives ix = -576, and with getX() = -448 the
        /// result x is (-576 + 448) / 64 = -2. Integer division truncates toward zero when the
        /// position is off a tile boundary.
        /// </summary>
        public Location getScreenOffset ()
        {
            int vx = Singletons.player.getX ();
            int vy = Singletons.player.getY ();
            int ix = (31 - vx) * 64;
            int iy = (31 - vy) * 64;
            int rix = (ix - getX ()) / 64;
            int riy = (iy - getY ()) / 64;

            return new Location (rix, riy);
        }

        public TileMapAnim getSelectionAnim ()
        {
            return selection;
        }

        /// <summary>
        /// Returns the tile at the screen centre, the inverse of setCenterPosition. For example,
        /// getX() = -576 gives 31 + 9 = 40.
        /// </summary>
        public Location getCenterPosition ()
        {
            return new Location (31 - getX () / 64, 31 - getY () / 64);
        }

        //
        // MUTATOR METHODS
        //

        public void setEditable (bool editable)
        {
            // Repaints only when the flag changes, since editable changes which tiles are drawn.
            // On every call, the selection map is cleared and shown to match the flag, and prefabs
            // are hidden.
            if (editable != this.editable)
            {
                this.editable = editable;
                repaint ();
            }

            selection.clearImageIndexes ();
            selection.setVisible (editable);
            hidePrefabs ();
        }

        //
        // OVERRIDDEN METHODS
        //

        public override void setVisible (bool visible)
        {
            // Rebinds the creature anims on each visibility change, so showing the area picks up
            // the current creature list.
            base.setVisible (visible);
            updateCreatureAnims ();
        }

        public override void setPosition (int x, int y)
        {
            base.setPosition (x, y);
            // Tells the game screen material what fraction of the screen the area leaves uncovered
            // on each side. For example, on a screen 1920 wide, ox = 192 sets _West to 0.1. When
            // the area's right edge ends left of the screen's right edge, _East gets that
            // uncovered fraction, and _North and _South work the same way vertically.
            UnityEngine.Material mat = Singletons.client.getScreenAnim (Background.GameScreen).getMaterial ();
            int ox = getScreenX ();
            int oy = getScreenY ();
            int sw = AnimObject.screenWidth;
            int sh = AnimObject.screenHeight;
            if (ox > 0)
            {
                mat.SetFloat ("_East", 0f);
                mat.SetFloat ("_West", ox / (float)sw);
            } else if (ox < -(getWidth () - sw))
            {
                mat.SetFloat ("_East", (-(getWidth () - sw) - ox) / (float)sw);
                mat.SetFloat ("_West", 0f);
            } else
            {
                mat.SetFloat ("_East", 0f);
                mat.SetFloat ("_West", 0f);
            }

            if (oy > 0)
            {
                mat.SetFloat ("_North", oy / (float)sh);
                mat.SetFloat ("_South", 0f);
            } else if (oy < -(getHeight () - sh))
            {
                mat.SetFloat ("_North", 0f);
                mat.SetFloat ("_South", (-(getHeight () - sh) - oy) / (float)sh);
            } else
            {
                mat.SetFloat ("_North", 0f);
                mat.SetFloat ("_South", 0f);
            }

        }

        public void setCenterOnCreature (Creature creature)
        {
            // A null creature leaves the view unchanged and skips the repaint.
            if (creature != null)
            {
                setCenterPosition (creature.getX (), creature.getY ());
                repaint ();
            }
        }

        public void setCenterPosition (int x, int y)
        {
            // Puts tile (x, y) at pixel 0; for example, x = 40 gives an x position of -576.
            setPosition ((31 - x) * 64, (31 - y) * 64);
        }

        public void hidePrefabs ()
        {
            if (Singletons.area != null)
            {
                // Clears the prefab on every tile of the area. The floor and wall pool entries
                // below are reset even when no area is set.
                int tileCount = Singletons.area.getTileCount ();
                for (int i = 0; i < tileCount; i++)
                {
                    Singletons.area.getTile (i).setPrefab (null);
                }
            }

            for (int i = 0; i < floorPrefabs.Length; i++)
            {
                floorPrefabs [i].setPrefab (null, 0, 0);
            }
            for (int i = 0; i < wallPrefabs.Length; i++)
            {
                wallPrefabs [i].setPrefab (null, 0, 0);
            }
        }

        public void showPrefabs ()
        {
            if (Singletons.area != null)
            {
                // Only known tiles get updatePrefab; unknown tiles are left as they are.
                int tileCount = Singletons.area.getTileCount ();
                for (int i = 0; i < tileCount; i++)
                {
                    Tile t = Singletons.area.getTile (i);
                    if (Singletons.area.isKnown (t.getX (), t.getY ()))
                    {
                        t.updatePrefab ();
                    }
                }
            }
        }

        public void move (int dx, int dy)
        {
            // Shifts the view by whole tiles. For example, moving the view one tile right (dx = 1)
            // lowers x by 64, which moves the map left.
            setPosition (getX () - dx * 64, getY () - dy * 64);
        }

        public void movePrefabSpawnerTo (int x, int y)
        {
            prefabSpawner.setPosition ((x - 31) * 64, (y - 31) * 64);
        }

        public void explodeTerrainTile (int x, int y, int imageIndex)
        {
            // Shatters one 64-pixel tile image taken from this map's own texture, while
            // explodeOverlayTile takes it from tileset's texture. When no shatter anim is free,
            // nothing happens, not even a repaint.
            ShatterAnim sh = getShatterAnim ();
            if (sh != null)
            {
                AnimRect rect = new AnimRect (getPixelPositionX (x), getPixelPositionY (y), 64, 64, AnimObject.Align.Center);
                sh.shatter (rect, null, getTexture (), getHrzImageCount (), getVrtImageCount (), imageIndex, 1.0f, 0);
                Singletons.areaAnim.repaint ();
            }
        }

        public void explodeOverlayTile (int x, int y, int imageIndex)
        {
            ShatterAnim sh = getShatterAnim ();
            if (sh != null)
            {
                AnimRect rect = new AnimRect (getPixelPositionX (x), getPixelPositionY (y), 64, 64, AnimObject.Align.Center);
                sh.shatter (rect, null, tileset.getTexture (), tileset.getHrzImageCount (), tileset.getVrtImageCount (),
                    imageIndex, 1.0f, 0);
                Singletons.areaAnim.repaint ();
            }
        }

    }
}
