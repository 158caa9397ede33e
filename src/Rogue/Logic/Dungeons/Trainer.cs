using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using System;

namespace Rogue.Logic.Dungeons
{
    // Encapsulates the logic and animations for a numerous different types of trainers.
    public class Trainer : Tile, Usable, Crushable
    {
        // The different types of trainers.
        public const int TRAINER_TYPES = 6;
        /// <summary>
        /// The values are the subtype and the getImageIndex offset; toggleSubType relies on them
        /// running from 0 to TRAINER_TYPES - 1.
        /// </summary>
        public const int TRAINING_DUMMY = 0;
        public const int ARCHERY_TARGET = 1;
        public const int DARK_WELL = 2;
        public const int MAGICAL_ALTAR = 3;
        public const int CAMP_FIRE = 4;
        public const int SPIRIT_TOTEM = 5;

        private static string FIRE_PREFAB = "rogue/prefabs/campFire";

        // The currently active prefab animation, or null.
        private PrefabAnim prefab;

        // Creates a new trainer with a random subtype.
        public Trainer() : this(RNG.random(TRAINER_TYPES))
        {
        } // public Trainer()

        // Creates a new trainer.
        // subtype - One of the training type constants.
        public Trainer(int subtype) : base(TileType.Trainer)
        {
            setSubType(subtype);
        } // public Trainer(int subtype)

        // Creates a duplicate.
        // trainer - The trainer to duplicate.
        public Trainer(Trainer trainer) : base(trainer)
        {
        } // public Trainer(Trainer trainer)

        // Creates a new trainer from an XML node.
        public Trainer(XMLNode node) : base(TileType.Trainer)
        {
            fromXMLNode(node);
        } // public Trainer(XMLNode node)

        // Toggles between the types of available trainers.
        public override void toggleSubType()
        {
            int subtype = getSubType() + 1;
            // Wraps after SPIRIT_TOTEM back to TRAINING_DUMMY.
            if (subtype == TRAINER_TYPES)
                subtype = TRAINING_DUMMY;
            setSubType(subtype);
        } // public override void toggleSubType()

        // Returns a duplicate.
        public override Tile duplicate()
        {
            return new Trainer(this);
        } // public override Tile duplicate()

        // Returns an image index which depends on the trainer type and the latest state.
        public override int getImageIndex()
        {
            // Each trainer has an image pair, intact then used; SPIRIT_TOTEM's pair starts at 128
            // instead of after CAMP_FIRE's 76 and 77.
            int latestState = isTriggered() ? 1 : 0;

            switch (getSubType())
            {
                case TRAINING_DUMMY:
                    return 68 + latestState;
                case ARCHERY_TARGET:
                    return 70 + latestState;
                case DARK_WELL:
                    return 72 + latestState;
                case MAGICAL_ALTAR:
                    return 74 + latestState;
                case CAMP_FIRE:
                    return 76 + latestState;
                case SPIRIT_TOTEM:
                    return 128 + latestState;
            } // switch (getSubType())
            return -1;
        } // public override int getImageIndex()

        // Returns a message to be logged when a creature has entered this tile.
        public override string onEntry()
        {
            // A blind player bumps into the trainer whatever its state.
            if (Singletons.player.isBlinded())
                return Localization.getString(StrCat.TileLogs, "You bump into something that feels like %s.",
                    new object[] { getPrefixedName(false) });

            if (isTriggered())
            {
                // A used camp fire is described as doused; every other used trainer is described
                // as broken.
                if (getSubType() == CAMP_FIRE)
                    return Localization.getString(StrCat.TileLogs, "You see a doused %s here.",
                        new object[] { getLocalizedName().ToLower() });
                else
                    return Localization.getString(StrCat.TileLogs, "You see a broken %s here.",
                        new object[] { getLocalizedName().ToLower() });
            } // if (isTriggered())
            return null;
        } // public override string onEntry()

        // Returns a description to be logged when a creature is looking at this tile.
        public override string onLook()
        {
            if (isTriggered())
            {
                if (getSubType() == CAMP_FIRE)
                    return Localization.getString(StrCat.TileLogs, "You see a doused %s.",
                        new object[] { getLocalizedName().ToLower() });
                else
                    return Localization.getString(StrCat.TileLogs, "You see a broken %s.",
                        new object[] { getLocalizedName().ToLower() });
            } // if (isTriggered())
            return Localization.getString(StrCat.TileLogs, "You see %s.",
                new object[] { getPrefixedName(false) });
        } // public override string onLook()

        // Returns true if this tile cannot be entered, false otherwise.
        public override bool isImpassable()
        {
            // Breaking happens only through setTriggered, so a trainer blocks movement until it
            // has been used or crushed.
            return !isBroken();
        } // public override bool isImpassable()

        // Returns the radius of the source of light.
        // Source of light only returned if this is a campfire with the image index indicating "undoused".
        public override int getLightRadius()
        {
            // Only an intact camp fire gives light, with radius 2; isTriggered means it has been
            // doused.
            if (getSubType() != CAMP_FIRE || isTriggered())
                return 0;
            return 2;
        } // public override int getLightRadius()

        // Sets whether this tile should be triggered and broken.
        public override void setTriggered(bool state)
        {
            base.setTriggered(state);
            // Triggering always breaks the tile, even when state is false, and then refreshes the
            // fire prefab so it goes out with the light.
            setBroken(true);
            updatePrefab();
        } // public override void setTriggered(bool state)
        
        // Maps each trainer type to a particular image.
        // Sets the name of the trainer dependent on the specified subtype.
        // subtype - One of the training type constants.
        public override void setSubType(int subtype)
        {
            base.setSubType(subtype);
            switch (subtype)
            {
                case TRAINING_DUMMY:
                    setName("training dummy");
                    break;
                case ARCHERY_TARGET:
                    setName("archery target");
                    break;
                case DARK_WELL:
                    setName("dark well");
                    break;
                case MAGICAL_ALTAR:
                    setName("magical altar");
                    break;
                case CAMP_FIRE:
                    setName("camp fire");
                    break;
                case SPIRIT_TOTEM:
                    setName("spirit totem");
                    break;
            } // switch (subtype)
        } // public override void setSubType(int subtype)

        // --------------------------------------- Prefab animation support --------------------------------------------

        // Sets an animation for this tile.
        // This function should only be called via setAnim in AreaAnim.
        public override void setPrefab(PrefabAnim prefab)
        {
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
                int subtype = getSubType();
                // Only the camp fire has a prefab; other types ignore the request and keep
                // this.prefab null.
                if (subtype == CAMP_FIRE)
                {
                    prefabName = Trainer.FIRE_PREFAB;
                } // if (subtype == CAMP_FIRE)

                if (prefabName != null)
                {
                    this.prefab = prefab;
                    prefab.setPrefab(Singletons.client.instantiate(prefabName), posX, posY);
                } // if (prefabName != null)
            } // if (prefab != null)
        } // public override void setPrefab(PrefabAnim prefab)

        // Updates the currently active prefab animation depending on visibility and level of illumination.
        public override void updatePrefab()
        {
            // Only the camp fire tracks its prefab against its light; other types never get one.
            if (getSubType() == CAMP_FIRE)
            {
                if (prefab != null && getLightRadius() == 0)
                    setPrefab(null);
                else if (prefab == null && getLightRadius() > 0)
                    setPrefab(Singletons.areaAnim.getWallPrefab());
            } // if (getSubType() == CAMP_FIRE)
        } // public override void updatePrefab()

        // --------------------------------------------- Usable --------------------------------------------------------

        // Returns the use difficulty of this trainer for the specified creature.
        // creature - The creature attempting to use this usable.
        // Returns the use difficulty.
        public int getUseDifficulty(Creature creature)
        {
            // A spirit totem cannot be used without a spirit guide statistic or the achievement; a
            // used trainer is also set to 16. Everything else is 2.
            if ((getSubType() == SPIRIT_TOTEM
                && Statistics.get(Statistic.SPIRIT_GUIDES) == 0
                && !Achievements.isCompleted(Heritage.SPIRITUAL_GUIDANCE, false))
                || isTriggered())
            {
                return 16;
            }
            else
            {
                return 2;
            }
        } // public int getUseDifficulty(Creature creature)

        // Definition required by the Usable interface but unused.
        public void setUseDifficulty(int difficulty)
        {
        } // public void setUseDifficulty(int difficulty)

        // Returns the damage which is done when use succeeds, or null (this item has no damage).
        public Damage getUseDamage()
        {
            return null;
        } // public Damage getUseDamage()

        // Returns a log when use has been performed with a critical success.
        // Trains the player and perform the same functions as when use is successful.
        public string onUseCriticalSuccess()
        {
            return onUseSuccess();
        } // public string onUseCriticalSuccess()

        // Returns a log when use has been performed with a success.
        // Trains the player.
        public string onUseSuccess()
        {
            int subtype = getSubType();

            // Training opens only while the player has more talent choices than known talents;
            // otherwise the log says the player tried and nothing is learned.
            if (Singletons.player.getTalentChoices() > Singletons.player.getNumberOfKnownTalents())
            {
                // The trainer screen opens before the log is returned; this method never sets the
                // trainer triggered.
                Singletons.gameScreen.showTrainer(this);

                switch (subtype)
                {
                    case TRAINING_DUMMY:
                    case ARCHERY_TARGET:
                        return Localization.getString(StrCat.TileLogs, Localization.BEGIN_TO_PRACTICE,
                            new object[] { getTheName(false) });
                    case DARK_WELL:
                        return Localization.getString(StrCat.TileLogs, Localization.LOOK_INTO_THE_DEPTHS,
                            new object[] { getTheName(false) });
                    case MAGICAL_ALTAR:
                    case CAMP_FIRE:
                        return Localization.getString(StrCat.TileLogs, Localization.CONTEMPLATE_THOUGHTS,
                            new object[] { getTheName(false) });
                    case SPIRIT_TOTEM:
                        return Localization.getString(StrCat.TileLogs, Localization.DELVE_IN_YOUR_THOUGHTS,
                            new object[] { getTheName(false) });
                } // switch (subtype)
            } // if (Singletons.player.getTalentChoices() > Singletons.player.getNumberOfKnownTalents())

            switch (subtype)
            {
                case TRAINING_DUMMY:
                case ARCHERY_TARGET:
                    return Localization.getString(StrCat.TileLogs, Localization.TRY_TO_PRACTICE,
                        new object[] { getTheName(false) });
                case DARK_WELL:
                    return Localization.getString(StrCat.TileLogs, Localization.TRY_TO_LOOK_INTO,
                        new object[] { getTheName(false) });
                case MAGICAL_ALTAR:
                case CAMP_FIRE:
                    return Localization.getString(StrCat.TileLogs, Localization.TRY_TO_CONTEMPLATE,
                        new object[] { getTheName(false) });
                case SPIRIT_TOTEM:
                    return Localization.getString(StrCat.TileLogs, Localization.TRY_TO_DELVE_IN,
                        new object[] { getTheName(false) });
            } // switch (subtype)
            return null;
        } // public string onUseSuccess()

        // Returns a log when use has been performed with a failure.
        // Failure is normally due to a broken trainer.
        public string onUseFailure()
        {
            // Failure on a totem that has not been used means the player lacks attunement;
            // DARK_WELL gets no failure message and returns null.
            switch (getSubType())
            {
                case TRAINING_DUMMY:
                case ARCHERY_TARGET:
                case MAGICAL_ALTAR:
                    return Localization.getString(StrCat.TileLogs, Localization.BROKEN_CANT_TEACH_YOU,
                        new object[] { getLocalizedName().ToLower() });
                case CAMP_FIRE:
                    return Localization.getString(StrCat.TileLogs, Localization.DOUSED_CANT_TEACH_YOU,
                        new object[] { getLocalizedName().ToLower() });
                case SPIRIT_TOTEM:
                    if (isTriggered())
                        return Localization.getString(StrCat.TileLogs, Localization.BROKEN_CANT_TEACH_YOU,
                        new object[] { getLocalizedName().ToLower() });
                    else
                        return Localization.getString(StrCat.TileLogs, Localization.NOT_SPIRITUALLY_ATTUNED);
            } // switch (getSubType())
            return null;
        } // public string onUseFailure()

        // Returns a log when use has been performed with a critical failure.
        // Definition required by the Usable interface but unused.
        public string onUseCriticalFailure()
        {
            return null;
        } // public string onUseCriticalFailure()

        // Returns a log detailing how the creature died when use was unsuccessful.
        // Returns null since this tile cannot be the cause of death.
        public string onUseCauseOfDeath()
        {
            return null;
        } // public string onUseCauseOfDeath()

        // --------------------------------------------- Crushable -----------------------------------------------------

        // Called when this tile has been crushed by a boulder.
        // thePrefix - True if getTheName should be used (rather than getPrefixedName).
        public string onCrush(bool thePrefix)
        {
            // Already broken trainers are not logged again on crush.
            if (!isBroken()) // don't log if trainer is already broken
            {
                if (thePrefix)
                    return Localization.getString(StrCat.TileLogs, Localization.THE_BOULDER_BREAKS_TILE,
                        new object[] { getPrefixedName(false) });
                else
                    return Localization.getString(StrCat.TileLogs, Localization.A_BOULDER_BREAKS_TILE,
                        new object[] { getPrefixedName(false) });
            }
            else
            {
                return null;
            }
        } // public string onCrush(bool thePrefix)

        // Returns true if this tile should turn into a broken floor tile when crushed, false otherwise.
        public bool breakOnCrush()
        {
            return false;
        } // public bool breakOnCrush()

        // Returns true if this tile should be removed when crushed, false otherwise.
        public bool removeOnCrush()
        {
            return false;
        } // public bool removeOnCrush()

        // Returns true if this tile should be triggered when crushed, false otherwise.
        public bool triggerOnCrush()
        {
            // Crushing triggers the trainer, which breaks it through setTriggered, instead of
            // turning it into broken floor.
            return true;
        } // public bool triggerOnCrush()

    } // public class Trainer : Tile, Usable, Crushable
} // namespace Rogue.Logic.Dungeons
