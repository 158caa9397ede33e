/*
 * Offers three enchant choices for an item in a bottom-aligned panel that scales open and closed.
 * show stores the target item, fills the three slots from the choice list, resets the cursor and
 * runs a 150 ms scale mutation up to 1. hide runs the same mutation down to 0, and handleAnimEvent
 * makes the window invisible once that ends. Keyboard moves and mouse hover both go through
 * setIndex, which clamps the cursor and keeps the loot tip window showing the highlighted choice.
 * Confirming copies the chosen enchant onto the target, updates the inventory and combat log, and
 * signals an equipment change.
 */
using System.Collections.Generic;

using Jaldalin.Gfx;

using Rogue.Logic.Items;
using Rogue.Logic;
using Rogue.Gfx.Anims;
using Jaldalin.Gfx.Anims;

using UnityEngine;

namespace Rogue.Gfx.Windows {
	// Implements a window for enchanting items.
	//
	public class EnchantWindow : ImageAnim, AnimListener, InputListener {
		/// <summary>
		/// show accepts a choice list only if it has exactly this many entries; slots are laid out
		/// 142 pixels apart.
		/// </summary>
		public const int CHOICES = 3;
		private TextAnim titleText;
		private ImageAnim cursorAnim;
		private ItemAnim[] itemAnims;
		private Item item;
		private int index;
		private Mutator mutator;  // Mutator for animation.
		/// <summary>
		/// show and hide set this at once, while the scale animation may still be running, so
		/// isShown also checks the mutator.
		/// </summary>
		private bool shown;

		// Constructs the window.
		//
		public EnchantWindow() : base("EnchantWindow", "rogue/images/interface/enchantWindow", 188, (AnimObject.screenHeight >= 1200 ? 191 : 71), AnimObject.Align.Bottom) {
			setClickable(true);
			setVisible(false);
			setZOffset(1.2f);
			// Starting at scale zero makes the first show grow the window from nothing.
			setScale(0.0f);

			titleText = new TextAnim(
				"TitleText", 24, 10,
				Localization.getString(StrCat.EnchantWindow, "Choose enchant:"),
				FontDefines.DEFAULT_FONT, 32, AnimObject.Align.TopLeft
			);
			titleText.setTintColor(ColorDefines.ORANGE);
			addChild(titleText);
			cursorAnim = new ImageAnim(
				"Cursor", (ImageDefines.ITEM_SELECT_TEXTURES[5]), 25, 56, 2, 1, AnimObject.Align.TopLeft
			);
			addChild(cursorAnim);

			itemAnims = new ItemAnim[CHOICES];
			for (int i = 0; i < itemAnims.Length; i++) {
				// Slots are centre-aligned at x offsets -142, 0 and 142 for i = 0, 1 and 2.
				itemAnims[i] = new ItemAnim("ItemAnim" + i, i * 142 - 142, 14, AnimObject.Align.Center);
				addChild(itemAnims[i]);
			}

			mutator = new Mutator(this);

			addInputListener(this);
			addAnimListener(this);
		}

		// Returns true if the item enchanting window is shown.
		//
		public bool isShown() {
			// This stays true during the closing animation, because the mutator is still running
			// after shown is cleared.
			return (shown || mutator.isRunning());
		}

		// Makes the window visible with animation.
		//
		public void show(Item item, List<Item> choices) {
			// A null item, a null list or a list of the wrong size leaves the window untouched.
			if (item != null && choices != null && choices.Count == CHOICES) {
				this.item = item;

				// When the target is the player's hood or shirt, the choice slots are hidden but
				// the window still opens.
				bool visible = (this.item != Singletons.player.getHood() && this.item != Singletons.player.getShirt());
				for (int i = 0; i < CHOICES; i++) {
					itemAnims[i].setItem(choices[i]);
					itemAnims[i].setVisible(visible);
				}
				setIndex(0);

				shown = true;
				// Stopping and clearing discards any open or close animation in progress; the new
				// one starts from the current scale, so a half-closed window grows from where it
				// is.
				mutator.stop();
				mutator.clearMutations();
				mutator.addMutation(new Mutation(150L, new Scale(getScaleX(), getScaleY()), new Scale(1.0f, 1.0f)));
				mutator.start();
				setVisible(true);
				SoundDefines.playSound(Sound.ShowWindow, null, null);

				if (!Singletons.lootTipWindow.isShown()) {
					Singletons.lootTipWindow.show();
				}
			}
		}

		// Makes the window invisible with animation.
		//
		public void hide() {
			if (shown) {
				shown = false;
				mutator.stop();
				mutator.clearMutations();
				mutator.addMutation(new Mutation(150L, new Scale(getScaleX(), getScaleY()), new Scale(0.0f, 0.0f)));
				mutator.start();
				SoundDefines.playSound(Sound.HideWindow, null, null);
			}
		}

		// Moves the cursor with the given delta X and Y.
		//
		public void moveCursor(int dx, int dy) {
			// Only dx is used because the choices form one row; from index 2, dx = 1 gives 3,
			// which setIndex clamps back to 2.
			setIndex(index + dx);
		}

		// Sets the index for the cursor.
		//
		private void setIndex(int index) {
			if (this.index != index) {
				// The index is clamped to 0..CHOICES-1, and the cursor x is 25 plus 142 per slot,
				// so index 1 puts it at 167.
				this.index = index < 0 ? 0 : index >= CHOICES ? CHOICES-1 : index;
				cursorAnim.setPosition(25 + this.index*142, 56);
			}
			// This runs even when the index is unchanged, so the setIndex(0) call in show always
			// refreshes the loot tip.
			Singletons.lootTipWindow.setItem(itemAnims[this.index].getItem());
		}

		// Handles an animation event.
		//
		public void handleAnimEvent(AnimEvent e) {
			// Requiring scale 0 means only the end of the closing animation hides the window, not
			// the end of the opening one.
			if (e.getID() == AnimEvent.ANIM_ENDED && getScaleX() == 0.0f) {
				setVisible(false);
			}
		}

		// Chooses the current enchant.
		//
		public void handleEnterButton() {
			Item enchanted = itemAnims[index].getItem();

			SoundDefines.playSound(Sound.SpellCastEffect, Singletons.player, null);
			((Enchantable)item).setEnchant(((Enchantable)enchanted).getEnchant());
			// In town the inventory goes back to enchant mode; elsewhere it is closed.
			if (Singletons.townWindow.isShown()) {
				Singletons.inventoryWindow.setMode(InventoryMode.Enchant);
				Singletons.lootTipWindow.refresh();
			} else {
				Singletons.inventoryWindow.hide();
			}

			hide();
			if (item.isIdentified()) {
				Actions.identifyItem(Singletons.player, item);
			}

			// Weapons, armour and shields are reported by their prefixed name, which reflects the
			// new enchant; other items use their plain name.
			if (item is Weapon || item is Armour || item is Shield) {
				Singletons.combatLog.println(Localization.getString(StrCat.EnchantWindow, "You make your choice and the item is enchanted as %s.", item.getPrefixedName(false)), false);
			} else {
				Singletons.combatLog.println(Localization.getString(StrCat.EnchantWindow, "You make your choice and %s is enchanted.", item.getTheName(false)), false);
			}
			Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, Singletons.player, 0L));
		}
		
		// Handles the given input event.
		//
		public void handleInputEvent(InputEvent e) {
			int x = e.getX();
			int y = e.getY();

			int index = -1;
			for (int i = 0; i < CHOICES; i++) {
				// Each slot's hit box is 134 wide and 200 tall, starting at x = 25 + 142*i and y =
				// 56; for example x = 200, y = 100 falls in slot 1 (167 to 300).
				if (x >= 25 + i * 142 && x < 25 + i * 142 + 134 && y >= 56 && y < 56 + 200) {
					index = i;
					setIndex(i);
					break;
				}
			}

			// A left release over a slot confirms that choice, and any left release returns focus
			// to the town window's target.
			if (e.getID() == InputEvent.MOUSE_RELEASED && e.getButton() == InputEvent.LEFT_BUTTON) {
				if (index >= 0 && e.getID() == InputEvent.MOUSE_RELEASED) {
					handleEnterButton();
				}
				gfx.requestFocus(Singletons.townWindow.getFocusTarget());
			}
		}
	}
}
