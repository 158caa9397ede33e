/*
 * Represents a lamp tile with no image of its own (index -1) and no messages on entry or on look;
 * all other behaviour is inherited from Tile.
 */
using Jaldalin.XML;
namespace Rogue.Logic.Dungeons
{
  public class Lamp : Tile
  {
    public Lamp()
      : base(TileType.Lamp)
    {
      setName("lamp");
    }
    public Lamp(Lamp lamp)
      : base(lamp)
    {
    }
    public Lamp(XMLNode node)
      : base(TileType.Lamp)
    {
      fromXMLNode(node);
    }
    public override Tile duplicate()
    {
      return new Lamp(this);
    }
    public override int getImageIndex()
    {
      return -1;
    }
    public override string onEntry()
    {
      return null;
    }
    public override string onLook()
    {
      return null;
    }
  }
}
