/*
 * Shows the items lying on one dungeon tile as a small cluster of icons centred on that tile's
 * pixel position. The constructor creates a fixed pool of ItemAnim children once, and setLocation
 * reuses them each time: it reads the tile's item list from the area, places up to nine icons in a
 * fixed pattern around the centre, and clears and hides the slots it doesn't need. An empty tile
 * hides the whole stack and resets the stored location to (-1, -1).
 */
namespace Rogue.Gfx.Anims
{

	public class ItemStackAnim : Jaldalin.Gfx.Anims.LayerAnim
	{
		/// <summary>
		/// Size of the reusable icon pool and the most items ever shown, one per cell of a 3x3 grid
		/// of offsets.
		/// </summary>
		public const int ITEM_ANIMS = 9;

		private Rogue.Logic.Dungeons.Location location;
		private ItemAnim[] itemAnims;

		public ItemStackAnim()
			: base("ItemStackAnim", 0, 0, 0, 0, Jaldalin.Gfx.AnimObject.Align.Center)
		{
			// (-1, -1) marks that no tile is currently shown; setLocation writes it back when the
			// tile is empty.
			location = new Rogue.Logic.Dungeons.Location(-1, -1);

			itemAnims = new ItemAnim[ITEM_ANIMS];
			for (int i = 0; i < itemAnims.Length; i++)
			{
				itemAnims[i] = new ItemAnim("ItemAnim" + i, 0, 0, Jaldalin.Gfx.AnimObject.Align.Center);
				itemAnims[i].setScale(0.4f);
				addChild(itemAnims[i]);
			}
		}

		public Rogue.Logic.Dungeons.Location getLocation()
		{
			return location;
		}

		public void setLocation(int x, int y)
		{
			// Each coordinate goes through its own axis's tile-to-pixel mapping.
			setPosition(Rogue.Singletons.areaAnim.getPixelPositionX(x), Rogue.Singletons.areaAnim.getPixelPositionY(y));

			// handle items
			System.Collections.Generic.List<Rogue.Logic.Items.Item> items = Rogue.Singletons.area.getItems(x, y);
			// Offset in pixels between icons; with 3 items, for example, they form a triangle at
			// (0,-20), (-20,20) and (20,20).
			int dx = 20;
			int dy = 20;

			if (items.Count > 0)
			{
				int size = items.Count;
				if (size == 1)
				{
					updateItem(0, items[0], 0, 0);
				}
				else if (size == 2)
				{
					updateItem(0, items[0], -dx, 0);
					updateItem(1, items[1], dx, 0);
				}
				else if (size == 3)
				{
					updateItem(0, items[0], 0, -dy);
					updateItem(1, items[1], -dx, dy);
					updateItem(2, items[2], dx, dy);
				}
				else if (size == 4)
				{
					updateItem(0, items[0], -dx, -dy);
					updateItem(1, items[1], dx, -dy);
					updateItem(2, items[2], -dx, dy);
					updateItem(3, items[3], dx, dy);
				}
				else if (size == 5)
				{
					updateItem(0, items[0], -dx, -dy);
					updateItem(1, items[1], dx, -dy);
					updateItem(2, items[2], 0, 0);
					updateItem(3, items[3], -dx, dy);
					updateItem(4, items[4], dx, dy);
				}
				else if (size == 6)
				{
					updateItem(0, items[0], -dx, -dy);
					updateItem(1, items[1], 0, -dy);
					updateItem(2, items[2], dx, -dy);
					updateItem(3, items[3], -dx, dy);
					updateItem(4, items[4], 0, dy);
					updateItem(5, items[5], dx, dy);
				}
				else if (size == 7)
				{
					updateItem(0, items[0], -dx, -dy);
					updateItem(1, items[1], 0, -dy);
					updateItem(2, items[2], dx, -dy);
					updateItem(3, items[3], 0, 0);
					updateItem(4, items[4], -dx, dy);
					updateItem(5, items[5], 0, dy);
					updateItem(6, items[6], dx, dy);
				}
				else if (size == 8)
				{
					updateItem(0, items[0], -dx, -dy);
					updateItem(1, items[1], 0, -dy);
					updateItem(2, items[2], dx, -dy);
					updateItem(3, items[3], -dx, 0);
					updateItem(4, items[4], dx, 0);
					updateItem(5, items[5], -dx, dy);
					updateItem(6, items[6], 0, dy);
					updateItem(7, items[7], dx, dy);
				}
				else
				{
					updateItem(0, items[0], -dx, -dy);
					updateItem(1, items[1], 0, -dy);
					updateItem(2, items[2], dx, -dy);
					updateItem(3, items[3], -dx, 0);
					updateItem(4, items[4], dx, 0);
					updateItem(5, items[5], 0, 0);
					updateItem(6, items[6], -dx, dy);
					updateItem(7, items[7], dx, dy);
					updateItem(8, items[8], 0, dy);
				}

				// Hides the pool slots past the item count; with nine or more items this loop runs
				// zero times.
				for (int i = items.Count; i < itemAnims.Length; i++)
				{
					itemAnims[i].setItem(null);
					itemAnims[i].setVisible(false);
				}

				// The same Location object is updated in place, so a reference taken earlier from
				// getLocation sees the new tile.
				location.x = x;
				location.y = y;
				setVisible(true);
			}
			else
			{
				for (int i = 0; i < itemAnims.Length; i++)
				{
					itemAnims[i].setItem(null);
					itemAnims[i].setVisible(false);
				}

				location.x = -1;
				location.y = -1;
				setVisible(false);
			}
		}

		/// <summary>
		/// Offsets are relative to the stack's own position, which setLocation has already moved to
		/// the tile.
		/// </summary>
		private void updateItem(int index, Rogue.Logic.Items.Item item, int x, int y)
		{
			itemAnims[index].setItem(item);
			itemAnims[index].setPosition(x, y);
			itemAnims[index].setVisible(true);
		}
	}

}
