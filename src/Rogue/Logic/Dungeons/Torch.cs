using Jaldalin.Gfx.Anims;
using Jaldalin.XML;
using Rogue.Logic.Creatures;

namespace Rogue.Logic.Dungeons
{
    // Encapsulates the logic and animations for a torch or other wall mounted source of light.
    public class Torch : Tile, Usable
    {
        /// <summary>
        /// North and south torches share one fire prefab, east and west the other.
        /// </summary>
        private static string N_S_PREFAB = "rogue/prefabs/torchFire0";
        private static string E_W_PREFAB = "rogue/prefabs/torchFire1";

        // The light source encapsulating torch logic.
        private Lamp lamp;

        // The currently active prefab animation, or null.
        private PrefabAnim prefab;

        // Creates a new torch.
        // direction - The compass direction the torch is facing.
        public Torch(Direction direction) : base(TileType.Torch)
        {
            setName("wall torch");
            lamp = new Lamp();
            // A torch is a wall fixture: closed and impassable, with its facing stored as the
            // subtype.
            setClosed(true);
            setImpassable(true);
            // setDirection also places the lamp, so it has to run after the lamp exists.
            setDirection(direction);
        } // public Torch(Direction direction)

        // Creates a duplicate.
        // torch - The torch to duplicate.
        public Torch(Torch torch) : base(torch)
        {
            // The lamp is copied instead of shared, so lighting a duplicate leaves the source
            // unchanged.
            lamp = new Lamp(torch.lamp);
        } // public Torch(Torch torch)

        // Creates a new torch from an XML node.
        public Torch(XMLNode node) : base(TileType.Torch)
        {
            fromXMLNode(node);
        } // public Torch(XMLNode node)

        // Exports this torch to an XML tree.
        public override XMLTree toXMLTree()
        {
            XMLTree tree = base.toXMLTree();
            XMLTree lampTree = lamp.toXMLTree();
            if (lampTree != null && lampTree.getRoot() != null)
            {
                XMLNode lampNode = lampTree.getRoot();
                tree.getRoot().addChild(new XMLNode(lampNode));
            } // if (lampTree != null && lampTree.getRoot() != null)
            return tree;
        } // public override XMLTree toXMLTree()

        // Imports this torch from an XML node.
        public override void fromXMLNode(XMLNode node)
        {
            base.fromXMLNode(node);
            if (node != null)
            {
                // The first child is taken to be the saved lamp; without one the torch gets a
                // fresh lamp.
                if (node.getChild() != null)
                    lamp = new Lamp(node.getChild());
                else
                    lamp = new Lamp();
            } // if (node != null)
        } // public override void fromXMLNode(XMLNode node)

        // Returns a duplicate.
        public override Tile duplicate()
        {
            return new Torch(this);
        } // public override Tile duplicate()

        // Returns an image index which depends on the compass direction and level of illumination.
        public override int getImageIndex()
        {
            // Overlay tiles use images 16 further on, for example 96 becomes 112 for an unlit
            // north torch.
            int overlay = Singletons.area.isOverlay(getX(), getY()) ? 16 : 0;

            switch ((Direction)getSubType())
            {
                case Direction.North:
                    // Even numbers from 96 are unlit images and 104 onwards are lit images, one
                    // pair per facing.
                    if (lamp.getLightRadius() <= 0)
                        return 96 + overlay;
                    else
                        return 104 + overlay;
                case Direction.South:
                    if (lamp.getLightRadius() <= 0)
                        return 98 + overlay;
                    else
                        return 106 + overlay;
                case Direction.East:
                    if (lamp.getLightRadius() <= 0)
                        return 100 + overlay;
                    else
                        return 108 + overlay;
                case Direction.West:
                    if (lamp.getLightRadius() <= 0)
                        return 102 + overlay;
                    else
                        return 110 + overlay;
            } // switch ((Direction)getSubType())
            // Returned for a subtype that is not one of the four directions.
            return -1;
        } // public override int getImageIndex()

        // Returns a message to be logged when a creature has entered this tile.
        public override string onEntry()
        {
            return null;
        } // public override string onEntry()

        // Returns a description to be logged when a creature is looking at this tile.
        public override string onLook()
        {
            if (lamp.getLightRadius() > 0)
                return Localization.getString(StrCat.TileLogs, "You see a lit %s.",
                    new object[] { getLocalizedName().ToLower() });
            else
                return Localization.getString(StrCat.TileLogs, "You see an unlit %s.",
                    new object[] { getLocalizedName().ToLower() });
        } // public override string onLook()

        // Returns the light source encapsulating torch logic.
        public Lamp getLamp()
        {
            return lamp;
        } // public Lamp getLamp()

        // Returns the compass direction the torch is facing.
        public int getDirection()
        {
            return getSubType();
        } // public int getDirection()

        // Sets the location of this tile and updates the location of the lamp.
        // x - The x-coordinate of this tile location.
        // y - The y-coordinate of this tile location.
        public override void setLocation(int x, int y)
        {
            // Negative coordinates are ignored, leaving both tile and lamp where they were.
            if (x >= 0 && y >= 0)
            {
                base.setLocation(x, y);
                // The lamp sits on the tile the torch faces, one step away, so light falls into
                // the room instead of the wall.
                int lampX = x;
                int lampY = y;

                switch ((Direction)getSubType())
                {
                    case Direction.North:
                        lampY--;
                        break;
                    case Direction.South:
                        lampY++;
                        break;
                    case Direction.East:
                        lampX++;
                        break;
                    case Direction.West:
                        lampX--;
                        break;
                } // switch ((Direction)getSubType())

                if (lamp != null)
                {
                    // If that step would go below 0, the lamp stays on the torch tile instead.
                    if (lampX >= 0 && lampY >= 0)
                        lamp.setLocation(lampX, lampY);
                    else
                        lamp.setLocation(x, y);
                } // if (lamp != null)
            } // if (x >= 0 && y >= 0)
        } // public override void setLocation(int x, int y)

        // Sets the radius of the source of light as well as the radius of the lamp itself.
        // radius - The radius of the source of light.
        public override void setLightRadius(int radius)
        {
            if (lamp != null)
                lamp.setLightRadius(radius);
        } // public override void setLightRadius(int radius)

        // Sets the compass direction the torch is facing.
        // Changing direction also updates the location of the lamp.
        // direction - The compass direction.
        public void setDirection(Direction direction)
        {
            setSubType((int)direction);
            // Re-applying the location moves the lamp to match the new facing.
            setLocation(getX(), getY());
        } // public void setDirection(Direction direction)

        // --------------------------------------- Prefab animation support --------------------------------------------

        // Sets an animation for this tile.
        // This function should only be called via setAnim in AreaAnim.
        public override void setPrefab(PrefabAnim prefab)
        {
            // Any old prefab is detached first, so a torch never shows two fires.
            if (this.prefab != null)
            {
                this.prefab.setPrefab(null, 0, 0);
                this.prefab = null;
            }

            if (prefab != null)
            {
                string prefabName = null;
                int posX = Singletons.areaAnim.getPixelPositionX(getX());
                int posY = Singletons.areaAnim.getPixelPositionY(getY());
                bool overlay = Singletons.area.isOverlay(getX(), getY());

                switch ((Direction)getSubType())
                {
                    case Direction.North:
                        prefabName = Torch.N_S_PREFAB;
                        // Pixel offsets differ for overlay tiles so the flame lines up with the
                        // overlay image; north uses 24 in both cases.
                        posY -= overlay ? 24 : 24;
                        break;
                    case Direction.South:
                        prefabName = Torch.N_S_PREFAB;
                        posY -= overlay ? 15 : 6;
                        break;
                    case Direction.East:
                        prefabName = Torch.E_W_PREFAB;
                        posX += overlay ? 19 : 20;
                        posY -= overlay ? 9 : 18;
                        break;
                    case Direction.West:
                        prefabName = Torch.E_W_PREFAB;
                        posX -= overlay ? 19 : 20;
                        posY -= overlay ? 9 : 18;
                        break;
                } // switch ((Direction)getSubType())

                this.prefab = prefab;
                prefab.setPrefab(Singletons.client.instantiate(prefabName), posX, posY);
            } // if (prefab != null)
        } // public override void setPrefab(PrefabAnim prefab)

        // Updates the currently active prefab animation depending on visibility and level of illumination.
        public override void updatePrefab()
        {
            // Lit torches gain a fire prefab and doused ones lose it; otherwise nothing happens,
            // so repeat calls change nothing.
            if (prefab != null && lamp.getLightRadius() == 0)
                setPrefab(null);
            else if (prefab == null && lamp.getLightRadius() > 0)
                setPrefab(Singletons.areaAnim.getWallPrefab());
        } // public override void updatePrefab()

        // --------------------------------------------- Usable --------------------------------------------------------

        // Returns the damage which is done when use succeeds, or null (this item has no damage).
        public Damage getUseDamage()
        {
            return null;
        } // public Damage getUseDamage()

        // Defines the use difficulty of this torch for the specified creature.
        // creature - The creature attempting to use this usable.
        // Returns the use difficulty.
        public int getUseDifficulty(Creature creature)
        {
            return 2;
        } // public int getUseDifficulty(Creature creature)

        // Definition required by the Usable interface but unused.
        public void setUseDifficulty(int difficulty)
        {
        } // public void setUseDifficulty(int difficulty)

        // Returns a log when use has been performed with a critical success.
        public string onUseCriticalSuccess()
        {
            return onUseSuccess();
        } // public string onUseCriticalSuccess()

        // Returns a log when use has been performed with a success.
        // Lights or douses the torch.
        public string onUseSuccess()
        {
            // Use toggles the torch: a lit torch is doused, an unlit one is lit to radius 2.
            if (lamp.getLightRadius() > 0)
            {
                lamp.setLightRadius(0);
                updatePrefab();
                SoundDefines.playSound(Sound.DouseTorch);
                return Localization.getString(StrCat.TileLogs, "You douse %s.",
                    new object[] { getTheName(false) });
            }
            else
            {
                lamp.setLightRadius(2);
                updatePrefab();
                // Experience is given only the first time the torch is lit; isTriggered records
                // that.
                if (!isTriggered())
                {
                    setTriggered(true);
                    Singletons.player.gainExperience(1);
                }
                SoundDefines.playSound(Sound.LightTorch);
                // Lighting any torch marks this game event as done, every time it is lit.
                Singletons.player.setCompleted(Player.GameEvent.DARK_PASSENGER_FAILED, true);
                return Localization.getString(StrCat.TileLogs, "You light %s.",
                    new object[] { getTheName(false) });
            }
        } // public string onUseSuccess()

        // Returns a log when use has been performed with a failure.
        // Definition required by the Usable interface but unused.
        public string onUseFailure()
        {
            return null;
        } // public string onUseFailure()

        // Returns a log when use has been performed with a critical failure.
        // Definition required by the Usable interface but unused.
        public string onUseCriticalFailure()
        {
            return null;
        } // public string onUseCriticalFailure()

        // Returns a log detailing how the creature died when use was unsuccessful.
        // Returns null (using a torch cannot cause death).
        public string onUseCauseOfDeath()
        {
            return null;
        } // public string onUseCauseOfDeath()

    } // public class Torch : Tile, Usable
} // namespace Rogue.Logic.Dungeons
