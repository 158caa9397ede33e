/*
 * Builds and animates a tooltip panel that describes one item, stacking text rows and icons whose
 * content depends on the item, the player's state and the inventory window's mode. The constructor
 * creates every child once, all hidden. setItem then fills, places and shows only the rows that
 * apply, widening the window for a long title and growing its height by how far its row cursor
 * moved. show and hide run scale tweens through one Mutator, and handleAnimEvent clears the item
 * once a shrink ends. Because setItem ignores a repeat of the current item, refresh must be called
 * when that same item's state changes.
 */
namespace Rogue.Gfx.Anims {
	using System;
	using Rogue.Logic.Items;
	using Rogue.Logic.Knowledge;
	using Rogue.Gfx.Windows;
	using UnityEngine;
	using Jaldalin.Gfx;
	using Jaldalin.Gfx.Anims;
	
	
	/// <summary>
	/// Listens to its own animation events so it can finish a hide once the shrink tween ends.
	/// </summary>
	public class LootTipWindow : WindowAnim , AnimListener {
		
		/// <summary>
		/// Smallest width. A long title widens the window past it, but the window never gets
		/// narrower than this.
		/// </summary>
		private const int MIN_WIDTH = 384;
		
		/// <summary>
		/// Base height for an item with no optional rows. setItem adds the distance the row cursor
		/// moved below CONTENT_Y.
		/// </summary>
		private const int MIN_HEIGHT = 152;
		
		private const int HRZ_MARGIN = 16;
		
		private const int VRT_MARGIN = 8;
		
		/// <summary>
		/// Y of the first row under the title. The status row always stays here, and the other rows
		/// are moved down from it.
		/// </summary>
		private const int CONTENT_Y = 52;
		
		/// <summary>
		/// Extra gap added after each multi-line block and after the material or set-bonus list.
		/// </summary>
		private const int LINE_OFFSET = 8;
		
		/// <summary>
		/// 32 pixels. It is the step per material or set line, the per-line step of property,
		/// enchant and poison blocks (written there as VRT_MARGIN * 4), and the padding added to
		/// the title width and taken off wrap widths.
		/// </summary>
		private const int LINE_HEIGHT = LootTipWindow.VRT_MARGIN * 4;
		
		private const int DESC_HEIGHT = LootTipWindow.VRT_MARGIN * 12;
		
		// materials
		private const int MATERIALS = 6;
		
		/// <summary>
		/// Shows the item's localized name at the top margin. Its font and size are also used to
		/// measure the window width.
		/// </summary>
		private TextAnim titleText;
		
		/// <summary>
		/// Never moved by setItem, so it always sits at CONTENT_Y. Its tint is recomputed for each
		/// item.
		/// </summary>
		private TextAnim statusText;
		
		/// <summary>
		/// Wrapped to the window width minus 32, and given a fixed 104-pixel block whatever its
		/// line count.
		/// </summary>
		private TextAnim effectText;
		
		private TextAnim cooldownText;
		
		/// <summary>
		/// Multi-line property text from the item. Its height is derived from its newline count.
		/// </summary>
		private TextAnim properties;
		
		private TextAnim enchantText;
		
		private TextAnim poisonText;
		
		/// <summary>
		/// Six reusable rows. In Craft mode, for an item the loot window holds, they show the
		/// material list. Otherwise they show set-bonus lines, and unused slots are hidden.
		/// </summary>
		private TextAnim[] materials;
		
		/// <summary>
		/// Placed at the final cursor position. It does not advance the cursor, so it never adds
		/// height.
		/// </summary>
		private TextAnim description;
		
		/// <summary>
		/// Its X is recomputed per item from the measured width of the cost string, so it sits
		/// beside the cost text.
		/// </summary>
		private ImageAnim costIcon;
		
		private TextAnim costText;
		
		/// <summary>
		/// Shown only for cursed or dispellable items when the player knows the SIXTH_SENSE talent.
		/// </summary>
		private ImageAnim sixthSense;
		
		/// <summary>
		/// Item currently described. It is null while the window is empty or after a hide has
		/// finished.
		/// </summary>
		private Item item;
		
		/// <summary>
		/// Runs this window's scale tweens. show and hide each clear and replace whatever tween is
		/// running.
		/// </summary>
		private Mutator scaler;
		
		/// <summary>
		/// True from show until hide. It becomes false as soon as the shrink starts, while the
		/// window is still visible.
		/// </summary>
		private bool shown = false;
		
		/// <summary>
		/// Starting X shifts by half the screen width's difference from 1920; on a 2560-wide
		/// screen, for example, 539 + 640 / 2 = 859. Y takes one of two fixed values depending on
		/// whether the screen is at least 1200 high.
		/// </summary>
		public LootTipWindow() : 
				base("LootTipWindow", AnimObject.DEFAULT_TOOL_TIP, 539 + (AnimObject.screenWidth - 1920) / 2, AnimObject.screenHeight >= 1200 ? 493 : 373, LootTipWindow.MIN_WIDTH, LootTipWindow.MIN_HEIGHT, AnimObject.Align.BottomRight) {
			// Starts hidden at scale zero, so the first show grows the window from nothing.
			this.setVisible(false);
			this.setZOffset(1.2f);
			this.setScale(0);
			// title
			this.titleText = new TextAnim("TitleText", LootTipWindow.HRZ_MARGIN, LootTipWindow.VRT_MARGIN, null, FontDefines.DEFAULT_FONT, LootTipWindow.VRT_MARGIN * 4, AnimObject.Align.TopLeft);
			this.titleText.setTintColor(ColorDefines.ORANGE);
			this.titleText.setVisible(false);
			// text
			this.addChild(this.titleText);
			// Every row below the title starts at CONTENT_Y and hidden. setItem moves each row it
			// shows to the current cursor.
			this.statusText = new TextAnim("StatusText", LootTipWindow.HRZ_MARGIN, LootTipWindow.CONTENT_Y, null, FontDefines.DEFAULT_FONT, 25, AnimObject.Align.TopLeft);
			this.statusText.setTintColor(ColorDefines.WHITE);
			this.statusText.setVisible(false);
			// text
			this.addChild(this.statusText);
			this.effectText = new TextAnim("EffectText", LootTipWindow.HRZ_MARGIN, LootTipWindow.CONTENT_Y, null, FontDefines.DEFAULT_FONT, 23, AnimObject.Align.TopLeft);
			this.effectText.setTintColor(ColorDefines.DESC);
			this.effectText.setVisible(false);
			// text
			this.addChild(this.effectText);
			this.cooldownText = new TextAnim("CooldownText", LootTipWindow.HRZ_MARGIN, LootTipWindow.CONTENT_Y, null, FontDefines.DEFAULT_FONT, 25, AnimObject.Align.TopLeft);
			this.cooldownText.setTintColor(ColorDefines.RED);
			this.cooldownText.setVisible(false);
			// text
			this.addChild(this.cooldownText);
			this.properties = new TextAnim("Properties", LootTipWindow.HRZ_MARGIN, LootTipWindow.CONTENT_Y, null, FontDefines.DEFAULT_FONT, 25, AnimObject.Align.TopLeft);
			this.properties.setTintColor(ColorDefines.WHITE);
			this.properties.setVisible(false);
			// text
			this.addChild(this.properties);
			this.enchantText = new TextAnim("EnchantText", LootTipWindow.HRZ_MARGIN, LootTipWindow.CONTENT_Y, null, FontDefines.DEFAULT_FONT, 25, AnimObject.Align.TopLeft);
			this.enchantText.setTintColor(ColorDefines.ENCHANT);
			this.enchantText.setVisible(false);
			// text
			this.addChild(this.enchantText);
			this.poisonText = new TextAnim("PoisonText", LootTipWindow.HRZ_MARGIN, LootTipWindow.CONTENT_Y, null, FontDefines.DEFAULT_FONT, 25, AnimObject.Align.TopLeft);
			this.poisonText.setTintColor(ColorDefines.POISON);
			this.poisonText.setVisible(false);
			// text
			this.addChild(this.poisonText);
			// Slots match the six material kinds in setItem by index, with the soul gem last.
			this.materials = new TextAnim[LootTipWindow.MATERIALS];
			for (int i = 0; (i < this.materials.Length); i++) {
				this.materials[i] = new TextAnim(("Materials" + i), LootTipWindow.HRZ_MARGIN, LootTipWindow.CONTENT_Y, null, FontDefines.DEFAULT_FONT, 25, AnimObject.Align.TopLeft);
				this.materials[i].setVisible(false);
				// text
				this.addChild(this.materials[i]);
			}
			this.description = new TextAnim("Description", LootTipWindow.HRZ_MARGIN, LootTipWindow.CONTENT_Y, null, FontDefines.DEFAULT_FONT, 23, AnimObject.Align.TopLeft);
			// text
			this.description.setTintColor(ColorDefines.DESC);
			this.description.setVisible(false);
			this.addChild(this.description);
			// cost icon
			this.costIcon = new ImageAnim("CostIcon", ImageDefines.STATUS_ICONS, LootTipWindow.HRZ_MARGIN, LootTipWindow.VRT_MARGIN, 4, 2, AnimObject.Align.BottomRight);
			this.costIcon.setImageIndex(5, 0, 0);
			this.costIcon.setVisible(false);
			// icon
			this.addChild(this.costIcon);
			// cost
			this.costText = new TextAnim("CostText", LootTipWindow.HRZ_MARGIN, LootTipWindow.VRT_MARGIN + 1, null, FontDefines.DEFAULT_FONT, 30, AnimObject.Align.BottomRight);
			this.costText.setTintColor(ColorDefines.GOLD);
			this.costText.setVisible(false);
			// text
			this.addChild(this.costText);
			// The offsets work out to -24 and -88, that is, three and eleven vertical margins,
			// measured against TopRight alignment.
			this.sixthSense = new ImageAnim("SixthSense", ImageDefines.PORTRAITS, (LootTipWindow.VRT_MARGIN * -3), (LootTipWindow.VRT_MARGIN * -11), 2, 1, AnimObject.Align.TopRight);
			this.sixthSense.setImageIndex(1, 0, 0);
			this.sixthSense.setVisible(false);
			// image
			this.addChild(this.sixthSense);
			// The tween driver and self-listener are created after all children exist. Without the
			// listener, a hide would shrink the window but never clear or hide it.
			this.scaler = new Mutator(this);
			this.addAnimListener(this);
		}
		
		/// <summary>
		/// Reports the requested state, not visibility: it turns false as soon as hide starts the
		/// shrink.
		/// </summary>
		public bool isShown() {
			return this.shown;
		}
		
		public Item getItem() {
			return this.item;
		}
		
		/// <summary>
		/// Rebuilds every row for a new item and resizes the window. A call with the item already
		/// held does nothing, so use refresh after that item's state changes.
		/// </summary>
		public void  setItem(Item item) {
			if ((item != this.item)) {
				this.item = item;
				// Null hides every child and returns the window to its minimum size.
				if ((item == null)) {
					this.item = item;
					this.titleText.setVisible(false);
					this.statusText.setVisible(false);
					this.effectText.setVisible(false);
					this.cooldownText.setVisible(false);
					this.enchantText.setVisible(false);
					this.poisonText.setVisible(false);
					for (int i = 0; (i < this.materials.Length); i++) {
						this.materials[i].setVisible(false);
					}
					this.properties.setVisible(false);
					this.description.setVisible(false);
					this.costIcon.setVisible(false);
					this.costText.setVisible(false);
					this.sixthSense.setVisible(false);
					this.setSize(LootTipWindow.MIN_WIDTH, LootTipWindow.MIN_HEIGHT);
				} else {
					// Only the title can widen the window. A name measuring 400 gives 400 + 32 =
					// 432, which beats 384, so wrapped rows then wrap at 432 - 32 = 400.
					int width = LootTipWindow.MIN_WIDTH;
					// measure title
					string name = item.getLocalizedName();
					int nameWidth = TextAnim.getTextWidth(name, this.titleText.getFont(), this.titleText.getFontSize()) + LootTipWindow.LINE_HEIGHT;
					if ((nameWidth > LootTipWindow.MIN_WIDTH)) {
						width = nameWidth;
					}
					// contentY acts as a cursor. Each shown row is placed at it and pushes it
					// down, while hidden rows add nothing.
					int height = LootTipWindow.MIN_HEIGHT;
					int contentY = LootTipWindow.CONTENT_Y;
					// title
					string str = null;
					this.titleText.setText(name);
					this.titleText.setVisible(true);
					// status
					str = this.getStatusString();
					if ((str != null)) {
						this.statusText.setTintColor(this.getStatusColor());
						this.statusText.setText(str);
						this.statusText.setVisible(true);
						contentY += (LootTipWindow.VRT_MARGIN * 5);
					} else {
						this.statusText.setVisible(false);
					}
					// effect
					str = this.getEffectString();
					if ((str != null)) {
						this.effectText.setText(str, width - LootTipWindow.LINE_HEIGHT);
						this.effectText.setY(contentY);
						this.effectText.setVisible(true);
						contentY += (LootTipWindow.VRT_MARGIN * 13);
					} else {
						this.effectText.setVisible(false);
					}
					// cooldown
					str = this.getCooldownString();
					if ((str != null)) {
						this.cooldownText.setText(str);
						this.cooldownText.setY(contentY);
						this.cooldownText.setVisible(true);
						contentY += (LootTipWindow.VRT_MARGIN * 5);
					} else {
						this.cooldownText.setVisible(false);
					}
					// properties
					str = item.getLootTipString();
					if ((str != null)) {
						this.properties.setText(str);
						this.properties.setY(contentY);
						this.properties.setVisible(true);
						contentY += ((this.getLineCount(str) * LootTipWindow.VRT_MARGIN * 4) + LootTipWindow.LINE_OFFSET);
					} else {
						this.properties.setVisible(false);
					}
					// enchants
					str = this.getEnchantString();
					if ((str != null)) {
						this.enchantText.setText(str);
						this.enchantText.setY(contentY);
						this.enchantText.setVisible(true);
						contentY += ((this.getEnchantCount(item) * LootTipWindow.VRT_MARGIN * 4) + LootTipWindow.LINE_OFFSET);
					} else {
						this.enchantText.setVisible(false);
					}
					// poisons
					str = this.getPoisonString();
					if ((str != null)) {
						this.poisonText.setText(str);
						this.poisonText.setY(contentY);
						this.poisonText.setVisible(true);
						contentY += ((this.getPoisonCount(item) * LootTipWindow.VRT_MARGIN * 4) + LootTipWindow.LINE_OFFSET);
					} else {
						this.poisonText.setVisible(false);
					}
					// recipe components
					if ((Singletons.inventoryWindow.getMode() == InventoryMode.Craft) && Singletons.lootWindow.contains(item)) {
						Schematic schematic = Achievements.getSchematic(item.getName());
						if (schematic != Schematic.UNDEFINED) {
							SchemaData data = Achievements.getSchemaData(schematic);
							// Only the wizard staff needs a soul gem, as a sixth material with a
							// count of one.
							int soul = ((schematic == Schematic.WIZARD_STAFF) ? 1 : 0);
							// mats, stored and names share one index order with six entries each,
							// matching the six material slots.
							int[] mats = new int[] {data.tithril, data.bearskin, data.flexweave, data.hardwood, data.scrap, soul};
							int[] stored = new int[] {Statistics.get(Statistic.TITHRIL_STORED), Statistics.get(Statistic.BEARSKIN_STORED), Statistics.get(Statistic.FLEXWEAVE_STORED), Statistics.get(Statistic.HARDWOOD_STORED), Statistics.get(Statistic.SCRAP_STORED), Statistics.get(Statistic.SOULS_STORED)};
							string[] names = new string[] {(data.tithril + " x " + Localization.getString(StrCat.ToolNames, "Tithril Ore")), (data.bearskin + " x " + Localization.getString(StrCat.ToolNames, "Bearskin")), (data.flexweave + " x " + Localization.getString(StrCat.ToolNames, "Flexweave")), (data.hardwood + " x " + Localization.getString(StrCat.ToolNames, "Hardwood")), (data.scrap + " x " + Localization.getString(StrCat.ToolNames, "Scrap")), (soul + " x " + Localization.getString(StrCat.ToolNames, "Soul Gem"))};
							for (int i = 0; (i < this.materials.Length); i++) {
								// Only needed materials get a row: orange when enough is stored,
								// grey otherwise. Needing 3 hardwood with 2 stored, for example,
								// gives a grey row.
								if ((mats[i] > 0)) {
									if ((stored[i] >= mats[i])) {
										this.materials[i].setTintColor(ColorDefines.ORANGE);
									} else {
										this.materials[i].setTintColor(ColorDefines.GREY_EDGE);
									}
									this.materials[i].setText(names[i]);
									this.materials[i].setY(contentY);
									this.materials[i].setVisible(true);
									contentY += LootTipWindow.LINE_HEIGHT;
								} else {
									this.materials[i].setVisible(false);
								}
							}
						} else {
							for (int i = 0; (i < this.materials.Length); i++) {
								this.materials[i].setVisible(false);
							}
						}
						// This gap is added even when the schematic is undefined and no material
						// row is shown.
						contentY += LootTipWindow.LINE_OFFSET;
					} else {
						// At most three set lines come back, so the six slots always suffice. Any
						// leftover slots are hidden.
						LootTipWindow.ItemSetData[] sdatas = this.getItemSetData(item);
						if ((sdatas != null)) {
							for (int i = 0; (i < sdatas.Length); i++) {
								this.materials[i].setTintColor(sdatas[i].color);
								this.materials[i].setText(sdatas[i].text);
								this.materials[i].setY(contentY);
								this.materials[i].setVisible(true);
								contentY += LootTipWindow.LINE_HEIGHT;
							}
							for (int i = sdatas.Length; (i < this.materials.Length); i++) {
								this.materials[i].setVisible(false);
							}
							contentY += LootTipWindow.LINE_OFFSET;
						} else {
							for (int i = 0; (i < this.materials.Length); i++) {
								this.materials[i].setVisible(false);
							}
						}
					}
					// description
					str = item.getDesc();
					if ((str != null)) {
						this.description.setText(str, (width - LootTipWindow.LINE_HEIGHT));
						this.description.setY(contentY);
						this.description.setVisible(true);
					} else {
						this.description.setVisible(false);
					}
					// trade cost
					if ((item is Coin) == false) {
						string cost = null;
						if ((Singletons.inventoryWindow.getMode() == InventoryMode.Craft)) {
							cost = ("" + item.getTradeCost());
						} else if ((Singletons.inventoryWindow.getMode() == InventoryMode.Repair)) {
							if ((item.getRepairCost() > 0)) {
								cost = ("" + item.getRepairCost());
							}
						} else if ((Singletons.inventoryWindow.getMode() == InventoryMode.Identify)) {
							if ((item.getIdentifyCost() > 0)) {
								cost = ("" + item.getIdentifyCost());
							}
						} else if ((Singletons.inventoryWindow.getMode() == InventoryMode.Enchant)) {
							if ((item.getEnchantCost() > 0)) {
								cost = ("" + item.getEnchantCost());
							}
						} else if (item.isIdentified()) {
							int tradeCost = item.getTradeCost();
							if ((item.isStatic() == false) && (tradeCost > 0)) {
								cost = ("" + tradeCost);
							}
						} else {
							cost = "?";
						}
						if ((cost != null)) {
							int costWidth = TextAnim.getTextWidth(cost, this.costText.getFont(), this.costText.getFontSize());
							// For cost text 36 wide, the icon offset is 16 + 36 + 4 = 56. That
							// exceeds the text's 16 by the text width plus four.
							this.costIcon.setX(LootTipWindow.HRZ_MARGIN + costWidth + (LootTipWindow.VRT_MARGIN / 2));
							this.costIcon.setVisible(true);
							this.costText.setText(cost);
							this.costText.setVisible(true);
						} else {
							this.costIcon.setVisible(false);
							this.costText.setVisible(false);
						}
					} else {
						this.costIcon.setVisible(false);
						this.costText.setVisible(false);
					}
					if ((((item.isCursed() || item.isDispellable()) && Singletons.player.isTalentKnown(Talents.SIXTH_SENSE))) == false) {
						this.sixthSense.setVisible(false);
					} else {
						this.sixthSense.setVisible(true);
					}
					height += (contentY - LootTipWindow.CONTENT_Y);
					this.setSize(width, height);
					// Runs after setSize and passes each child its own current X and Y, so no
					// coordinate changes here. Whatever setPosition does beyond storing them now
					// happens against the final window size.
					this.titleText.setPosition(this.titleText.getX(), this.titleText.getY());
					this.statusText.setPosition(this.statusText.getX(), this.statusText.getY());
					this.effectText.setPosition(this.effectText.getX(), this.effectText.getY());
					this.cooldownText.setPosition(this.cooldownText.getX(), this.cooldownText.getY());
					this.enchantText.setPosition(this.enchantText.getX(), this.enchantText.getY());
					this.poisonText.setPosition(this.poisonText.getX(), this.poisonText.getY());
					for (int i = 0; (i < this.materials.Length); i++) {
						this.materials[i].setPosition(this.materials[i].getX(), this.materials[i].getY());
					}
					this.properties.setPosition(this.properties.getX(), this.properties.getY());
					this.description.setPosition(this.description.getX(), this.description.getY());
					this.costIcon.setPosition(this.costIcon.getX(), this.costIcon.getY());
					this.costText.setPosition(this.costText.getX(), this.costText.getY());
					this.sixthSense.setPosition(this.sixthSense.getX(), this.sixthSense.getY());
				}
			}
		}
		
		/// <summary>
		/// Clears the stored item first so setItem's same-item check cannot skip the rebuild. With
		/// no item held, this does nothing.
		/// </summary>
		public void refresh() {
			Item item = this.item;
			this.item = null;
			this.setItem(item);
		}
		
		/// <summary>
		/// Always restarts the grow tween from the current scale, so a show during a shrink turns
		/// it around from where it is. Visibility is switched on immediately.
		/// </summary>
		public void  show() {
			this.shown = true;
			this.scaler.stop();
			this.scaler.clearMutations();
			this.scaler.addMutation(new Mutation(150, new Scale(this.getScaleX(), this.getScaleY()), new Scale(1, 1)));
			this.scaler.start();
			this.setVisible(true);
		}
		
		/// <summary>
		/// Acts only while shown, so repeated calls do not restart the shrink. The window stays
		/// visible until handleAnimEvent sees the tween end at scale zero.
		/// </summary>
		public void  hide() {
			if (this.shown) {
				this.shown = false;
				this.scaler.stop();
				this.scaler.clearMutations();
				this.scaler.addMutation(new Mutation(150, new Scale(this.getScaleX(), this.getScaleY()), new Scale(0, 0)));
				this.scaler.start();
			}
		}
		
		/// <summary>
		/// An ended animation at X scale 0 completes a hide: the window is hidden and setItem(null)
		/// resets the rows and size. A grow tween ends at scale 1, so it never triggers this.
		/// </summary>
		public void  handleAnimEvent(AnimEvent e) {
			if ((e.getID() == AnimEvent.ANIM_ENDED) && (this.getScaleX() == 0)) {
				this.setVisible(false);
				this.setItem(null);
			}
		}
		
		/// <summary>
		/// Follows the same priority as the status string: unique first, then a tome whose spell
		/// the player knows, otherwise white.
		/// </summary>
		private UnityEngine.Color32 getStatusColor() {
			if ((this.item != null)) {
				if (this.item.isUnique()) {
					return ColorDefines.UNIQUE;
				} else if ((this.item is Tome) && Singletons.player.isSpellKnown(((Tome) (this.item)).getSpell())) {
					return ColorDefines.ENCHANT;
				}
			}
			return ColorDefines.WHITE;
		}
		
		/// <summary>
		/// Returns the first matching label, or null so setItem hides the row and adds no height.
		/// Unique items get a suffix: the legendary effect name, or Blessed when there is none, for
		/// unbreakable items; otherwise Cursed, Blessed or Damaged. Non-unique checks run in order:
		/// unidentified, unenchantable shirt or hood, known tome, crafting tool.
		/// </summary>
		private string getStatusString() {
			if ((this.item != null)) {
				if (this.item.isUnique()) {
					if (this.item.isUnbreakable()) {
						string effectName = ((Legendary) (this.item)).getLegendaryEffectName();
						if ((effectName != null)) {
							return (Localization.getString(StrCat.LootTips, "Legendary Item") + (" (" + (effectName + ")")));
						} else {
							return (Localization.getString(StrCat.LootTips, "Legendary Item") + (" (" + (Localization.getString(StrCat.LootTips, "Blessed") + ")")));
						}
					} else if (this.item.isCursed()) {
						return (Localization.getString(StrCat.LootTips, "Unique Item") + (" (" + (Localization.getString(StrCat.LootTips, "Cursed") + ")")));
					} else if (this.item.isBlessed()) {
						return (Localization.getString(StrCat.LootTips, "Unique Item") + (" (" + (Localization.getString(StrCat.LootTips, "Blessed") + ")")));
					} else if (this.item.isDamaged()) {
						return (Localization.getString(StrCat.LootTips, "Unique Item") + (" (" + (Localization.getString(StrCat.LootTips, "Damaged") + ")")));
					} else {
						return Localization.getString(StrCat.LootTips, "Unique Item");
					}
				} else if (this.item.isIdentified() == false) {
					return Localization.getString(StrCat.LootTips, "Unidentified");
				} else if ((this.item is Armour) && ((Armour) (this.item)).isShirtOrHood() && Singletons.player.isShirtEnchantable() == false) {
					return Localization.getString(StrCat.LootTips, "Cannot be enchanted");
				} else if ((this.item is Tome) && Singletons.player.isSpellKnown(((Tome) (this.item)).getSpell())) {
					return Localization.getString(StrCat.LootTips, "Already known");
				} else if ((this.item is Tool) && (((Tool) (this.item)).getSubType() == Tool.CRAFTING_ITEM)) {
					return Localization.getString(StrCat.LootTips, "Crafting Item");
				}
			}
			return null;
		}
		
		/// <summary>
		/// Only unbreakable items yield text, taken from their legendary effect description.
		/// </summary>
		private string getEffectString() {
			if (this.item.isUnbreakable()) {
				return ((Legendary) (this.item)).getLegendaryEffectDesc();
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// Amulet, Weapon and Tool are tested in that order, and the first positive cooldown is
		/// used. If none is positive, the method returns null.
		/// </summary>
		private string getCooldownString() {
			if ((this.item != null)) {
				int cooldown = ((this.item is Amulet) && (((Amulet) (this.item)).getCooldown() > 0) ? ((Amulet) (this.item)).getCooldown() : ((this.item is Weapon) && (((Weapon) (this.item)).getCooldown() > 0) ? ((Weapon) (this.item)).getCooldown() : ((this.item is Tool) && (((Tool) (this.item)).getCooldown() > 0) ? ((Tool) (this.item)).getCooldown() : 0)));
				if ((cooldown > 0)) {
					return Localization.getString(StrCat.LootTips, "Cooldown: %d turns", new object[] {cooldown});
				}
			}
			return null;
		}
		
		/// <summary>
		/// Joins one loot-tip name per enchant index with newlines; a count of 3, for example,
		/// gives names for indices 0, 1 and 2 on three lines. A count of zero gives null.
		/// </summary>
		private string getEnchantString() {
			if ((this.item is Enchantable)) {
				long enchant = ((Enchantable) (this.item)).getEnchant();
				int count = Enchants.getEnchantCount(enchant);
				if ((count > 0)) {
					string str = Enchants.getLootTipName(enchant, 0, this.item);
					for (int i = 1; (i < count); i++) {
						str = str + "\n" + Enchants.getLootTipName(enchant, i, this.item);
					}
					return str;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Only the first poison line carries the item's potency in parentheses. Later lines are
		/// bare names.
		/// </summary>
		private string getPoisonString() {
			if ((this.item is Poisonable)) {
				long poison = ((Poisonable) (this.item)).getPoison();
				int count = Poisons.getPoisonCount(poison);
				if ((count > 0)) {
					string str = Poisons.getLootTipName(poison, 0) + " (" + ((Poisonable) (this.item)).getPotency() + ")";
					for (int i = 1; (i < count); i++) {
						str = str + "\n" + Poisons.getLootTipName(poison, i);
					}
					return str;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns one more than the number of newline characters, so two newlines give 3. An empty
		/// string gives 1, and null gives 0.
		/// </summary>
		private int getLineCount(string str) {
			if ((str != null)) {
				return str.Split('\n').Length;
			}
			return 0;
		}
		
		/// <summary>
		/// Uses the same count as getEnchantString, so the reserved height matches the lines drawn.
		/// </summary>
		private int getEnchantCount(Item item) {
			if ((item is Enchantable)) {
				return Enchants.getEnchantCount(((Enchantable) (item)).getEnchant());
			}
			return 0;
		}
		
		/// <summary>
		/// Uses the same count as getPoisonString, so the reserved height matches the lines drawn.
		/// </summary>
		private int getPoisonCount(Item item) {
			if ((item is Poisonable)) {
				return Poisons.getPoisonCount(((Poisonable) (item)).getPoison());
			}
			return 0;
		}
		
		/// <summary>
		/// Matches the item name by substring in a fixed order and returns a header with the count
		/// from getSetItemCount and the needed count, followed by bonus lines. It returns null when
		/// no set matches. Colours turn silver once the count reaches the threshold and stay grey
		/// below it.
		/// </summary>
		private LootTipWindow.ItemSetData[] getItemSetData(Item item) {
			// Weapons and shields cover six sets, each needing six pieces.
			if (((item is Weapon) || (item is Shield))) {
				if ((item.getName().IndexOf("Celestial") >= 0)) {
					int count = Singletons.player.getSetItemCount("Celestial", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Auto clearcast (Celestial).")), col)};
				} else if ((item.getName().IndexOf("Draconic") >= 0)) {
					int count = Singletons.player.getSetItemCount("Draconic", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Auto clearcast (Draconic).")), col)};
				} else if ((item.getName().IndexOf("Infernal") >= 0)) {
					int count = Singletons.player.getSetItemCount("Infernal", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Auto clearcast (Infernal).")), col)};
				} else if ((item.getName().IndexOf("Arcane") >= 0)) {
					int count = Singletons.player.getSetItemCount("Arcane", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Increase set bonus to 75%.")), col)};
				} else if ((item.getName().IndexOf("Bestial") >= 0)) {
					int count = Singletons.player.getSetItemCount("Bestial", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Auto clearcast (Bestial).")), col)};
				} else if ((item.getName().IndexOf("Abyssal") >= 0)) {
					int count = Singletons.player.getSetItemCount("Abyssal", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Auto clearcast (Abyssal).")), col)};
				}
			} else if (((item is Armour) || (item is Addon))) {
				if ((item.getName().IndexOf("Padded") >= 0)) {
					int count = Singletons.player.getSetItemCount("Padded", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Re-roll failed snare checks.")), col)};
				} else if ((item.getName().IndexOf("Leather") >= 0)) {
					int count = Singletons.player.getSetItemCount("Leather", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Re-roll failed sneak checks.")), col)};
				} else if ((item.getName().IndexOf("Studded") >= 0)) {
					int count = Singletons.player.getSetItemCount("Studded", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Re-roll failed persuasion checks.")), col)};
				} else if ((item.getName().IndexOf("Chain") >= 0)) {
					int count = Singletons.player.getSetItemCount("Chain", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Grants immunity to disarm.")), col)};
				} else if ((item.getName().IndexOf("Plate") >= 0)) {
					int count = Singletons.player.getSetItemCount("Plate", false);
					UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
					return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Re-roll failed intimidation checks.")), col)};
				} else if ((item.getName().IndexOf("Winter") >= 0)) {
					// These five sets return lines only when Singletons.THE_HOARD is true.
					// Otherwise the method returns null for them without trying the later names.
					if (Singletons.THE_HOARD) {
						int count = Singletons.player.getSetItemCount("Winter", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						// The four-piece line has its own threshold. With 5 counted, for example,
						// the 4 line is silver under a grey header.
						UnityEngine.Color32 fourPieceColor = ((count >= 4) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Grants immunity to snares.")), col), new ItemSetData(("  4: " + Localization.getString(StrCat.ItemSets, "Re-roll failed snare checks.")), fourPieceColor)};
					}
				} else if ((item.getName().IndexOf("Dragonhide") >= 0)) {
					if (Singletons.THE_HOARD) {
						int count = Singletons.player.getSetItemCount("Dragonhide", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						UnityEngine.Color32 fourPieceColor = ((count >= 4) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "3x stealth damage instead of 2x.")), col), new ItemSetData(("  4: " + Localization.getString(StrCat.ItemSets, "Re-roll failed sneak checks.")), fourPieceColor)};
					}
				} else if ((item.getName().IndexOf("Bloodrage") >= 0)) {
					if (Singletons.THE_HOARD) {
						int count = Singletons.player.getSetItemCount("Bloodrage", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						UnityEngine.Color32 fourPieceColor = ((count >= 4) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Low health buffs melee damage.")), col), new ItemSetData(("  4: " + Localization.getString(StrCat.ItemSets, "Re-roll failed persuasion checks.")), fourPieceColor)};
					}
				} else if ((item.getName().IndexOf("Blackthorn") >= 0)) {
					if (Singletons.THE_HOARD) {
						int count = Singletons.player.getSetItemCount("Blackthorn", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						UnityEngine.Color32 fourPieceColor = ((count >= 4) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Large weapons hit twice on 5+.")), col), new ItemSetData(("  4: " + Localization.getString(StrCat.ItemSets, "Grants immunity to disarm.")), fourPieceColor)};
					}
				} else if ((item.getName().IndexOf("Ebonheart") >= 0)) {
					if (Singletons.THE_HOARD) {
						int count = Singletons.player.getSetItemCount("Ebonheart", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						UnityEngine.Color32 fourPieceColor = ((count >= 4) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Free attack before shield bash.")), col), new ItemSetData(("  4: " + Localization.getString(StrCat.ItemSets, "Re-roll failed intimidation checks.")), fourPieceColor)};
					}
				} else {
					if ((item.getName().IndexOf("Celestial") >= 0)) {
						int count = Singletons.player.getSetItemCount("Celestial", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Re-roll clearcast (Celestial).")), col)};
					} else if ((item.getName().IndexOf("Draconic") >= 0)) {
						int count = Singletons.player.getSetItemCount("Draconic", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Re-roll clearcast (Draconic).")), col)};
					} else if ((item.getName().IndexOf("Infernal") >= 0)) {
						int count = Singletons.player.getSetItemCount("Infernal", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Re-roll clearcast (Infernal).")), col)};
					} else if ((item.getName().IndexOf("Arcane") >= 0)) {
						int count = Singletons.player.getSetItemCount("Arcane", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Reduce Arcane cooldown by 50%.")), col)};
					} else if ((item.getName().IndexOf("Bestial") >= 0)) {
						int count = Singletons.player.getSetItemCount("Bestial", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Re-roll clearcast (Bestial).")), col)};
					} else if ((item.getName().IndexOf("Abyssal") >= 0)) {
						int count = Singletons.player.getSetItemCount("Abyssal", false);
						UnityEngine.Color32 col = ((count >= 6) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 6}), col), new ItemSetData(("  6: " + Localization.getString(StrCat.ItemSets, "Re-roll clearcast (Abyssal).")), col)};
					} else if ((item.getName().IndexOf("Royal") >= 0)) {
						int count = Singletons.player.getSetItemCount("Royal", false);
						UnityEngine.Color32 col = ((count >= 2) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 2}), col), new ItemSetData(("  2: " + Localization.getString(StrCat.ItemSets, "Grants immunity to disarm.")), col)};
					} else if ((item.getName().IndexOf("Dark Iron") >= 0)) {
						int count = Singletons.player.getSetItemCount("Dark Iron", false);
						UnityEngine.Color32 col = ((count >= 4) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
						return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 4}), col), new ItemSetData(("  4: " + Localization.getString(StrCat.ItemSets, "Heals D6 points per turn.")), col)};
					}
				}
			} else if (((item is Charm) && (item.getName().IndexOf("Liberalism") >= 0))) {
				int count = 0;
				if (Singletons.player.getItemArray().contains("Glove of Liberalism")) {
					count += 1;
				}
				if (Singletons.player.getItemArray().contains("Wristband of Liberalism")) {
					count += 1;
				}
				UnityEngine.Color32 col = ((count >= 2) ? ColorDefines.SILVER : ColorDefines.GREY_EDGE);
				return new ItemSetData[] {new ItemSetData(Localization.getString(StrCat.LootTips, "Set Bonus (%d/%d):", new object[] {count, 2}), col), new ItemSetData(("  2: " + Localization.getString(StrCat.ItemSets, "Befriend daemons.")), col)};
			}
			return null;
		}
		
		/// <summary>
		/// One set-bonus row, pairing its text with its tint, which setItem copies into a material
		/// slot.
		/// </summary>
		private struct ItemSetData {
			
			public string text;
			
			public UnityEngine.Color32 color;
			
			public ItemSetData(string text, UnityEngine.Color32 color) {
				this.text = text;
				this.color = color;
			}
		}
	}
}
