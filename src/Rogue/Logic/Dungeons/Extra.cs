/*
 * An extra tile is a marker whose subtype names the player spawn or a kind of random content. It
 * shows an image, gives no entry or look text, and blocks movement only for storage and trainer
 * markers.
 */
using System;
using Jaldalin.XML;

namespace Rogue.Logic.Dungeons
{
	public class Extra : Tile
	{
		/// <summary>
		/// EXTRA_TYPES equals the number of subtypes, 0 to 8, defined below.
		/// </summary>
		public const int EXTRA_TYPES = 9;
		public const int PLAYER_SPAWN = 0;
		public const int RANDOM_CREATURE = 1;
		public const int RANDOM_DOOR = 2;
		public const int RANDOM_STORAGE = 3;
		public const int RANDOM_TRAINER = 4;
		public const int RANDOM_TRAP = 5;
		public const int RANDOM_EXIT_UP = 6;
		public const int RANDOM_EXIT_DN = 7;
		public const int RANDOM_GATE = 8;

		public Extra(int subType) : base(TileType.Extra)
		{
			this.setName("extra");
			this.setSubType(subType);
		}
		
		public Extra(Extra extra) : base((Tile)extra)
		{
		}
		
		public Extra(XMLNode node) : base(TileType.Extra)
		{
			this.fromXMLNode(node);
		}
		
		public override Tile duplicate()
		{
			return new Extra(this);
		}
		
		/// <summary>
		/// Return the matching Image Index value.
		/// </summary>
		/// <returns></returns>
		public override int getImageIndex()
		{
			// Each known subtype maps to its value plus one, so RANDOM_GATE (8) gives 9; any other
			// value gives -1.
			switch (this.getSubType())
			{
				case Extra.PLAYER_SPAWN:
					return 1;
				case Extra.RANDOM_CREATURE:
					return 2;
				case Extra.RANDOM_DOOR:
					return 3;
				case Extra.RANDOM_STORAGE:
					return 4;
				case Extra.RANDOM_TRAINER:
					return 5;
				case Extra.RANDOM_TRAP:
					return 6;
				case Extra.RANDOM_EXIT_UP:
					return 7;
				case Extra.RANDOM_EXIT_DN:
					return 8;
				case Extra.RANDOM_GATE:
					return 9;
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
			return null;
		}

		/// <summary>
		/// Return whether this is impassable.
		/// </summary>
		public override bool isImpassable()
		{
			// The result depends on the subtype alone and never consults the base impassable
			// state.
			switch (this.getSubType())
			{
				case RANDOM_STORAGE:
				case RANDOM_TRAINER:
					return true;
			}
			return false;
		}
	}
}
