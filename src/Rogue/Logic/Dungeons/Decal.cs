/*
 * A decal tile belongs to one of three subtype families: eight edge and corner symbols, four
 * Gurmur corners and three spawn markers. The family predicates and toggleSubType work from the
 * subtype alone. getImageIndex maps the subtype to an image and hides spawn markers unless the
 * player is named "[DungeonTester]".
 */
using System;
using Jaldalin.XML;

namespace Rogue.Logic.Dungeons
{
	public class Decal : Tile
	{
		public const int SYMBOLS = 8;
		public const int SYMBOL_NW = 0;
		public const int SYMBOL_N  = 1;
		public const int SYMBOL_NE = 2;
		public const int SYMBOL_W  = 3;
		public const int SYMBOL_E  = 4;
		public const int SYMBOL_SW = 5;
		public const int SYMBOL_S  = 6;
		public const int SYMBOL_SE = 7;

		/// <summary>
		/// Gurmur and spawn values start at SYMBOLS + 1, so they run 9 to 12 and 13 to 15, outside
		/// the symbol range 0 to 7 that getImageIndex tests first.
		/// </summary>
		public const int GURMUR_NW = SYMBOLS + 1;
		public const int GURMUR_NE = SYMBOLS + 2;
		public const int GURMUR_SW = SYMBOLS + 3;
		public const int GURMUR_SE = SYMBOLS + 4;
		
		public const int SPAWN_1   = SYMBOLS + 5;
		public const int SPAWN_2   = SYMBOLS + 6;
		public const int SPAWN_3   = SYMBOLS + 7;

		public Decal(int subType) : base(TileType.Decal)
		{
			this.setName("magical symbol");
			this.setSubType(subType);
		}
		
		public Decal(Decal decal) : base((Tile)decal)
		{
		}
		
		public Decal(XMLNode node) : base(TileType.Decal)
		{
			this.fromXMLNode(node);
		}

		public bool isCornerDecal()
		{
			switch (this.getSubType())
			{
				case SYMBOL_NW:
				case SYMBOL_NE:
				case SYMBOL_SW:
				case SYMBOL_SE:
				case GURMUR_NW:
				case GURMUR_NE:
				case GURMUR_SW:
				case GURMUR_SE:
					return true;
			}
			return false;
		}
		
		public bool isGurmurDecal()
		{
			switch (this.getSubType())
			{
				case GURMUR_NW:
				case GURMUR_NE:
				case GURMUR_SW:
				case GURMUR_SE:
					return true;
			}
			return false;
		}
		
		public bool isSpawnDecal()
		{
			switch (this.getSubType())
			{
				case SPAWN_1:
				case SPAWN_2:
				case SPAWN_3:
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Corner symbols swap with the matching Gurmur corner, and spawn markers cycle 1, 2, 3,
		/// then back to 1; the edge symbols N, W, E and S and any other value are left as they are.
		/// </summary>
		public override void toggleSubType()
		{
			switch (this.getSubType())
			{
				case SYMBOL_NW:
					this.setSubType(GURMUR_NW);
					break;
				case SYMBOL_NE:
					this.setSubType(GURMUR_NE);
					break;
				case SYMBOL_SW:
					this.setSubType(GURMUR_SW);
					break;
				case SYMBOL_SE:
					this.setSubType(GURMUR_SE);
					break;
				case GURMUR_NW:
					this.setSubType(SYMBOL_NW);
					break;
				case GURMUR_NE:
					this.setSubType(SYMBOL_NE);
					break;
				case GURMUR_SW:
					this.setSubType(SYMBOL_SW);
					break;
				case GURMUR_SE:
					this.setSubType(SYMBOL_SE);
					break;
				case SPAWN_1:
					this.setSubType(SPAWN_2);
					break;
				case SPAWN_2:
					this.setSubType(SPAWN_3);
					break;
				case SPAWN_3:
					this.setSubType(SPAWN_1);
					break;
			}
		}

		public override Tile duplicate()
		{
			return new Decal(this);
		}
		
		public override int getImageIndex()
		{
			int subType = this.getSubType();
			// Gurmur corners reuse the symbol corner images: NW gives 136 (136 + 0), NE gives 138
			// (136 + 2), SW gives 141 (136 + 5) and SE gives 143 (136 + 7).
			if (subType >= 0 && subType < SYMBOLS)
			{
				return 136 + subType;
			}
			if (subType == GURMUR_NW)
			{
				return 136;
			}
			if (subType == GURMUR_NE)
			{
				return 138;
			}
			if (subType == GURMUR_SW)
			{
				return 141;
			}
			if (subType == GURMUR_SE)
			{
				return 143;
			}
			
			// only the dungeon tester can see the spawn symbols
			if (Singletons.player != null && Singletons.player.getName().CompareTo("[DungeonTester]") == 0)
			{
				// For the tester the image index is the subtype value itself, 13, 14 or 15; every
				// other player, a null player and any unknown subtype get -1.
				if (subType == SPAWN_1)
				{
					return SPAWN_1;
				}
				if (subType == SPAWN_2)
				{
					return SPAWN_2;
				}
				if (subType == SPAWN_3)
				{
					return SPAWN_3;
				}
			}
			
			return -1;
		}
		
		public override String? onEntry()
		{
			return null;
		}
		
		/// <summary>
		/// Return the text to display on a Look action.
		/// </summary>
		public override String? onLook()
		{
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You see %s.", this.getPrefixedName(false));
		}
	}
}
