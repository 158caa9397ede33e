/*
 * Drives the sliding equipment-and-backpack panel. It draws the player's worn items in fixed slot
 * rectangles and the backpack in a grid, tracks which slot or backpack cell is selected and which
 * action mode is active, and turns keyboard, mouse and drag-and-drop input into game actions.
 * Selection flows through setSlot and the backpack cursor, and getItem resolves it to an item.
 * handleEnterButton then sends that item, by mode, to the equip, drop, throw, use, sell, repair,
 * identify, enchant, store, stash, donate, bind or copy handlers. Most successful actions refresh
 * the slot anims through updateItemAnims, update the shared tooltip and often pass the turn.
 */
using System;
using System.Collections.Generic;
 
namespace Rogue.Gfx.Windows
{
	using AnimObject = Jaldalin.Gfx.AnimObject;
	using Charm = Rogue.Logic.Items.Charm;
	using Rogue.Gfx.Anims;
	using Creatures = Rogue.Logic.Creatures;
	using Rogue.Logic;
	using Dice = Rogue.Logic.Dice;
	using Rogue.Logic.Items;
	using Enchants = Rogue.Logic.Knowledge.Enchants;
	using Scrolls = Rogue.Logic.Knowledge.Scrolls;
	using TargetType = Rogue.Logic.Knowledge.TargetType;
	using Wands = Rogue.Logic.Knowledge.Wands;
	using Ring = Rogue.Logic.Items.Ring;
 
	/// <summary>
	/// Serves as a drag source for items lifted out of equipment slots and as a drop target for
	/// items released over the slots. The constructor registers it as its own input listener.
	/// </summary>
	public class InventoryWindow : Jaldalin.Gfx.Anims.ImageAnim, Jaldalin.Gfx.InputListener, Jaldalin.Gfx.Anims.DnD.DragAndDropSource, Jaldalin.Gfx.Anims.DnD.DragAndDropTarget
	{
		/// <summary>
		/// Horizontal offset of the shown position. show and handleEnterButton both compute
		/// screenWidth / 2 - 960 + SHOW_X, which is 5 on a 1920-wide screen and 325 on a 2560-wide
		/// one, so the two must stay in step.
		/// </summary>
		private const int SHOW_X = 5;
		/// <summary>
		/// Off-screen x used as the starting position in the constructor and as the slide target in
		/// hide. Unlike the shown x, it is not adjusted for screen width.
		/// </summary>
		private const int HIDE_X = -512;
		private Jaldalin.Gfx.Anims.TextAnim titleText;
		private Jaldalin.Gfx.Anims.ImageAnim swapButton;
		private Jaldalin.Gfx.Anims.ImageAnim[] cursorAnims;
		private Rogue.Gfx.Anims.ItemAnim[] itemAnims;
		private Rogue.Gfx.Anims.ItemArrayAnim itemArrayAnim;
		/// <summary>
		/// Current action mode, and Undefined while hidden. It decides the title, the opacity and
		/// what handleEnterButton does with the selected item. Several checks compare it against
		/// InventoryMode.BaseModes by order, so the order of the enum values matters here.
		/// </summary>
		private InventoryMode mode;
		/// <summary>
		/// Selected equipment slot. It is Undefined when the selection is in the backpack grid, and
		/// then getItem reads the backpack cursor instead.
		/// </summary>
		private Rogue.Logic.EquipmentSlot slot;
		/// <summary>
		/// Animates this window's position. show and hide each stop it, clear queued mutations and
		/// add a single 150-unit linear move, so a quick toggle restarts from wherever the window
		/// currently is.
		/// </summary>
		private Jaldalin.Gfx.Mutator mover;
		/// <summary>
		/// Logical visibility, set the moment show or hide is called, before the slide finishes.
		/// handleEnterButton checks the actual x position instead.
		/// </summary>
		private bool shown;
		/// <summary>
		/// Charm that bindRing writes a ring's effect onto. It is set through setThirdLeg, and
		/// bindRing reads its name even on failure, so it must be set before BindRing mode acts.
		/// </summary>
		private Item thirdLeg;
 
		/// <summary>
		/// One row per equipment slot, indexed by the EquipmentSlot value cast to int. Columns 0-3
		/// are the slot rectangle's left, top, width and height, used for hit tests and cursor
		/// placement. Columns 4-5 are its size in tiles, used to pick a cursor image. Columns 6-7
		/// are the centre-aligned offset of the slot's ItemAnim. Example: row {189, 14, 134, 134,
		/// 2, 2, 0, -421} covers x 189..323 and y 14..148 and gets the 2x2 cursor.
		/// </summary>
		private static int[,] SLOT_COORDS = new int[,] {{47, 156, 134, 200, 2, 3, -142, -246}, {331, 156, 134, 200, 2, 3, 142, -246}, {189, 14, 134, 134, 2, 2, 0, -421}, {189, 232, 134, 200, 2, 3, 0, -170}, {331, 80, 68, 68, 1, 1, 109, -388}, {113, 440, 68, 68, 1, 1, -109, -28}, {331, 440, 68, 68, 1, 1, 109, -28}, {189, 156, 134, 68, 2, 1, 0, -312}, {47, 364, 134, 68, 2, 1, -142, -104}, {331, 364, 134, 68, 2, 1, 142, -104}, {189, 440, 134, 68, 2, 1, 0, -28}};
 
		/// <summary>
		/// Starts off-screen at HIDE_X. The vertical offset is 33 when the screen height is at
		/// least 1440, -93 when it is at least 1200, and -33 otherwise, all with right alignment.
		/// </summary>
		public InventoryWindow() : base("Equipment", "rogue/images/interface/inventory", HIDE_X, AnimObject.screenHeight >= 1440 ? 33 : AnimObject.screenHeight >= 1200 ? -93 : -33, AnimObject.Align.Right)
		{
			// Being clickable lets mouse events reach handleInputEvent. Mode and slot start
			// Undefined to match the hidden state.
			setClickable(true);
			setZOffset(1);
			mode = InventoryMode.Undefined;
			slot = Rogue.Logic.EquipmentSlot.Undefined;
			titleText = new Jaldalin.Gfx.Anims.TextAnim("TitleText", 24, 10, null, FontDefines.DEFAULT_FONT, 32, AnimObject.Align.TopLeft);
			titleText.setTintColor(ColorDefines.ORANGE);
			addChild(titleText);
			swapButton = new Jaldalin.Gfx.Anims.ImageAnim("SwapButton", "rogue/images/interface/swapButton", 50, 82, 1, 2, AnimObject.Align.TopLeft);
			addChild(swapButton);
			// One cursor image per slot size. setSlot picks index 0 to 3, so the texture list
			// needs at least four entries. Index 3 passes its grid arguments as 2, 1 instead of 1,
			// 2.
			cursorAnims = new Jaldalin.Gfx.Anims.ImageAnim[ImageDefines.EQUIP_SELECT_TEXTURES.Length];
			for (int i = 0; i < cursorAnims.Length; i++)
			{
				cursorAnims[i] = new Jaldalin.Gfx.Anims.ImageAnim("Cursor" + i, ImageDefines.EQUIP_SELECT_TEXTURES[i], 0, 0, i == 3 ? 2 : 1, i == 3 ? 1 : 2, AnimObject.Align.TopLeft);
				cursorAnims[i].setVisible(false);
				addChild(cursorAnims[i]);
			}
			// One ItemAnim per SLOT_COORDS row, placed by columns 6 and 7 relative to the window
			// centre and hidden at first.
			itemAnims = new Rogue.Gfx.Anims.ItemAnim[SLOT_COORDS.GetLength(0)];
			for (int i = 0; i < itemAnims.Length; i++)
			{
				itemAnims[i] = new Rogue.Gfx.Anims.ItemAnim("ItemAnim" + i, SLOT_COORDS[i, 6], SLOT_COORDS[i, 7], AnimObject.Align.Center);
				itemAnims[i].setVisible(false);
				addChild(itemAnims[i]);
			}
			// Backpack grid at 24, 516 with 7 by 7 arguments. handleInputEvent forwards events in
			// the region x 24..487, y 516..979 to it.
			itemArrayAnim = new Rogue.Gfx.Anims.ItemArrayAnim("Backpack", 24, 516, 7, 7, AnimObject.Align.TopLeft);
			addChild(itemArrayAnim);
			mover = new Jaldalin.Gfx.Mutator(this);
			// Event coordinates are tested against the same constants used to place the children,
			// such as the swap button at 50, 82 and the grid at 24, 516.
			addInputListener(this);
		}
 
		/// <summary>
		/// Copies the player's current equipment into the slot anims and the backpack into the
		/// grid. With onlyWeapons, only the two hand slots are refreshed, which is all
		/// toggleWeaponSet needs. Nothing happens without a player. Unlike getItem, the helmet and
		/// armour anims show only what is equipped there, not the hood or shirt fallback.
		/// </summary>
		public void updateItemAnims(bool onlyWeapons = false)
		{
			if (Singletons.player != null)
			{
				itemAnims[(int) Rogue.Logic.EquipmentSlot.MainHand].setItem(Singletons.player.getMainHandItem());
				itemAnims[(int) Rogue.Logic.EquipmentSlot.Offhand].setItem(Singletons.player.getOffhandItem());
				if (!onlyWeapons)
				{
					itemAnims[(int) Rogue.Logic.EquipmentSlot.Helmet].setItem(Singletons.player.getEquippedItem(Creatures.Equipment.HELMET));
					itemAnims[(int) Rogue.Logic.EquipmentSlot.Armour].setItem(Singletons.player.getEquippedItem(Creatures.Equipment.ARMOUR));
					itemAnims[(int) Rogue.Logic.EquipmentSlot.Amulet].setItem(Singletons.player.getEquippedItem(Creatures.Equipment.AMULET));
					itemAnims[(int) Rogue.Logic.EquipmentSlot.Ring_1].setItem(Singletons.player.getEquippedItem(Creatures.Equipment.RING_1));
					itemAnims[(int) Rogue.Logic.EquipmentSlot.Ring_2].setItem(Singletons.player.getEquippedItem(Creatures.Equipment.RING_2));
					itemAnims[(int) Rogue.Logic.EquipmentSlot.Spaulders].setItem(Singletons.player.getEquippedItem(Creatures.Equipment.SPAULDERS));
					itemAnims[(int) Rogue.Logic.EquipmentSlot.Vambraces].setItem(Singletons.player.getEquippedItem(Creatures.Equipment.VAMBRACES));
					itemAnims[(int) Rogue.Logic.EquipmentSlot.Gloves].setItem(Singletons.player.getEquippedItem(Creatures.Equipment.GLOVES));
					itemAnims[(int) Rogue.Logic.EquipmentSlot.Boots].setItem(Singletons.player.getEquippedItem(Creatures.Equipment.BOOTS));
					itemArrayAnim.setItemArray(Singletons.player.getItemArray());
				}
			}
		}
 
		public bool isShown()
		{
			return shown;
		}
 
		public InventoryMode getMode()
		{
			return mode;
		}
 
		public Rogue.Logic.EquipmentSlot getSlot()
		{
			return slot;
		}
 
		/// <summary>
		/// Returns the item under the current selection: the selected slot's item or, when slot is
		/// Undefined, the backpack cursor's item.
		/// </summary>
		public Item getItem()
		{
			return getItem(slot);
		}
 
		/// <summary>
		/// Empty helmet and armour slots fall back to the player's hood and shirt, so those slots
		/// can still yield an item to act on. Any unlisted value, including Undefined, reads the
		/// backpack cursor.
		/// </summary>
		private Item getItem(Rogue.Logic.EquipmentSlot slot)
		{
			switch (slot)
			{
			case Rogue.Logic.EquipmentSlot.MainHand:
				return Singletons.player.getMainHandItem();
			case Rogue.Logic.EquipmentSlot.Offhand:
				return Singletons.player.getOffhandItem();
			case Rogue.Logic.EquipmentSlot.Helmet:
				return Singletons.player.getEquippedItem(Creatures.Equipment.HELMET) == null ? Singletons.player.getHood() : Singletons.player.getEquippedItem(Creatures.Equipment.HELMET);
			case Rogue.Logic.EquipmentSlot.Armour:
				return Singletons.player.getEquippedItem(Creatures.Equipment.ARMOUR) == null ? Singletons.player.getShirt() : Singletons.player.getEquippedItem(Creatures.Equipment.ARMOUR);
			case Rogue.Logic.EquipmentSlot.Amulet:
				return Singletons.player.getEquippedItem(Creatures.Equipment.AMULET);
			case Rogue.Logic.EquipmentSlot.Ring_1:
				return Singletons.player.getEquippedItem(Creatures.Equipment.RING_1);
			case Rogue.Logic.EquipmentSlot.Ring_2:
				return Singletons.player.getEquippedItem(Creatures.Equipment.RING_2);
			case Rogue.Logic.EquipmentSlot.Spaulders:
				return Singletons.player.getEquippedItem(Creatures.Equipment.SPAULDERS);
			case Rogue.Logic.EquipmentSlot.Vambraces:
				return Singletons.player.getEquippedItem(Creatures.Equipment.VAMBRACES);
			case Rogue.Logic.EquipmentSlot.Gloves:
				return Singletons.player.getEquippedItem(Creatures.Equipment.GLOVES);
			case Rogue.Logic.EquipmentSlot.Boots:
				return Singletons.player.getEquippedItem(Creatures.Equipment.BOOTS);
			default:
				return itemArrayAnim.getItem();
			}
		}
 
		/// <summary>
		/// True when the item is either worn or in the backpack.
		/// </summary>
		public bool contains(Item item)
		{
			return Singletons.player.getEquipment().contains(item) || Singletons.player.getItemArray().contains(item);
		}
 
		public bool isEquippableMode()
		{
			return isEquippableMode(mode);
		}
 
		/// <summary>
		/// Besides answering, this moves the selection onto the first thrown weapon found, so a
		/// later Enter in DeadlyThrow mode acts on it. It checks the backpack first, then the main
		/// hand, then the offhand. A backpack hit puts the grid cursor on the item's stored grid
		/// location, and a hand hit hides the grid cursor. With no match, it returns false and
		/// leaves the selection unchanged.
		/// </summary>
		public bool isDeadlyThrowPossible()
		{
			Item item = Singletons.player.getItemArray().getFirstThrownWeapon();
			if (item != null && item is Weapon && ((Weapon) item).isThrown())
			{
				// Clearing the slot first makes getItem read the backpack cursor, which the next
				// line places on the weapon.
				setSlot(Rogue.Logic.EquipmentSlot.Undefined);
				itemArrayAnim.setCursorLocation(item.getTempX(), item.getTempY());
				return true;
			}
			item = Singletons.player.getMainHandItem();
			if (item != null && item is Weapon && ((Weapon) item).isThrown())
			{
				setSlot(Rogue.Logic.EquipmentSlot.MainHand);
				itemArrayAnim.hideCursor();
				return true;
			}
			item = Singletons.player.getOffhandItem();
			if (item != null && item is Weapon && ((Weapon) item).isThrown())
			{
				setSlot(Rogue.Logic.EquipmentSlot.Offhand);
				itemArrayAnim.hideCursor();
				return true;
			}
			return false;
		}
 
		public Item getThirdLeg()
		{
			return thirdLeg;
		}
 
		/// <summary>
		/// Passes the opacity to every descendant (listChildren(true)), so the dimming in
		/// updateTitle fades the slots, cursors, title and backpack together.
		/// </summary>
		public override void setOpacity(float opacity)
		{
			base.setOpacity(opacity);
			List<AnimObject> children = listChildren(true);
			for (int i = 0; i < children.Count; i++)
			{
				children[i].setOpacity(opacity);
			}
		}
 
		/// <summary>
		/// Always refreshes the title, the opacity and the loot window's title, even when the mode
		/// is unchanged.
		/// </summary>
		public void setMode(InventoryMode mode)
		{
			this.mode = mode;
			updateTitle();
		}
 
		/// <summary>
		/// Moving between a slot and the backpack also flips Equip and Unequip, so the title
		/// reflects whether the selection is a worn item. The cursor image is chosen by size:
		/// tilesHigh 3 gives index 3, tilesHigh 2 gives 2, a 2x1 slot gives 1 and a 1x1 slot gives
		/// 0. For example, row {331, 80, 68, 68, 1, 1, ...} shows cursor 0 at 331, 80.
		/// </summary>
		public void setSlot(Rogue.Logic.EquipmentSlot slot)
		{
			if (this.slot != slot)
			{
				this.slot = slot;
				// Every cursor is hidden first, so only the new slot's cursor is visible
				// afterwards. With Undefined, none stay visible.
				for (int i = 0; i < cursorAnims.Length; i++)
				{
					cursorAnims[i].setVisible(false);
				}
				if (slot != Rogue.Logic.EquipmentSlot.Undefined)
				{
					if (mode == InventoryMode.Equip)
					{
						setMode(InventoryMode.Unequip);
					}
					int x = SLOT_COORDS[(int) slot, 0];
					int y = SLOT_COORDS[(int) slot, 1];
					int tilesWide = SLOT_COORDS[(int) slot, 4];
					int tilesHigh = SLOT_COORDS[(int) slot, 5];
					int cursorIndex = tilesHigh == 3 ? 3 : tilesHigh == 2 ? 2 : tilesWide == 2 ? 1 : 0;
					cursorAnims[cursorIndex].setPosition(x, y);
					cursorAnims[cursorIndex].setVisible(true);
				}
				else if (mode == InventoryMode.Unequip)
				{
					setMode(InventoryMode.Equip);
				}
			}
			// This runs even when the slot did not change, so setSlot(Undefined) after moving the
			// backpack cursor also refreshes the tooltip.
			Singletons.lootTipWindow.setItem(getItem());
		}
 
		public void setCursorLocation(int x, int y)
		{
			itemArrayAnim.setCursorLocation(x, y);
		}
 
		public void setThirdLeg(Item thirdLeg)
		{
			this.thirdLeg = thirdLeg;
		}
 
		/// <summary>
		/// Buy shows the Sell title, Craft, Fetch and Stash share Store, SelectEnch shares Enchant,
		/// and DeadlyThrow and the copy modes share Select. Undefined matches no case and leaves
		/// the old text in place.
		/// </summary>
		public void updateTitle()
		{
			switch (mode)
			{
			case Rogue.Gfx.Windows.InventoryMode.Equip:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Equip:"));
				break;
			case Rogue.Gfx.Windows.InventoryMode.Unequip:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Unequip:"));
				break;
			case Rogue.Gfx.Windows.InventoryMode.Drop:
				if (Singletons.player.isCompleted(Creatures.Player.GameEvent.IS_IN_TOWN))
				{
					titleText.setText(Localization.getString(StrCat.InventoryWindow, "Discard:"));
				}
				else
				{
					titleText.setText(Localization.getString(StrCat.InventoryWindow, "Drop:"));
				}
				break;
			case Rogue.Gfx.Windows.InventoryMode.Throw:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Throw:"));
				break;
			case Rogue.Gfx.Windows.InventoryMode.Buy:
			case Rogue.Gfx.Windows.InventoryMode.Sell:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Sell:"));
				break;
			case Rogue.Gfx.Windows.InventoryMode.Repair:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Repair:"));
				break;
			case Rogue.Gfx.Windows.InventoryMode.Identify:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Identify:"));
				break;
			case Rogue.Gfx.Windows.InventoryMode.Enchant:
			case Rogue.Gfx.Windows.InventoryMode.SelectEnch:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Enchant:"));
				break;
			case Rogue.Gfx.Windows.InventoryMode.Craft:
			case Rogue.Gfx.Windows.InventoryMode.Store:
			case Rogue.Gfx.Windows.InventoryMode.Fetch:
			case Rogue.Gfx.Windows.InventoryMode.Stash:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Store:"));
				break;
			case Rogue.Gfx.Windows.InventoryMode.Select:
			case Rogue.Gfx.Windows.InventoryMode.DeadlyThrow:
			case Rogue.Gfx.Windows.InventoryMode.CopyPotion:
			case Rogue.Gfx.Windows.InventoryMode.CopyScroll:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Select:"));
				break;
			case Rogue.Gfx.Windows.InventoryMode.BindRing:
				titleText.setText(Localization.getString(StrCat.InventoryWindow, "Bind ring:"));
				break;
			}
			// These four waiting modes dim the window to 0.4. handleInputEvent ignores slot and
			// grid clicks unless opacity is exactly 1. MOUSE_ENTERED switches Buy, Craft and Fetch
			// to Sell, Store and Stash, and setMode then restores full opacity.
			if (mode == InventoryMode.Buy || mode == InventoryMode.Craft || mode == InventoryMode.SelectEnch || mode == InventoryMode.Fetch)
			{
                setOpacity(0.4f);
			}
			else
			{
                setOpacity(1f);
			}
			// The loot window's title depends on this window's mode, so it is refreshed on every
			// mode change.
			Singletons.lootWindow.updateTitle();
		}
 
		/// <summary>
		/// Slides to screenWidth / 2 - 960 + SHOW_X over 150 units, plays the show sound, refreshes
		/// every anim, sets the mode and opens the tooltip. The offhand tutorial takes priority
		/// over the mouse tutorial, and either appears only when opening in Equip mode.
		/// </summary>
		public void show(InventoryMode mode)
		{
			shown = true;
			mover.stop();
			mover.clearMutations();
			mover.addMutation(new Jaldalin.Gfx.Mutation(150, getPosition(), new Jaldalin.Gfx.Position(AnimObject.screenWidth / 2 - 960 + SHOW_X, getY()), Jaldalin.Gfx.Mutation.Movement.Linear));
			mover.start();
			SoundDefines.playSound(Sound.ShowWindow);
			updateItemAnims();
			setMode(mode);
			// Only a selected slot pushes its item to the tooltip here. With the backpack
			// selected, the tooltip keeps its previous item.
			if (slot != Rogue.Logic.EquipmentSlot.Undefined)
			{
				Singletons.lootTipWindow.setItem(getItem());
			}
			if (!Singletons.lootTipWindow.isShown())
			{
				Singletons.lootTipWindow.show();
			}
			// The function bar is hidden and the status texts are shifted while the panel is out;
			// hide reverses both.
			if (Singletons.functionBarAnim.isShown())
			{
				Singletons.functionBarAnim.hide();
			}
			Singletons.statusBarAnim.moveStatusTexts(true);
			if (!Achievements.isCompleted(Tutorial.OFFHAND_EQUIP) && mode == InventoryMode.Equip)
			{
				Singletons.dialogueWindow.showTutorial(Tutorial.OFFHAND_EQUIP);
			}
			else if (!Achievements.isCompleted(Tutorial.MOUSE_EQUIP) && mode == InventoryMode.Equip)
			{
				Singletons.dialogueWindow.showTutorial(Tutorial.MOUSE_EQUIP);
			}
		}
 
		/// <summary>
		/// Does nothing when already hidden, so repeated calls don't replay the sound or touch the
		/// other windows again. Setting the mode to Undefined also restores full opacity.
		/// </summary>
		public void hide()
		{
			if (shown)
			{
				shown = false;
				mover.stop();
				mover.clearMutations();
				mover.addMutation(new Jaldalin.Gfx.Mutation(150, getPosition(), new Jaldalin.Gfx.Position(HIDE_X, getY()), Jaldalin.Gfx.Mutation.Movement.Linear));
				mover.start();
				SoundDefines.playSound(Sound.HideWindow);
				setMode(InventoryMode.Undefined);
				// An open loot window is hidden instead of the tooltip; otherwise the tooltip
				// itself is hidden.
				if (Singletons.lootWindow.isShown())
				{
					Singletons.lootWindow.hide();
				}
				else
				{
					Singletons.lootTipWindow.hide();
				}
				// The function bar returns only when the town window is not shown.
				if (!Singletons.townWindow.isShown() && !Singletons.functionBarAnim.isShown())
				{
					Singletons.functionBarAnim.show();
				}
				Singletons.statusBarAnim.moveStatusTexts(false);
			}
		}
 
		/// <summary>
		/// Decides from both the requested mode and the current one. Worked case: shown in Drop
		/// with a slot selected, a request for Equip passes the first two tests and matches the
		/// third, plays a click and switches to Unequip. Requesting the mode already active, or
		/// Undefined, while shown falls through to hide.
		/// </summary>
		public void toggleShown(InventoryMode mode)
		{
			// With the game screen visible, requesting a base mode (ordered before BaseModes)
			// while a special mode (ordered after it) is active just closes the window.
			if (Singletons.gameScreen.isVisible() && this.mode > InventoryMode.BaseModes && mode < InventoryMode.BaseModes)
			{
				hide();
			}
			else if (shown && mode == InventoryMode.Equip && (this.mode == InventoryMode.Equip || this.mode == InventoryMode.Unequip))
			{
				// The Equip request closes the window when it is already in Equip or Unequip.
				hide();
			}
			else if (mode == InventoryMode.Equip && slot != Rogue.Logic.EquipmentSlot.Undefined)
			{
				// Equip with a slot selected opens in, or switches to, Unequip, because the
				// selection is a worn item.
				if (shown)
				{
					if (this.mode == InventoryMode.Drop || this.mode == InventoryMode.Throw)
					{
						AnimObject.gfx.playSound(AnimObject.CLICK_SOUND);
					}
					setMode(InventoryMode.Unequip);
				}
				else
				{
					show(InventoryMode.Unequip);
				}
			}
			else if (shown && mode != this.mode && mode != InventoryMode.Undefined)
			{
				// Switching to a different mode while shown keeps the window open. Only Equip,
				// Drop and Throw give a click sound.
				if (mode == InventoryMode.Equip || mode == InventoryMode.Drop || mode == InventoryMode.Throw)
				{
					AnimObject.gfx.playSound(AnimObject.CLICK_SOUND);
				}
				setMode(mode);
			}
			else if (shown)
			{
				hide();
			}
			else
			{
				show(mode);
			}
		}
 
		public bool sortItems(List<Item> lostItems = null)
		{
			return itemArrayAnim.sortItems(lostItems);
		}
 
		/// <summary>
		/// With the backpack selected, the arrows move the grid cursor; with Ctrl held, they nudge
		/// the selected item by dx, dy instead. With a slot selected, only the signs of dx and dy
		/// matter, and a hand-written neighbour map that follows the SLOT_COORDS layout picks the
		/// next slot. Directions with no entry leave the selection unchanged.
		/// </summary>
		public void moveCursor(int dx, int dy)
		{
			if (slot == Rogue.Logic.EquipmentSlot.Undefined)
			{
				if (AnimObject.gfx.ctrlPressed())
				{
					itemArrayAnim.nudgeItem(itemArrayAnim.getItem(), dx, dy);
				}
				else
				{
					itemArrayAnim.moveCursor(dx, dy);
				}
			}
			else
			{
				switch (slot)
				{
				// From MainHand: dx 1, dy -1 goes up-right to Helmet; dx 1, dy 0 goes to
				// Spaulders; dx 1, dy 1 goes to Armour; dx 0, dy 1 goes down to Vambraces. Any
				// move with negative dx does nothing.
				case Rogue.Logic.EquipmentSlot.MainHand:
					if (dx > 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Helmet);
					}
					else if (dx > 0 && dy == 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Spaulders);
					}
					else if (dx > 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Armour);
					}
					else if (dx == 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Vambraces);
					}
					break;
				case Rogue.Logic.EquipmentSlot.Offhand:
					if (dx < 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Helmet);
					}
					else if (dx < 0 && dy == 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Spaulders);
					}
					else if (dx < 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Armour);
					}
					else if (dx == 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Amulet);
					}
					else if (dx == 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Gloves);
					}
					break;
				case Rogue.Logic.EquipmentSlot.Helmet:
					if (dx < 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.MainHand);
					}
					else if (dx == 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Spaulders);
					}
					else if (dx > 0 && dy == 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Amulet);
					}
					else if (dx > 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Offhand);
					}
					break;
				case Rogue.Logic.EquipmentSlot.Armour:
					if (dx < 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.MainHand);
					}
					else if (dx > 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Offhand);
					}
					else if (dx == 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Spaulders);
					}
					else if (dx < 0 && dy == 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Vambraces);
					}
					else if (dx > 0 && dy == 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Gloves);
					}
					else if (dx < 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Ring_1);
					}
					else if (dx == 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Boots);
					}
					else if (dx > 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Ring_2);
					}
					break;
				case Rogue.Logic.EquipmentSlot.Amulet:
					if (dx < 0 && dy <= 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Helmet);
					}
					else if (dx < 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Spaulders);
					}
					else if (dx >= 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Offhand);
					}
					break;
				// Moving down from Ring_1 leaves the slots. setSlot(Undefined) hands the selection
				// to the backpack, and the grid cursor lands on row 0, column 1 or column 2
				// depending on dx.
				case Rogue.Logic.EquipmentSlot.Ring_1:
					if (dx <= 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Vambraces);
					}
					else if (dx > 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Armour);
					}
					else if (dx > 0 && dy == 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Boots);
					}
					else if (dx <= 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Undefined);
						itemArrayAnim.setCursorLocation(1, 0);
					}
					else if (dx > 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Undefined);
						itemArrayAnim.setCursorLocation(2, 0);
					}
					break;
				// Down-left and down-right from Ring_2 enter the backpack at row 0, columns 4 and
				// 5.
				case Rogue.Logic.EquipmentSlot.Ring_2:
					if (dx >= 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Gloves);
					}
					else if (dx < 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Armour);
					}
					else if (dx < 0 && dy == 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Boots);
					}
					else if (dx < 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Undefined);
						itemArrayAnim.setCursorLocation(4, 0);
					}
					else if (dx >= 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Undefined);
						itemArrayAnim.setCursorLocation(5, 0);
					}
					break;
				case Rogue.Logic.EquipmentSlot.Spaulders:
					if (dx == 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Helmet);
					}
					else if (dx > 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Amulet);
					}
					else if (dx < 0 && dy >= 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.MainHand);
					}
					else if (dx > 0 && dy >= 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Offhand);
					}
					else if (dx == 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Armour);
					}
					break;
				case Rogue.Logic.EquipmentSlot.Vambraces:
					if (dx == 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.MainHand);
					}
					else if (dx > 0 && dy <= 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Armour);
					}
					else if (dx > 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Boots);
					}
					else if (dx == 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Ring_1);
					}
					break;
				case Rogue.Logic.EquipmentSlot.Gloves:
					if (dx == 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Offhand);
					}
					else if (dx < 0 && dy <= 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Armour);
					}
					else if (dx < 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Boots);
					}
					else if (dx == 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Ring_2);
					}
					break;
				// The first test stands alone. For dx < 0 and dy < 0, none of the later branches
				// match, so the result is Vambraces. Moving down enters the backpack at row 0,
				// column 2, 3 or 4 for negative, zero or positive dx.
				case Rogue.Logic.EquipmentSlot.Boots:
					if (dx < 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Vambraces);
					}
					if (dx == 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Armour);
					}
					else if (dx > 0 && dy < 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Gloves);
					}
					else if (dx < 0 && dy == 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Ring_1);
					}
					else if (dx > 0 && dy == 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Ring_2);
					}
					else if (dx < 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Undefined);
						itemArrayAnim.setCursorLocation(2, 0);
					}
					else if (dx == 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Undefined);
						itemArrayAnim.setCursorLocation(3, 0);
					}
					else if (dx > 0 && dy > 0)
					{
						setSlot(Rogue.Logic.EquipmentSlot.Undefined);
						itemArrayAnim.setCursorLocation(4, 0);
					}
					break;
				}
			}
		}
 
		/// <summary>
		/// Lists the 13 modes in which slot items can be dragged and drops onto slots are accepted.
		/// Select, DeadlyThrow, BindRing, CopyPotion, CopyScroll, SelectEnch and Undefined are left
		/// out, so in those modes only clicks act.
		/// </summary>
		private bool isEquippableMode(InventoryMode mode)
		{
			return	mode == InventoryMode.Equip || mode == InventoryMode.Unequip || mode == InventoryMode.Drop || mode == InventoryMode.Throw || mode == InventoryMode.Buy || mode == InventoryMode.Sell || mode == InventoryMode.Repair || mode == InventoryMode.Identify || mode == InventoryMode.Enchant || mode == InventoryMode.Craft || mode == InventoryMode.Store || mode == InventoryMode.Fetch || mode == InventoryMode.Stash;
		}
 
		/// <summary>
		/// Hit-tests a window-relative point against each SLOT_COORDS rectangle, with inclusive
		/// edges, and returns the first match as an EquipmentSlot. For example, (200, 20) lies in x
		/// 189..323, y 14..148 of row 2. A point in no rectangle gives Undefined.
		/// </summary>
		private Rogue.Logic.EquipmentSlot getSlot(int x, int y)
		{
			for (int i = 0; i < SLOT_COORDS.GetLength(0); i++)
			{
				if (x >= SLOT_COORDS[i, 0] && x <= SLOT_COORDS[i, 0] + SLOT_COORDS[i, 2] && y >= SLOT_COORDS[i, 1] && y <= SLOT_COORDS[i, 1] + SLOT_COORDS[i, 3])
				{
					return (Rogue.Logic.EquipmentSlot) i;
				}
			}
			return Rogue.Logic.EquipmentSlot.Undefined;
		}
 
		/// <summary>
		/// Matches by reference among the slot anims only. Returns null for a null item or for one
		/// not shown in any slot, such as a backpack item.
		/// </summary>
		private ItemAnim findItemAnim(Item item)
		{
			if (item != null)
			{
				for (int i = 0; i < itemAnims.Length; i++)
				{
					if (itemAnims[i].getItem() == item)
					{
						return itemAnims[i];
					}
				}
			}
			return null;
		}
 
		/// <summary>
		/// Uses the centre of the dragged anim, converted from screen to window coordinates, so a
		/// drop counts for the slot under the item's middle rather than under its corner.
		/// </summary>
		private Rogue.Logic.EquipmentSlot getDragAndDropSlot(Jaldalin.Gfx.Anims.DnD.DragAndDropData data)
		{
			int x = data.anim.getScreenX() - getScreenX() + data.anim.getWidth() / 2;
			int y = data.anim.getScreenY() - getScreenY() + data.anim.getHeight() / 2;
			return getSlot(x, y);
		}
 
		/// <summary>
		/// Called when a drag ends without an accepted drop. A drag that started here and ended
		/// over nothing, or over the loot window's grid, becomes the mode's action: drop in Unequip
		/// or Drop, sell, store, or donate in Repair. If that action fails, or the mode has none,
		/// the hidden slot anim is shown again. Any other cancelled drag just restores the source
		/// anim.
		/// </summary>
		public void cancelDrag(Jaldalin.Gfx.Anims.DnD.DragAndDropData data)
		{
			Jaldalin.Utils.Debugger.debug("InventoryWindow.cancelDrag (src=" + data.source + ", trg=" + data.target + ")");
			if (data.anim is ItemAnim)
			{
				// Hands keyboard focus back to the game screen instead of leaving it on this
				// window after the drag.
				if (Singletons.gameScreen.isVisible())
				{
					AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
				}
				ItemAnim source = findItemAnim(((ItemAnim) data.anim).getItem());
				// The loot window's grid is recognised by its name, LootWindow.
				bool lootTarget = data.target is ItemArrayAnim && ((ItemArrayAnim) data.target).getName().CompareTo("LootWindow") == 0;
				if (data.source == this && (data.target == null || lootTarget))
				{
					if (mode == InventoryMode.Unequip || mode == InventoryMode.Drop)
					{
						if (!dropItem(source.getItem()))
						{
							source.setVisible(true);
						}
					}
					else if (mode == InventoryMode.Sell)
					{
						if (!sellItem(source.getItem()))
						{
							source.setVisible(true);
						}
					}
					else if (mode == InventoryMode.Store)
					{
						if (!storeItem(source.getItem()))
						{
							source.setVisible(true);
						}
					}
					else if (mode == InventoryMode.Repair)
					{
						if (!donateItem(source.getItem()))
						{
							source.setVisible(true);
						}
					}
					else if (mode == InventoryMode.Stash)
					{
						// Stashing takes only backpack items, so an equipped item dragged out in
						// Stash mode is refused and put back.
						Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You have to unequip the item before stashing it."));
						SoundDefines.playSound(Sound.CantUse);
						source.setVisible(true);
					}
					else
					{
						source.setVisible(true);
					}
				}
				else if (source != null)
				{
					source.setVisible(true);
				}
			}
		}
 
		public void finishDrag(Jaldalin.Gfx.Anims.DnD.DragAndDropData data)
		{
			Jaldalin.Utils.Debugger.debug("InventoryWindow.finishDrag (src=" + data.source + ", trg=" + data.target + ")");
		}
 
		/// <summary>
		/// Accepts items dropped on this window. A drop exactly where the slot anim sits counts as
		/// a click on that slot. Within the equipment, only weapon moves between the hands and ring
		/// moves between the ring slots are handled, through swapWeapons and swapRings; other
		/// slot-to-slot drops return false. An item from the backpack grid is equipped into the
		/// slot under it, and the result says whether that slot now holds it.
		/// </summary>
		public bool drop(Jaldalin.Gfx.Anims.DnD.DragAndDropData data)
		{
			Jaldalin.Utils.Debugger.debug("InventoryWindow.drop (src=" + data.source + ", trg=" + data.target + ")");
			if (data.anim is ItemAnim)
			{
				if (Singletons.gameScreen.isVisible())
				{
					AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
				}
				if (data.source == this)
				{
					ItemAnim source = findItemAnim(((ItemAnim) data.anim).getItem());
					if (source != null)
					{
						// The same screen position means the item was released without moving, so
						// it is treated like Enter on the selected slot.
						if (source.getScreenX() == data.anim.getScreenX() && source.getScreenY() == data.anim.getScreenY())
						{
							handleEnterButton();
						}
						else if (isEquippableMode(mode))
						{
							Rogue.Logic.EquipmentSlot slot = getDragAndDropSlot(data);
							Item item = ((ItemAnim) data.anim).getItem();
							if (item is Weapon)
							{
								if (slot == Rogue.Logic.EquipmentSlot.MainHand)
								{
									// Dropping the offhand weapon on the main hand swaps the two
									// hands. Dropping a main-hand weapon back on the main hand
									// falls through to false.
									if (Singletons.player.getOffhandItem() == item)
									{
										if (Singletons.player.getEquipment().swapWeapons())
										{
											SoundDefines.playSound(Sound.EquipItem, Singletons.player);
											updateItemAnims();
											return true;
										}
										return false;
									}
								}
								else if (slot == Rogue.Logic.EquipmentSlot.Offhand && Singletons.player.getMainHandItem() == item)
								{
									// A two-handed weapon in the main hand cannot move to the
									// offhand, so the swap is refused before it is attempted.
									if (((Weapon) item).isTwoHanded())
									{
										Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't wield that in the offhand."));
										SoundDefines.playSound(Sound.CantUse);
										return false;
									}
									else if (Singletons.player.getEquipment().swapWeapons())
									{
										SoundDefines.playSound(Sound.EquipItem, Singletons.player);
										updateItemAnims();
										return true;
									}
									return false;
								}
							}
							else if (item is Ring)
							{
								if (slot == Rogue.Logic.EquipmentSlot.Ring_1)
								{
									if (Singletons.player.getEquippedItem(Creatures.Equipment.RING_2) == item)
									{
										if (Singletons.player.getEquipment().swapRings())
										{
											SoundDefines.playSound(Sound.EquipItem, Singletons.player);
											updateItemAnims();
											return true;
										}
										// A failed ring swap is reported to the player as the ring
										// being magically bound.
										Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't swap that, it's magically bound to you!"));
										SoundDefines.playSound(Sound.CantUse);
										return false;
									}
								}
								else if (slot == Rogue.Logic.EquipmentSlot.Ring_2 && Singletons.player.getEquippedItem(Creatures.Equipment.RING_1) == item)
								{
									if (Singletons.player.getEquipment().swapRings())
									{
										SoundDefines.playSound(Sound.EquipItem, Singletons.player);
										updateItemAnims();
										return true;
									}
									Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't swap that, it's magically bound to you!"));
									SoundDefines.playSound(Sound.CantUse);
									return false;
								}
							}
						}
					}
				}
				else if (data.source == itemArrayAnim)
				{
					Item item = ((ItemAnim) data.anim).getItem();
					Rogue.Logic.EquipmentSlot slot = getDragAndDropSlot(data);
					if (slot != Rogue.Logic.EquipmentSlot.Undefined && isEquippableMode(mode) && canBeEquippedInTown(item))
					{
						// The Offhand and Ring_2 slots request the offhand variant of equipItem,
						// and every other slot requests the main one. The result is then checked
						// against the slot that was targeted.
						equipItem(item, slot == Rogue.Logic.EquipmentSlot.Offhand || slot == Rogue.Logic.EquipmentSlot.Ring_2);
						return getItem(slot) == item;
					}
				}
			}
			return false;
		}
 
		/// <summary>
		/// Applies the current mode's action to getItem(). It acts only once the window sits
		/// exactly at its shown x, so input during the slide-in, or after hide starts, is ignored.
		/// Ctrl switches several modes to their second action (drop, sell, donate, store, stash),
		/// and Shift sends an equip to the offhand. Buy, Craft, Fetch, SelectEnch and Undefined
		/// have no case and do nothing.
		/// </summary>
		public void handleEnterButton()
		{
			if (getX() != AnimObject.screenWidth / 2 - 960 + SHOW_X)
			{
				return;
			}
			Item item = getItem();
			if (item != null)
			{
				switch (mode)
				{
				case Rogue.Gfx.Windows.InventoryMode.Equip:
					// In Equip, an item that is neither wieldable nor wearable is thrown or used,
					// but only away from town. Consumables are always used rather than thrown.
					if (AnimObject.gfx.ctrlPressed())
					{
						dropItem(item);
					}
					else if (item.isWieldable() || item.isWearable())
					{
						equipItem(item, AnimObject.gfx.shiftPressed());
					}
					else if (!Singletons.townWindow.isShown())
					{
						if (!(item is Consumable) && item.isThrowable())
						{
							throwItem(item);
						}
						else
						{
							useItem(item);
						}
					}
					break;
				case Rogue.Gfx.Windows.InventoryMode.Unequip:
					if (AnimObject.gfx.ctrlPressed())
					{
						dropItem(item);
					}
					else
					{
						unequipItem(item);
					}
					break;
				case Rogue.Gfx.Windows.InventoryMode.Drop:
					dropItem(item);
					break;
				case Rogue.Gfx.Windows.InventoryMode.Throw:
					throwItem(item);
					break;
				case Rogue.Gfx.Windows.InventoryMode.Sell:
					if (AnimObject.gfx.ctrlPressed())
					{
						sellItem(item);
					}
					else
					{
						equipOrUnequipItem();
					}
					break;
				case Rogue.Gfx.Windows.InventoryMode.Repair:
					if (AnimObject.gfx.ctrlPressed())
					{
						donateItem(item);
					}
					else
					{
						repairItem(item);
					}
					break;
				case Rogue.Gfx.Windows.InventoryMode.Identify:
					identifyItem(item);
					break;
				case Rogue.Gfx.Windows.InventoryMode.Enchant:
					enchantItem(item);
					break;
				case Rogue.Gfx.Windows.InventoryMode.Store:
					if (AnimObject.gfx.ctrlPressed())
					{
						storeItem(item);
					}
					else
					{
						equipOrUnequipItem();
					}
					break;
				case Rogue.Gfx.Windows.InventoryMode.Stash:
					if (AnimObject.gfx.ctrlPressed())
					{
						stashItem(item);
					}
					else
					{
						equipOrUnequipItem();
					}
					break;
				// useItem enters Select for item-targeted scrolls, wands and runes. The chosen
				// item goes to the spellbook window and the panel closes.
				case Rogue.Gfx.Windows.InventoryMode.Select:
					Singletons.spellbookWindow.castSpellOrItemAtItem(item);
					hide();
					break;
				case Rogue.Gfx.Windows.InventoryMode.DeadlyThrow:
					deadlyThrow(item);
					break;
				// BindRing, CopyPotion and CopyScroll close the window whether or not their action
				// succeeded.
				case Rogue.Gfx.Windows.InventoryMode.BindRing:
					bindRing(item);
					hide();
					break;
				case Rogue.Gfx.Windows.InventoryMode.CopyPotion:
					copyPotion(item);
					hide();
					break;
				case Rogue.Gfx.Windows.InventoryMode.CopyScroll:
					copyScroll(item);
					hide();
					break;
				}
			}
		}
 
		/// <summary>
		/// Plain Enter in Sell, Store and Stash. A backpack item is equipped (to the offhand with
		/// Shift), or thrown or used outside town, and a slot item is unequipped. It mirrors the
		/// Equip and Unequip cases of handleEnterButton without the Ctrl drop.
		/// </summary>
		private void equipOrUnequipItem()
		{
			Item item = getItem();
			if (item != null)
			{
				if (slot == Rogue.Logic.EquipmentSlot.Undefined)
				{
					if (item.isWieldable() || item.isWearable())
					{
						equipItem(item, AnimObject.gfx.shiftPressed());
					}
					else if (!Singletons.townWindow.isShown())
					{
						if (!(item is Consumable) && item.isThrowable())
						{
							throwItem(item);
						}
						else
						{
							useItem(item);
						}
					}
				}
				else
				{
					unequipItem(item);
				}
			}
		}
 
		/// <summary>
		/// Ignored while any dialogue is visible. Events are routed by window coordinates: the swap
		/// button region first, then the backpack grid region, then the equipment slots. After
		/// that, a release is handled regardless of region, and MOUSE_ENTERED wakes a dimmed
		/// waiting mode.
		/// </summary>
		public void handleInputEvent(Jaldalin.Gfx.InputEvent e)
		{
			if (!Jaldalin.Gfx.Anims.DialogAnim.defaultDialog.isVisible() && !Singletons.dialogueWindow.isVisible())
			{
				int x = e.getX();
				int y = e.getY();
				// A 128 by 64 region matching the swap button placed at 50, 82.
				if (x >= 50 && x < 178 && y >= 82 && y < 146)
				{
					//Switch between primary and secondary weapon sets when clicking the weapon swap button
					if (e.getID() == Jaldalin.Gfx.InputEvent.MOUSE_PRESSED)
					{
						if (e.getButton() == Jaldalin.Gfx.InputEvent.LEFT_BUTTON)
						{
							toggleWeaponSet();
						}
					}
				}
				else if (x >= 24 && x < 488 && y >= 516 && y < 980)
				{
					//Item array, handled by ItemArrayAnim
					if (getOpacity() == 1)
					{
						// Clears the slot selection before forwarding, so getItem and the tooltip
						// follow the backpack cursor.
						setSlot(Rogue.Logic.EquipmentSlot.Undefined);
						itemArrayAnim.handleInputEvent(e);
					}
				}
				else if (getOpacity() == 1)
				{
					//Equipment slots
					Rogue.Logic.EquipmentSlot slot = getSlot(x, y);
					// Any event over a slot, including plain movement, selects it and hides the
					// grid cursor.
					if (slot != Rogue.Logic.EquipmentSlot.Undefined)
					{
						if (slot != this.slot)
						{
							itemArrayAnim.hideCursor();
							setSlot(slot);
						}
						// Dragging starts only on a left press in a mode where slot items can be
						// moved.
						if (e.getButton() == Jaldalin.Gfx.InputEvent.LEFT_BUTTON && isEquippableMode(mode) && e.getID() == Jaldalin.Gfx.InputEvent.MOUSE_PRESSED)
						{
							//Start dragging item, but only if there is an item to drag
							ItemAnim itemAnim = itemAnims[(int) slot];
							if (itemAnim != null && itemAnim.isVisible())
							{
								//Find the location where the mouse pointer was pressed relative to the top left corner of the animation
								int rx = getWidth() / 2 - itemAnim.getWidth() / 2;
								int ry = getHeight() / 2 - itemAnim.getHeight() / 2;
								Singletons.dndItem.setItem(itemAnim.getItem());
								Singletons.dndItem.setPosition(itemAnim.getScreenX(), itemAnim.getScreenY());
								Singletons.dndLayer.drag(this, Singletons.dndItem, x - itemAnim.getX() - rx, y - itemAnim.getY() - ry);
								//Hide the source
								itemAnim.setVisible(false);
							}
							else if (slot == Rogue.Logic.EquipmentSlot.Helmet || slot == Rogue.Logic.EquipmentSlot.Armour)
							{
								// An empty helmet or armour slot has no visible anim, but getItem
								// still returns the hood or shirt, so the press acts on that item
								// directly.
								handleEnterButton();
							}
						}
					}
				}
				//When the mouse button is released, perform the associated action
				if (e.getID() == Jaldalin.Gfx.InputEvent.MOUSE_RELEASED)
				{
					if (e.getButton() == Jaldalin.Gfx.InputEvent.LEFT_BUTTON)
					{
						// In these modes, a left release anywhere in the window confirms the
						// current selection.
						if (mode == InventoryMode.Select || mode == InventoryMode.DeadlyThrow || mode == InventoryMode.BindRing)
						{
							handleEnterButton();
						}
					}
					else if (e.getButton() == Jaldalin.Gfx.InputEvent.RIGHT_BUTTON)
					{
						// A right release in Unequip throws the selected item, except while the
						// town window is shown.
						if (mode == InventoryMode.Unequip)
						{
							if (!Singletons.townWindow.isShown())
							{
								rightButtonThrow();
							}
						}
					}
					if (Singletons.gameScreen.isVisible())
					{
						//By default the focus goes into the window, but we don't want it
						AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
					}
				}
				else if (e.getID() == Jaldalin.Gfx.InputEvent.MOUSE_ENTERED)
				{
					// Hovering over the window turns a dimmed waiting mode back into its active
					// counterpart.
					if (mode == InventoryMode.Buy)
					{
						setMode(InventoryMode.Sell);
					}
					else if (mode == InventoryMode.Craft)
					{
						setMode(InventoryMode.Store);
					}
					else if (mode == InventoryMode.Fetch)
					{
						setMode(InventoryMode.Stash);
					}
				}
			}
		}
 
		/// <summary>
		/// Runs the Throw action on the selection without changing the visible mode. The field is
		/// set directly, bypassing setMode so the title and opacity are untouched, and then put
		/// back.
		/// </summary>
		public void rightButtonThrow()
		{
			InventoryMode prevMode = mode;
			mode = InventoryMode.Throw;
			handleEnterButton();
			mode = prevMode;
		}
 
		/// <summary>
		/// Flips the player's primary and secondary weapon sets, reports which set is active and
		/// shows swap-button frame 0 or 1. The swap costs a turn only in base modes (ordered before
		/// BaseModes). Only the two hand slots are refreshed.
		/// </summary>
		public void toggleWeaponSet()
		{
			SoundDefines.playSound(Sound.SwapWeapons);
			Singletons.player.getEquipment().toggleWeaponSet();
			// A selected hand slot now holds a different item, so a visible tooltip is refreshed.
			if (Singletons.lootTipWindow.isVisible())
			{
				Singletons.lootTipWindow.setItem(getItem());
			}
			if (Singletons.player.getEquipment().isPrimaryWeaponSet())
			{
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Primary weapons equipped."));
				swapButton.setImageIndex(0, 0, 0);
			}
			else
			{
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Secondary weapons equipped."));
				swapButton.setImageIndex(1, 0, 0);
			}
			if (mode < InventoryMode.BaseModes)
			{
				GameLogic.skipTurn();
			}
			updateItemAnims(true);
		}
 
		/// <summary>
		/// Flag checks use the item's effect bits: Amulet bit 4096 and Ring bit 256. An amulet or ring
		/// with that bit cannot be sold while it is worn.
		/// </summary>
		public bool canBeSold(Item item)
		{
			if (item is Amulet && (((Amulet) item).getEffect() & 4096L) > 0L)
			{
				if (Singletons.player.getEquippedItem(Creatures.Equipment.AMULET) == item)
				{
					return false;
				}
			}
                else if (item is Ring && (((Ring)item).getEffect() & 256L) > 0L)
                {
					// A worn ring counts in either ring slot.
					if (Singletons.player.getEquippedItem(Creatures.Equipment.RING_1) == item || Singletons.player.getEquippedItem(Creatures.Equipment.RING_2) == item)
					{
						return false;
					}
                }
			return true;
		}
 
		/// <summary>
		/// Restricts nothing unless the town window is shown. In town, amulets and rings with those
		/// effect bits are refused with a message and a sound. A null item passes, because "is"
		/// yields false for null, so an empty slot never blocks.
		/// </summary>
		public bool canBeEquippedInTown(Item item)
		{
			if (Singletons.townWindow.isShown())
			{
				if (item is Amulet && (((Amulet) item).getEffect() & 4096L) > 0L || item is Ring && (((Ring) item).getEffect() & 256L) > 0L)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "%s can't be equipped or unequipped while in town.", item.getTheName(true)));
					SoundDefines.playSound(Sound.CantUse);
					return false;
				}
			}
			return true;
		}
 
		/// <summary>
		/// Checks the item being replaced as well as the new one. When the target amulet or ring
		/// slot holds a restricted item in town, nothing is equipped. For a ring, offhand selects
		/// RING_2 and otherwise RING_1. On success the anims and tooltip refresh and a turn passes.
		/// </summary>
		public void equipItem(Item item, bool offhand)
		{
			if (item is Amulet && !canBeEquippedInTown(Singletons.player.getEquippedItem(Creatures.Equipment.AMULET)))
			{
				return;
			}
			if (item is Ring)
			{
				if (offhand)
				{
					if (!canBeEquippedInTown(Singletons.player.getEquippedItem(Creatures.Equipment.RING_2)))
					{
						return;
					}
				}
				else if (!canBeEquippedInTown(Singletons.player.getEquippedItem(Creatures.Equipment.RING_1)))
				{
					return;
				}
			}
			if (canBeEquippedInTown(item) && Logic.Actions.equipItem(Singletons.player, item, offhand, true))
			{
				updateItemAnims();
				Singletons.lootTipWindow.setItem(getItem());
				GameLogic.skipTurn();
			}
		}
 
		/// <summary>
		/// Refreshes and passes the turn only when the logic layer reports that the unequip
		/// succeeded.
		/// </summary>
		public void unequipItem(Item item)
		{
			if (canBeEquippedInTown(item) && Logic.Actions.unequipItem(Singletons.player, item, false, true))
			{
				updateItemAnims();
				Singletons.lootTipWindow.setItem(getItem());
				GameLogic.skipTurn();
			}
		}
 
		/// <summary>
		/// Returns true only when the logic layer dropped the item. Both this window's anims and
		/// the loot window's anims are refreshed.
		/// </summary>
		public bool dropItem(Item item)
		{
			if (canBeEquippedInTown(item) && Logic.Actions.dropItem(Singletons.player, item, true))
			{
				updateItemAnims();
				Singletons.lootWindow.updateItemAnims();
				Singletons.lootTipWindow.setItem(getItem());
				GameLogic.skipTurn();
				return true;
			}
			return false;
		}
 
		/// <summary>
		/// A weapon named Rock reaches 8 while the backpack holds a Mad Torque Slingshot; any other
		/// item reaches 5.
		/// </summary>
		private int getMaxThrowRadius(Item item)
		{
			if (item is Weapon && item.getName().CompareTo("Rock") == 0 && Singletons.player.getItemArray().contains("Mad Torque Slingshot"))
			{
				return 8;
			}
			return 5;
		}
 
		/// <summary>
		/// Does not throw right away. It arms the throw cursor with the item and radius, prints a
		/// prompt and hides the window. The hood and shirt fallbacks are ignored silently, and an
		/// equipped dispellable item is refused and marked inspected.
		/// </summary>
		public void throwItem(Item item)
		{
			if (item == Singletons.player.getShirt() || item == Singletons.player.getHood())
			{
				return;
			}
			if (item.isDispellable() && Singletons.player.isEquipped(item))
			{
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't throw that, it's magically bound to you!"));
				SoundDefines.playSound(Sound.CantUse);
				item.setInspected(true);
				return;
			}
			Singletons.cursorAnim.setData(CursorType.Throw, 0, 0, getMaxThrowRadius(item), 0L, 0L, item);
			SoundDefines.playDefaultClickSound();
			Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select a target to throw %s at and press %s:", item.getPrefixedName(false), "$7[Enter]$0"));
			hide();
		}
 
		public void deadlyThrow(Item item)
		{
			if (item is Weapon && item.isThrowable() && ((Weapon) item).isThrown())
			{
				// Same as an ordinary throw, but with the DEADLY_THROW talent passed to the cursor.
				Singletons.cursorAnim.setData(CursorType.Throw, 0, 0, getMaxThrowRadius(item), Rogue.Logic.Knowledge.Talents.DEADLY_THROW, 0L, item);
				// Only thrown weapons qualify. Anything else is refused, and the window stays open
				// so another item can be picked.
				SoundDefines.playDefaultClickSound();
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select a target to throw %s at and press %s:", item.getPrefixedName(false), "$7[Enter]$0"));
				hide();
			}
			else
			{
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't use deadly throw with that."));
				SoundDefines.playSound(Sound.CantUse);
			}
		}
 
		/// <summary>
		/// Dispatches by item class. Scrolls, runes and targeted wands arm the cursor; they hide
		/// the window for a map target or switch to Select for an item target. Scrolls and runes
		/// need LITERACY_COMMON, while wands also work with the BLISSFUL_IGNORANCE heritage. Charms
		/// go straight to the logic layer with no skipTurn here. The Equalizer tool arms a shooting
		/// cursor, and anything else is used and passes the turn.
		/// </summary>
		public void useItem(Item item)
		{
			if (item is Scroll)
			{
				if (Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_COMMON))
				{
					Scroll scroll = (Scroll) item;
					long effect = scroll.getEffect();
					// Cursor and Select targets both use the scroll cursor with radius 8; Select
					// only changes the prompt wording.
					if (Scrolls.getTargetType(effect) == TargetType.Cursor || Scrolls.getTargetType(effect) == TargetType.Select)
					{
						Singletons.cursorAnim.setData(CursorType.Scroll, 0, 0, 8, 0L, 0L, item);
						SoundDefines.playDefaultClickSound();
						if (Scrolls.getTargetType(effect) == TargetType.Select)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select a target or item to cast a %s at and press %s:", scroll.getLowerCaseName(), "$7[Enter]$0"));
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select a target to cast a %s at and press %s:", scroll.getLowerCaseName(), "$7[Enter]$0"));
						}
						hide();
					}
					else if (Scrolls.getTargetType(effect) == TargetType.Self)
					{
						// A self-cast scroll with the TIME_WARP effect does not pass the turn.
						if (Logic.Actions.selfCastScroll(Singletons.player, scroll) == ActionState.FinishAction && scroll.getEffect() != Scrolls.TIME_WARP)
						{
							GameLogic.skipTurn();
						}
						hide();
					}
					else if (Scrolls.getTargetType(effect) == TargetType.Item)
					{
						SoundDefines.playDefaultClickSound();
						Singletons.cursorAnim.setData(CursorType.Scroll, scroll);
						Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select an item to cast a %s on and press %s:", scroll.getLowerCaseName(), "$7[Enter]$0"));
						setMode(InventoryMode.Select);
					}
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't seem to figure out what to do with the scroll."));
					SoundDefines.playSound(Sound.CantUse);
					return;
				}
			}
			else if (item is Wand)
			{
				if (Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_COMMON) || Achievements.isCompleted(Heritage.BLISSFUL_IGNORANCE, false))
				{
					Wand wand = (Wand) item;
					// A wand with zero charges is refused before any targeting.
					if (wand.getCharges() > 0)
					{
						long effect = wand.getEffect();
						SoundDefines.playDefaultClickSound();
						if (Wands.getTargetType(effect) == TargetType.Cursor || Wands.getTargetType(effect) == TargetType.Select)
						{
							Singletons.cursorAnim.setData(CursorType.Wand, 0, 0, 8, 0L, 0L, item);
							if (Wands.getTargetType(effect) == TargetType.Select)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select a target or item to zap a %s at and press %s:", wand.getLowerCaseName(), "$7[Enter]$0"));
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select a target to zap a %s at and press %s:", wand.getLowerCaseName(), "$7[Enter]$0"));
							}
							hide();
						}
						else if (Wands.getTargetType(effect) == TargetType.Self)
						{
							// CHANNELING sends a spell through the wand and needs at least one
							// known spell. WISHING opens the genie dialogue instead of
							// firing.
							if (wand.getEffect() == Wands.CHANNELING)
							{
								if (Singletons.player.getKnownSpells().getValue() > 0L)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select a spell to channel through the wand."));
									Singletons.player.setChanneler(wand);
									Singletons.spellbookWindow.show();
									hide();
								}
								else
								{
									Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't seem to be able to use that at the moment."));
									SoundDefines.playSound(Sound.CantUse);
								}
							}
							else if (wand.getEffect() == Wands.WISHING)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "As you begin to handle %s you are interrupted.", item.getTheName(false)));
								Singletons.player.setWandKnown(wand.getEffect(), true);
								hide();
								Creatures.Illusion.EVIL_GENIE.getItemArray().removeAllItems();
								Creatures.Illusion.EVIL_GENIE.getItemArray().addItem(item, false);
								// Counts completed wishes from 0 to 3. Three selects three_wishes,
								// one or two select wait_for_wish, and none selects intro. The
								// wand itself is placed in the genie's emptied item array
								// beforehand.
								int value = 0;
								if (Singletons.player.isCompleted(Creatures.Player.GameEvent.FIRST_WISH))
								{
									value++;
								}
								if (Singletons.player.isCompleted(Creatures.Player.GameEvent.SECOND_WISH))
								{
									value++;
								}
								if (Singletons.player.isCompleted(Creatures.Player.GameEvent.THIRD_WISH))
								{
									value++;
								}
								if (value == 3)
								{
									Creatures.Illusion.EVIL_GENIE.getDialogue().setEntry("three_wishes");
								}
								else if (value > 0)
								{
									Creatures.Illusion.EVIL_GENIE.getDialogue().setEntry("wait_for_wish");
								}
								else
								{
									Creatures.Illusion.EVIL_GENIE.getDialogue().setEntry("intro");
								}
								Singletons.dialogueWindow.showDialogue(Creatures.Illusion.EVIL_GENIE);
								Singletons.player.setHidden(false);
							}
							else
							{
								// Any other self-targeted wand fires at the player's own tile and
								// passes the turn.
								Wands.handleWandHit(Singletons.player, wand, Singletons.player.getX(), Singletons.player.getY());
								Singletons.player.setHidden(false);
								GameLogic.skipTurn();
								hide();
							}
						}
						else if (Wands.getTargetType(effect) == TargetType.Item)
						{
							Singletons.cursorAnim.setData(CursorType.Wand, wand);
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select an item to zap a %s on and press %s:", wand.getLowerCaseName(), "$7[Enter]$0"));
							setMode(InventoryMode.Select);
						}
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't zap with a depleted wand."));
						SoundDefines.playSound(Sound.CantUse);
					}
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't seem to figure out what to do with the wand."));
					SoundDefines.playSound(Sound.CantUse);
				}
			}
			else if (item is Rune)
			{
				if (Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_COMMON))
				{
					Rune rune = (Rune) item;
					SoundDefines.playDefaultClickSound();
					Singletons.cursorAnim.setData(CursorType.Rune, rune);
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Select an item to use a %s on and press %s:", rune.getLowerCaseName(), "$7[Enter]$0"));
					setMode(InventoryMode.Select);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't seem to figure out what to do with the rune."));
					SoundDefines.playSound(Sound.CantUse);
				}
			}
			else if (item is Charm)
			{
				Logic.Actions.useItem(Singletons.player, item);
			}
			else if (item is Rogue.Logic.Items.Tool && item.getName().CompareTo("Equalizer") == 0)
			{
				SoundDefines.playDefaultClickSound();
				Singletons.cursorAnim.setData(CursorType.Equalizer, 0, 0, 8, 0L, 0L, item);
				Singletons.combatLog.println(Localization.getString(StrCat.CursorAnim, "Select a target to %s at and press %s:", Localization.getString(StrCat.CursorAnim, "shoot"), "$7[Enter]$0"));
				hide();
			}
			else
			{
				Logic.Actions.useItem(Singletons.player, item);
				GameLogic.skipTurn();
				// A potion whose effect is 0 leaves the window open; every other used item closes
				// it.
				if (!(item is Potion) || ((Potion) item).getEffect() != 0L)
				{
					hide();
				}
			}
		}
 
		/// <summary>
		/// Returns true only when the item was sold. In town, the merchant is chosen by item class;
		/// elsewhere the loot window's array stands in. The item must be identified (unless in
		/// casual play), sellable while worn, able to fit the merchant's array and worth more than
		/// 0. Static items return false with no message; every other failure prints a reason and
		/// plays CantUse.
		/// </summary>
		public bool sellItem(Item item)
		{
			if (!item.isStatic())
			{
				ItemArray merchant = null;
				if (Singletons.townWindow.isShown())
				{
					if (item is Weapon)
					{
						merchant = Singletons.getMerchandise(Merchant.Weaponsmith);
					}
					else if (item is Armour)
					{
						merchant = Singletons.getMerchandise(Merchant.Armoursmith1);
					}
					else if (item is Addon)
					{
						merchant = Singletons.getMerchandise(Merchant.Armoursmith2);
					}
					else if (item is Shield)
					{
						merchant = Singletons.getMerchandise(Merchant.Shieldsmith);
					}
					else if (item is Arrow)
					{
						merchant = Singletons.getMerchandise(Merchant.Arrowsmith);
					}
					else if (item is Amulet || item is Ring)
					{
						merchant = Singletons.getMerchandise(Merchant.Jewelsmith);
					}
					else if (item is Potion || item is Scroll || item is Wand || item is Tome)
					{
						merchant = Singletons.getMerchandise(Merchant.Arcanist);
					}
					else if (item is Food)
					{
						merchant = Singletons.getMerchandise(Merchant.Provisioner);
					}
				}
				else
				{
					merchant = Singletons.lootWindow.getItemArray();
				}
				if (merchant != null)
				{
					if (item.isIdentified() || Singletons.isCasual())
					{
						if (canBeSold(item))
						{
							if (merchant.getVacantLocation(item) != null)
							{
								int goldCoins = item.getTradeCost();
								if (goldCoins > 0)
								{
									bool already = false;
									// The item leaves the backpack before the coins are added, so
									// its own cells can hold them. If the gold still doesn't fit,
									// the item is put back.
									if (Singletons.player.getItemArray().contains(item))
									{
										Singletons.player.getItemArray().removeItem(item);
										already = true;
									}
									if (Singletons.player.getItemArray().addGoldCoins(goldCoins))
									{
										SoundDefines.playSound(Sound.LootCoins);
										string name = item.getTheName(false);
										if (item is Stackable && ((Stackable) item).getItemCount() > 1)
										{
											name = item.getLowerCaseName();
										}
										if (goldCoins == 1)
										{
											Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You sell %s and receive a gold coin.", name));
										}
										else
										{
											Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You sell %s and receive %d gold coins.", name, goldCoins));
										}
										// An equipped item was never in the backpack, so it is
										// removed from the equipment only after payment succeeds.
										if (!already)
										{
											Singletons.player.getEquipment().removeItem(item);
										}
										merchant.addItem(item);
										item.setTradable(true);
										updateItemAnims();
										Singletons.lootWindow.updateItemAnims();
										Singletons.townWindow.updateStatusTexts();
										// Reaching 2450 combined gold coins completes the
										// MERCHANTS_TALE challenge.
										if (Singletons.player.getItemArray().getCombinedGoldCoins() >= 2450)
										{
											Achievements.setCompleted(Challenge.MERCHANTS_TALE, true, true);
										}
										return true;
									}
									else if (already)
									{
										Singletons.player.getItemArray().addItem(item, false);
									}
									Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You don't have enough free space to carry all the gold."));
								}
								else if (item is Stackable && ((Stackable) item).getItemCount() > 1)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "The merchant is not interested to buy those."));
								}
								else
								{
									Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "The merchant is not interested to buy that."));
								}
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "The merchant doesn't have free space for that at the moment."));
							}
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "%s can't be sold while it is equipped.", item.getTheName(true)));
						}
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "The merchant is not interested in unidentified items."));
					}
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "The merchant is not interested to buy that."));
				}
				SoundDefines.playSound(Sound.CantUse);
			}
			return false;
		}
 
		/// <summary>
		/// A repair cost of 0 means there is nothing to repair. The message then depends on whether
		/// the item is a stack, a weapon, armour or shield, or something unrepairable. Payment
		/// clears the damaged flag, updates gold statistics and raises EQUIPMENT_CHANGED for the
		/// player.
		/// </summary>
		public void repairItem(Item item)
		{
			int goldCoins = item.getRepairCost();
			if (goldCoins > 0)
			{
				if (Singletons.player.getItemArray().removeGoldCoins(goldCoins))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "%s is repaired for %d gold coins.", item.getTheName(true), goldCoins));
					item.setDamaged(false);
					updateItemAnims();
					updateGoldSpent(goldCoins);
					Singletons.lootTipWindow.refresh();
					Singletons.player.processCreatureEvent(new Rogue.Logic.CreatureEvent(Rogue.Logic.CreatureEvent.EQUIPMENT_CHANGED, Singletons.player, 0L));
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't afford to repair %s.", item.getTheName(false)));
					SoundDefines.playSound(Sound.CantUse);
				}
			}
			else
			{
                if (item is Stackable && ((Stackable)item).getItemCount() > 1)
                {
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Those %s are already in perfect condition.", item.getLowerCaseName()));
				}
				else if (item is Weapon || item is Armour || item is Shield)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "%s is already in perfect condition.", item.getTheName(true)));
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't repair %s.", item.getPrefixedName(false)));
				}
				SoundDefines.playSound(Sound.CantUse);
			}
		}
 
		/// <summary>
		/// An identify cost of 0 means the item needs no identifying, and only a message and sound
		/// follow.
		/// </summary>
		private void identifyItem(Item item)
		{
			int goldCoins = item.getIdentifyCost();
			if (goldCoins > 0)
			{
				if (Singletons.player.getItemArray().removeGoldCoins(goldCoins))
				{
					// The lower-case name is read before identification so the message can show
					// both the old and the new name.
					string name = item.getLowerCaseName();
					Logic.Actions.identifyItem(Singletons.player, item);
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You pay %d gold coins and your %s is identified as %s.", goldCoins, name, item.getPrefixedName(false)));
					updateGoldSpent(goldCoins);
					Singletons.lootTipWindow.refresh();
					Singletons.player.processCreatureEvent(new Rogue.Logic.CreatureEvent(Rogue.Logic.CreatureEvent.EQUIPMENT_CHANGED, Singletons.player, 0L));
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't afford to identify %s.", item.getTheName(false)));
					SoundDefines.playSound(Sound.CantUse);
				}
			}
			else
			{
				if (item is Stackable && ((Stackable) item).getItemCount() > 1)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Those %s are already identified.", item.getLowerCaseName()));
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "%s is already identified.", item.getTheName(true)));
				}
				SoundDefines.playSound(Sound.CantUse);
			}
		}
 
		/// <summary>
		/// A Black Meistercard in the backpack is used before gold, by decrementing its sub-data,
		/// so no gold is charged while one is present. With exactly three enchant choices, the
		/// enchant window opens and the mode becomes SelectEnch, which dims this window until a
		/// choice is made. Any other result applies a random enchant at once.
		/// </summary>
		private void enchantItem(Item item)
		{
			int goldCoins = item.getEnchantCost();
			//Zero is returned when the item cannot be enchanted
			if (goldCoins > 0)
			{
				//The BlackMeistercard can be used for free
				bool used = false;
				Item card = Singletons.player.getItemArray().getMeisterCard(false);
				if (card != null)
				{
					card.setSubData(card.getSubData() - 1);
					used = true;
				}
				if (used || Singletons.player.getItemArray().removeGoldCoins(goldCoins))
				{
					if (!used)
					{
						updateGoldSpent(goldCoins);
					}
					List<Item> scrolls = Enchants.getEnchantChoices((Enchantable) item);
					if (scrolls != null && scrolls.Count == 3)
					{
						if (used)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You swipe your Black Meistercard and get to choose an enchant for the item."));
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You pay %d gold coins and you get to choose an enchant for the item.", goldCoins));
						}
						Singletons.enchantWindow.show(item, scrolls);
						setMode(InventoryMode.SelectEnch);
					}
					else
					{
						Enchants.applyRandomEnchant((Enchantable) item, false);
						// Identification is run again only for an item that was already
						// identified.
						if (item.isIdentified())
						{
							Logic.Actions.identifyItem(Singletons.player, item);
						}
						if (item is Weapon || item is Armour || item is Shield)
						{
							if (used)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You swipe your Black Meistercard and the item is enchanted as %s.", item.getPrefixedName(false)));
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You pay %d gold coins and the item is enchanted as %s.", goldCoins, item.getPrefixedName(false)));
							}
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "%s is enchanted for %d gold coins.", item.getTheName(true), goldCoins));
						}
						Singletons.lootTipWindow.refresh();
						Singletons.player.processCreatureEvent(new Rogue.Logic.CreatureEvent(Rogue.Logic.CreatureEvent.EQUIPMENT_CHANGED, Singletons.player, 0L));
					}
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't afford to enchant %s.", item.getTheName(false)));
					SoundDefines.playSound(Sound.CantUse);
				}
			}
			else
			{
				if (item is Stackable && ((Stackable) item).getItemCount() > 1)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Those %s cannot be enchanted.", item.getLowerCaseName()));
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "%s cannot be enchanted.", item.getTheName(true)));
				}
				SoundDefines.playSound(Sound.CantUse);
			}
		}
 
		/// <summary>
		/// Only coins and tools of the CRAFTING_ITEM sub-type can be stored. A schematic unlocks an unknown
		/// schematic. Once all are known, it adds 9D6 gold to the ledger instead, which is 9 to 54
		/// gold.
		/// </summary>
		public bool storeItem(Item item)
		{
			if (item is Coin || (item is Rogue.Logic.Items.Tool && ((Rogue.Logic.Items.Tool) item).getSubType() == Rogue.Logic.Items.Tool.CRAFTING_ITEM))
			{
				// Nothing is stored unless the player gives up the item; a failed removal falls
				// through to the can't-store message.
				if (Singletons.player.removeItem(item))
				{
					string name = item.getName();
					if (name.CompareTo("Schematic") == 0)
					{
						Schematic schematic = Achievements.getUnknownSchematic();
						// A newly learned schematic reopens the workshop trade window if it is
						// visible, and Store mode is set again after that show call.
						if (schematic != Schematic.UNDEFINED)
						{
							Achievements.setCompleted(schematic, true, true);
							if (Singletons.townWindow.getTradeWindow().isVisible())
							{
								Singletons.townWindow.getTradeWindow().show(ServiceType.LeosWorkshop);
								setMode(InventoryMode.Store);
							}
						}
						else
						{
							int value = Dice.roll("9D6");
							Statistics.inc(Statistic.GOLD_STORED, value);
							Statistics.inc(Statistic.GOLD_SPENT, value);
							int stored = Statistics.get(Statistic.GOLD_STORED);
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You give %s to a clerk and %d gold coins are added to your ledger (%d).", item.getTheName(false), value, stored));
							SoundDefines.playSound(Sound.LootCoins);
							Singletons.townWindow.updateStatusTexts();
						}
					}
					else
					{
						// Each named material raises its own counter, and the message shows the
						// new total. Coins add their whole stack count to both gold statistics: a
						// stack of 30 raises GOLD_STORED and GOLD_SPENT by 30 each. Other crafting
						// items report a total of 0.
						int stored = 0;
						if (name.CompareTo("Tithril Ore") == 0)
						{
							Statistics.inc(Statistic.TITHRIL_STORED);
							stored = Statistics.get(Statistic.TITHRIL_STORED);
						}
						else if (name.CompareTo("Bearskin") == 0)
						{
							Statistics.inc(Statistic.BEARSKIN_STORED);
							stored = Statistics.get(Statistic.BEARSKIN_STORED);
						}
						else if (name.CompareTo("Flexweave") == 0)
						{
							Statistics.inc(Statistic.FLEXWEAVE_STORED);
							stored = Statistics.get(Statistic.FLEXWEAVE_STORED);
						}
						else if (name.CompareTo("Hardwood") == 0)
						{
							Statistics.inc(Statistic.HARDWOOD_STORED);
							stored = Statistics.get(Statistic.HARDWOOD_STORED);
						}
						else if (name.CompareTo("Scrap") == 0)
						{
							Statistics.inc(Statistic.SCRAP_STORED);
							stored = Statistics.get(Statistic.SCRAP_STORED);
						}
						else if (name.CompareTo("Soul Gem") == 0)
						{
							Statistics.inc(Statistic.SOULS_STORED);
							stored = Statistics.get(Statistic.SOULS_STORED);
						}
                        else if (item is Coin)
                        {
							int value = ((Stackable) item).getItemCount();
							Statistics.inc(Statistic.GOLD_STORED, value);
							Statistics.inc(Statistic.GOLD_SPENT, value);
							stored = Statistics.get(Statistic.GOLD_STORED);
							Singletons.townWindow.updateStatusTexts();
						}
						if (item is Stackable)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You give %s to a clerk to be stored for later use (%d).", item.getPrefixedName(false), stored));
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You give %s to a clerk to be stored for later use (%d).", item.getTheName(false), stored));
						}
						SoundDefines.playLootSound(item);
					}
					Singletons.townWindow.getTradeWindow().updateStoredItems();
					updateItemAnims();
					return true;
				}
			}
            if (item is Stackable && ((Stackable)item).getItemCount() > 1)
            {
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't store those %s here.", item.getLowerCaseName()));
			}
			else
			{
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't store %s here.", item.getTheName(false)));
			}
			SoundDefines.playSound(Sound.CantUse);
			return false;
		}
 
		/// <summary>
		/// An unidentified charm is identified instead of taken and returns false; two named charms
		/// also unlock heritages. A unique item the player can give up is donated, and the fourth
		/// donation or later completes PATRON_OF_ARTS. Everything else is refused.
		/// </summary>
		public bool donateItem(Item item)
		{
			if (item is Charm && !item.isIdentified())
			{
				string name = item.getName();
				if (name.CompareTo("Fairy Jizzed Bull Horn") == 0)
				{
					Achievements.setCompleted(Heritage.RISE_OF_FAIRIES, true, true);
				}
				else if (name.CompareTo("Engraved Pyramidion") == 0)
				{
					Achievements.setCompleted(Heritage.WESTER_WORSHIPPER, true, true);
				}
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You attempt to donate a charm to the Artisans' Guild and they identify it for you."));
				SoundDefines.playSound(Sound.Identify, Singletons.player);
				SoundDefines.playLootSound(item);
				item.setIdentified(true);
				Singletons.lootTipWindow.refresh();
			}
			else if (item.isUnique() && Singletons.player.removeItem(item))
			{
				Statistics.inc(Statistic.ITEMS_DONATED);
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You donate %s to the Artisans' Guild.", item.getLocalizedName()));
				SoundDefines.playLootSound(item);
				if ((Statistics.get(Statistic.ITEMS_DONATED)) >= 4)
				{
					Achievements.setCompleted(Heritage.PATRON_OF_ARTS, true, true);
				}
				if (item is Tool && item.getName().CompareTo("Equalizer") == 0)
				{
					Achievements.setCompleted(Heritage.SECOND_AMENDMENT, true, true);
				}
				updateItemAnims();
				return true;
			}
			else
			{
                if (item is Stackable && ((Stackable)item).getItemCount() > 1)
                {
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't donate those %s here.", item.getLowerCaseName()));
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't donate %s here.", item.getTheName(false)));
				}
				SoundDefines.playSound(Sound.CantUse);
			}
			return false;
		}
 
		/// <summary>
		/// Moves a backpack item into the loot window's array, and only while the town window is
		/// shown. Equipped items must be unequipped first, and static items return false with no
		/// message.
		/// </summary>
		public bool stashItem(Item item)
		{
			if (!item.isStatic())
			{
				if (Singletons.townWindow.isShown())
				{
					ItemArray lootable = Singletons.lootWindow.getItemArray();
					if (lootable != null)
					{
						if (lootable.getVacantLocation(item) != null)
						{
							if (Singletons.player.getItemArray().contains(item))
							{
								Singletons.player.getItemArray().removeItem(item);
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You have to unequip the item before stashing it."));
								SoundDefines.playSound(Sound.CantUse);
								return false;
							}
							lootable.addItem(item);
							updateItemAnims();
							Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You stash %s.", item.getPrefixedName(false)));
							Singletons.lootWindow.updateItemAnims();
							SoundDefines.playLootSound(item);
							Achievements.checkCollections(lootable);
							return true;
						}
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't stash that at the moment."));
						SoundDefines.playSound(Sound.CantUse);
					}
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't stash that at the moment."));
					SoundDefines.playSound(Sound.CantUse);
				}
			}
			return false;
		}
 
		/// <summary>
		/// Copies a blessed ring's effect onto the thirdLeg charm, consumes the ring and passes a
		/// turn. The failure message uses thirdLeg's name, so thirdLeg must be set before this
		/// runs.
		/// </summary>
		public bool bindRing(Item item)
		{
			if (thirdLeg is Charm && item is Ring && item.isBlessed())
			{
				Ring ringItem = (Ring) item;
				((Charm) thirdLeg).setEffect(ringItem.getEffect());
				Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You bind %s on %s.", ringItem.getTheName(false), thirdLeg.getTheName(false)));
				ParticleEffects.showSpellEffect(Rogue.Logic.Knowledge.Spells.RELEASE_SOUL, Singletons.player.getX(), Singletons.player.getY(), false);
				Singletons.player.removeItem(item);
				updateItemAnims();
				Singletons.player.processCreatureEvent(new Rogue.Logic.CreatureEvent(Rogue.Logic.CreatureEvent.EQUIPMENT_CHANGED, Singletons.player, 0L));
				GameLogic.skipTurn();
				return true;
			}
			Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't bind %s on %s.", item.getTheName(false), thirdLeg.getTheName(false)));
			SoundDefines.playSound(Sound.CantUse);
			return false;
		}
 
		/// <summary>
		/// Needs an Empty Potion in the backpack. A potion with a positive effect is duplicated at
		/// the same potency, and the original is kept. A listed food becomes a fixed potion type
		/// and is consumed. The new potion takes the flask's cursed, blessed and identified flags
		/// and its grid position, so it lands where the flask was.
		/// </summary>
		public bool copyPotion(Item item)
		{
			if (item is Potion && ((Potion) item).getEffect() > 0L)
			{
				Item flask = Singletons.player.getItemArray().getFirstItem("Empty Potion", true);
				if (flask != null)
				{
					Potion potion = (Potion) Rogue.Logic.Items.Item.createItem(item.getName());
					potion.setPotency(((Potion) item).getPotency());
					potion.setCursed(flask.isCursed());
					potion.setBlessed(flask.isBlessed());
					potion.setIdentified(flask.isIdentified());
					potion.setTempLocation(flask.getTempX(), flask.getTempY());
					Singletons.player.removeItem(flask);
					Singletons.player.getItemArray().addItem(potion, false);
					SoundDefines.playLootSound(potion);
					ParticleEffects.showRefillEffect(Singletons.player.getX(), Singletons.player.getY(), 0);
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "The infinite flask spills over and fills an empty potion."));
					updateItemAnims();
					GameLogic.skipTurn();
					return true;
				}
			}
			else if (item is Food)
			{
				Item flask = Singletons.player.getItemArray().getFirstItem("Empty Potion", true);
				if (flask != null)
				{
					string type = null;
                    if (item.getName().CompareTo("Grass") == 0)
                    {
						type = "Potion of Antidote";
					}
                    else if (item.getName().CompareTo("Blood Cap") == 0)
                    {
						type = "Potion of Confusion";
					}
                    else if (item.getName().CompareTo("Death Cap") == 0)
                    {
						type = "Potion of Death";
					}
                    else if (item.getName().CompareTo("Berries") == 0)
                    {
						type = "Potion of Energy";
					}
                    else if (item.getName().CompareTo("Root") == 0)
                    {
						type = "Potion of Healing";
					}
                    else if (item.getName().CompareTo("Carrot") == 0)
                    {
						type = "Potion of Insight";
					}
                    else if (item.getName().CompareTo("Meat") == 0 || item.getName().CompareTo("Ribs") == 0 || item.getName().CompareTo("Fish") == 0 || item.getName().CompareTo("Chicken") == 0 || item.getName().CompareTo("Egg") == 0)
                    {
						type = "Potion of Sickness";
					}
                    else if (item.getName().CompareTo("Fried Meat") == 0 || item.getName().CompareTo("Fried Ribs") == 0 || item.getName().CompareTo("Fried Fish") == 0 || item.getName().CompareTo("Fried Chicken") == 0 || item.getName().CompareTo("Fried Egg") == 0)
                    {
						type = "Potion of Clotting";
					}
                    if (type != null)
                    {
						Potion potion = (Potion) Rogue.Logic.Items.Item.createItem(type);
						// Blessed food gives potency 5, and other food gives 3.
						potion.setPotency(item.isBlessed() ? 5 : 3);
						potion.setCursed(flask.isCursed());
						potion.setBlessed(flask.isBlessed());
						potion.setIdentified(flask.isIdentified());
						potion.setTempLocation(flask.getTempX(), flask.getTempY());
						Singletons.player.removeItem(item);
						Singletons.player.removeItem(flask);
						Singletons.player.getItemArray().addItem(potion, false);
						SoundDefines.playLootSound(potion);
						ParticleEffects.showRefillEffect(Singletons.player.getX(), Singletons.player.getY(), 0);
						Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "The infinite flask spills over and fills an empty potion."));
						updateItemAnims();
						GameLogic.skipTurn();
						return true;
					}
				}
			}
			Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't copy %s with an infinite flask.", item.getTheName(false)));
			SoundDefines.playSound(Sound.CantUse);
			return false;
		}
 
		/// <summary>
		/// Works like copyPotion for scrolls. It needs a Blank Scroll, keeps the original and
		/// copies its mastery; curse, blessing, identification and grid position come from the
		/// blank.
		/// </summary>
		public bool copyScroll(Item item)
		{
			if (item is Scroll && ((Scroll) item).getEffect() > 0L)
			{
				Item scroll = Singletons.player.getItemArray().getFirstItem("Blank Scroll", true);
				if (scroll != null)
				{
					Scroll newScroll = (Scroll) Rogue.Logic.Items.Item.createItem(item.getName());
					newScroll.setMastery(((Scroll) item).getMastery());
					newScroll.setCursed(scroll.isCursed());
					newScroll.setBlessed(scroll.isBlessed());
					newScroll.setIdentified(scroll.isIdentified());
					newScroll.setTempLocation(scroll.getTempX(), scroll.getTempY());
					Singletons.player.removeItem(scroll);
					Singletons.player.getItemArray().addItem(newScroll, false);
					SoundDefines.playLootSound(newScroll);
					ParticleEffects.showRefillEffect(Singletons.player.getX(), Singletons.player.getY(), 0);
					Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "Scribe's tools magically copy the contents on a blank scroll."));
					updateItemAnims();
					GameLogic.skipTurn();
					return true;
				}
			}
			Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't copy %s with scribe's tools.", item.getTheName(false)));
			SoundDefines.playSound(Sound.CantUse);
			return false;
		}
 
		/// <summary>
		/// Shared bookkeeping after paying gold for a service: adds to GOLD_SPENT, plays the coin
		/// sound and refreshes the town status texts and the slot anims.
		/// </summary>
		private void updateGoldSpent(int goldCoins)
		{
			Statistics.inc(Statistic.GOLD_SPENT, goldCoins);
			SoundDefines.playSound(Sound.UseCoins);
			Singletons.townWindow.updateStatusTexts();
			updateItemAnims();
		}
	}
 
}
