/*
 * Represents a dark pit that summons snakes for a limited number of turns and then vanishes.
 * subData counts the remaining spawns and starts at a D6 roll. Each end of turn may summon one
 * snake onto the pit and use up one count. On the first end of turn after the count reaches zero,
 * the tile is removed with an explosion animation. Stepping onto the pit removes it at once and
 * spawns a lasher, and a boulder crushing it seals and removes it.
 */
using Jaldalin.Utils;
using Jaldalin.XML;
namespace Rogue.Logic.Dungeons
{
  public class Spawner : Tile, Crushable, Spawnable
  {
    public Spawner()
      : base(TileType.Spawner)
    {
      setName("dark pit");
      setSubData(Dice.roll("D6"));
    }
    public Spawner(Spawner spawner)
      : base(spawner)
    {
    }
    public Spawner(XMLNode node)
      : base(TileType.Spawner)
    {
      fromXMLNode(node);
    }
    public override Tile duplicate()
    {
      return new Spawner(this);
    }
    public override int getImageIndex()
    {
      return 95;
    }
    public override string onEntry()
    {
      return null;
    }
    public override string onLook()
    {
      return Localization.getString(StrCat.TileLogs, "You see %s.", getPrefixedName(false));
    }
    public string onCrush(bool thePrefix)
    {
      if (thePrefix)
        return Localization.getString(StrCat.TileLogs, Localization.THE_BOULDER_SEALS_TILE, getPrefixedName(false));
      return Localization.getString(StrCat.TileLogs, Localization.A_BOULDER_SEALS_TILE, getPrefixedName(false));
    }
    public bool breakOnCrush()
    {
      return true;
    }
    public bool removeOnCrush()
    {
      return true;
    }
    public bool triggerOnCrush()
    {
      return false;
    }
    public Creatures.Creature getSpawn()
    {
      return null;
    }
    public bool spawnAlways()
    {
      return false;
    }
    public void handleTileEntry()
    {
      int x = getX(), y = getY();
      // Acts only while this tile is still in the area, so a pit that has already been removed
      // does nothing.
      if (Singletons.area.getTile(x, y) == this)
      {
        Singletons.area.removeTile(this);
        Singletons.areaAnim.explodeOverlayTile(x, y, getImageIndex());
        Creatures.Monster.spawnLasher(null, x, y);
      }
    }
    public void handleEndOfTurn()
    {
      int spawnCount = getSubData();
      if (spawnCount > 0)
      {
        int x = getX(), y = getY();
        // The target is 2, or 4 when the area has a boss. With two six-sided dice, 2 or less needs
        // double ones (1 in 36), while 4 or less covers sums of 2 to 4 (6 in 36).
        int chance = Singletons.area.getBoss() != null ? 2 * 2 : 2;
        // An occupied square skips the spawn and keeps the count.
        if (Dice.roll("2D6") <= chance && Singletons.area.getCreature(x, y) == null)
        {
          Creatures.Creature creature = Creatures.Creature.createNamedCreature("Snake");
          if (creature != null)
          {
            // Each spawned snake is marked as summoned.
            creature.setSummoned(true);
            Singletons.area.addCreature(creature, x, y);
            SoundDefines.playMoveSound(creature);
          }
          // The count drops even when createNamedCreature returns null. For example, a starting
          // roll of 3 allows three spawn attempts, and the tile is removed on the next end of
          // turn.
          setSubData(spawnCount - 1);
        }
      }
      else
      {
        Singletons.area.removeTile(this);
        Singletons.areaAnim.explodeOverlayTile(getX(), getY(), getImageIndex());
      }
    }
  }
}
