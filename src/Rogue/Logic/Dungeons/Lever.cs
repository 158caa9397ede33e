/*
 * Represents a lever that can be cranked, kicked or crushed, and that points at a target location
 * stored in tx and ty. A value of -1 in either coordinate means no target, and both coordinates
 * are saved as XML attributes. While intact, the lever blocks movement and reports trigger action
 * 256. Once broken, it becomes passable, reports action 0, and is harder to use or break.
 */
using System;
using Jaldalin.XML;
namespace Rogue.Logic.Dungeons
{
  public class Lever : Tile, Usable, Breakable, Crushable, Triggerable
  {
    public Lever()
      : base(TileType.Lever)
    {
      setName("lever");
      // New levers start with no target, which is (-1, -1).
      setTriggerTarget(null);
    }
    public Lever(Lever lever)
      : base(lever)
    {
      tx = lever.tx;
      ty = lever.ty;
    }
    public Lever(XMLNode node)
      : base(TileType.Lever)
    {
      fromXMLNode(node);
    }
    public override Tile duplicate()
    {
      return new Lever(this);
    }
    public override int getImageIndex()
    {
      return isBroken() ? 27 : 26;
    }
    public override string onEntry()
    {
      if (Singletons.player.isBlinded() && !isBroken())
        return Localization.getString(StrCat.TileLogs, "You bump into something that feels like %s.", getPrefixedName(false));
      return null;
    }
    public override string onLook()
    {
      if (isBroken())
        return Localization.getString(StrCat.TileLogs, "You see a broken %s.", getLocalizedName().ToLower());
      return Localization.getString(StrCat.TileLogs, "You see %s.", getPrefixedName(false));
    }
    public override XMLTree toXMLTree()
    {
      XMLTree x = base.toXMLTree();
      x.getRoot().addAttribute("tx", "" + tx);
      x.getRoot().addAttribute("ty", "" + ty);
      return x;
    }
    public override void fromXMLNode(XMLNode node)
    {
      base.fromXMLNode(node);
      if (node != null)
      {
        // A missing attribute becomes -1, so getTriggerTarget then returns null instead of
        // pointing at column or row 0.
        if (node.getAttribute("tx") != null)
          tx = node.getIntAttribute("tx");
        else
          tx = -1;
        if (node.getAttribute("ty") != null)
          ty = node.getIntAttribute("ty");
        else
          ty = -1;
      }
    }
    public override bool isImpassable()
    {
      return !isBroken();
    }
    public Damage getUseDamage()
    {
      return null;
    }
    public int getUseDifficulty(Creatures.Creature creature)
    {
      // Cranking an intact lever is easy; a broken one needs 16, and its failure text says the
      // lever is broken.
      return isBroken() ? 16 : 2;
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
      return Localization.getString(StrCat.TileLogs, "You crank %s.", getTheName(false));
    }
    public string onUseFailure()
    {
      return Localization.getString(StrCat.TileLogs, Localization.CANT_USE_BROKEN_TILE, getLocalizedName().ToLower());
    }
    public string onUseCriticalFailure()
    {
      return null;
    }
    public string onUseCauseOfDeath()
    {
      // can't die from levers
      return null;
    }
    public Damage getBreakDamage()
    {
      // Kicking the lever can deal D3 damage to the kicker.
      return new Damage("D3");
    }
    public int getBreakDifficulty()
    {
      // An INDESTRUCTIBLE lever uses the same difficulty of 16 as a broken one; other intact
      // levers use 12.
      return isBroken() || getSubType() == INDESTRUCTIBLE ? 16 : 12;
    }
    public void setBreakDifficulty(int difficulty)
    {
    }
    public string onBreakSuccess()
    {
      SoundDefines.playSound(Sound.BreakSolid, null, null);
      return Localization.getString(StrCat.TileLogs, Localization.KICK_STUCK_FOR_GOOD, getTheName(false));
    }
    public string onBreakFailure()
    {
      return Localization.getString(StrCat.TileLogs, Localization.KICK_DOESNT_BUDGE, getTheName(false));
    }
    public string onBreakCriticalFailure()
    {
      if (Singletons.player.isFemale())
        return Localization.getString(StrCat.TileLogs, Localization.KICK_SPRINGS_BACK, getTheName(false));
      return Localization.getString(StrCat.TileLogs, Localization.KICK_REVOLVES_BACK, getTheName(false));
    }
    public string onBreakCauseOfDeath()
    {
      // The cause-of-death text depends on the player's gender, matching the two critical-failure
      // messages above.
      if (Singletons.player.isFemale())
        return Localization.getString(StrCat.CauseOfDeath, Localization.COD_JERKED_BY_LEVER, Localization.getPronounString(Pronoun.He));
      return Localization.getString(StrCat.CauseOfDeath, Localization.COD_LEVER_HIT_NUTS, Localization.getPronounString(Pronoun.He));
    }
    public string onCrush(bool thePrefix)
    {
      // Crushing an already broken lever produces no message; thePrefix chooses between the "the
      // boulder" and "a boulder" wording.
      if (isBroken())
        return null;
      if (thePrefix)
        return Localization.getString(StrCat.TileLogs, Localization.THE_BOULDER_BREAKS_TILE, getPrefixedName(false));
      return Localization.getString(StrCat.TileLogs, Localization.A_BOULDER_BREAKS_TILE, getPrefixedName(false));
    }
    /// <summary>
    /// A boulder breaks the lever but leaves the tile in place and does not fire its trigger.
    /// </summary>
    public bool breakOnCrush()
    {
      return true;
    }
    public bool removeOnCrush()
    {
      return false;
    }
    public bool triggerOnCrush()
    {
      return false;
    }
    public int getTriggerAction()
    {
      return isBroken() ? 0 : 256;
    }
    public void setTriggerAction(int action)
    {
    }
    public Location getTriggerTarget()
    {
      // Both coordinates must be non-negative: (0, 5) is a valid target, while (-1, 5) means none.
      if (tx >= 0 && ty >= 0)
        return new Location(tx, ty);
      return null;
    }
    public void setTriggerTarget(Location location)
    {
      if (location != null)
      {
        tx = location.x;
        ty = location.y;
      }
      else
        tx = ty = -1;
    }

    /// <summary>
    /// Subtype value that keeps the lever at break difficulty 16.
    /// </summary>
    public const int INDESTRUCTIBLE = 1;

    /// <summary>
    /// Target coordinates; -1 means unset.
    /// </summary>
    private int tx, ty;
  }
}
