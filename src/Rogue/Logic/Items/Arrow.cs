/*
 * Defines stackable ammunition items (arrows, bolts and shots) that carry a damage roll, an
 * off-hand image index and a count. Each one is built from defaults, copied, or loaded from an XML
 * node, and saved back with toXMLTree. The ammo kind is a property bit set with setArrow, setBolt
 * or setShot. getStackSize and setItemCount together cap how many fit in one stack.
 * createArrowList builds the catalogue of every ammo type as one XML list.
 */
using System;
using Jaldalin.XML;

namespace Rogue.Logic.Items
{
	public class Arrow : Item, Stackable
	{
		/// <summary>
		/// Property bits read and written through the base getProperty and setProperty; an item can
		/// carry more than one at once.
		/// </summary>
		public const long ARROW = 1L << 48;
		public const long BOLT = 1L << 49;
		public const long SHOT = 1L << 50;

		public const int STACK_SIZE = 12;

		private int offhandImage;
		private int itemCount;

		/// <summary>
		/// May stay null when neither a setter nor the XML supplies a damage child.
		/// </summary>
		private Damage damage;

		///	
		///	<summary> * Constructors/destructors
		/// </summary>
		public Arrow() : base(ItemType.Arrow)
		{
			setIdentified(true);
		}

		/// <summary>
		/// Copies damage into a new Damage object, so changing the copy's roll leaves the source
		/// untouched.
		/// </summary>
		public Arrow(Arrow arrow) : base(arrow)
		{
			this.offhandImage = arrow.offhandImage;
			this.itemCount = arrow.itemCount;
			if (arrow.damage != null)
			{
				this.damage = new Damage(arrow.damage);
			}
		}

		/// <summary>
		/// setIdentified runs after loading, so ammo always ends up identified whatever the XML
		/// holds.
		/// </summary>
		public Arrow(XMLNode node) : base(ItemType.Arrow)
		{
			fromXMLNode(node);
			setIdentified(true);
		}

		public override Item duplicate()
		{
			return new Arrow(this);
		}

		///	
		///	<summary> * File assignment functions
		/// </summary>
		public override XMLTree toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			tree.getRoot().addAttribute("offhandimage", "" + offhandImage);
			tree.getRoot().addAttribute("itemcount", "" + itemCount);
			if (damage != null)
			{
				XMLNode child = damage.toXMLTree().getRoot();
				tree.getRoot().addChild(new XMLNode(child));
			}
			return tree;
		}

		/// <summary>
		/// Absent attributes keep the field's current value. The loop visits countChildren
		/// siblings, and if several damage nodes exist the last one wins.
		/// </summary>
		public override void fromXMLNode(XMLNode node)
		{
			base.fromXMLNode(node);
			if (node != null)
			{
				if (node.getAttribute("offhandimage") != null)
				{
					offhandImage = node.getIntAttribute("offhandimage");
				}
				if (node.getAttribute("itemcount") != null)
				{
					itemCount = node.getIntAttribute("itemcount");
				}
				if (node.getChild() != null)
				{
					XMLNode child = node.getChild();
					int childCount = node.countChildren();
					for (int i = 0; i < childCount; i++)
					{
						if (child.getName().CompareTo("damage") == 0)
						{
							damage = new Damage(child);
						}
						child = child.getNext();
					}
				}
			}
		}

		///	
		///	<summary> * Getters
		/// </summary>
		public override string getLocalizedName()
		{
			// Only a count of exactly 1 uses the singular name; 0 and 12 both use the stack form,
			// e.g. "12 " plus the stack string.
			if (itemCount == 1)
			{
				return Localization.getString(StrCat.ArrowNames, getName());
			}
			else
			{
				return itemCount + " " + Localization.getString(StrCat.ArrowStacks, getName());
			}
		}

		public override string getDesc()
		{
			return Localization.getString(StrCat.ArrowDescs, getName());
		}

		public int getOffhandImage()
		{
			return offhandImage;
		}

		public bool isArrow()
		{
			return getProperty(ARROW);
		}

		public bool isBolt()
		{
			return getProperty(BOLT);
		}

		public bool isShot()
		{
			return getProperty(SHOT);
		}

		public Damage getDamage()
		{
			return damage;
		}

		/// <summary>
		/// Never takes the count below zero, unlike setItemCount, which never goes below 1.
		/// </summary>
		public void removeArrow()
		{
			if (itemCount > 0)
			{
				itemCount--;
			}
		}

		///	
		///	<summary> * Setters
		/// </summary>
		public void setOffhandImage(int offhandImage)
		{
			this.offhandImage = offhandImage;
		}

		public void setArrow(bool state)
		{
			setProperty(ARROW, state);
		}

		public void setBolt(bool state)
		{
			setProperty(BOLT, state);
		}

		public void setShot(bool state)
		{
			setProperty(SHOT, state);
		}

		public void setDamage(Damage damage)
		{
			this.damage = damage;
		}

		///	
		///	<summary> * Stackable implementation
		/// </summary>
		public bool stacksWith(Stackable stackable)
		{
			// Matches on type and name only, so two stacks with different damage or off-hand
			// images still merge.
			return (stackable is Arrow) && ((Arrow) stackable).getName().CompareTo(getName()) == 0;
		}

		public int getItemCount()
		{
			return itemCount;
		}

		/// <summary>
		/// Checks are ordered: the Knabstick name gives 10 × 12 = 120 before anything else. Next, a
		/// "High Capacity Quiver" anywhere in the player's items gives 24. Failing both, a stack
		/// already above 12 reports its own count (e.g. 30), so oversized loaded stacks are not
		/// reported smaller than they are.
		/// </summary>
		public int getStackSize()
		{
			if (getName().CompareTo("Knabstick") == 0)
			{
				return 10 * STACK_SIZE;
			}
			if (Singletons.player != null && Singletons.player.getItemArray().contains("High Capacity Quiver"))
			{
				return 2 * STACK_SIZE;
			}
			if (itemCount > STACK_SIZE)
			{
				return itemCount;
			}
			return STACK_SIZE;
		}

		public int getImageCount(bool world)
		{
			return 10;
		}

		/// <summary>
		/// Clamps into 1..getStackSize(). Because the cap depends on the current count, a stack now
		/// at 30 caps a request of 40 to 30, while a stack at 5 caps it to 12.
		/// </summary>
		public void setItemCount(int itemCount)
		{
			if (itemCount <= 0)
			{
				this.itemCount = 1;
			}
			else if (itemCount > getStackSize())
			{
				this.itemCount = getStackSize();
			}
			else
			{
				this.itemCount = itemCount;
			}
		}

		///	
		///	<summary> * Loot tips
		/// </summary>
		public override string getLootTipString()
		{
			string tips = Localization.getString(StrCat.LootTips, "Damage: %s", damage.getExpression());
			tips += "\n  - " + Localization.getString(StrCat.LootTips, "Piercing");
			return tips;
		}

		/// <summary>
		/// Every entry combines its ammo bit with the same extra flag value. The Knabstick sets no
		/// probability or base cost, keeping the defaults.
		/// </summary>
		public static XMLTree createArrowList()
		{
			XMLTree tree = new XMLTree("<list name=\"Arrow list\" probability=\"16\"/>");
			Arrow arrow;

			// STICK
			arrow = new Arrow();
			arrow.setName("Stick");
			arrow.setImageIndex(2);
			arrow.setOffhandImage(25);
			arrow.setDamage(new Damage("1"));
			arrow.setProbability(10);
			arrow.setSize(1, 3);
			arrow.setProperties(ARROW + 218103808L);
			arrow.setBaseCost(1);
			tree.getRoot().addChild(arrow.toXMLTree().getRoot());

			// ARROW
			arrow = new Arrow();
			arrow.setName("Arrow");
			arrow.setImageIndex(0);
			arrow.setOffhandImage(27);
			arrow.setDamage(new Damage("D3"));
			arrow.setProbability(10);
			arrow.setSize(1, 3);
			arrow.setProperties(ARROW + 218103808L);
			arrow.setBaseCost(2);
			tree.getRoot().addChild(arrow.toXMLTree().getRoot());

			// FINE_ARROW
			arrow = new Arrow();
			arrow.setName("Fine Arrow");
			arrow.setImageIndex(1);
			arrow.setOffhandImage(29);
			arrow.setDamage(new Damage("D3+1"));
			arrow.setProbability(2);
			arrow.setSize(1, 3);
			arrow.setProperties(ARROW + 218103808L);
			arrow.setBaseCost(4);
			tree.getRoot().addChild(arrow.toXMLTree().getRoot());

			// BOLT
			arrow = new Arrow();
			arrow.setName("Bolt");
			arrow.setImageIndex(0);
			arrow.setOffhandImage(47);
			arrow.setDamage(new Damage("D3"));
			arrow.setProbability(10);
			arrow.setSize(1, 2);
			arrow.setProperties(BOLT + 218103808L);
			arrow.setBaseCost(2);
			tree.getRoot().addChild(arrow.toXMLTree().getRoot());

			// FINE_BOLT
			arrow = new Arrow();
			arrow.setName("Fine Bolt");
			arrow.setImageIndex(1);
			arrow.setOffhandImage(49);
			arrow.setDamage(new Damage("D3+1"));
			arrow.setProbability(2);
			arrow.setSize(1, 2);
			arrow.setProperties(BOLT + 218103808L);
			arrow.setBaseCost(4);
			tree.getRoot().addChild(arrow.toXMLTree().getRoot());

			// KNABSTICK
			arrow = new Arrow();
			arrow.setName("Knabstick");
			arrow.setImageIndex(1);
			arrow.setOffhandImage(29);
			arrow.setDamage(new Damage("D3+1"));
			arrow.setSize(1, 3);
			arrow.setProperties(ARROW + 218103808L);
			tree.getRoot().addChild(arrow.toXMLTree().getRoot());

			return tree;
		}
	}

}
