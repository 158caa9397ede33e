/*
 * One window serves three town services (player stash, market square and workshop), each shown as
 * a list of categories in a plus/minus selector whose choice decides which item array the shared
 * loot window shows. show fills the selector, points the loot window at the chosen array, puts the
 * inventory window in the matching mode, and either shows or refreshes the loot window.
 * handleInputEvent switches the inventory window between paired modes on focus traversal and
 * reloads the loot window when the selector's choice changes. Key and mouse-move events are passed
 * on to the parent town window.
 */
using System;
using System.Collections.Generic;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;

using Rogue.Logic;

namespace Rogue.Gfx.Windows
{
	public class TradeWindow : ServiceWindow, InputListener
	{
		/// <summary>
		/// The selector's index is cast directly to StashBox, Merchant or Craftable, so list
		/// entries must be added in the same order as those enum values.
		/// </summary>
		private SelectAnim selectAnim;
		private ServiceType type;
		/// <summary>
		/// The last chosen category for each service is kept in these three fields and passed back
		/// as the starting index on the next show, so the choice survives closing the window.
		/// </summary>
		private Merchant merchant;
		private Craftable craftable;
		private StashBox stashBox;

		/// <summary>
		/// Creates a new trade window that is not visible by default.
		/// </summary>
		public TradeWindow()
			: base("TradeWindow", 280, 0, 480, 460)
		{
			selectAnim = new SelectAnim("SelectAnim", null, 0, 16, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Bottom);
			selectAnim.setMode(SelectAnim.Mode.PlusMinus);
			selectAnim.addInputListener(this);
			selectAnim.setEnabled(true);
			addChild(selectAnim);
		}

		/// <summary>
		/// Returns the AnimObject that wants to request focus when this window is shown.
		/// </summary>
		public override AnimObject getFocusTarget()
		{
			return selectAnim;
		}

		#region Accessors

		public Merchant getMerchant()
		{
			return merchant;
		}

		public Craftable getCraftable()
		{
			return craftable;
		}

		public StashBox getStashBox()
		{
			return stashBox;
		}

		#endregion

		/// <summary>
		/// Shows the window.
		/// </summary>
		public override void show(ServiceType type)
		{
			this.type = type;

			switch (type) {
				case ServiceType.PlayerStash:
					// Two stash boxes to start, plus one for each completed achievement checked
					// below, giving two to five.
					int numStashes = 2;

					/* Player gets one more stash for each of three achievements. */
					if (Achievements.isCompleted(Heritage.BALTHARS_DAY, false)) {
						numStashes++;
					}
					if (Achievements.isCompleted(Heritage.THE_SHROOM_BAWL, false)) {
						numStashes++;
					}
					if (Achievements.isCompleted(Heritage.SKALDIRS_FATE, false)) {
						numStashes++;
					}

					// Boxes 1 and 2 are always listed; boxes 3 to 5 are added in order as
					// numStashes allows.
					List<string> stashData = new System.Collections.Generic.List<string>();
					stashData.Add(Localization.getString(StrCat.GUITown, "Stash box 1"));
					stashData.Add(Localization.getString(StrCat.GUITown, "Stash box 2"));

					if (numStashes >= 3) {
						stashData.Add(Localization.getString(StrCat.GUITown, "Stash box 3"));
					}
					if (numStashes >= 4) {
						stashData.Add(Localization.getString(StrCat.GUITown, "Stash box 4"));
					}
					if (numStashes >= 5) {
						stashData.Add(Localization.getString(StrCat.GUITown, "Stash box 5"));
					}

					selectAnim.setData(stashData, (int)stashBox);
					
					// The loot window is pointed at the chosen box before the inventory window is
					// shown, so both open on the same stash.
					Singletons.lootWindow.setItemArray(Singletons.getStashBox(stashBox));

					setDescription(Localization.getString(StrCat.GUIDesc, Localization.PLAYER_STASH));
					Singletons.inventoryWindow.show(InventoryMode.Fetch);
					
					// An already shown loot window only refreshes its title and items; otherwise
					// it is shown with no argument and picks up the array set above.
					if (Singletons.lootWindow.isShown()) {
						Singletons.lootWindow.updateTitle();
						Singletons.lootWindow.updateItemAnims();
					}
					else {
						Singletons.lootWindow.show(null);
					}

					AnimObject.gfx.requestFocus(selectAnim);
					break;
				case ServiceType.MarketSquare:
					// Eight merchant entries, in the order the selector index is cast to Merchant.
					List<string> merchantData = new System.Collections.Generic.List<string>();
					merchantData.Add(Localization.getString(StrCat.GUITown, "Weaponsmith"));
					merchantData.Add(Localization.getString(StrCat.GUITown, "Armoursmith 1"));
					merchantData.Add(Localization.getString(StrCat.GUITown, "Armoursmith 2"));
					merchantData.Add(Localization.getString(StrCat.GUITown, "Shieldsmith"));
					merchantData.Add(Localization.getString(StrCat.GUITown, "Arrowsmith"));

					merchantData.Add(Localization.getString(StrCat.GUITown, "Jewelsmith"));
					merchantData.Add(Localization.getString(StrCat.GUITown, "Arcanist"));
					merchantData.Add(Localization.getString(StrCat.GUITown, "Provisioner"));
					
					selectAnim.setData(merchantData, (int)merchant);
					
					// The loot window lists the chosen merchant's goods, while the inventory
					// window opens in Buy mode.
					Singletons.lootWindow.setItemArray(Singletons.getMerchandise(merchant));
					
					setDescription(Localization.getString(StrCat.GUIDesc, Localization.MARKET_SQUARE));
					Singletons.inventoryWindow.show(InventoryMode.Buy);
					
					if (Singletons.lootWindow.isShown()) {
						Singletons.lootWindow.updateTitle();
						Singletons.lootWindow.updateItemAnims();
					}
					else {
						Singletons.lootWindow.show(null);
					}

					AnimObject.gfx.requestFocus(selectAnim);
					break;
				case ServiceType.LeosWorkshop:
					// Eleven workshop categories, in the order the selector index is cast to
					// Craftable.
					List<string> craftableData = new System.Collections.Generic.List<string>();
					craftableData.Add(Localization.getString(StrCat.GUITown, "One-handed"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Two-handed"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Thrown"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Ranged"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Shields"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Armours"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Helmets"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Spaulders"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Vambraces"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Gloves"));
					craftableData.Add(Localization.getString(StrCat.GUITown, "Boots"));
					
					selectAnim.setData(craftableData, (int)craftable);
					
					Singletons.lootWindow.setItemArray(Achievements.getCraftables(craftable));

					// The workshop description is replaced by the stored materials list only when
					// the selector changes, in handleInputEvent.
					setDescription(Localization.getString(StrCat.GUIDesc, Localization.LEOS_WORKSHOP));
					Singletons.inventoryWindow.show(InventoryMode.Craft);
					
					if (Singletons.lootWindow.isShown()) {
						Singletons.lootWindow.updateTitle();
						Singletons.lootWindow.updateItemAnims();
					}
					else {
						Singletons.lootWindow.show(null);
					}

					AnimObject.gfx.requestFocus(selectAnim);
					break;
			}

			// Made visible last, after the loot and inventory windows are set up; ServiceWindow
			// only closes other windows when visibility is set false.
			setVisible(true);
		}

		public void updateStoredItems()
		{
			// Builds one line per stored material, each as the stored count, " x " and the
			// material's name, under a heading line.
			string text =
				Localization.getString(StrCat.GUITown, "STORED MATERIALS:") + "\n" +
				Statistics.get(Statistic.TITHRIL_STORED) + " x " + Localization.getString(StrCat.ToolNames, "Tithril Ore") + "\n" +
				Statistics.get(Statistic.BEARSKIN_STORED) + " x " + Localization.getString(StrCat.ToolNames, "Bearskin") + "\n" +
				Statistics.get(Statistic.FLEXWEAVE_STORED) + " x " + Localization.getString(StrCat.ToolNames, "Flexweave") + "\n" +
				Statistics.get(Statistic.HARDWOOD_STORED) + " x " + Localization.getString(StrCat.ToolNames, "Hardwood") + "\n" +
				Statistics.get(Statistic.SCRAP_STORED) + " x " + Localization.getString(StrCat.ToolNames, "Scrap") + "\n" +
				Statistics.get(Statistic.SOULS_STORED) + " x " + Localization.getString(StrCat.ToolNames, "Soul Gem") + "\n";

			setDescription(text);
		}

		/// <summary>
		/// Handles an input event.
		/// </summary>
		public override void handleInputEvent(InputEvent e)
		{
			if (e.getID() == InputEvent.ACTION_EVENT)
			{
				string cmd = e.getText();

				if (cmd != null) {
					// Forward and backward do the same thing here: both switch the inventory
					// window to the other mode of its pair.
					if (cmd.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0 || cmd.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0) 
					{
						if (e.getSource() == selectAnim) {
							// Each pair flips one way or the other, and the tooltip follows the
							// side now active: the inventory item for Sell, Store and Stash, the
							// loot item for Buy, Craft and Fetch.
							if (Singletons.inventoryWindow.getMode() == InventoryMode.Buy) {
								Singletons.inventoryWindow.setMode(InventoryMode.Sell);
								Singletons.lootTipWindow.setItem(Singletons.inventoryWindow.getItem());
							}
							else if (Singletons.inventoryWindow.getMode() == InventoryMode.Sell) {
								Singletons.inventoryWindow.setMode(InventoryMode.Buy);
								Singletons.lootTipWindow.setItem(Singletons.lootWindow.getItem());
							}

							else if (Singletons.inventoryWindow.getMode() == InventoryMode.Craft)
							{
								Singletons.inventoryWindow.setMode(InventoryMode.Store);
								Singletons.lootTipWindow.setItem(Singletons.inventoryWindow.getItem());
							}
							else if (Singletons.inventoryWindow.getMode() == InventoryMode.Store)
							{
								Singletons.inventoryWindow.setMode(InventoryMode.Craft);
								Singletons.lootTipWindow.setItem(Singletons.lootWindow.getItem());
							}

							else if (Singletons.inventoryWindow.getMode() == InventoryMode.Fetch) {
								Singletons.inventoryWindow.setMode(InventoryMode.Stash);
								Singletons.lootTipWindow.setItem(Singletons.inventoryWindow.getItem());
							}
							else if (Singletons.inventoryWindow.getMode() == InventoryMode.Stash) {
								Singletons.inventoryWindow.setMode(InventoryMode.Fetch);
								Singletons.lootTipWindow.setItem(Singletons.lootWindow.getItem());
							}
						}
					}
					else if (cmd.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0) {
						((TownWindow)getParent()).handleInputEvent(e);
						// Escape is passed to the town window, then focus moves to the game
						// screen.
						AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
					}
				}
				else {
					// An activation from the selector means its choice changed, so the matching
					// field is updated and the loot window reloaded.
					if (e.getSource() == selectAnim) {
						/* Player stash. */
						if (type == ServiceType.PlayerStash)
						{
							// Saved in the field so the next show opens on this box.
							stashBox = (StashBox)selectAnim.getIndex();
							Singletons.lootWindow.setItemArray(Singletons.getStashBox(stashBox));
						}
						/* Market square. */
						else if (type == ServiceType.MarketSquare)
						{
							merchant = (Merchant)selectAnim.getIndex();
							Singletons.lootWindow.setItemArray(Singletons.getMerchandise(merchant));
						}
						/* Leo's workshop. */
						else if (type == ServiceType.LeosWorkshop)
						{
							craftable = (Craftable)selectAnim.getIndex();
							Singletons.lootWindow.setItemArray(Achievements.getCraftables(craftable));
							// In the workshop the description also switches to the stored
							// materials list.
							updateStoredItems();
						}
					}
				}
			}
			else
			{
				// These key and mouse-move events are passed straight to the parent town window.
				if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_RELEASED ||
					e.getID() == InputEvent.KEY_HELD_DOWN || e.getID() == InputEvent.MOUSE_MOVED)
				{
					((TownWindow)getParent()).handleInputEvent(e);
				}
				else if (e.getID() == InputEvent.MOUSE_RELEASED && e.getButton() == InputEvent.LEFT_BUTTON)
				{
					/* Close button. */
					if (e.getX() >= 400 && e.getX() < 890 && e.getY() >= -440 && e.getY() < 60)
					{
						// A left button release inside this region closes the window through the
						// town window, then focus returns to the town window's target.
						Singletons.townWindow.hideCurrentWindow();
						AnimObject.gfx.requestFocus(Singletons.townWindow.getFocusTarget());
					}
				}
				else if (e.getID() == InputEvent.FOCUS_LOST)
				{
					/* Lost because another window gained it? */
					if (AnimObject.gfx.getFocusRequester() == null &&
						AnimObject.gfx.getMouseOver() != Singletons.lootWindow &&
						AnimObject.gfx.getMouseOver() != Singletons.inventoryWindow ||
						AnimObject.gfx.getFocusRequester() == Singletons.gameScreen.getFocusTarget(true))
					{
						/* Keep focus. */
						AnimObject.gfx.cancelFocusRequest();
					}
				}
			}
		}
	}
}
