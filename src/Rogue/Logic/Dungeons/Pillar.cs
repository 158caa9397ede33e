/*
 * Represents a pillar tile that is always built impassable, with its facing direction stored in
 * the subtype at construction; the image is chosen from that direction and from whether its square
 * is an overlay.
 */
using Jaldalin.XML;
namespace Rogue.Logic.Dungeons
{
  public class Pillar : Tile
  {
    public Pillar(Direction direction)
      : base(TileType.Pillar)
    {
      setName("pillar");
      setImpassable(true);
      setSubType((int)direction);
    }
    public Pillar(Pillar pillar)
      : base(pillar)
    {
    }
    public Pillar(XMLNode node)
      : base(TileType.Pillar)
    {
      fromXMLNode(node);
    }
    public override Tile duplicate()
    {
      return new Pillar(this);
    }
    public override int getImageIndex()
    {
      // Overlay squares shift the image by 16. For example, a West pillar on an overlay square
      // uses 111 + 16 = 127, and a subtype that is not a listed direction gives -1.
      int i = Singletons.area.isOverlay(getX(), getY()) ? 16 : 0;
      switch ((Direction)getSubType())
      {
        case Direction.North:
          return 105 + i;
        case Direction.South:
          return 107 + i;
        case Direction.East:
          return 109 + i;
        case Direction.West:
          return 111 + i;
      }
      return -1;
    }
    public override string onEntry()
    {
      return null;
    }
    public override string onLook()
    {
      return Localization.getString(StrCat.TileLogs, "You see %s.", getPrefixedName(false));
    }
  }
}
