using Jaldalin.Utils;
using Jaldalin.XML;

namespace Rogue.Logic.Dungeons
{
	/// <summary>
	/// Blood represents a pool of blood
	/// </summary>
	public class Blood : Tile
	{
		/// <summary>
		/// Blood constructor
		/// </summary>
		public Blood() : base(TileType.Blood)
		{
			setName("blood pool");
			// The sub-type is picked at random to choose one of several looks. getImageIndex steps
			// through them in strides of 16.
			setSubType(RNG.random(4));
		}

		/// <summary>
		/// Blood constructor
		/// </summary>
		/// <param name="blood">the blood to copy</param>
		public Blood(Blood blood) : base(blood)
		{
		}

		/// <summary>
		/// Blood constructor
		/// </summary>
		/// <param name="node">XMLNode to initialize blood with</param>
		public Blood(XMLNode node) : base(TileType.Blood)
		{
			// Sets the Blood type first, then loads the XML values over it. This differs from the
			// base XML constructor, which leaves the type unset.
			fromXMLNode(node);
		}

		/// <summary>
		/// duplicates a Blood
		/// </summary>
		/// <returns>Blood address</returns>
		public override Tile duplicate()
		{
			return new Blood(this);
		}

		/// <summary>
		/// gets the image index for this Blood
		/// </summary>
		/// <returns>image index</returns>
		public override int getImageIndex()
		{
			// Each sub-type selects a different image from the same base. Example: sub-type 2
			// gives 31 + 32 = 63.
			return 31 + getSubType() * 16;
		}

		/// <summary>
		/// gets the on enter message for this Blood
		/// </summary>
		/// <returns>on enter message</returns>
		public override string onEntry()
		{
			// levitating
			if (Singletons.player.isLevitated())
			{
				// A player who is both levitating and blind gets no message at all.
				if (!Singletons.player.isBlinded())
				{
					return Localization.getString(StrCat.TileLogs, "You float over %s.", new object[] { getPrefixedName(false) });
				}
				else
				{
					return null;
				}
			}

			if (Singletons.player.isBlinded())
			{
				// A blind player cannot tell what the tile is, so a generic name replaces the real
				// one.
				return Localization.getString(StrCat.TileLogs, "You step on %s.", new object[] { Localization.getString(StrCat.TileNames, "something icky") });
			}
			else
			{
				return Localization.getString(StrCat.TileLogs, "You step on %s.", new object[] { getPrefixedName(false) });
			}
		}

		/// <summary>
		/// gets the on look message for this Blood
		/// </summary>
		/// <returns>on look message</returns>
		public override string onLook()
		{
			return Localization.getString(StrCat.TileLogs, "You see %s.", new object[] { getPrefixedName(false) });
		}

	} // class Blood
} // namespace Rogue.Logic.Dungeons
