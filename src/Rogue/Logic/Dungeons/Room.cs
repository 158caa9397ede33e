using System;
using System.Text;

using Jaldalin.Utils;
using Jaldalin.XML;

namespace Rogue.Logic.Dungeons
{
	/// <summary>
	/// The Room class represents an Level of the Dungeon
	/// </summary>
	public class Room : Extensible
	{
		/// <summary>
		/// Room data lives in five parallel bit-row arrays, one long per row, with bit x of a row
		/// standing for column x. Every array has exactly height entries.
		/// </summary>
		private String		name;
		private String		desc;
		private MapSize		size;
		/// <summary>
		/// Width and height come only from MapSize. They are 31 or 63, so a whole row fits in one
		/// 64-bit long.
		/// </summary>
		public int			width, height;
		private long[]		floor;
		private long[]		chasm;
		private long[]		known;
		private long[]		hidden;
		private long[]		overlay;
		public bool			revealed;

		/// <summary>
		/// Room constructor
		/// </summary>
		/// <param name="size">size of the room</param>
		public Room(MapSize size)
		{
			this.size = size;
			// An unlisted MapSize value leaves width and height at 0, and every layer array then
			// has length 0.
			switch (size)
			{
				case MapSize.Small:
					width = 31;
					height = 31;
					break;
				case MapSize.Wide:
					width = 63;
					height = 31;
					break;
				case MapSize.Tall:
					width = 31;
					height = 63;
					break;
				case MapSize.Large:
					width = 63;
					height = 63;
					break;
			}

			// All layers start at zero, so a new room is solid wall, with nothing chasm, known,
			// hidden or overlaid.
			floor = new long[height];
			chasm = new long[height];
			known = new long[height];
			hidden = new long[height];
			overlay = new long[height];
		}

		/// <summary>
		/// Room constructor
		/// </summary>
		/// <param name="room">the room to copy</param>
		public Room(Room room)
		{
			// The strings and the bit arrays are copied, so later edits to either room never reach
			// the other.
			name = room.name != null ? string.Copy(room.name) : null;
			desc = room.desc != null ? string.Copy(room.desc) : null;
			size = room.size;
			width = room.width;
			height = room.height;
			// Clone is enough here because long is a value type, so each row is copied by value.
			floor = (long[])room.floor.Clone();
			chasm = (long[])room.chasm.Clone();
			known = (long[])room.known.Clone();
			hidden = (long[])room.hidden.Clone();
			overlay = (long[])room.overlay.Clone();
			revealed = room.revealed;
		}

		/// <summary>
		/// Room constructor
		/// </summary>
		/// <param name="node">XMLNode to initialize room with</param>
		public Room(XMLNode node)
		{
			// This goes through fromXMLNode. A null node leaves the layer arrays null, and any map
			// call on such a room throws.
			fromXMLNode(node);
		}

		// interface methods /////////////////////////////////////////////////

		/// <summary>
		/// creates an XMLTree containing a stringified version of this Room
		/// </summary>
		/// <returns>XMLTree containing this Room</returns>
		public XMLTree toXMLTree()
		{
			// The size is written as its int value, and fromXMLNode casts it back, so reordering
			// MapSize breaks saved rooms.
			StringBuilder xml = new StringBuilder("<room" +
				XMLAttribute.toString("name", name) +
				XMLAttribute.toString("desc", desc) +
				XMLAttribute.toString("size", (int)size) + ">\n");

			// floor
			xml.Append("  <floor values=\"" + floor[0]);
			// Row 0 is written before the loop, so every values list has exactly height
			// comma-separated entries. On load that count must match height.
			for (int y = 1; y < height; ++y)
			{
				xml.Append("," + floor[y]);
			}
			xml.Append("\"/>\n");

			// chasm
			xml.Append("  <chasm values=\"" + chasm[0]);
			for (int y = 1; y < height; ++y)
			{
				xml.Append("," + chasm[y]);
			}
			xml.Append("\"/>\n");

			// known
			xml.Append("  <known values=\"" + known[0]);
			for (int y = 1; y < height; ++y)
			{
				xml.Append("," + known[y]);
			}
			xml.Append("\"/>\n");

			// hidden
			xml.Append("  <hidden values=\"" + hidden[0]);
			for (int y = 1; y < height; ++y)
			{
				xml.Append("," + hidden[y]);
			}
			xml.Append("\"/>\n");

			// overlay
			xml.Append("  <overlay values=\"" + overlay[0]);
			for (int y = 1; y < height; ++y)
			{
				xml.Append("," + overlay[y]);
			}
			xml.Append("\"/>\n");

			// The five layer elements are written as children of the room element in a fixed
			// order. Loading matches them by name, so the order is not required.
			xml.Append("</room>");

			return new XMLTree(xml.ToString());
		}

		/// <summary>
		/// initializes this Room to the saved state
		/// </summary>
		/// <param name="node">XMLNode containing saved state</param>
		public void fromXMLNode(XMLNode node)
		{
			if (node != null)
			{
				setName(		node.getAttribute("name"));
				setDesc(		node.getAttribute("desc"));
				// A save with no size attribute loads as a Small room.
				if (node.getAttribute("size") != null)
				{
					size =		(MapSize)node.getIntAttribute("size");
				}
				else
				{
					size =		MapSize.Small;
				}

				// This repeats the constructor's size table. The two must stay in step, or saved
				// rows will no longer match height on load.
				switch (size)
				{
					case MapSize.Small:
						width = 31;
						height = 31;
						break;
					case MapSize.Wide:
						width = 63;
						height = 31;
						break;
					case MapSize.Tall:
						width = 31;
						height = 63;
						break;
					case MapSize.Large:
						width = 63;
						height = 63;
						break;
				}

				// The layers are reallocated before the children are read. A layer that is missing
				// from the save, or has the wrong count, stays all zero.
				floor = new long[height];
				chasm = new long[height];
				known = new long[height];
				hidden = new long[height];
				overlay = new long[height];

				XMLNode	child = node.getChild();
				int		count = node.countChildren();
				// The loop runs countChildren times along the getNext chain, and it ignores child
				// elements it does not recognise.
				for (int i = 0; i < count; ++i)
				{
					if (child.getName().CompareTo("floor") == 0)
					{
						string[] values = child.getAttribute("values").Split(',');
						// A values list whose length is not height is dropped without a message,
						// leaving that layer zeroed.
						if (values != null && values.Length == height)
						{
							for (int y = 0; y < height; ++y)
							{
								// long.Parse throws on a malformed entry. Any rows already parsed
								// stay in place when it does.
								floor[y] = long.Parse(values[y]);
							}
						}
					}
					else if (child.getName().CompareTo("chasm") == 0)
					{
						string[] values = child.getAttribute("values").Split(',');
						if (values != null && values.Length == height)
						{
							for (int y = 0; y < height; ++y)
							{
								chasm[y] = long.Parse(values[y]);
							}
						}
					}
					else if (child.getName().CompareTo("known") == 0)
					{
						string[] values = child.getAttribute("values").Split(',');
						if (values != null && values.Length == height)
						{
							for (int y = 0; y < height; ++y)
							{
								known[y] = long.Parse(values[y]);
							}
						}
					}
					else if (child.getName().CompareTo("hidden") == 0)
					{
						string[] values = child.getAttribute("values").Split(',');
						if (values != null && values.Length == height)
						{
							for (int y = 0; y < height; ++y)
							{
								hidden[y] = long.Parse(values[y]);
							}
						}
					}
					else if (child.getName().CompareTo("overlay") == 0)
					{
						string[] values = child.getAttribute("values").Split(',');
						if (values != null && values.Length == height)
						{
							for (int y = 0; y < height; ++y)
							{
								overlay[y] = long.Parse(values[y]);
							}
						}
					}

					child = child.getNext();
				}
			}
		}

		/// <summary>
		/// creates a string to represent this Room
		/// </summary>
		/// <returns>a string represnting this Room</returns>
		public override string ToString()
		{
			StringBuilder str = new StringBuilder();
			str.Append("name: " + name + "\n");
			str.Append("desc: " + desc + "\n");
			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					// In this dump a floor cell prints as a space and anything else prints as '#'.
					if ((floor[y] & BitDefines.BITSL[x]) > 0)
					{
						str.Append(' ');
					}
					else
					{
						str.Append('#');
					}
				}
				str.Append('\n');
			}
			return str.ToString();
		}

		// map methods ///////////////////////////////////////////////////////

		/// <summary>
		/// determines if location is a wall
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <returns>true if location is not floor</returns>
		public bool isWall(int x, int y)
		{
			// Like every cell accessor, this indexes floor[y] and BITSL[x] without a range check.
			// Out-of-range coordinates throw.
			return ((floor[y] & BitDefines.BITSL[x]) == 0);
		}

		/// <summary>
		/// determines if location is floor
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <returns>true if location is passable</returns>
		public bool isFloor(int x, int y)
		{
			return ((floor[y] & BitDefines.BITSL[x]) > 0);
		}

		/// <summary>
		/// determines if location is chasm
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <returns>true if location is chasm</returns>
		public bool isChasm(int x, int y)
		{
			return ((chasm[y] & BitDefines.BITSL[x]) > 0);
		}

		/// <summary>
		/// determines if location was known
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <returns>true if location was known</returns>
		public bool isKnown(int x, int y)
		{
			return ((known[y] & BitDefines.BITSL[x]) > 0);
		}

		/// <summary>
		/// determines if location is hidden floor
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <returns>true if location is hidden floor</returns>
		public bool isHidden(int x, int y)
		{
			return ((hidden[y] & BitDefines.BITSL[x]) > 0);
		}

		/// <summary>
		/// determines if location is overlay
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <returns>true if location is overlay</returns>
		public bool isOverlay(int x, int y)
		{
			return ((overlay[y] & BitDefines.BITSL[x]) > 0);
		}

		/// <summary>
		/// determines if location is visible floor
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <returns>true if location is visible floor</returns>
		public bool isVisibleFloor(int x, int y)
		{
			// With revealed set, hidden floor counts as visible, so only the floor bit matters.
			return (revealed || (hidden[y] & BitDefines.BITSL[x]) == 0)
				&& (floor[y] & BitDefines.BITSL[x]) > 0;
		}

		/// <summary>
		/// gets the Room's name
		/// </summary>
		/// <returns>Room's name</returns>
		public string getName()
		{
			return name;
		}

		/// <summary>
		/// gets the Room's description
		/// </summary>
		/// <returns>Room's description</returns>
		public string getDesc()
		{
			return desc;
		}

		/// <summary>
		/// gets the Room's size
		/// </summary>
		/// <returns>Room's size</returns>
		public MapSize getMapSize()
		{
			return size;
		}

		/// <summary>
		/// sets the Room's name
		/// </summary>
		/// <param name="name">name of the Room</param>
		public void setName(string name)
		{
			// The literal text "null" is treated as no value. This matches how a null attribute
			// round-trips through XML.
			if (name != null && name.CompareTo("null") != 0)
			{
				this.name = name;
			}
			else
			{
				this.name = null;
			}
		}

		/// <summary>
		/// sets the Room's description
		/// </summary>
		/// <param name="desc">description of the Room</param>
		public void setDesc(string desc)
		{
			if (desc != null && desc.CompareTo("null") != 0)
			{
				this.desc = desc;
			}
			else
			{
				this.desc = null;
			}
		}

		/// <summary>
		/// sets the floor of the map
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <param name="state">true to set floor</param>
		public void setFloor(int x, int y, bool state)
		{
			if (state)
			{
				// Only the bit for column x changes. The other columns of the row are kept.
				floor[y] |= BitDefines.BITSL[x];
			}
			else
			{
				floor[y] &= ~BitDefines.BITSL[x];
			}
		}

		/// <summary>
		/// sets the chasm of the map
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <param name="state">true to set chasm</param>
		public void setChasm(int x, int y, bool state)
		{
			if (state)
			{
				chasm[y] |= BitDefines.BITSL[x];
			}
			else
			{
				chasm[y] &= ~BitDefines.BITSL[x];
			}
		}

		/// <summary>
		/// sets the known of the map
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <param name="state">true to set known</param>
		public void setKnown(int x, int y, bool state)
		{
			if (state)
			{
				known[y] |= BitDefines.BITSL[x];
			}
			else
			{
				known[y] &= ~BitDefines.BITSL[x];
			}
		}

		/// <summary>
		/// sets the hidden floor of the map
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <param name="state">true to set hidden floor</param>
		public void setHidden(int x, int y, bool state)
		{
			if (state)
			{
				hidden[y] |= BitDefines.BITSL[x];
			}
			else
			{
				hidden[y] &= ~BitDefines.BITSL[x];
			}
		}

		/// <summary>
		/// sets the overlayed of the map
		/// </summary>
		/// <param name="x">x location</param>
		/// <param name="y">y location</param>
		/// <param name="state">true to set overlayed</param>
		public void setOverlay(int x, int y, bool state)
		{
			if (state)
			{
				overlay[y] |= BitDefines.BITSL[x];
			}
			else
			{
				overlay[y] &= ~BitDefines.BITSL[x];
			}
		}

		/// <summary>
		/// gets a row of the chasm array
		/// </summary>
		/// <param name="y">y location</param>
		/// <returns>an integer containing the chasm row</returns>
		public long getChasm(int y)
		{
			return chasm[y];
		}

		/// <summary>
		/// sets a row of the chasm array
		/// </summary>
		/// <param name="y">y location</param>
		/// <param name="chasm">an integer containing the chasm row</param>
		public void setChasm(int y, long chasm)
		{
			// This replaces the whole row word. Bits at or above width are stored and saved but
			// are never read by the per-cell accessors.
			this.chasm[y] = chasm;
		}

		/// <summary>
		/// gets the chasm and returns it in a 2d int array
		/// </summary>
		/// <returns>2d array of chasm locations</returns>
		private int[,] getChasmArray()
		{
			// The array is indexed [x, y], so dimension 0 is the width. setChasm(int[,]) checks
			// against the same order.
			int[,] chasmArray = new int[width, height];

			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					chasmArray[x, y] = isChasm(x, y) ? 1 : 0;
				}
			}

			return chasmArray;
		}

		/// <summary>
		/// sets the entire chasm array
		/// </summary>
		/// <param name="array">2d array of chasm locations</param>
		private void setChasm(int[,] array)
		{
			// An array whose shape no longer matches width by height is ignored, and the layer
			// stays as it was.
			if (array != null && array.GetLength(0) == width && array.GetLength(1) == height)
			{
				for (int y = 0; y < height; ++y)
				{
					for (int x = 0; x < width; ++x)
					{
						// Only the value 1 sets a bit. Any other value clears it.
						if (array[x, y] == 1)
						{
							setChasm(x, y, true);
						}
						else
						{
							setChasm(x, y, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// flips the chasm array
		/// </summary>
		public void flipChasm()
		{
			// The layer is unpacked into an int grid, transformed by MapUtils in place, then
			// packed back. On a non-square map, a rotation that needs a new shape fails the size
			// check and changes nothing.
			int[,] chasmArray = getChasmArray();
			MapUtils.flip(chasmArray);
			setChasm(chasmArray);
		}

		/// <summary>
		/// mirrors the chasm array
		/// </summary>
		public void mirrorChasm()
		{
			int[,] chasmArray = getChasmArray();
			MapUtils.mirror(chasmArray);
			setChasm(chasmArray);
		}

		/// <summary>
		/// rotates the chasm array to the right
		/// </summary>
		public void rotateChasmRight()
		{
			int[,] chasmArray = getChasmArray();
			MapUtils.rotateRight(chasmArray);
			setChasm(chasmArray);
		}

		/// <summary>
		/// rotates the chasm array to the left
		/// </summary>
		public void rotateChasmLeft()
		{
			int[,] chasmArray = getChasmArray();
			MapUtils.rotateLeft(chasmArray);
			setChasm(chasmArray);
		}

		/// <summary>
		/// gets a row of the hidden floor array
		/// </summary>
		/// <param name="y">y location</param>
		/// <returns>an integer containing the hidden floor row</returns>
		public long getHidden(int y)
		{
			return hidden[y];
		}

		/// <summary>
		/// sets a row of the hidden array
		/// </summary>
		/// <param name="y">y location</param>
		/// <param name="hidden">an integer containing the hidden row</param>
		public void setHidden(int y, long hidden)
		{
			this.hidden[y] = hidden;
		}

		/// <summary>
		/// gets the hidden floor and returns it in a 2d int array
		/// </summary>
		/// <returns>2d array of hidden locations</returns>
		private int[,] getHiddenArray()
		{
			int[,] hiddenArray = new int[width, height];

			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					hiddenArray[x, y] = isHidden(x, y) ? 1 : 0;
				}
			}

			return hiddenArray;
		}

		/// <summary>
		/// sets the entire hidden floor array
		/// </summary>
		/// <param name="array">2d array of hidden locations</param>
		private void setHidden(int[,] array)
		{
			if (array != null && array.GetLength(0) == width && array.GetLength(1) == height)
			{
				for (int y = 0; y < height; ++y)
				{
					for (int x = 0; x < width; ++x)
					{
						if (array[x, y] == 1)
						{
							setHidden(x, y, true);
						}
						else
						{
							setHidden(x, y, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// flips the hidden floor array
		/// </summary>
		public void flipHidden()
		{
			int[,] hiddenArray = getHiddenArray();
			MapUtils.flip(hiddenArray);
			setHidden(hiddenArray);
		}

		/// <summary>
		/// mirrors the hidden floor array
		/// </summary>
		public void mirrorHidden()
		{
			int[,] hiddenArray = getHiddenArray();
			MapUtils.mirror(hiddenArray);
			setHidden(hiddenArray);
		}

		/// <summary>
		/// rotates the hidden floor array to the right
		/// </summary>
		public void rotateHiddenRight()
		{
			int[,] hiddenArray = getHiddenArray();
			MapUtils.rotateRight(hiddenArray);
			setHidden(hiddenArray);
		}

		/// <summary>
		/// rotates the hidden floor array to the left
		/// </summary>
		public void rotateHiddenLeft()
		{
			int[,] hiddenArray = getHiddenArray();
			MapUtils.rotateLeft(hiddenArray);
			setHidden(hiddenArray);
		}

		/// <summary>
		/// reveals any hidden floor within floodfill distance from location
		/// </summary>
		public void revealHidden(int x, int y)
		{
			// This floods the hidden grid from (x, y) with 0, then writes it back. Cleared cells
			// become ordinary visible floor.
			int[,] hiddenArray = getHiddenArray();
			MapUtils.floodFill(hiddenArray, x, y, 0);
			setHidden(hiddenArray);
		}

		/// <summary>
		/// gets a row of the overlay array
		/// </summary>
		/// <param name="y">y location</param>
		/// <returns>an integer containing the overlay row</returns>
		public long getOverlay(int y)
		{
			return overlay[y];
		}

		/// <summary>
		/// sets a row of the overlay array
		/// </summary>
		/// <param name="y">y location</param>
		/// <param name="overlay">an integer containing the overlay row</param>
		public void setOverlay(int y, long overlay)
		{
			this.overlay[y] = overlay;
		}

		/// <summary>
		/// gets the overlay and returns it in a 2d int array
		/// </summary>
		/// <returns>2d array of overlay locations</returns>
		private int[,] getOverlayArray()
		{
			int[,] overlayArray = new int[width, height];

			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					overlayArray[x, y] = isOverlay(x, y) ? 1 : 0;
				}
			}

			return overlayArray;
		}

		/// <summary>
		/// sets the entire overlay array
		/// </summary>
		/// <param name="array">2d array of overlay locations</param>
		private void setOverlay(int[,] array)
		{
			if (array != null && array.GetLength(0) == width && array.GetLength(1) == height)
			{
				for (int y = 0; y < height; ++y)
				{
					for (int x = 0; x < width; ++x)
					{
						if (array[x, y] == 1)
						{
							setOverlay(x, y, true);
						}
						else
						{
							setOverlay(x, y, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// flips the overlay array
		/// </summary>
		public void flipOverlay()
		{
			int[,] overlayArray = getOverlayArray();
			MapUtils.flip(overlayArray);
			setOverlay(overlayArray);
		}

		/// <summary>
		/// mirrors the overlay array
		/// </summary>
		public void mirrorOverlay()
		{
			int[,] overlayArray = getOverlayArray();
			MapUtils.mirror(overlayArray);
			setOverlay(overlayArray);
		}

		/// <summary>
		/// rotates the overlay array to the right
		/// </summary>
		public void rotateOverlayRight()
		{
			int[,] overlayArray = getOverlayArray();
			MapUtils.rotateRight(overlayArray);
			setOverlay(overlayArray);
		}

		/// <summary>
		/// rotates the overlay array to the left
		/// </summary>
		public void rotateOverlayLeft()
		{
			int[,] overlayArray = getOverlayArray();
			MapUtils.rotateLeft(overlayArray);
			setOverlay(overlayArray);
		}

	} // class Room
} // namespace Rogue.Logic.Dungeons
