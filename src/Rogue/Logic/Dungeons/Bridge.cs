/*
 * A bridge tile picks its image from its orientation, the area's chasm type and the chasm edge
 * value at its cell, and it reacts to falling boulders through the Crushable interface. When
 * Boulder.dropBoulder lands on it, the bridge is always removed and no boulder tile takes its
 * place, because removeOnCrush is true and breakOnCrush is false. Its Triggerable members return
 * fixed values and its setters discard their input.
 */
using System;
using Jaldalin.XML;

namespace Rogue.Logic.Dungeons
{
	public class Bridge : Tile, Crushable, Triggerable
	{
		/// <summary>
		/// Any subtype other than VERTICAL is drawn as horizontal by getImageIndex.
		/// </summary>
		public const int HORIZONTAL = 0;
		public const int VERTICAL = 1;
	
		//-----------------------------------------------------------------
		//	Constructors
		//-----------------------------------------------------------------
		
		public Bridge(int subType) : base(TileType.Bridge)
		{
			this.setName("bridge");
			this.setTriggerTarget(null);
			this.setSubType(subType);
		}
		
		public Bridge(Bridge bridge) : base((Tile)bridge)
		{
		}
		
		public Bridge(XMLNode node) : base(TileType.Bridge)
		{
			this.fromXMLNode(node);
		}
		
		//-----------------------------------------------------------------
		//	Methods
		//-----------------------------------------------------------------

		public override Tile duplicate()
		{
			return new Bridge(this);
		}
		
		/// <summary>
		/// Return the matching Image Index value.
		/// </summary>
		/// <returns></returns>
		public override int getImageIndex()
		{
			// get the relevant tile graphics offset
			int tileOffset = (Singletons.area.getChasmType() == ChasmType.Water ? 8 : 0);
			
			//final changes for vertical
			if (this.getSubType() == VERTICAL)
			{
				// An edge value is looked up only in areas that have a chasm; unmatched values and
				// chasm-less areas fall back to 208 here, or to 160 in the horizontal branch.
				// Water areas add 8, so a vertical bridge with edge value 27 over water yields 149
				// + 8 = 157.
				if (Singletons.area.getChasmType() != ChasmType.None)
				{
					int edgeMask = Singletons.area.getChasmTile(this.getX(), this.getY());
					switch (edgeMask)
					{
						case 23:
							return 148 + tileOffset;
						case 27:
							return 149 + tileOffset;
						case 31:
							return 150 + tileOffset;
						case 33:
							return 151 + tileOffset;
					}
				}
				return 208;
			}
			
			//final changes for horizontal
			else
			{
				if (Singletons.area.getChasmType() != ChasmType.None)
				{
					int edgeMask = Singletons.area.getChasmTile(this.getX(), this.getY());
	
					switch (edgeMask)
					{
						case 11:
							return 144 + tileOffset;
						case 12:
							return 145 + tileOffset;
						case 32:
							return 146 + tileOffset;
						case 33:
							return 147 + tileOffset;
					}
				}
				return 160;
			}
		}
		
		public override String? onEntry()
		{			
			if (Singletons.player.isBlinded())
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You step on something that feels like %s.", this.getPrefixedName(false));
			}
			
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You step on %s.", this.getPrefixedName(false));
		}

		public override String? onLook()
		{
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You see %s.", this.getPrefixedName(false));
		}
		
		/// <summary>
		/// dropBoulder passes its isSealed flag here, which is true when a creature stood on the
		/// cell, and the flag picks one of the two message keys.
		/// </summary>
		public String? onCrush(bool thePrefix)
		{
			if (thePrefix)
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, Localization.THE_BOULDER_SINKS_TILE, this.getPrefixedName(false));
			}
			return Rogue.Localization.getString(StrCat.TileLogs
				, Localization.A_BOULDER_SINKS_TILE, this.getPrefixedName(false));
		}
		
		public bool breakOnCrush()
		{
			return false;
		}
		public bool removeOnCrush()
		{
			return true;
		}
		public bool triggerOnCrush()
		{
			return false;
		}
		
		/// <summary>
		/// The setters below ignore their arguments, so the action is always 8192 and the target is
		/// always null.
		/// </summary>
		public int getTriggerAction()
		{
			return 8192;
		}
		
		public Location? getTriggerTarget()
		{
			return null;
		}

		public void setTriggerAction(int action)
		{
			// not used
		}
		
		public void setTriggerTarget(Location? location)
		{
			// not used
		}
	}
}
