/*
 * Represents a mushroom patch that can be harvested for a Blood Cap, after which the tile is
 * removed. Harvesting is a use check at difficulty 4, and its damage is D3 poison. The subtype is
 * a random variant that only selects the image.
 */
using Jaldalin.XML;
using Jaldalin.Utils;
namespace Rogue.Logic.Dungeons
{
  public class Shroom : Tile, Usable, Lootable
  {
    public Shroom()
      : base(TileType.Shroom)
    {
      setName("mushroom patch");
      // RNG.random(4) picks the variant, which getImageIndex uses.
      setSubType(RNG.random(4));
    }
    public Shroom(Shroom shroom)
      : base(shroom)
    {
    }
    public Shroom(XMLNode node)
      : base(TileType.Shroom)
    {
      fromXMLNode(node);
    }
    public override Tile duplicate()
    {
      return new Shroom(this);
    }
    public override int getImageIndex()
    {
      // Variants are 16 image slots apart: subtype 2 gives 30 + 32 = 62.
      return 30 + 16 * getSubType();
    }
    public override string onEntry()
    {
      // A levitating, blinded player gets no message at all.
      if (Singletons.player.isLevitated())
      {
        if (!Singletons.player.isBlinded())
          return Localization.getString(StrCat.TileLogs, "You float over %s.", getPrefixedName(false));
      }
      else
      {
        // When blinded, the patch is described as something squishy instead of by name.
        if (Singletons.player.isBlinded())
          return Localization.getString(StrCat.TileLogs, "You step on %s.", Localization.getString(StrCat.TileNames, "something squishy"));
        return Localization.getString(StrCat.TileLogs, "You step on %s.", getPrefixedName(false));
      }
      return null;
    }
    public override string onLook()
    {
      return Localization.getString(StrCat.TileLogs, "You see %s.", getPrefixedName(false));
    }
    public Damage getUseDamage()
    {
      return new Damage("D3", Damage.POISON);
    }
    public int getUseDifficulty(Creatures.Creature creature)
    {
      return 4;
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
      SoundDefines.playSound(Sound.UseShrooms, null, null);
      return Localization.getString(StrCat.TileLogs, Localization.HARVEST_SUCCESS, getTheName(false));
    }
    public string onUseFailure()
    {
      SoundDefines.playSound(Sound.UseShrooms, null, null);
      return Localization.getString(StrCat.TileLogs, Localization.HARVEST_FAILURE, getTheName(false));
    }
    public string onUseCriticalFailure()
    {
      SoundDefines.playSound(Sound.FailShrooms, null, null);
      return Localization.getString(StrCat.TileLogs, Localization.HARVEST_CRIT_FAILURE, getTheName(false));
    }
    public string onUseCauseOfDeath()
    {
      return Localization.getString(StrCat.CauseOfDeath, Localization.COD_SHROOM_SPORES, Localization.getPronounString(Pronoun.He));
    }
    public Items.Item getLootableItem()
    {
      // The patch gives one Blood Cap; removeTileAfterLooting then removes the tile.
      if (isTriggered())
        return null;
      setTriggered(true);
      return Items.Item.createItem("Blood Cap");
    }
    public int getLootableItemCount()
    {
      return isTriggered() ? 0 : 1;
    }
    public bool removeTileAfterLooting()
    {
      return true;
    }
  }
}
