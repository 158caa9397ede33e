/*
 * Models a grave tile that can be read, looted, kicked open and made to release an undead
 * occupant. The subtype records who lies there: FEMALE, one of the hero constants ARNOLD to
 * SYLVIE, or any other value for an ordinary man. subData holds the break difficulty. Creation
 * picks the subtype and the headstone text together in createRIPTitle. Only hero graves advance
 * the player's found-hero events, on reading or on spawning. Breaking and looting happen once:
 * getSpawn sets the broken flag and getLootableItem sets the triggered flag before doing their
 * work, so later calls return nothing.
 */
using System;
using Jaldalin.Utils;
using Jaldalin.XML;
namespace Rogue.Logic.Dungeons
{
  public class Grave : Tile, Usable, Lootable, Breakable, Spawnable
  {
    public Grave()
      : base(TileType.Grave)
    {
      setName("grave");
      // subData feeds getBreakDifficulty, so a new grave needs a break roll against 10, SYLVIE's
      // value; createRIPTitle may change the subtype afterwards but leaves this difficulty alone.
      setSubData(SYLVIE);
      // Runs after the subtype setup because createRIPTitle may set the subtype, and the name it
      // picks takes its gender from isFemale.
      title = createRIPTitle();
    }
    public Grave(Grave grave)
      : base(grave)
    {
      title = grave.title;
    }
    public Grave(XMLNode node)
      : base(TileType.Grave)
    {
      // Subtype and title come from the saved node, so loading neither calls createRIPTitle nor
      // bumps GRAVES_CREATED.
      fromXMLNode(node);
    }
    public override Tile duplicate()
    {
      return new Grave(this);
    }
    public override int getImageIndex()
    {
      // An intact, unlooted grave uses one image; a broken grave, or one triggered by looting or a
      // critical kick, uses the defiled one.
      if (!isBroken() && !isTriggered())
        return 66;
      return 67;
    }
    public override string onEntry()
    {
      // A blinded player gets no message, and an untouched grave says nothing on entry.
      if (!Singletons.player.isBlinded() && (isBroken() || isTriggered()))
        return Localization.getString(StrCat.TileLogs, "You see a defiled %s here.", getLocalizedName().ToLower());
      return null;
    }
    public override string onLook()
    {
      if (isBroken() || isTriggered())
        return Localization.getString(StrCat.TileLogs, "You see a defiled %s.", getLocalizedName().ToLower());
      return Localization.getString(StrCat.TileLogs, "You see %s.", getPrefixedName(false));
    }
    public override XMLTree toXMLTree()
    {
      XMLTree x = base.toXMLTree();
      x.getRoot().addAttribute("title", title);
      return x;
    }
    public override void fromXMLNode(XMLNode node)
    {
      base.fromXMLNode(node);
      // The base class reads the node first; a null node leaves title unchanged.
      if (node == null)
        return;
      title = node.getAttribute("title");
    }
    public override bool isImpassable()
    {
      // The grave blocks movement until getSpawn breaks it open.
      return !isBroken();
    }
    public bool isFemale()
    {
      // FEMALE and the hero subtypes JEANNE and SYLVIE count as female; every other subtype counts
      // as male.
      switch (getSubType())
      {
        case FEMALE:
        case JEANNE:
        case SYLVIE:
          return true;
      }
      return false;
    }
    public Damage getUseDamage()
    {
      return null;
    }
    public int getUseDifficulty(Creatures.Creature creature)
    {
      return 16;
    }
    public void setUseDifficulty(int difficulty)
    {
    }
    public string onUseCriticalSuccess()
    {
      return onUseSuccess();
    }
    public string onUseSuccess()
    {
      return null;
    }
    /// <summary>
    /// The headstone text comes back through the failure path, against a fixed difficulty of 16. A
    /// broken grave refuses to be read.
    /// </summary>
    public string onUseFailure()
    {
      if (isBroken())
        return Localization.getString(StrCat.TileLogs, Localization.CANT_USE_DEFILED_TILE, getLocalizedName().ToLower());
      if (getSubType() >= ARNOLD)
      {
        // Maps a hero subtype onto its GameEvent by reversing the offset used in createRIPTitle:
        // BRUCE (3) gives (3 - 2) + 43 = event 44.
        Creatures.Player.GameEvent gameEvent = (Creatures.Player.GameEvent)((getSubType() - ARNOLD) + 43);
        Singletons.player.setCompleted(gameEvent, true);
      }
      return title;
    }
    public string onUseCriticalFailure()
    {
      return null;
    }
    public string onUseCauseOfDeath()
    {
      // can't die from reading headstone
      return null;
    }
    public Items.Item getLootableItem()
    {
      // The triggered flag allows one loot per grave; it also switches the image to the defiled
      // one.
      if (isTriggered())
        return null;
      setTriggered(true);
      item = Items.Item.createRandomItem();
      // When the roll is 30 or less the item is forced to cursed, and its blessing is cleared
      // first.
      if (RNG.random(100) <= 30)
      {
        item.setBlessed(false);
        item.setCursed(true);
      }
      return item;
    }
    public int getLootableItemCount()
    {
      return isTriggered() ? 0 : 1;
    }
    public bool removeTileAfterLooting()
    {
      return false;
    }
    public Damage getBreakDamage()
    {
      return null;
    }
    public int getBreakDifficulty()
    {
      // Break difficulty is stored in subData rather than in a field, so it is saved with the
      // tile's base data.
      return getSubData();
    }
    public void setBreakDifficulty(int difficulty)
    {
      setSubData(difficulty);
    }
    public string onBreakSuccess()
    {
      Singletons.player.gainExperience(1);
      SoundDefines.playSound(Sound.BreakSolid, null, null);
      return Localization.getString(StrCat.TileLogs, Localization.KICK_PROPERLY_DEFILED, getTheName(false));
    }
    public string onBreakFailure()
    {
      return Localization.getString(StrCat.TileLogs, Localization.KICK_DOESNT_BUDGE, getTheName(false));
    }
    public string onBreakCriticalFailure()
    {
      // A critical kick marks the grave triggered, which both defiles its image and stops later
      // looting.
      setTriggered(true);
      SoundDefines.playSound(Sound.SpawnUndead, null, null);
      return Localization.getString(StrCat.TileLogs, Localization.KICK_SPAWN_OCCUPANT, getTheName(false));
    }
    public string onBreakCauseOfDeath()
    {
      // can't die from kicking grave
      return null;
    }
    public Creatures.Creature getSpawn()
    {
      if (isBroken())
        return null;
      // Broken is set before anything is chosen, so a second call returns null and the tile
      // becomes passable.
      setBroken(true);
      int subType = getSubType();
      switch (subType)
      {
        case ARNOLD:
          Singletons.player.setCompleted(Creatures.Player.GameEvent.ARNOLD_FOUND, true);
          return new Creatures.Undead("Ghost of Arnold");
        case BRUCE:
          Singletons.player.setCompleted(Creatures.Player.GameEvent.BRUCE_FOUND, true);
          return new Creatures.Undead("Ghost of Bruce");
        case DOLPH:
          Singletons.player.setCompleted(Creatures.Player.GameEvent.DOLPH_FOUND, true);
          return new Creatures.Undead("Ghost of Dolph");
        case JASON:
          Singletons.player.setCompleted(Creatures.Player.GameEvent.JASON_FOUND, true);
          return new Creatures.Undead("Ghost of Jason");
        case JEANNE:
          Singletons.player.setCompleted(Creatures.Player.GameEvent.JEANNE_FOUND, true);
          return new Creatures.Undead("Ghost of Jeanne");
        case LYMAN:
          Singletons.player.setCompleted(Creatures.Player.GameEvent.LYMAN_FOUND, true);
          return new Creatures.Undead("Ghost of Lyman");
        case NORRIS:
          Singletons.player.setCompleted(Creatures.Player.GameEvent.NORRIS_FOUND, true);
          return new Creatures.Undead("Ghost of Norris");
        case RANDY:
          Singletons.player.setCompleted(Creatures.Player.GameEvent.RANDY_FOUND, true);
          return new Creatures.Undead("Ghost of Randy");
        case SYLVIE:
          Singletons.player.setCompleted(Creatures.Player.GameEvent.SYLVIE_FOUND, true);
          return new Creatures.Undead("Ghost of Sylvie");
      }
      // A one-time Wraith appears for a black-shirt player with no armour equipped. Completing
      // DEFILE_THIS here stops it from appearing again.
      if (Singletons.player.isBlackShirt() && !Achievements.isCompleted(Heritage.DEFILE_THIS, false) && Singletons.player.getEquippedItem(Creatures.Equipment.ARMOUR) == null)
      {
        Achievements.setCompleted(Heritage.DEFILE_THIS, true, true);
        return new Creatures.Monster("Wraith");
      }
      // Otherwise one in six rolls gives a plain Ghost; the rest give a generic undead whose
      // gender follows the FEMALE subtype.
      if (Dice.roll("D6") == 1)
        return new Creatures.Undead("Ghost");
      Creatures.Undead creature = new Creatures.Undead();
      creature.setFemale(subType == FEMALE);
      return creature;
    }
    public bool spawnAlways()
    {
      // Only intact hero graves (subtype ARNOLD or above) ask to spawn every time.
      return !isBroken() && getSubType() > FEMALE;
    }
    public void handleTileEntry()
    {
    }
    public void handleEndOfTurn()
    {
    }
    private string createRIPTitle()
    {
      // Without a player, the grave gets plain "R.I.P." text and its subtype is not touched.
      if (Singletons.player != null)
      {
        Creatures.Player.GameEvent gameEvent = Singletons.player.getRandomUnfoundHero();
        // The counter grows with each grave made, and the hero roll compares RNG.random(100)
        // against it. For example, 20 graves after the last hero, any roll below 20 qualifies; a
        // hero grave resets it to 0.
        Statistics.inc(Statistic.GRAVES_CREATED, 1);
        int statistic = Statistics.get(Statistic.GRAVES_CREATED);
        // A zero event from getRandomUnfoundHero, or a completed HEROES_OF_HALLWOOD achievement,
        // skips the hero branch.
        if (RNG.random(100) < statistic && gameEvent != 0 && !Achievements.isCompleted(Heritage.HEROES_OF_HALLWOOD, false))
        {
          // Event 43 gives index 0, which maps to ARNOLD; the same index picks the hero's name
          // from Achievements.HEROES.
          int index = (int)gameEvent - 43;
          setSubType(ARNOLD + index);
          Statistics.set(Statistic.GRAVES_CREATED, 0);
          return Localization.getString(StrCat.RIPTitles, "Here lies %s.", Achievements.HEROES[index]);
        }
        // The subtype is set before the name is generated so that getRandomName gets the matching
        // gender.
        if (RNG.random(100) <= 33)
          setSubType(FEMALE);
        // Half the titles use an occupation; the rest use an adjective plus a location. Each word
        // is localized before it is inserted.
        if (RNG.random(100) < 50)
          return Localization.getString(StrCat.RIPTitles, "Here lies %s the %s.", Creatures.Human.getRandomName(isFemale()), Localization.getString(StrCat.RIPTitles, OCCUPATIONS[RNG.random(OCCUPATIONS.Length)]));
        return Localization.getString(StrCat.RIPTitles, "Here lies %s from %s %s.", Creatures.Human.getRandomName(isFemale()), Localization.getString(StrCat.RIPTitles, ADJECTIVES[RNG.random(ADJECTIVES.Length)]), Localization.getString(StrCat.RIPTitles, LOCATIONS[RNG.random(LOCATIONS.Length)]));
      }
      return Localization.getString(StrCat.RIPTitles, "R.I.P.");
    }

    /// <summary>
    /// Subtype values. The heroes must stay contiguous from ARNOLD to SYLVIE because the event
    /// mapping and spawnAlways do arithmetic on them.
    /// </summary>
    private const int FEMALE = 1;
    private const int ARNOLD = 2;
    private const int BRUCE = 3;
    private const int DOLPH = 4;
    private const int JASON = 5;
    private const int JEANNE = 6;
    private const int LYMAN = 7;
    private const int NORRIS = 8;
    private const int RANDY = 9;
    private const int SYLVIE = 10;

    private static string[] ADJECTIVES = new string[]
    {
      "Broad", "Cold", "Dark", "Flat", "Great", "Grey", "High", "Misty", "Narrow", "New", "Old", "Rocky", "Steep", "Stony", "White", "Wide"
    };
    private static string[] LOCATIONS = new string[]
    {
      "Bridge", "Cliff", "Forest", "Grove", "Hill", "House", "Land", "Manor", "Meadow", "Mountain", "Plains", "River", "Stream", "Town", "Valley", "Well"
    };
    private static string[] OCCUPATIONS = new string[]
    {
      "Archer", "Bowman", "Champion", "Fighter", "Guardian", "Hunter", "Marksman", "Minstrel", "Paladin", "Priest", "Prophet", "Trainer", "Wanderer", "Warlock", "Warrior", "Wizard"
    };

    /// <summary>
    /// Headstone text, saved as the "title" XML attribute and copied by the copy constructor.
    /// </summary>
    private string title;
    /// <summary>
    /// Holds the most recently generated loot item.
    /// </summary>
    private Items.Item item;
  }
}
