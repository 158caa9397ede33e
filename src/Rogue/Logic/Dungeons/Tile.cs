using System;

using Jaldalin.Gfx.Anims;
using Jaldalin.XML;

namespace Rogue.Logic.Dungeons
{
	/// <summary>
	/// Tile is an abstract class that represents features placed on the dungeon map, for example:
	/// Door or Trap
	/// </summary>
	public abstract class Tile : Extensible
	{
		/// <summary>
		/// The order must follow TileType. toXMLTree uses (int)type as the index to pick the
		/// element name, so a new TileType needs its name at the matching position.
		/// </summary>
		private static string[] SUB_CLASSES =
		{
			"blood",
			"boulder",
			"bridge",
			"decal",
			"door",
			"entrance",
			"extra",
			"gate",
			"grave",
			"lamp",
			"lever",
			"pillar",
			"shroom",
			"sign",
			"spawner",
			"storage",
			"torch",
			"trainer",
			"trap",
			"trigger"
		};

		/// <summary>
		/// All 30 bits below fall within the low 48, which the properties long must keep free.
		/// </summary>
		protected const int	PROPERTIES			= 48;

		// PROPERTY GROUPS
		public const long L_RADIUS_1			= 1 << 0;		// 2 bits; 0-3 value light radius
		public const long L_RADIUS_2			= 1 << 1;
		/// <summary>
		/// Bits 2-5 hold the sub-type in 0-15, read as (properties &amp; SUB_TYPE_MASK) &gt;&gt; 2.
		/// Example: sub-type 3 is stored as 3 &lt;&lt; 2 = 12.
		/// </summary>
		public const long SUB_TYPE_1			= 1 << 2;		// 4 bits; 0-15 value type
		public const long SUB_TYPE_2			= 1 << 3;
		public const long SUB_TYPE_3			= 1 << 4;
		public const long SUB_TYPE_4			= 1 << 5;
		/// <summary>
		/// Bits 6-9 hold the sub-data in 0-15, shifted by 6. Example: sub-data 5 is stored as 320.
		/// </summary>
		public const long SUB_DATA_1			= 1 << 6;		// 4 bits; 0-15 value data
		public const long SUB_DATA_2			= 1 << 7;
		public const long SUB_DATA_3			= 1 << 8;
		public const long SUB_DATA_4			= 1 << 9;

		// PROPERTIES
		public const long BROKEN				= 1 << 10;
		public const long BURNABLE				= 1 << 11;
		public const long FREEZABLE				= 1 << 12;
		public const long SHOCKABLE				= 1 << 13;
		public const long POISONABLE			= 1 << 14;
		public const long INFECTABLE			= 1 << 15;
		public const long GROUNDABLE			= 1 << 16;
		public const long DECURSABLE			= 1 << 17;
		public const long DISPELLABLE			= 1 << 18;
		public const long IMPASSABLE			= 1 << 19;		// stops passage through tile
		public const long CLOSABLE				= 1 << 20;		// is closable
		public const long CLOSED				= 1 << 21;		// is closed
		public const long LOCKABLE				= 1 << 22;		// is lockable
		public const long LOCKED				= 1 << 23;		// is locked
		public const long TRAPABLE				= 1 << 24;		// is trapable
		public const long TRAPPED				= 1 << 25;		// is trapped
		public const long HIDABLE				= 1 << 26;		// is hidable
		public const long HIDDEN				= 1 << 27;		// is hidden
		public const long TRIGGERABLE			= 1 << 28;
		public const long TRIGGERED				= 1 << 29;

		// MASKS
		public const long L_RADIUS_MASK			= L_RADIUS_1 | L_RADIUS_2;
		public const long SUB_TYPE_MASK			= SUB_TYPE_1 | SUB_TYPE_2 | SUB_TYPE_3 | SUB_TYPE_4;
		public const long SUB_DATA_MASK			= SUB_DATA_1 | SUB_DATA_2 | SUB_DATA_3 | SUB_DATA_4;

		private TileType			type;
		private String				name;
		private String				desc;
		private int					x, y;
		private long				properties;

		// abstract methods //////////////////////////////////////////////////

		/// <summary>
		/// creates a duplicate of the tile
		/// </summary>
		/// <returns>a tile address</returns>
		public abstract Tile duplicate();

		/// <summary>
		/// gets the image index of this object
		/// </summary>
		/// <returns>an image idex</returns>
		public abstract int getImageIndex();

		/// <summary>
		/// messages to display when the object is entered
		/// </summary>
		/// <returns>an onEnter message</returns>
		public abstract string onEntry();

		/// <summary>
		/// messages to display when the object is viewed
		/// </summary>
		/// <returns>an onLook message</returns>
		public abstract string onLook();

		// public methods ////////////////////////////////////////////////////

		/// <summary>
		/// general constructor
		/// </summary>
		public Tile(TileType type)
		{
			this.type = type;
		}

		/// <summary>
		/// copy constructor
		/// </summary>
		/// <param name="tile">a tile address</param>
		public Tile(Tile tile)
		{
			// Location goes through setLocation, so the copy is subject to the same non-negative
			// check as any other placement.
			type = tile.type;
			setLocation(tile.x, tile.y);
			if (tile.name != null)
			{
				setName(string.Copy(tile.name));
			}
			if (tile.desc != null)
			{
				setDesc(string.Copy(tile.desc));
			}
			properties = tile.properties;
		}

		/// <summary>
		/// loading constructor
		/// </summary>
		/// <param name="node">an XML node to load object with</param>
		public Tile(XMLNode node)
		{
			// This leaves type at its default enum value, since only a subclass passes a TileType
			// to the base constructor.
			fromXMLNode(node);
		}

		/// <summary>
		/// gets the string representation of the Tile
		/// </summary>
		/// <returns>a string address</returns>
		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// gets the objects xml tree data
		/// </summary>
		/// <returns>an XMLTree address</returns>
		public virtual XMLTree toXMLTree()
		{
			// The element name comes from the table above. A type whose value lies outside the
			// table throws IndexOutOfRangeException.
			return new XMLTree("<" + SUB_CLASSES[(int)this.type]
				+ XMLAttribute.toString("name", name)
				+ XMLAttribute.toString("desc", desc)
				+ XMLAttribute.toString("x", x)
				+ XMLAttribute.toString("y", y)
				+ XMLAttribute.toString("properties", properties)
				+ "/>\n");
		}

		/// <summary>
		/// initializes this object using the saved xml node
		/// </summary>
		/// <param name="node">an XMLNode containing saved xml data</param>
		public virtual void fromXMLNode(XMLNode node)
		{
			if (node != null)
			{
				setName(node.getAttribute("name"));
				setDesc(node.getAttribute("desc"));
				// An attribute that is missing leaves the current field value in place.
				if (node.getAttribute("x") != null)
					x = node.getIntAttribute("x");
				if (node.getAttribute("y") != null)
					y = node.getIntAttribute("y");
				if (node.getAttribute("properties") != null)
					properties = node.getLongAttribute("properties");
			}
		}

		// accessor methods //////////////////////////////////////////////////

		/// <summary>
		/// gets this tile's name
		/// </summary>
		/// <returns>tile's local name</returns>
		public string getName()
		{
			return name;
		}

		/// <summary>
		/// gets this tile's localized name
		/// </summary>
		/// <returns>tile's local name</returns>
		public virtual string getLocalizedName()
		{
			// The stored name acts as the lookup key under TileNames.
			return Localization.getString(StrCat.TileNames, name);
		}

		/// <summary>
		/// gets this tile's localized name prefixed with "The/the/The" depending upon capitalization
		/// </summary>
		/// <param name="uppercase">boolean for uppercase</param>
		/// <returns>a string containing the name of the tile</returns>
		public virtual string getTheName(bool uppercase)
		{
			string	name= getLocalizedName();

			// A null or empty localized name is returned unchanged, with no article added.
			if (name != null && name.Length > 0)
			{
				string word = uppercase ? Localization.getString(StrCat.Grammar, "The") : Localization.getString(StrCat.Grammar, "the");
				// A language whose article is blank gets no leading space. Example: "" + "blood
				// pool" stays "blood pool".
				if (word.Length > 0)
				{
					word += " ";
				}

				return word + name.ToLower();
			}
			return name;
		}

		/// <summary>
		/// gets this tile's localized name prefixed with "A/a/An/an" depending upon capitalization and next character
		/// </summary>
		/// <param name="uppercase">boolean for uppercase</param>
		/// <returns>a string containing the name of the tile</returns>
		public virtual string getPrefixedName(bool uppercase)
		{
			string name = getLocalizedName();

			if (name != null && name.Length > 0)
			{
				char[] vowels = { 'A', 'E', 'I', 'O', 'U', 'a', 'e', 'i', 'o', 'u' };
				string word = uppercase ? Localization.getString(StrCat.Grammar, "A") : Localization.getString(StrCat.Grammar, "a");
				for (int i = 0; i < vowels.Length; i++)
				{
					// Only the first character of the localized name is tested, so the choice
					// between a and an follows the spelling in that language.
					if (name[0] == vowels[i])
					{
						word = uppercase ? Localization.getString(StrCat.Grammar, "An") : Localization.getString(StrCat.Grammar, "an");
						break;
					}
				}

				if (word.Length > 0)
				{
					// The name is lower-cased after the article has been chosen from its original
					// first letter.
					return word + " " + name.ToLower();
				}
				return name.ToLower();
			}
			return name;
		}

		/// <summary>
		/// gets this tile's description
		/// </summary>
		/// <returns>tile's local description</returns>
		public virtual string getDesc()
		{
			return desc;
		}

		/// <summary>
		/// gets this tile's type
		/// </summary>
		/// <returns>tile's type</returns>
		public TileType getType()
		{
			return type;
		}

		/// <summary>
		/// gets this tile's x coordinate
		/// </summary>
		/// <returns>tile's x coordinate</returns>
		public int getX()
		{
			return x;
		}

		/// <summary>
		/// gets this tile's y coordinate
		/// </summary>
		/// <returns>tile's y coordinate</returns>
		public int getY()
		{
			return y;
		}

		/// <summary>
		/// gets this tile's light radius
		/// </summary>
		/// <returns>tile's light radius</returns>
		public virtual int getLightRadius()
		{
			return (int)((this.properties & L_RADIUS_MASK));
		}

		/// <summary>
		/// gets this tile's break experience
		/// </summary>
		/// <returns>tile's break experience</returns>
		public virtual int getBreakExperience()
		{
			// These default experience values (3, then 5 and 5) apply unless a subclass overrides
			// them.
			return 3;
		}

		/// <summary>
		/// gets this tile's unlock experience
		/// </summary>
		/// <returns>tile's unlock experience</returns>
		public virtual int getUnlockExperience()
		{
			return 5;
		}

		/// <summary>
		/// gets this tile's disarm experience
		/// </summary>
		/// <returns>tile's disarm experience</returns>
		public virtual int getDisarmExperience()
		{
			return 5;
		}

		/// <summary>
		/// gets this tile's subtype
		/// </summary>
		/// <returns>tile's subtype</returns>
		public int getSubType()
		{
			// Example: properties = 0b101100 gives (44 & 60) >> 2 = 11.
			return (int)((properties & SUB_TYPE_MASK) >> 2);
		}

		/// <summary>
		/// gets this tile's subdata
		/// </summary>
		/// <returns>tile's subdata</returns>
		public int getSubData()
		{
			return (int)((properties & SUB_DATA_MASK) >> 6);
		}

		/// <summary>
		/// determines if this tile is broken
		/// </summary>
		/// <returns>true if tile is broken</returns>
		public virtual bool isBroken()
		{
			return (properties & BROKEN) > 0;
		}

		/// <summary>
		/// determines if this tile can be burned
		/// </summary>
		/// <returns>true if tile is burnable</returns>
		public virtual bool isBurnable()
		{
			return (properties & BURNABLE) > 0;
		}

		/// <summary>
		/// determines if this tile can be frozen
		/// </summary>
		/// <returns>true if tile can be frozen</returns>
		public virtual bool isFreezable()
		{
			return (properties & FREEZABLE) > 0;
		}

		/// <summary>
		/// determines if this tile can be shocked
		/// </summary>
		/// <returns>true if tile can be shocked</returns>
		public virtual bool isShockable()
		{
			return (properties & SHOCKABLE) > 0;
		}

		/// <summary>
		/// determines if this tile can be poisoned
		/// </summary>
		/// <returns>true if tile can be poisoned</returns>
		public virtual bool isPoisonable()
		{
			return (properties & POISONABLE) > 0;
		}

		/// <summary>
		/// determines if this tile can be infected
		/// </summary>
		/// <returns>true if tile is infectable</returns>
		public virtual bool isInfectable()
		{
			return (properties & INFECTABLE) > 0;
		}

		/// <summary>
		/// determines if this tile can be grounded
		/// </summary>
		/// <returns>true if tile is groundable</returns>
		public virtual bool isGroundable()
		{
			return (properties & GROUNDABLE) > 0;
		}

		/// <summary>
		/// determines if this tile can be decursed
		/// </summary>
		/// <returns>true if tile can be decursed</returns>
		public virtual bool isDecursable()
		{
			return (properties & DECURSABLE) > 0;

		}

		/// <summary>
		/// determines if this tile can be dispelled
		/// </summary>
		/// <returns>true if tile can be dispelled</returns>
		public virtual bool isDispellable()
		{
			return (properties & DISPELLABLE) > 0;
		}

		/// <summary>
		/// determines if this tile is impassable
		/// </summary>
		/// <returns>true tile cannot be passed</returns>
		public virtual bool isImpassable()
		{
			return (properties & IMPASSABLE) > 0;
		}

		/// <summary>
		/// determines if this tile is closable
		/// </summary>
		/// <returns>true tile tile is closable</returns>
		public virtual bool isClosable()
		{
			return (properties & CLOSABLE) > 0;
		}

		/// <summary>
		/// determines if this tile is closed
		/// </summary>
		/// <returns>true if closed</returns>
		public virtual bool isClosed()
		{
			return (properties & CLOSED) > 0;
		}

		/// <summary>
		/// determines if this tile is lockable
		/// </summary>
		/// <returns>true tile tile is lockable</returns>
		public virtual bool isLockable()
		{
			return (properties & LOCKABLE) > 0;
		}
		/// <summary>
		/// determines if this tile is locked
		/// </summary>
		/// <returns>true tile is locked</returns>
		public virtual bool isLocked()
		{
			return (properties & LOCKED) > 0;
		}
		
		/// <summary>
		/// determines if this tile can be trapped
		/// </summary>
		/// <returns>true tile can be trapped</returns>
		public virtual bool isTrapable()
		{
			return (properties & TRAPABLE) > 0;
		}
		
		/// <summary>
		/// determines if this tile is trapped
		/// </summary>
		/// <returns>true tile is trapped</returns>
		public virtual bool isTrapped()
		{
			return (properties & TRAPPED) > 0;
		}
		/// <summary>
		/// determines if this tile is able to be hidden
		/// </summary>
		/// <returns>true tile tile is hidable</returns>
		public virtual bool isHidable()
		{
			return (properties & HIDABLE) > 0;
		}
		
		/// <summary>
		/// determines if this tile is hidden
		/// </summary>
		/// <returns>true tile is hidden</returns>
		public virtual bool isHidden()
		{
			return (properties & HIDDEN) > 0;
		}
		
		/// <summary>
		/// determines if this tile is triggerable
		/// </summary>
		/// <returns>true tile tile is triggerable</returns>
		public virtual bool isTriggerable()
		{
			return (properties & TRIGGERABLE) > 0;
		}
		
		/// <summary>
		/// determines if this tile is triggered
		/// </summary>
		/// <returns>true tile is triggered</returns>
		public virtual bool isTriggered()
		{
			return (properties & TRIGGERED) > 0;
		}

		/// <summary>
		/// determines if this tile is able to be seen
		/// </summary>
		/// <returns>true tile is visible</returns>
		public virtual bool isVisible()
		{
			// Visibility is only the inverse of the HIDDEN flag. HIDABLE is not consulted.
			return !isHidden();
		}

		/// <summary>
		/// sets this tile's name
		/// </summary>
		/// <param name="name">tile's new name</param>
		public void setName(string name)
		{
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
		/// sets this tile's description
		/// </summary>
		/// <param name="desc">tile's new description</param>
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
		/// sets this tile's location
		/// </summary>
		/// <param name="x">tile's new x coordinate</param>
		/// <param name="y">tile's new y coordinate</param>
		public virtual void setLocation(int x, int y)
		{
			// A negative coordinate leaves both x and y unchanged. There is no upper bound check
			// against the room size.
			if (x >= 0 && y >= 0)
			{
				this.x = x;
				this.y = y;
			}
		}

		/// <summary>
		/// sets this tile's light radius
		/// </summary>
		/// <param name="radius">tile's light radius</param>
		public virtual void setLightRadius(int radius)
		{
			// The radius is clamped to the 2-bit range so it cannot spill into the sub-type bits.
			// Example: 7 is stored as 3.
			if (radius < 0) radius = 0;
			if (radius > 3) radius = 3;

			// The field is cleared first so the old and new values are not ORed together.
			properties &= ~L_RADIUS_MASK;
			properties |= radius;
		}

		/// <summary>
		/// sets this tile's subtype
		/// </summary>
		/// <param name="subtype">tile's subtype</param>
		public virtual void setSubType(int subtype)
		{
			if (subtype < 0) subtype = 0;
			if (subtype > 15) subtype = 15;

			properties &= ~SUB_TYPE_MASK;
			// The cast to long before shifting keeps the value in a 64-bit word. Example: 15 << 2
			// = 60, which fills SUB_TYPE_MASK.
			properties |= ((long)subtype << 2);
		}

		/// <summary>
		/// sets this tile's subdata
		/// </summary>
		/// <param name="subdata">tile's subdata</param>
		public virtual void setSubData(int subdata)
		{
			if (subdata < 0) subdata = 0;
			if (subdata > 15) subdata = 15;

			properties &= ~SUB_DATA_MASK;
			properties |= ((long)subdata << 6);
		}

		/// <summary>
		/// sets this tile's broken property
		/// </summary>
		/// <param name="state">the new broken value for the tile</param>
		public virtual void setBroken(bool state)
		{
			if (state)
			{
				properties |= BROKEN;
			}
			else
			{
				properties &= ~BROKEN;
			}
		}

		/// <summary>
		/// sets this tile's burnable property
		/// </summary>
		/// <param name="state">the new burnable value for the tile</param>
		public virtual void setBurnable(bool state)
		{
			if (state)
			{
				properties |= BURNABLE;
			}
			else
			{
				properties &= ~BURNABLE;
			}
		}

		/// <summary>
		/// sets this tile's freezable property
		/// </summary>
		/// <param name="state">the new freezable value for the tile</param>
		public virtual void setFreezable(bool state)
		{
			if (state)
			{
				properties |= FREEZABLE;
			}
			else
			{
				properties &= ~FREEZABLE;
			}
		}

		/// <summary>
		/// sets this tile's shockable property
		/// </summary>
		/// <param name="state">the new shockable value for the tile</param>
		public virtual void setShockable(bool state)
		{
			if (state)
			{
				properties |= SHOCKABLE;
			}
			else
			{
				properties &= ~SHOCKABLE;
			}
		}

		/// <summary>
		/// sets this tile's poisonable property
		/// </summary>
		/// <param name="state">the new poisonable value for the tile</param>
		public virtual void setPoisonable(bool state)
		{
			if (state)
			{
				properties |= POISONABLE;
			}
			else
			{
				properties &= ~POISONABLE;
			}
		}

		/// <summary>
		/// sets this tile's infectable property
		/// </summary>
		/// <param name="state">the new infectable value for the tile</param>
		public virtual void setInfectable(bool state)
		{
			if (state)
			{
				properties |= INFECTABLE;
			}
			else
			{
				properties &= ~INFECTABLE;
			}
		}

		/// <summary>
		/// sets this tile's groundable property
		/// </summary>
		/// <param name="state">the new groundable value for the tile</param>
		public virtual void setGroundable(bool state)
		{
			if (state)
			{
				properties |= GROUNDABLE;
			}
			else
			{
				properties &= ~GROUNDABLE;
			}
		}

		/// <summary>
		/// sets this tile's decursable property
		/// </summary>
		/// <param name="state">the new decursable value for the tile</param>
		public virtual void setDecursable(bool state)
		{
			if (state)
			{
				properties |= DECURSABLE;
			}
			else
			{
				properties &= ~DECURSABLE;
			}
		}

		/// <summary>
		/// sets this tile's dispellable property
		/// </summary>
		/// <param name="state">the new dispellable value for the tile</param>
		public virtual void setDispellable(bool state)
		{
			if (state)
			{
				properties |= DISPELLABLE;
			}
			else
			{
				properties &= ~DISPELLABLE;
			}
		}

		/// <summary>
		/// sets this tile's impassable property
		/// </summary>
		/// <param name="state">the new impassable value for the tile</param>
		public virtual void setImpassable(bool state)
		{
			if (state)
			{
				properties |= IMPASSABLE;
			}
			else
			{
				properties &= ~IMPASSABLE;
			}
		}

		/// <summary>
		/// sets this tile's closable property
		/// </summary>
		/// <param name="state">the new closable value for the tile</param>
		public virtual void setClosable(bool state)
		{
			if (state)
			{
				properties |= CLOSABLE;
			}
			else
			{
				properties &= ~CLOSABLE;
			}
		}

		/// <summary>
		/// sets this tile's closed property
		/// </summary>
		/// <param name="state">the new closed value for the tile</param>
		public virtual void setClosed(bool state)
		{
			if (state)
			{
				properties |= CLOSED;
			}
			else
			{
				properties &= ~CLOSED;
			}
		}

		/// <summary>
		/// sets this tile's lockable property
		/// </summary>
		/// <param name="state">the new lockable value for the tile</param>
		public virtual void setLockable(bool state)
		{
			if (state)
			{
				properties |= LOCKABLE;
			}
			else
			{
				properties &= ~LOCKABLE;
			}
		}

		/// <summary>
		/// sets this tile's locked property
		/// </summary>
		/// <param name="state">the new locked value for the tile</param>
		public virtual void setLocked(bool state)
		{
			if (state)
			{
				properties |= LOCKED;
			}
			else
			{
				properties &= ~LOCKED;
			}
		}

		/// <summary>
		/// sets this tile's trapable property
		/// </summary>
		/// <param name="state">the new trapable value for the tile</param>
		
		public virtual void setTrapable(bool state)
		{
			if (state)
			{
				properties |= TRAPABLE;
			}
			else
			{
				properties &= ~TRAPABLE;
			}
		}

		/// <summary>
		/// sets this tile's trapped property
		/// </summary>
		/// <param name="state">the new trapped value for the tile</param>
		public virtual void setTrapped(bool state)
		{
			if (state)
			{
				properties |= TRAPPED;
			}
			else
			{
				properties &= ~TRAPPED;
			}
		}

		/// <summary>
		/// sets this tile's hidable property
		/// </summary>
		/// <param name="state">the new hidable value for the tile</param>
		public virtual void setHidable(bool state)
		{
			if (state)
			{
				properties |= HIDABLE;
			}
			else
			{
				properties &= ~HIDABLE;
			}
		}

		/// <summary>
		/// sets this tile's hidden property
		/// </summary>
		/// <param name="state">the new hidden value for the tile</param>
		public virtual void setHidden(bool state)
		{
			if (state)
			{
				properties |= HIDDEN;
			}
			else
			{
				properties &= ~HIDDEN;
			}
		}

		/// <summary>
		/// sets this tile's triggerable property
		/// </summary>
		/// <param name="state">the new triggerable value for the tile</param>
		public virtual void setTriggerable(bool state)
		{
			if (state)
			{
				properties |= TRIGGERABLE;
			}
			else
			{
				properties &= ~TRIGGERABLE;
			}
		}

		/// <summary>
		/// sets this tile's triggered property
		/// </summary>
		/// <param name="state">the new triggered value for the tile</param>
		public virtual void setTriggered(bool state)
		{
			if (state)
			{
				properties |= TRIGGERED;
			}
			else
			{
				properties &= ~TRIGGERED;
			}
		}

		/// <summary>
		/// sets this tile's visibility
		/// </summary>
		/// <param name="visible">the new visible value for the tile</param>
		public virtual void setVisible(bool visible)
		{
			// Visibility is stored only as the HIDDEN bit, so setVisible(true) clears that bit.
			setHidden(!visible);
		}

		/// <summary>
		/// sets the prefab for this Tile
		/// </summary>
		/// <param name="prefab">a PrefabAnim</param>
		public virtual void setPrefab(PrefabAnim prefab)
		{
		}

		/// <summary>
		/// updates the Prefab for this Tile
		/// </summary>
		public virtual void updatePrefab()
		{
		}

		// toggle methods ////////////////////////////////////////////////////

		/// <summary>
		/// toggles the subtype of a tile that has multiple subtypes
		/// </summary>
		public virtual void toggleSubType()
		{
		}

		/// <summary>
		/// determines if the name is the name of a sub class
		/// </summary>
		/// <param name="name">name of class</param>
		/// <returns>true if name is name of sub class</returns>
		public static bool isSubClass(string name)
		{
			if (name != null)
			{
				for (int i = 0; i < SUB_CLASSES.Length; ++i)
				{
					// The match is exact and case-sensitive, using ordinal-style CompareTo on the
					// element names.
					if (SUB_CLASSES[i].CompareTo(name) == 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// creates the sub class using the node
		/// </summary>
		/// <param name="node">node of XML data</param>
		public static Tile createSubClass(XMLNode node)
		{
			// Returns null for a null node, a nameless node, or an element name not in the list.
			// Callers must check for it.
			if (node != null && node.getName() != null)
			{
				string name = node.getName();
				if (name.CompareTo("blood") == 0)
				{
					return new Blood(node);
				}
				if (name.CompareTo("boulder") == 0)
				{
					return new Boulder(node);
				}
				if (name.CompareTo("bridge") == 0)
				{
					return new Bridge(node);
				}
				if (name.CompareTo("decal") == 0)
				{
					return new Decal(node);
				}
				if (name.CompareTo("door") == 0)
				{
					return new Door(node);
				}
				if (name.CompareTo("entrance") == 0)
				{
					return new Entrance(node);
				}
				if (name.CompareTo("extra") == 0)
				{
					return new Extra(node);
				}
				if (name.CompareTo("gate") == 0)
				{
					return new Gate(node);
				}
				if (name.CompareTo("grave") == 0)
				{
					return new Grave(node);
				}
				if (name.CompareTo("lamp") == 0)
				{
					return new Lamp(node);
				}
				if (name.CompareTo("lever") == 0)
				{
					return new Lever(node);
				}
				if (name.CompareTo("pillar") == 0)
				{
					return new Pillar(node);
				}
				if (name.CompareTo("shroom") == 0)
				{
					return new Shroom(node);
				}
				if (name.CompareTo("sign") == 0)
				{
					return new Sign(node);
				}
				if (name.CompareTo("spawner") == 0)
				{
					return new Spawner(node);
				}
				if (name.CompareTo("storage") == 0)
				{
					return new Storage(node);
				}
				if (name.CompareTo("torch") == 0)
				{
					return new Torch(node);
				}
				if (name.CompareTo("trainer") == 0)
				{
					return new Trainer(node);
				}
				if (name.CompareTo("trap") == 0)
				{
					return new Trap(node);
				}
				if (name.CompareTo("trigger") == 0)
				{
					return new Trigger(node);
				}
			}

			return null;
		}

	} // class Tile
} // namespace Rogue.Logic.Dungeons
