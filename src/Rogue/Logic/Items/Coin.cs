/*
 * Defines gold coin items as stackable pickups with a count capped at 50 per stack. They load and
 * save through XML, and getDesc reports the player's combined coins plus any stored gold from the
 * statistics. createCoinList builds the one-entry catalogue list.
 */
using System;
using Jaldalin.XML;

namespace Rogue.Logic.Items
{
	public class Coin : Item, Stackable
	{
		/// <summary>
		/// Same bit position as Arrow.ARROW, so the meaning of this property bit depends on the
		/// item's class.
		/// </summary>
		public const long GOLD_COIN = 1L << 48;
		public const int STACK_SIZE = 50;
		private int itemCount;

		///	
		///	<summary> * Constructors/destructors
		/// </summary>
		public Coin() : base(ItemType.Coin)
		{
			setIdentified(true);
		}

		public Coin(Coin coin) : base(coin)
		{
			this.itemCount = coin.itemCount;
		}

		/// <summary>
		/// Identification is forced after loading, overriding any saved state.
		/// </summary>
		public Coin(XMLNode node) : base(ItemType.Coin)
		{
			fromXMLNode(node);
			setIdentified(true);
		}

		public override Item duplicate()
		{
			return new Coin(this);
		}

		///	
		///	<summary> * File assignment functions
		/// </summary>
		public override XMLTree toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			tree.getRoot().addAttribute("itemcount", "" + itemCount);
			return tree;
		}

		public override void fromXMLNode(XMLNode node)
		{
			base.fromXMLNode(node);
			// Without an itemcount attribute, the loaded count stays at its current value.
			if (node != null && node.getAttribute("itemcount") != null)
			{
				itemCount = node.getIntAttribute("itemcount");
			}
		}

		///	
		///	<summary> * Getters
		/// </summary>
		public override string getLocalizedName()
		{
			if (itemCount == 1)
			{
				return Localization.getString(StrCat.CoinNames, getName());
			}
			else
			{
				return itemCount + " " + Localization.getString(StrCat.CoinStacks, getName());
			}
		}

		public override string getDesc()
		{
			// Uses the player's total across all coins rather than this stack's count.
			int coins = Singletons.player.getCombinedGoldCoins();
			int stored = Statistics.get(Statistic.GOLD_STORED);
			// Any positive stored amount switches to the template that shows both numbers.
			if (stored > 0)
			{
				return Localization.getString(StrCat.CoinDescs, "StoredCoins", coins, stored);
			}
			else
			{
				return Localization.getString(StrCat.CoinDescs, getName(), coins);
			}
		}

		public bool isGoldCoin()
		{
			return getProperty(GOLD_COIN);
		}

		///	
		///	<summary> * Stackable implementation
		/// </summary>
		public bool stacksWith(Stackable stackable)
		{
			return (stackable is Coin) && ((Coin) stackable).getName().CompareTo(getName()) == 0;
		}

		public int getItemCount()
		{
			return itemCount;
		}

		public int getStackSize()
		{
			return STACK_SIZE;
		}

		/// <summary>
		/// Inventory images span 50 frames, one per possible count, while world images use 10.
		/// </summary>
		public int getImageCount(bool world)
		{
			if (!world)
			{
				return STACK_SIZE;
			}
			else
			{
				return 10;
			}
		}

		/// <summary>
		/// Clamps into 1..50; for example, 0 becomes 1 and 75 becomes 50.
		/// </summary>
		public void setItemCount(int itemCount)
		{
			if (itemCount <= 0)
			{
				this.itemCount = 1;
			}
			else if (itemCount > STACK_SIZE)
			{
				this.itemCount = STACK_SIZE;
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
			return null;
		}

		public static XMLTree createCoinList()
		{
			XMLTree tree = new XMLTree("<list name=\"Coin list\" probability=\"8\"/>");
			Coin coin;

			// GOLD_COIN
			coin = new Coin();
			coin.setName("Gold Coin");
			coin.setProbability(10);
			coin.setSize(1, 1);
			coin.setProperties(GOLD_COIN + 67108864L);
			coin.setBaseCost(1);
			tree.getRoot().addChild(coin.toXMLTree().getRoot());

			return tree;
		}
	}

}
