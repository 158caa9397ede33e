/*
 * Represents a readable, burnable sign whose text is the tile's description. Reading is a use
 * check at difficulty 2 that prints the text, and kicking at difficulty 6 can break the sign. Once
 * broken, it becomes passable, shows a different image, and both checks rise to 16.
 */
using System;
using Jaldalin.XML;
namespace Rogue.Logic.Dungeons
{
  public class Sign : Tile, Usable, Breakable
  {
    public Sign()
      : base(TileType.Sign)
    {
      setName("sign");
      setBurnable(true);
    }
    public Sign(Sign sign)
      : base(sign)
    {
    }
    public Sign(XMLNode node)
      : base(TileType.Sign)
    {
      fromXMLNode(node);
    }
    public override Tile duplicate()
    {
      return new Sign(this);
    }
    public override int getImageIndex()
    {
      return isBroken() ? 65 : 64;
    }
    public override string onEntry()
    {
      if (!Singletons.player.isBlinded() && isBroken())
        return Localization.getString(StrCat.TileLogs, "You see a broken %s here.", getLocalizedName().ToLower());
      return null;
    }
    public override string onLook()
    {
      if (isBroken())
        return Localization.getString(StrCat.TileLogs, "You see a broken %s.", getLocalizedName().ToLower());
      // A null description means the sign is blank.
      if (getDesc() != null)
        return Localization.getString(StrCat.TileLogs, "You see %s that says: %s", getPrefixedName(false), getDesc());
      return Localization.getString(StrCat.TileLogs, "You see a blank %s.", getLocalizedName().ToLower());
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
      if (getDesc() != null)
        return Localization.getString(StrCat.TileLogs, "%s says: %s", getTheName(true), Localization.getString(StrCat.SignTexts, getDesc()) ?? getDesc());
      return Localization.getString(StrCat.TileLogs, "%s is blank.", getTheName(true));
    }
    public string onUseFailure()
    {
      // The failure text speaks of a broken sign, the case where use difficulty is 16.
      return Localization.getString(StrCat.UseLogs, "You admire the broken %s.", getLocalizedName().ToLower());
    }
    public string onUseCriticalFailure()
    {
      return null;
    }
    public string onUseCauseOfDeath()
    {
      // can't die from signs
      return null;
    }
    public Damage getBreakDamage()
    {
      return new Damage("D3");
    }
    public int getBreakDifficulty()
    {
      // Breaking an intact sign needs 6; a broken sign needs 16.
      return isBroken() ? 16 : 6;
    }
    public void setBreakDifficulty(int difficulty)
    {
    }
    public string onBreakSuccess()
    {
      SoundDefines.playSound(Sound.BreakSolid, null, null);
      return Localization.getString(StrCat.TileLogs, Localization.KICK_CRACKS_TO_PIECES, getTheName(false));
    }
    public string onBreakFailure()
    {
      return Localization.getString(StrCat.TileLogs, Localization.KICK_DOESNT_BUDGE, getTheName(false));
    }
    public string onBreakCriticalFailure()
    {
      return Localization.getString(StrCat.TileLogs, Localization.KICK_TRIP_OVER, getTheName(false));
    }
    public string onBreakCauseOfDeath()
    {
      // Kicking a sign can kill, unlike reading it.
      return Localization.getString(StrCat.CauseOfDeath, Localization.COD_BREAK_SIGN, Localization.getPronounString(Pronoun.He));
    }
  }
}
