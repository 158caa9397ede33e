/*
 * An entrance tile is a ladder or stairs leading up or down, and the subtype encodes both facts.
 * Its entry text, look text and image come from that code, and toggleSubType swaps ladder and
 * stairs while keeping the direction. Under a falling boulder only a downward entrance reacts:
 * Boulder.dropBoulder removes it and shows the boulder image without placing a boulder tile. An
 * upward entrance returns null and is handled as if nothing was crushed.
 */
using System;
using Jaldalin.XML;

namespace Rogue.Logic.Dungeons
{
	public class Entrance : Tile, Crushable
	{
		/// <summary>
		/// Even values lead up, and values 2 and 3 are stairs; for example STAIRS_DOWN is 3, so 3 %
		/// 2 = 1 marks it as down and 3 / 2 = 1 marks it as stairs.
		/// </summary>
		public const int LADDER_UP = 0;
		public const int LADDER_DOWN = 1;
		public const int STAIRS_UP = 2;
		public const int STAIRS_DOWN = 3;

		//-----------------------------------------------------------------
		//	Constructors
		//-----------------------------------------------------------------
	
		public Entrance(int subtype) : base(TileType.Entrance)
		{
			this.setName("entrance");
			this.setSubType(subtype);
		}
		
		public Entrance(Entrance entrance) : base((Tile)entrance)
		{
		}
		
		public Entrance(XMLNode node) : base(TileType.Entrance)
		{
			this.fromXMLNode(node);
		}

		public override Tile duplicate()
		{
			return new Entrance(this);
		}
		
		/// <summary>
		/// Return the matching Image Index value.
		/// </summary>
		/// <returns></returns>
		public override int getImageIndex()
		{
			switch (this.getSubType())
			{
				case LADDER_UP:
					return 28;
				case LADDER_DOWN:
					return 29;
				case STAIRS_UP:
					return 44;
				case STAIRS_DOWN:
					return 45;
			}
			return -1;
		}
		
		public override String? onEntry()
		{
			// A blinded player learns only whether this is stairs or a ladder, not which way it
			// leads.
			if (Singletons.player.isBlinded()) {
				if (this.isStairs())
				{
					return Rogue.Localization.getString(StrCat.TileLogs
						, "You bump into something that feels like %s.", Rogue.Localization.getString(StrCat.TileNames, "stairs"));
				}
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You bump into something that feels like %s.", Rogue.Localization.getString(StrCat.TileNames, "a ladder"));
			}
			if (this.isStairs())
			{
				if (this.goingUp())
				{
					return Rogue.Localization.getString(StrCat.TileLogs
						, "You see %s leading up here.", Rogue.Localization.getString(StrCat.TileNames, "stairs"));
				}
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You see %s leading down here.", Rogue.Localization.getString(StrCat.TileNames, "stairs"));
			}
			if (this.goingUp())
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You see %s leading up here.", Rogue.Localization.getString(StrCat.TileNames, "a ladder"));
			}
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You see %s leading down here.", Rogue.Localization.getString(StrCat.TileNames, "a ladder"));
		}

		/// <summary>
		/// Return the text to display on a Look action.
		/// </summary>
		public override String? onLook()
		{
			if (this.isStairs())
			{
				if (this.goingUp())
				{
					return Rogue.Localization.getString(StrCat.TileLogs
						, "You see %s leading up.", Rogue.Localization.getString(StrCat.TileNames, "stairs"));
				}
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You see %s leading down.", Rogue.Localization.getString(StrCat.TileNames, "stairs"));
			}
			if (this.goingUp())
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You see %s leading up.", Rogue.Localization.getString(StrCat.TileNames, "a ladder"));
			}
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You see %s leading down.", Rogue.Localization.getString(StrCat.TileNames, "a ladder"));
		}
		
		public bool goingUp()
		{
			// Subtypes outside 0 to 3 still get an answer: 4 counts as going up but as neither
			// ladder nor stairs, so the texts describe a ladder while getImageIndex returns -1.
			return this.getSubType() % 2 == 0;
		}
		public bool goingDown()
		{
			return this.getSubType() % 2 == 1;
		}
		public bool isLadder()
		{
			return this.getSubType() / 2 == 0;
		}
		public bool isStairs()
		{
			return this.getSubType() / 2 == 1;
		}

		/// <summary>
		/// Toggling twice returns the original subtype; any value outside the four constants is
		/// left unchanged.
		/// </summary>
		public override void toggleSubType()
		{
			switch (this.getSubType())
			{
				case LADDER_UP:
					this.setSubType(STAIRS_UP);
					break;
				case LADDER_DOWN:
					this.setSubType(STAIRS_DOWN);
					break;
				case STAIRS_UP:
					this.setSubType(LADDER_UP);
					break;
				case STAIRS_DOWN:
					this.setSubType(LADDER_DOWN);
					break;
			}
		}

		/// <summary>
		/// The prefix flag is dropBoulder's isSealed, which is true when a creature stood on the
		/// cell; a null result tells dropBoulder that the entrance was not crushed.
		/// </summary>
		public String? onCrush(bool thePrefix)
		{
			if (this.goingDown())
			{
				if (thePrefix)
				{
					return Rogue.Localization.getString(StrCat.TileLogs
						, Localization.THE_BOULDER_SEALS_TILE, this.getPrefixedName(false));
				}
				return Rogue.Localization.getString(StrCat.TileLogs
					, Localization.A_BOULDER_SEALS_TILE, this.getPrefixedName(false));
			}

			return null;
		}
		public bool breakOnCrush()
		{
			return false;
		}
		public bool removeOnCrush()
		{
			// Only downward entrances are removed, and because breakOnCrush is false, dropBoulder
			// does not put a boulder tile back.
			return this.goingDown();
		}
		public bool triggerOnCrush()
		{
			return false;
		}
	}
}
