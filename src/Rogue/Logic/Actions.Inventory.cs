/*
 * Handles creature inventory actions: picking items up from the area or a browsed tile, dropping
 * them, equipping and unequipping gear, and knocking a held item out of a creature's hand. Each
 * public action checks its inputs, then moves the item between the area, the creature's ItemArray
 * grid and its Equipment slots. It then writes a combat log line, always for the player and for
 * other creatures only when printLog is true. The private print helpers share the sound and log
 * work. After a successful move, checkItemEffects or checkCharmEffects is called with the item
 * already in its new place.
 */
using System;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using UnityEngine;

namespace Rogue.Logic
{
	public static partial class Actions
	{
		/// <summary>
		/// Tries up to three ways to take a loose item, in this order: equip a weapon straight into
		/// an empty main hand, merge a stackable into the matching off-hand stack or existing
		/// inventory stacks, then place it at a vacant spot in the grid. When source is given, the
		/// item is first removed from that browsable tile, and otherwise from the area. Illusions
		/// never loot. On failure the area is repainted and false is returned.
		/// </summary>
		public static bool lootItem(Creature creature, Item item, Location source = null, bool printLog = true)
		{
			if (creature != null && item != null && !creature.isIllusion())
			{
				// Auto-equip applies only to melee creatures whose main hand is empty.
				if (creature.getMainHandItem() == null && creature.isMelee() && item is Weapon)
				{
					Weapon weapon = (Weapon)item;
					// A two-handed weapon also needs the off hand to be empty.
					if (weapon.isOneHanded() || (weapon.isTwoHanded() && creature.getOffhandItem() == null))
					{
						// If the area removal fails, nothing is equipped and the method falls
						// through to the stacking and grid paths.
						if (Singletons.area.removeItem(item))
						{
							if (creature.isInsightful())
							{
								identifyItem(creature, item);
							}
							creature.getEquipment().setMainHandItem(weapon);
							if (creature == Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You pick up and equip %s.", new object[1] { item.getPrefixedName(false) }), false);
								SoundDefines.playLootSound(item);
							}
							else if (printLog)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "%s picks up and equips %s.", new object[2] { creature.getLocalizedName(), item.getPrefixedName(false) }), false);
							}
							// Raised after the slot change, so handlers of the event see the new
							// main-hand weapon.
							creature.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, creature, 0L));
							Singletons.areaAnim.repaint();
							return true;
						}
					}
				}
				if (item.isStackable())
				{
					Item offhandItem = creature.getOffhandItem();
					// Merging into the off hand needs both items to be stackable and to share a
					// stack ID.
					if (offhandItem != null && offhandItem.isStackable() && item.getStackID().CompareTo(offhandItem.getStackID()) == 0)
					{
						Stackable stackable = (Stackable)item;
						Stackable offhandStack = (Stackable)offhandItem;
						// Whole merge, e.g. 12 picked up onto 30 with a stack size of 50 leaves 42
						// in the off hand and sets the picked-up stack to 0.
						if (stackable.getItemCount() + offhandStack.getItemCount() <= offhandStack.getStackSize())
						{
							if (creature == Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You pick up and equip %s.", new object[1] { item.getPrefixedName(false) }), false);
								SoundDefines.playLootSound(item);
							}
							else if (printLog)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "%s picks up and equips %s.", new object[2] { creature.getLocalizedName(), item.getPrefixedName(false) }), false);
							}
							offhandStack.setItemCount(offhandStack.getItemCount() + stackable.getItemCount());
							stackable.setItemCount(0);
							creature.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, creature, 0L));
							// The emptied item is taken off the browsed tile when one is given and
							// holds items; otherwise it is taken off the area.
							if (source != null)
							{
								Tile visibleTile = Singletons.area.getVisibleTile(source.x, source.y);
								if (visibleTile != null && visibleTile is Browsable && ((Browsable)visibleTile).getItemCount() > 0 && ((Browsable)visibleTile).removeItem(item))
								{
									Singletons.areaAnim.repaint();
									return true;
								}
							}
							if (Singletons.area.removeItem(item))
							{
								Singletons.areaAnim.repaint();
								return true;
							}
						}
						else
						{
							// Partial merge: room is what the off-hand stack can still take, e.g.
							// a stack size of 50 holding 45 gives room 5, so 12 picked up leaves
							// 7.
							int room = offhandStack.getStackSize() - offhandStack.getItemCount();
							if (room > 0)
							{
								int itemCount = stackable.getItemCount() - room;
								// The count is set to room only while the log line is built, so
								// the message names the amount moved; it is then set to the
								// leftover.
								stackable.setItemCount(room);
								if (creature == Singletons.player)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You pick up and equip %s.", new object[1] { item.getPrefixedName(false) }), false);
									SoundDefines.playLootSound(item);
								}
								else if (printLog)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "%s picks up and equips %s.", new object[2] { creature.getLocalizedName(), item.getPrefixedName(false) }), false);
								}
								stackable.setItemCount(itemCount);
								offhandStack.setItemCount(offhandStack.getStackSize());
								creature.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, creature, 0L));
							}
						}
					}
					// What is left of the stack, possibly reduced by the partial merge above, is
					// offered to stacks already in the inventory grid.
					Stackable itemStack = (Stackable)item;
					// stackItem can lower the item's count as it fills existing stacks, so the
					// count is saved first.
					int savedCount = itemStack.getItemCount();
					// True means existing inventory stacks absorbed the whole stack.
					if (creature.getItemArray().stackItem(item))
					{
						bool removedFromTile = false;
						if (source != null)
						{
							Tile visibleTile = Singletons.area.getVisibleTile(source.x, source.y);
							if (visibleTile != null && visibleTile is Browsable && ((Browsable)visibleTile).getItemCount() > 0 && ((Browsable)visibleTile).removeItem(item))
							{
								removedFromTile = true;
							}
						}
						if (removedFromTile || Singletons.area.removeItem(item))
						{
							// Restoring the saved count lets the log line name the full amount
							// picked up.
							itemStack.setItemCount(savedCount);
							if (creature == Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You pick up %s.", new object[1] { item.getPrefixedName(false) }), false);
								SoundDefines.playLootSound(item);
								// The coin challenge compares the grid's combined coin total after
								// the pickup with a fixed threshold of 2450.
								if (creature.getItemArray().getCombinedGoldCoins() >= 2450)
								{
									Achievements.setCompleted(Challenge.MERCHANTS_TALE, true, true);
								}
							}
							else if (printLog)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "%s picks up and equips %s.", new object[2] { creature.getLocalizedName(), item.getPrefixedName(false) }), false);
							}
							Singletons.areaAnim.repaint();
							return true;
						}
					}
					else
					{
						// Partial absorption: taken is how many units existing stacks accepted,
						// e.g. 20 offered with 8 left gives taken 12. The count is set to taken
						// for the log line, then restored, and the leftover units continue to the
						// grid placement below.
						int taken = savedCount - itemStack.getItemCount();
						if (taken > 0)
						{
							savedCount = itemStack.getItemCount();
							itemStack.setItemCount(taken);
							if (creature == Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You pick up %s.", new object[1] { item.getPrefixedName(false) }), false);
								SoundDefines.playLootSound(item);
							}
							else if (printLog)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "%s picks up %s.", new object[2] { creature.getLocalizedName(), item.getPrefixedName(false) }), false);
							}
							itemStack.setItemCount(savedCount);
						}
					}
				}
				ItemArray itemArray = creature.getItemArray();
				// Returns a free spot for the item's size, or null when the grid has none.
				Location vacantLocation = itemArray.getVacantLocation(item);
				if (vacantLocation != null)
				{
					bool removedFromTile = false;
					if (source != null)
					{
						Tile visibleTile = Singletons.area.getVisibleTile(source.x, source.y);
						if (visibleTile != null && visibleTile is Browsable && ((Browsable)visibleTile).getItemCount() > 0 && ((Browsable)visibleTile).removeItem(item))
						{
							removedFromTile = true;
						}
					}
					// The item goes into the grid only after it has left the tile or the area.
					if ((removedFromTile || Singletons.area.removeItem(item)))
					{
						Item ring1 = creature.getEquippedItem(Equipment.RING_1);
						// A ring whose effect has bit 262144 set identifies scrolls and tomes on
						// pickup, and potions and wands too when the ring is blessed. Each source
						// is tested separately, so one item may be identified more than once.
						if (ring1 != null && (((Ring)ring1).getEffect() & 262144) > 0 && ((ring1.isBlessed() && (item is Potion || item is Wand)) || item is Scroll || item is Tome))
						{
							identifyItem(creature, item);
						}
						Item ring2 = creature.getEquippedItem(Equipment.RING_2);
						if (ring2 != null && (((Ring)ring2).getEffect() & 262144) > 0 && ((ring2.isBlessed() && (item is Potion || item is Wand)) || item is Scroll || item is Tome))
						{
							identifyItem(creature, item);
						}
						// hasThirdLegEffect with the same bit identifies all four kinds and has no
						// blessed condition.
						if (creature.hasThirdLegEffect(262144) && (item is Potion || item is Wand || item is Scroll || item is Tome))
						{
							identifyItem(creature, item);
						}
						if (creature.isInsightful())
						{
							identifyItem(creature, item);
						}
						itemArray.setItem(item, vacantLocation.x, vacantLocation.y);
						if (creature == Singletons.player)
						{
							// For the player, checkLootAchievements handles the log line, the
							// sound and the achievement checks together.
							checkLootAchievements(itemArray, item);
						}
						else if (printLog)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "%s picks up and equips %s.", new object[2] { creature.getLocalizedName(), item.getPrefixedName(false) }), false);
						}
						// Runs after setItem, so the item is already in the grid when charm
						// effects are checked.
						checkCharmEffects(creature, item);
						Singletons.areaAnim.repaint();
						return true;
					}
				}
				else if (creature == Singletons.player)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "Sorry, not enough space to loot that item."), false);
					SoundDefines.playSound(Sound.CantUse);
					if (item is Stackable)
					{
						// Stackables may have been partly absorbed by the stacking paths above, so
						// the loot window refreshes its item animations.
						Singletons.lootWindow.updateItemAnims();
					}
					// While the sort-button tutorial is not completed, running out of space closes
					// the loot window and shows that tutorial.
					if (!Achievements.isCompleted(Tutorial.SORT_BUTTON))
					{
						Singletons.lootWindow.hide();
						Singletons.dialogueWindow.showTutorial(Tutorial.SORT_BUTTON);
					}
					// Partial stack merges above may have added coins even though the item as a
					// whole did not fit.
					if (creature.getItemArray().getCombinedGoldCoins() >= 2450)
					{
						Achievements.setCompleted(Challenge.MERCHANTS_TALE, true, true);
					}
				}
			}
			Singletons.areaAnim.repaint();
			return false;
		}
		/// <summary>
		/// Works like the grid path of lootItem but places the item at the chosen cell (x, y)
		/// instead of the first vacant spot. It never tries weapon auto-equip or stack merging. The
		/// bounds check covers only the given cell, and isVacantLocation is passed the item's width
		/// and height.
		/// </summary>
		public static bool dragAndLootItem(Creature creature, Item item, Location source, int x, int y, bool printLog = true)
		{
			if (creature != null && item != null && source != null)
			{
				ItemArray itemArray = creature.getItemArray();
				if (x >= 0 && x < itemArray.getWidth() && y >= 0 && y < itemArray.getHeight() && itemArray.isVacantLocation(x, y, item.getWidth(), item.getHeight()))
				{
					bool removedFromTile = false;
					if (source != null)
					{
						Tile visibleTile = Singletons.area.getVisibleTile(source.x, source.y);
						if (visibleTile != null && visibleTile is Browsable && ((Browsable)visibleTile).getItemCount() > 0 && ((Browsable)visibleTile).removeItem(item))
						{
							removedFromTile = true;
						}
					}
					if ((removedFromTile || Singletons.area.removeItem(item)))
					{
						Item ring1 = creature.getEquippedItem(Equipment.RING_1);
						if (ring1 != null && (((Ring)ring1).getEffect() & 262144) > 0 && ((ring1.isBlessed() && (item is Potion || item is Wand)) || item is Scroll || item is Tome))
						{
							identifyItem(creature, item);
						}
						Item ring2 = creature.getEquippedItem(Equipment.RING_2);
						if (ring2 != null && (((Ring)ring2).getEffect() & 262144) > 0 && ((ring2.isBlessed() && (item is Potion || item is Wand)) || item is Scroll || item is Tome))
						{
							identifyItem(creature, item);
						}
						if (creature.hasThirdLegEffect(262144) && (item is Potion || item is Wand || item is Scroll || item is Tome))
						{
							identifyItem(creature, item);
						}
						if (creature.isInsightful())
						{
							identifyItem(creature, item);
						}
						itemArray.setItem(item, x, y);
						if (creature == Singletons.player)
						{
							checkLootAchievements(itemArray, item);
						}
						else if (printLog)
						{
							// This line for other creatures is built by string concatenation and
							// does not go through Localization.
							Singletons.combatLog.println(creature.getLocalizedName() + " picks up " + item.getPrefixedName(false) + ".", false);
						}
						checkCharmEffects(creature, item);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Follow-up used only for the player after a grid pickup: it logs the pickup, checks the
		/// coin challenge, plays the loot sound and reacts to tools matched by exact name.
		/// </summary>
		private static void checkLootAchievements(ItemArray itemArray, Item item)
		{
			Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You pick up %s.", new object[1] { item.getPrefixedName(false) }), false);
			if (itemArray.getCombinedGoldCoins() >= 2450)
			{
				Achievements.setCompleted(Challenge.MERCHANTS_TALE, true, true);
			}
			SoundDefines.playLootSound(item);
			if (item is Tool)
			{
				// Picking up the Crown wins the game. The game-over event is set first, then the
				// challenges for having died before or playing heroic, and then the PlayerWon GUI
				// event is sent.
				if (item.getName().CompareTo("Crown") == 0)
				{
					Singletons.player.setCompleted(Player.GameEvent.GAME_OVER, true);
					if (Statistics.get(Statistic.TIMES_DIED) > 0)
					{
						Achievements.setCompleted(Challenge.THATS_CHEATING, true, true);
					}
					if (Singletons.isHeroic())
					{
						Achievements.setCompleted(Challenge.I_GOT_THIS, true, true);
					}
					Singletons.client.handleGUIEvent(GUIEvent.PlayerWon);
				}
				else if (item.getName().CompareTo("Equalizer") == 0 && Singletons.player.isCompleted(Player.GameEvent.EQUALIZER_STARTED) && !Singletons.player.isCompleted(Player.GameEvent.EQUALIZER_FINISHED))
				{
					// The Equalizer finishes its quest only after the started event and before the
					// finished event. The music is stopped, the quest is finished, then the
					// current track is played again.
					SoundDefines.stopMusic();
					Singletons.player.finishQuest(false);
					SoundDefines.playMusic(Singletons.gameScreen.getCurrentMusic());
					Singletons.combatLog.println("$5" + Localization.getString(StrCat.Quests, Localization.QUEST_ITEM_FOUND), false);
					SoundDefines.playSound(Sound.HeritageGained);
				}
			}
		}

		/// <summary>
		/// Plays the equip sound and writes the equip log lines. Amulets and rings whose effect
		/// matches the given bit masks add a bound-to-you line for the player.
		/// </summary>
		private static void printEquipItem(Creature creature, Item item, bool printLog)
		{
			SoundDefines.playSound(Sound.EquipItem, creature);
			if (creature == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You equip %s.", new object[1] { item.getPrefixedName(false) }), false);
				if ((item is Amulet && (((Amulet)item).getEffect() & 134758466) > 0) || (item is Ring && (((Ring)item).getEffect() & 6301696) > 0))
				{
					Singletons.combatLog.println("$1" + Localization.getString(StrCat.UseLogs, "%s is magically bound to you!", new object[1] { item.getTheName(true) }), false);
				}
			}
			else if (printLog)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "%s equips %s.", new object[2] { creature.getLocalizedName(), item.getPrefixedName(false) }), false);
			}
			// Amulets with effect bit 1024 add an ethereal line; printUnequipItem writes the
			// matching corporeal line.
			if (item is Amulet && (((Amulet)item).getEffect() & 1024) > 0)
			{
				if (creature == Singletons.player)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "You turn ethereal."), false);
				}
				else if (printLog)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "%s turns ethereal.", new object[1] { creature.getLocalizedName() }), false);
				}
			}
		}

		/// <summary>
		/// Moves an item from the grid into the slot its type selects and swaps any current
		/// occupant back into the grid. secondary selects the off hand for weapons and the second
		/// ring slot for rings. The active weapon set selects the primary or secondary hand slots.
		/// Arrows that match the off-hand stack are merged into it before any slot logic runs.
		/// </summary>
		public static bool equipItem(Creature creature, Item item, bool secondary, bool printLog = true)
		{
			if (creature != null && item != null)
			{
				Equipment equipment = creature.getEquipment();
				ItemArray itemArray = creature.getItemArray();
				// slot stays -1 for items that are neither wieldable nor wearable, or that match
				// no branch below, and the method then returns false.
				int slot = -1;
				if (item is Arrow)
				{
					Item offhandItem = creature.getOffhandItem();
					if (offhandItem != null && offhandItem is Arrow && item.getStackID().CompareTo(offhandItem.getStackID()) == 0)
					{
						Stackable stackable = (Stackable)item;
						Stackable offhandStack = (Stackable)offhandItem;
						// A full off-hand stack refuses more arrows.
						if (offhandStack.getItemCount() == offhandStack.getStackSize())
						{
							if (creature == Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You can't equip any more of those."), false);
								SoundDefines.playSound(Sound.CantUse);
							}
							return false;
						}
						if (stackable.getItemCount() + offhandStack.getItemCount() <= offhandStack.getStackSize())
						{
							printEquipItem(creature, item, printLog);
							offhandStack.setItemCount(offhandStack.getItemCount() + stackable.getItemCount());
							// Merged arrows leave the grid. In the partial case below, the
							// leftover stays in the grid.
							itemArray.removeItem(item);
						}
						else
						{
							// For example, a stack size of 50 holding 40 with 25 equipped gives
							// room 10 and remainder 15. The count is set to room only while the
							// log line is built.
							int room = offhandStack.getStackSize() - offhandStack.getItemCount();
							int remainder = stackable.getItemCount() - room;
							stackable.setItemCount(room);
							printEquipItem(creature, item, printLog);
							stackable.setItemCount(remainder);
							offhandStack.setItemCount(offhandStack.getStackSize());
						}
						creature.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, creature, 0L));
						return true;
					}
				}
				if (item.isWieldable() || item.isWearable())
				{
					if (item is Armour)
					{
						if (((Armour)item).isHelmet())
						{
							slot = Equipment.HELMET;
						}
						else
						{
							slot = Equipment.ARMOUR;
						}
					}
					else if (item is Addon)
					{
						if (((Addon)item).isSpaulders())
						{
							slot = Equipment.SPAULDERS;
						}
						else if (((Addon)item).isVambraces())
						{
							slot = Equipment.VAMBRACES;
						}
						else if (((Addon)item).isGloves())
						{
							slot = Equipment.GLOVES;
						}
						else if (((Addon)item).isBoots())
						{
							slot = Equipment.BOOTS;
						}
					}
					else if (item is Weapon)
					{
						if (equipment.isPrimaryWeaponSet())
						{
							if (secondary)
							{
								slot = Equipment.PRI_OH;
							}
							else
							{
								slot = Equipment.PRI_MH;
							}
						}
						else if (secondary)
						{
							slot = Equipment.SEC_OH;
						}
						else
						{
							slot = Equipment.SEC_MH;
						}
					}
					else if (item is Shield || item is Arrow)
					{
						if (equipment.isPrimaryWeaponSet())
						{
							slot = Equipment.PRI_OH;
						}
						else
						{
							slot = Equipment.SEC_OH;
						}
					}
					else if (item is Amulet)
					{
						slot = Equipment.AMULET;
					}
					else if (item is Ring)
					{
						if (secondary)
						{
							slot = Equipment.RING_2;
						}
						else
						{
							slot = Equipment.RING_1;
						}
					}
				}
				if (slot >= 0)
				{
					Item oldItem = equipment.getItem(slot);
					// A dispellable occupant cannot be displaced. The check runs before setItem,
					// so the slots stay unchanged when the equip is refused.
					if (oldItem != null && oldItem.isDispellable())
					{
						Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You can't seem to equip that at the moment."), false);
						SoundDefines.playSound(Sound.CantUse);
						return false;
					}
					// setItem returns the previous occupant, which must then find room in the
					// grid.
					oldItem = equipment.setItem(slot, item);
					// oldItem equal to item means the item was already in that slot, so no swap
					// happens.
					if (oldItem != null && oldItem != item)
					{
						// Up to three places are tried for the old item. The first is the new
						// item's grid position (getTempX/getTempY) when the old item is no larger
						// than the new one in width and height. The second is that same cell if it
						// is vacant when the new item is ignored. The third is any vacant spot
						// found while ignoring the new item.
						if (oldItem.getWidth() <= item.getWidth() && oldItem.getHeight() <= item.getHeight())
						{
							itemArray.removeItem(item);
							itemArray.setItem(oldItem, item.getTempX(), item.getTempY());
							printEquipItem(creature, item, printLog);
							checkItemEffects(creature, oldItem, item);
							return true;
						}
						if (itemArray.isVacantLocationIgnoringItem(item.getTempX(), item.getTempY(), oldItem.getWidth(), oldItem.getHeight(), item))
						{
							itemArray.removeItem(item);
							itemArray.setItem(oldItem, item.getTempX(), item.getTempY());
							printEquipItem(creature, item, printLog);
							checkItemEffects(creature, oldItem, item);
							return true;
						}
						Location vacantLocationIgnoringItem = itemArray.getVacantLocationIgnoringItem(oldItem, item);
						if (vacantLocationIgnoringItem != null)
						{
							itemArray.removeItem(item);
							itemArray.setItem(oldItem, vacantLocationIgnoringItem.x, vacantLocationIgnoringItem.y);
							printEquipItem(creature, item, printLog);
							checkItemEffects(creature, oldItem, item);
							return true;
						}
						// Nothing fits, so the old item goes back. A two-handed weapon returned
						// from an off-hand slot goes to the slot numbered one below that off-hand
						// slot.
						if ((slot == Equipment.PRI_OH || slot == Equipment.SEC_OH) && oldItem is Weapon && ((Weapon)oldItem).isTwoHanded())
						{
							slot--;
						}
						// Putting the old item back replaces the new item in the slot, and the new
						// item stays where it is in the grid.
						equipment.setItem(slot, oldItem);
						if (creature == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "Not enough free space to unequip your equipped item."), false);
							SoundDefines.playSound(Sound.CantUse);
						}
						return false;
					}
					// With an empty slot, the equip succeeds only if the item was actually removed
					// from the grid.
					if (oldItem != item && itemArray.removeItem(item))
					{
						printEquipItem(creature, item, printLog);
						checkItemEffects(creature, null, item);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Plays the equip sound and writes the unequip log lines, plus a corporeal line for
		/// amulets with effect bit 1024.
		/// </summary>
		private static void printUnequipItem(Creature creature, Item item, bool printLog)
		{
			SoundDefines.playSound(Sound.EquipItem, creature);
			if (creature == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You unequip %s.", new object[1] { item.getPrefixedName(false) }), false);
			}
			else if (printLog)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "%s unequips %s.", new object[2] { creature.getLocalizedName(), item.getPrefixedName(false) }), false);
			}
			if (item is Amulet && (((Amulet)item).getEffect() & 1024) > 0)
			{
				if (creature == Singletons.player)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "You turn corporeal."), false);
				}
				else if (printLog)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "%s turns corporeal.", new object[1] { creature.getLocalizedName() }), false);
				}
			}
		}

		/// <summary>
		/// Moves an equipped item back into the grid. With removed true, the item goes to its
		/// getTempX/getTempY cell with no vacancy check. Otherwise the first vacant spot is used,
		/// and the unequip fails when there is none. Dispellable equipped items are refused and,
		/// for the player, marked inspected.
		/// </summary>
		public static bool unequipItem(Creature creature, Item item, bool removed = false, bool printLog = true)
		{
			if (creature != null && item != null)
			{
				if (item.isDispellable() && creature.isEquipped(item))
				{
					if (creature == Singletons.player)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You can't unequip that, it's magically bound to you!"), false);
						SoundDefines.playSound(Sound.CantUse);
						item.setInspected(true);
					}
					return false;
				}
				Equipment equipment = creature.getEquipment();
				ItemArray itemArray = creature.getItemArray();
				if (removed)
				{
					// Slots are scanned in order, and only the first slot holding the item is
					// cleared.
					for (int i = 0; i < Equipment.SLOTS; i++)
					{
						if (equipment.getItem(i) == item)
						{
							equipment.removeItem(i);
							itemArray.setItem(item, item.getTempX(), item.getTempY());
							printUnequipItem(creature, item, printLog);
							checkItemEffects(creature, item, null);
							return true;
						}
					}
				}
				else
				{
					for (int j = 0; j < Equipment.SLOTS; j++)
					{
						if (equipment.getItem(j) == item)
						{
							Location vacantLocation = itemArray.getVacantLocation(item);
							if (vacantLocation != null)
							{
								equipment.removeItem(j);
								itemArray.setItem(item, vacantLocation.x, vacantLocation.y);
								printUnequipItem(creature, item, printLog);
								checkItemEffects(creature, item, null);
								return true;
							}
							if (creature == Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "Not enough free space to unequip the item."), false);
								SoundDefines.playSound(Sound.CantUse);
							}
							// When there is no room, the item stays equipped and the method
							// returns false.
							return false;
						}
					}
				}
			}
			// Also reached when the item is in no equipment slot.
			return false;
		}

		private static void printDropItem(Creature creature, Item item, bool printLog)
		{
			if (creature == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You drop %s.", new object[1] { item.getPrefixedName(false) }), false);
			}
			else if (printLog)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "%s drops %s.", new object[2] { creature.getLocalizedName(), item.getPrefixedName(false) }), false);
			}
		}

		/// <summary>
		/// Removes the item from the creature, whether it is equipped or carried. While the town
		/// window is shown the item is only discarded; otherwise it goes to checkWaterAndAddItem at
		/// the creature's position.
		/// </summary>
		public static bool dropItem(Creature creature, Item item, bool printLog = true)
		{
			if (creature != null && item != null)
			{
				// Read before removal, because after removal the item is no longer equipped and
				// its equipment effects would not be rechecked.
				bool wasEquipped = creature.isEquipped(item);
				if (item.isDispellable() && creature.isEquipped(item))
				{
					if (creature == Singletons.player)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You can't drop that, it's magically bound to you!"), false);
						SoundDefines.playSound(Sound.CantUse);
						item.setInspected(true);
					}
					return false;
				}
				if (creature.removeItem(item))
				{
					checkCharmEffects(creature, item);
					// In town the item is logged as discarded and never placed in the area.
					if (Singletons.townWindow.isShown())
					{
						Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You discard %s.", new object[1] { item.getPrefixedName(false) }), false);
						SoundDefines.playSound(Sound.DropItem, creature);
						if (wasEquipped)
						{
							checkItemEffects(creature, item, null);
						}
					}
					else
					{
						printDropItem(creature, item, printLog);
						checkWaterAndAddItem(item, creature.getX(), creature.getY(), creature);
						// Player-only heritage check. While the heritage is not completed, with a
						// blue shirt, the game screen visible and no armour, dropping an item
						// while standing on a water pit trap starts the blue shirt encounter,
						// unless the player is immune to snares.
						if (creature == Singletons.player && !Achievements.isCompleted(Heritage.LOOSE_WEIGHT, false) && Singletons.player.isBlueShirt() && Singletons.gameScreen.isVisible() && Singletons.player.getEquippedItem(Equipment.ARMOUR) == null)
						{
							Tile tile = Singletons.area.getTile(creature.getX(), creature.getY());
							if (tile != null && tile is Trap && tile.getSubType() == Trap.WATER_PIT && !creature.isImmuneToSnare())
							{
								handleShirtEncounter(ShirtColor.Blue);
							}
						}
						if (wasEquipped)
						{
							checkItemEffects(creature, item, null);
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Knocks dst's main-hand item, or its off-hand item when offhand is true, out of its slot.
		/// If dst wears gloves and the grid accepts the item, it is stowed; otherwise it lands on
		/// the ground at dst's position. Log lines are written only when the player is one of the
		/// two creatures, and disarm-immune targets are left untouched.
		/// </summary>
		public static bool disarmItem(Creature src, Creature dst, bool offhand = false)
		{
			if (src != null && dst != null && !dst.isImmuneToDisarm())
			{
				Item item = (offhand ? dst.getOffhandItem() : dst.getMainHandItem());
				if (item != null && dst.getEquipment().removeItem(item))
				{
					bool stowed = false;
					// Short-circuit evaluation means addItem is called only when gloves are
					// equipped, so a creature without gloves always drops the item.
					if (dst.getEquippedItem(Equipment.GLOVES) != null && dst.getItemArray().addItem(item))
					{
						if (dst == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s slips from your hand and is unequipped.", new object[1] { item.getLowerCaseName() }), false);
							SoundDefines.playSound(Sound.DisarmItem, dst);
						}
						else if (src == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s slips and is unequipped.", new object[2] { dst.getLocalizedName(), item.getLowerCaseName() }), false);
						}
						stowed = true;
					}
					if (!stowed)
					{
						if (dst == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s slips from your hand and falls to the ground.", new object[1] { item.getLowerCaseName() }), false);
							SoundDefines.playSound(Sound.DisarmItem, dst);
						}
						else if (src == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s slips and falls to the ground.", new object[2] { dst.getLocalizedName(), item.getLowerCaseName() }), false);
						}
						checkWaterAndAddItem(item, dst.getX(), dst.getY(), dst);
					}
					// Returns true whenever the item left its slot, whether it was stowed or
					// dropped.
					return true;
				}
			}
			return false;
		}
	}
}
