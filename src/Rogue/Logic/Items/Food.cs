/*
 * Models food and drink items. Each item's effect comes from two dice-based gain specs, one for
 * hunger and one for thirst, plus a counter of remaining uses. Gain specs travel as
 * "base,dice,multiplier" strings through XML attributes, and createFoodList uses the same text
 * format to define its stock templates. consume drives one use. For the player it picks a log line
 * and may run name-specific special cases that return early. For any creature it then applies the
 * hunger and thirst gains with their side effects and spends one use. Flag checks and sets go
 * through the inherited getProperty and setProperty calls, keyed by the four constants declared
 * here.
 */
using System;
using Jaldalin.XML;

namespace Rogue.Logic.Items
{
	/// <summary>
	/// Food item that can be consumed for hunger and thirst and, for a few raw names, turned into a
	/// fried counterpart. It keeps its own remaining-use counter alongside the state inherited from
	/// Item.
	/// </summary>
	public class Food : Item, Consumable, Cookable
	{
		/// <summary>
		/// Dice formula parsed from a "base,dice,multiplier" string; an instance whose fields are
		/// all zero means no effect on that stat.
		/// </summary>
		public struct Regen
		{
			public int baseValue;

			public int diceCount;

			public int multiplier;

			/// <summary>
			/// All three fields start at zero, so a null string, or one that does not split into
			/// exactly three parts, yields an empty spec. int.Parse throws a FormatException on a
			/// non-numeric part such as "60,x,10".
			/// </summary>
			public Regen(string regen)
			{
				baseValue = 0;
				diceCount = 0;
				multiplier = 0;
				if (regen == null)
				{
					return;
				}
				string[] parts = regen.Split(new char[1] { ',' });
				if (parts != null)
				{
					if (parts.Length == 3)
					{
						baseValue = int.Parse(parts[0]);
						diceCount = int.Parse(parts[1]);
						multiplier = int.Parse(parts[2]);
					}
				}
			}

			/// <summary>
			/// Dice are rolled only when both diceCount and multiplier are positive: "360,2,10"
			/// gives 360 plus ten times Dice.roll("2D6"). Otherwise it returns baseValue if
			/// positive, so a spec with no dice and a negative base yields 0. Each call rolls anew,
			/// so two calls on the same spec can differ.
			/// </summary>
			public int getValue()
			{
				if (diceCount > 0 && multiplier > 0)
				{
					return baseValue + Dice.roll($"{diceCount}D6") * multiplier;
				}
				if (baseValue > 0)
				{
					return baseValue;
				}
				return 0;
			}

			/// <summary>
			/// Empty when both baseValue and diceCount are zero, whatever the multiplier; consume
			/// skips a stat whose spec is empty.
			/// </summary>
			public bool isNull()
			{
				if (baseValue == 0)
				{
					return diceCount == 0;
				}
				return false;
			}

			/// <summary>
			/// Writes the same comma-separated layout the constructor parses, so a spec survives an
			/// XML round trip.
			/// </summary>
			public override string ToString()
			{
				return baseValue + "," + diceCount + "," + multiplier;
			}
		}

		/// <summary>
		/// Flag values for this item kind, tested and set through getProperty and setProperty; each
		/// is a distinct bit, so they can be combined.
		/// </summary>
		public const long INFECTIOUS = 281474976710656L;

		public const long INFECTED = 562949953421312L;

		public const long MUSHROOM = 1125899906842624L;

		public const long ALCOHOLIC = 2251799813685248L;

		/// <summary>
		/// Gain specs read by consume; an empty spec leaves hunger or thirst untouched.
		/// </summary>
		private Regen hungerRegen;

		private Regen thirstRegen;

		/// <summary>
		/// Uses a fresh item holds; setUseCount keeps useCount within 0 to maxUseCount.
		/// </summary>
		private int maxUseCount;

		private int useCount;

		/// <summary>
		/// Single-use default. Both Regen fields are zero, so a new Food has no effect until its
		/// specs are set.
		/// </summary>
		public Food()
			: base(ItemType.Food)
		{
			maxUseCount = 1;
			useCount = 1;
		}

		/// <summary>
		/// Copy constructor used by duplicate; Regen is a struct, so the copied specs are
		/// independent values.
		/// </summary>
		public Food(Food food)
			: base(food)
		{
			hungerRegen = food.hungerRegen;
			thirstRegen = food.thirstRegen;
			maxUseCount = food.maxUseCount;
			useCount = food.useCount;
		}

		/// <summary>
		/// Fields start at zero here rather than at the one-use default, so a node without
		/// "maxusecount" or "usecount" leaves those counts at 0.
		/// </summary>
		public Food(XMLNode node)
			: base(ItemType.Food)
		{
			fromXMLNode(node);
		}

		public override Item duplicate()
		{
			return new Food(this);
		}

		/// <summary>
		/// Extends the base XML with four attributes that fromXMLNode reads back under the same
		/// names.
		/// </summary>
		public override XMLTree toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			tree.getRoot().addAttribute("hungerregen", hungerRegen.ToString());
			tree.getRoot().addAttribute("thirstregen", thirstRegen.ToString());
			tree.getRoot().addAttribute("maxusecount", string.Concat(maxUseCount));
			tree.getRoot().addAttribute("usecount", string.Concat(useCount));
			return tree;
		}

		/// <summary>
		/// Base state loads first; a null node then returns and keeps the current Food fields. A
		/// missing regen attribute parses from null into an empty spec, while missing use-count
		/// attributes keep their prior values.
		/// </summary>
		public override void fromXMLNode(XMLNode node)
		{
			base.fromXMLNode(node);
			if (node == null)
			{
				return;
			}
			hungerRegen = new Regen(node.getAttribute("hungerregen"));
			thirstRegen = new Regen(node.getAttribute("thirstregen"));
			if (node.getAttribute("maxusecount") != null)
			{
				maxUseCount = node.getIntAttribute("maxusecount");
			}
			if (node.getAttribute("usecount") != null)
			{
				useCount = node.getIntAttribute("usecount");
			}
		}

		/// <summary>
		/// The freshness prefix appears only once the item is identified, and blessed takes
		/// precedence over cursed. An identified blessed item reads as the localized "Fresh", a
		/// space, then the name.
		/// </summary>
		public override string getLocalizedName()
		{
			string localizedName = Localization.getString(StrCat.FoodNames, getName());
			string prefix = "";
			if (isIdentified())
			{
				if (isBlessed())
				{
					prefix = prefix + Localization.getString(StrCat.LootTips, "Fresh") + " ";
				}
				else if (isCursed())
				{
					prefix = prefix + Localization.getString(StrCat.LootTips, "Rotten") + " ";
				}
			}
			return prefix + localizedName;
		}

		/// <summary>
		/// A description set on the base item wins; otherwise the localized entry keyed by the item
		/// name is used.
		/// </summary>
		public override string getDesc()
		{
			if (base.getDesc() != null)
			{
				return base.getDesc();
			}
			return Localization.getString(StrCat.FoodDescs, getName());
		}

		/// <summary>
		/// Cost scales with remaining uses: with a base cost of 20 and 3 uses left this returns 60,
		/// and at 0 uses it returns 0.
		/// </summary>
		public override int getBaseCost()
		{
			return base.getBaseCost() * useCount;
		}

		public Regen getHungerRegen()
		{
			return hungerRegen;
		}

		public Regen getThirstRegen()
		{
			return thirstRegen;
		}

		public int getMaxUseCount()
		{
			return maxUseCount;
		}

		public int getUseCount()
		{
			return useCount;
		}

		public bool isInfectious()
		{
			return getProperty(INFECTIOUS);
		}

		public bool isInfected()
		{
			return getProperty(INFECTED);
		}

		public bool isMushroom()
		{
			return getProperty(MUSHROOM);
		}

		public bool isAlcoholic()
		{
			return getProperty(ALCOHOLIC);
		}

		/// <summary>
		/// Must list exactly the raw names that getCookedItem maps, so a name added to one method
		/// needs adding to the other.
		/// </summary>
		public bool isCookable()
		{
			string name = getName();
			if (!(name.CompareTo("Meat") == 0) && !(name.CompareTo("Ribs") == 0) && !(name.CompareTo("Fish") == 0) && !(name.CompareTo("Chicken") == 0) && !(name.CompareTo("Blood Cap") == 0))
			{
				return name.CompareTo("Egg") == 0;
			}
			return true;
		}

		/// <summary>
		/// Creates the fried template at average quality and copies the blessed-or-cursed state
		/// plus the inspected and identified flags. Any name without a fried form returns null.
		/// </summary>
		public Item getCookedItem()
		{
			string name = getName();
			Item item = null;
			if (name.CompareTo("Meat") == 0)
			{
				item = Item.createItem("Fried Meat", averageQuality: true);
			}
			else if (name.CompareTo("Ribs") == 0)
			{
				item = Item.createItem("Fried Ribs", averageQuality: true);
			}
			else if (name.CompareTo("Fish") == 0)
			{
				item = Item.createItem("Fried Fish", averageQuality: true);
			}
			else if (name.CompareTo("Chicken") == 0)
			{
				item = Item.createItem("Fried Chicken", averageQuality: true);
			}
			else if (name.CompareTo("Blood Cap") == 0)
			{
				item = Item.createItem("Fried Cap", averageQuality: true);
			}
			else if (name.CompareTo("Egg") == 0)
			{
				item = Item.createItem("Fried Egg", averageQuality: true);
			}
			if (item != null)
			{
				// Blessed wins when both flags are set, matching getLocalizedName.
				if (isBlessed())
				{
					item.setBlessed(state: true);
				}
				else if (isCursed())
				{
					item.setCursed(state: true);
				}
				item.setInspected(isInspected());
				item.setIdentified(isIdentified());
			}
			return item;
		}

		public void setHungerRegen(Regen hungerRegen)
		{
			this.hungerRegen = hungerRegen;
		}

		public void setThirstRegen(Regen thirstRegen)
		{
			this.thirstRegen = thirstRegen;
		}

		/// <summary>
		/// Does not clamp the current useCount, so lowering the maximum below it leaves useCount
		/// above the maximum.
		/// </summary>
		public void setMaxUseCount(int maxUseCount)
		{
			this.maxUseCount = maxUseCount;
		}

		/// <summary>
		/// Out-of-range values are ignored silently. With a maximum of 4, both setUseCount(5) and
		/// setUseCount(-1) leave the count unchanged, which also keeps consume from going below
		/// zero.
		/// </summary>
		public void setUseCount(int useCount)
		{
			if (useCount >= 0 && useCount <= maxUseCount)
			{
				this.useCount = useCount;
			}
		}

		public void setInfectious(bool state)
		{
			setProperty(INFECTIOUS, state);
		}

		public void setInfected(bool state)
		{
			setProperty(INFECTED, state);
		}

		public void setMushroom(bool state)
		{
			setProperty(MUSHROOM, state);
		}

		public void setAlcoholic(bool state)
		{
			setProperty(ALCOHOLIC, state);
		}

		/// <summary>
		/// Only multi-use items show a remaining/maximum count; single-use items return null.
		/// </summary>
		public override string getLootTipString()
		{
			if (maxUseCount > 1)
			{
				return Localization.getString(StrCat.LootTips, "Remaining: %d/%d", useCount, maxUseCount);
			}
			return null;
		}

		/// <summary>
		/// Returns true when this call spends the last use, and some special cases return early
		/// with their own result. Returns false for a null creature, an item with no uses left, or
		/// an item with uses remaining. Messages, sounds and special cases run only for the player,
		/// so other creatures go straight to the gain logic.
		/// </summary>
		public bool consume(Rogue.Logic.Creatures.Creature creature)
		{
			if (creature != null && useCount > 0)
			{
				if (creature == Singletons.player)
				{
					string name = getName();
					// isEatable and isDrinkable choose between the eat path and the drink path. An
					// item that is neither gets no message but still goes through the gain logic
					// below.
					if (isEatable())
					{
						SoundDefines.playSound(Sound.Gulp, creature);
						// Eating anything whose name does not contain "Blood Cap" marks
						// STRANGE_TRIP_FAILED. This is a substring test, unlike the exact name
						// matches used elsewhere.
						if (name.IndexOf("Blood Cap") == -1)
						{
							Singletons.player.setCompleted(Rogue.Logic.Creatures.Player.GameEvent.STRANGE_TRIP_FAILED, state: true);
						}
						if (name.CompareTo("Death Cap") == 0)
						{
							// When the ring named by Rings.getName(Food.INSPECTED) is equipped,
							// both ring slots are emptied, and a ring is dropped if unequipping it
							// fails.
							if (creature.isEquipped(Rogue.Logic.Knowledge.Rings.getName(Food.INSPECTED)))
							{
								Item ring1 = creature.getEquippedItem(Rogue.Logic.Creatures.Equipment.RING_1);
								if (ring1 != null && !Actions.unequipItem(creature, ring1))
								{
									Actions.dropItem(creature, ring1);
								}
								Item ring2 = creature.getEquippedItem(Rogue.Logic.Creatures.Equipment.RING_2);
								if (ring2 != null && !Actions.unequipItem(creature, ring2))
								{
									Actions.dropItem(creature, ring2);
								}
							}
						}
						else if (name.CompareTo("Grass") == 0 && creature.isAffectedBy(Rogue.Logic.Creatures.Effects.WOUNDED))
						{
							// Grass on a wounded creature removes the wound and returns true
							// before any gain is applied or a use is spent.
							Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You apply some grass over your wound and stop the bleeding."));
							creature.getEffects().removeEffect(creature.getEffects().findEffect(Rogue.Logic.Creatures.Effects.WOUNDED));
							Singletons.combatLog.println(Rogue.Logic.Creatures.Effects.getRemoveString(creature, Rogue.Logic.Creatures.Effects.WOUNDED));
							return true;
						}
						// Multi-use items log a bite, single-use ones a full meal. Infected is
						// checked before blessed and cursed, so an infected blessed item still
						// reads as tasting strange.
						if (getMaxUseCount() > 1)
						{
							if (isInfected())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You take a bite from %s and it tastes strange.", getPrefixedName(false)));
							}
							else if (isBlessed())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You take a bite from %s and it tastes fresh.", getPrefixedName(false)));
							}
							else if (isCursed())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You take a bite from %s and it tastes rotten.", getPrefixedName(false)));
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You take a bite from %s.", getPrefixedName(false)));
							}
						}
						else
						{
							if (isInfected())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You eat %s and it tastes strange.", getPrefixedName(false)));
							}
							else if (isBlessed())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You eat %s and it tastes fresh.", getPrefixedName(false)));
							}
							else if (isCursed())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You eat %s and it tastes rotten.", getPrefixedName(false)));
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You eat %s.", getPrefixedName(false)));
							}
							// The red-shirt encounter fires only for Meat eaten on the single-use
							// path, while the player is a red shirt, has not completed
							// HEALTHY_DIET and has no armour equipped.
							if (name.CompareTo("Meat") == 0 && Singletons.player.isRedShirt() && !Achievements.isCompleted(Heritage.HEALTHY_DIET, print: false) && Singletons.player.getEquippedItem(Rogue.Logic.Creatures.Equipment.ARMOUR) == null)
							{
								Actions.handleShirtEncounter(Rogue.Logic.Creatures.ShirtColor.Red);
							}
							// Death Cap adds eleven poisons, each with 360 and 5 as its numeric
							// arguments, and only on the single-use path. Afterwards it still
							// falls through to the normal gains.
							if (name.CompareTo("Death Cap") == 0)
							{
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.BLINDING_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.CHARMING_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.CONFUSING_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.DEADLY_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.DEAFENING_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.DRAINING_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.LEECHING_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.PARALYTIC_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.SILENCING_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.SLEEPING_POISON, 360, 5, null);
								creature.getEffects().addPoisonEffect(Rogue.Logic.Creatures.Effects.SLOWING_POISON, 360, 5, null);
								creature.hasThirdLegEffect(Food.INSPECTED);
							}
						}
					}
					else if (isDrinkable())
					{
						// Same strange-trip rule as for eaten items.
						if (name.IndexOf("Blood Cap") == -1)
						{
							Singletons.player.setCompleted(Rogue.Logic.Creatures.Player.GameEvent.STRANGE_TRIP_FAILED, state: true);
						}
						// Water on a burning creature spends one use per fire power level plus
						// one. With 4 uses against power 2, the fire is removed, 1 use is left and
						// the method returns false. With 2 uses against power 3, power drops to 1,
						// uses drop to 0 and it returns true. Both paths return before any gain.
						if (name.CompareTo("Water Flask") == 0 && creature.isAffectedBy(Rogue.Logic.Creatures.Effects.ON_FIRE))
						{
							SoundDefines.playSound(Sound.DouseTorch);
							Rogue.Logic.Creatures.Effect effect = creature.getEffects().findEffect(Rogue.Logic.Creatures.Effects.ON_FIRE);
							int powerLevel = effect.getPowerLevel();
							if (useCount > powerLevel)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You pour water on yourself and douse the fire."));
								creature.getEffects().removeEffect(effect);
								setUseCount(useCount - (powerLevel + 1));
								return useCount == 0;
							}
							Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You pour water on yourself and weaken the fire."));
							effect.setPowerLevel(powerLevel - useCount);
							setUseCount(0);
							return true;
						}
						if (name.CompareTo("Milk Jar") == 0 && creature.isAffectedBy(Rogue.Logic.Creatures.Effects.BLOODY_FLUX))
						{
							// Milk cures bloody flux and returns true without spending a use or
							// applying any gain.
							creature.getEffects().removeEffect(creature.getEffects().findEffect(Rogue.Logic.Creatures.Effects.BLOODY_FLUX));
							Singletons.combatLog.println(Rogue.Logic.Creatures.Effects.getRemoveString(creature, Rogue.Logic.Creatures.Effects.BLOODY_FLUX));
							return true;
						}
						// The drink sound plays in both branches, and the log choice mirrors the
						// eating path.
						if (getMaxUseCount() > 1)
						{
							SoundDefines.playSound(Sound.Drink, creature);
							if (isInfected())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You take a sip from %s and it tastes strange.", getPrefixedName(false)));
							}
							else if (isBlessed())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You take a sip from %s and it tastes fresh.", getPrefixedName(false)));
							}
							else if (isCursed())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You take a sip from %s and it tastes rotten.", getPrefixedName(false)));
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You take a sip from %s.", getPrefixedName(false)));
							}
						}
						else
						{
							SoundDefines.playSound(Sound.Drink, creature);
							if (isInfected())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You drink %s and it tastes strange.", getPrefixedName(false)));
							}
							else if (isBlessed())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You drink %s and it tastes fresh.", getPrefixedName(false)));
							}
							else if (isCursed())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You drink %s and it tastes rotten.", getPrefixedName(false)));
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You drink %s.", getPrefixedName(false)));
							}
						}
					}
				}
				// diseaseApplied stops the thirst block from adding a second bloody flux after the
				// hunger block has added one. uncapped comes from the curse of gluttony.
				bool diseaseApplied = false;
				bool uncapped = false;
				if (creature.getEffects().findEffect(Rogue.Logic.Creatures.Effects.CURSE_OF_GLUTTONY) != null)
				{
					uncapped = true;
				}
				// Cursed food negates the rolled gain, so it lowers hunger. With gluttony the sum
				// goes straight to setHunger with no level check and no cap. Otherwise the gain
				// applies only while the hunger level is at or below SATIATED, clamped to 1799:
				// hunger 1700 plus 430 becomes 1799. Negative gains are not clamped here.
				if (!hungerRegen.isNull())
				{
					int hungerGain = hungerRegen.getValue();
					if (isCursed())
					{
						hungerGain *= -1;
					}
					if (uncapped)
					{
						creature.setHunger(creature.getHunger() + hungerGain);
					}
					else if (creature.getHungerLevel() <= Rogue.Logic.Creatures.Hunger.SATIATED)
					{
						int maxHunger = 1799;
						if (creature.getHunger() + hungerGain > maxHunger)
						{
							creature.setHunger(maxHunger);
						}
						else
						{
							creature.setHunger(creature.getHunger() + hungerGain);
						}
					}
					if (isMushroom())
					{
						if (creature != Singletons.player || !Achievements.isCompleted(Heritage.ONE_STRANGE_TRIP, print: false))
						{
							// The mushroom roll is skipped only for a player who has completed
							// ONE_STRANGE_TRIP. A 1, 2 or 3 adds a different status and 4 or 5
							// both confuse, each lasting Dice.roll("4D6"); a 6 adds nothing.
							switch (Dice.roll("D6"))
							{
							case 1:
								creature.getEffects().addStatusEffect(Rogue.Logic.Creatures.Effects.PARALYSED, Dice.roll("4D6"), 0, null);
								break;
							case 2:
								creature.getEffects().addStatusEffect(Rogue.Logic.Creatures.Effects.ASLEEP, Dice.roll("4D6"), 0, null);
								break;
							case 3:
								creature.getEffects().addStatusEffect(Rogue.Logic.Creatures.Effects.BLINDED, Dice.roll("4D6"), 0, null);
								break;
							case 4:
							case 5:
								creature.getEffects().addStatusEffect(Rogue.Logic.Creatures.Effects.CONFUSED, Dice.roll("4D6"), 0, null);
								break;
							}
						}
					}
					else if (isInfected())
					{
						// Reached only for non-mushrooms. An infected mushroom can still catch the
						// disease in the thirst block, because diseaseApplied stays false here.
						creature.getEffects().addDiseaseEffect(Rogue.Logic.Creatures.Effects.BLOODY_FLUX, Dice.roll("6D6"), 0, null);
						if (creature == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You feel a burning stomach ache and your bowel hurts."));
						}
						diseaseApplied = true;
					}
					else if (isBlessed())
					{
						// Blessed food overrides the capped gain by setting hunger to (level + 1)
						// * LEVEL_RANGE - 1: with level 2 and a LEVEL_RANGE of 300 that is 899. At
						// DYING the level is set to SATIATED instead. This runs even when the
						// level check above skipped the gain.
						int hungerLevel = creature.getHungerLevel();
						if (hungerLevel != Rogue.Logic.Creatures.Hunger.DYING)
						{
							creature.setHunger((hungerLevel + 1) * Rogue.Logic.Creatures.Hunger.LEVEL_RANGE - 1);
						}
						else
						{
							creature.setHungerLevel(Rogue.Logic.Creatures.Hunger.SATIATED);
						}
					}
					// Only a positive gain grants the shield, so a cursed drink grants none;
					// hungerGain, 5 and the creature's own ID are passed as its arguments. When
					// addMagicEffect returns true the player sees a gained message, otherwise a
					// refreshed one.
					if (isAlcoholic() && hungerGain > 0)
					{
						if (creature.getEffects().addMagicEffect(Rogue.Logic.Creatures.Effects.DIVINE_SHIELD, hungerGain, 5, creature.getID()))
						{
							if (creature == Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You have gained %s.", Rogue.Logic.Knowledge.Spells.getLowerCaseName(Food.EATABLE)));
							}
						}
						else if (creature == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "Your %s is refreshed.", Rogue.Logic.Knowledge.Spells.getLowerCaseName(Food.EATABLE)));
						}
					}
				}
				// Mirrors the hunger block with the same 1799 cap and the same blessed
				// top-of-level rule, but has no mushroom case and no shield.
				if (!thirstRegen.isNull())
				{
					int thirstGain = thirstRegen.getValue();
					if (isCursed())
					{
						thirstGain *= -1;
					}
					if (uncapped)
					{
						creature.setThirst(creature.getThirst() + thirstGain);
					}
					else if (creature.getThirstLevel() <= Rogue.Logic.Creatures.Thirst.SATIATED)
					{
						int maxThirst = 1799;
						if (creature.getThirst() + thirstGain > maxThirst)
						{
							creature.setThirst(maxThirst);
						}
						else
						{
							creature.setThirst(creature.getThirst() + thirstGain);
						}
					}
					if (isInfected() && !diseaseApplied)
					{
						creature.getEffects().addDiseaseEffect(Rogue.Logic.Creatures.Effects.BLOODY_FLUX, Dice.roll("6D6"), 0, null);
						if (creature == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.FoodLogs, "You feel a burning stomach ache and your bowel hurts."));
						}
					}
					else if (isBlessed())
					{
						int thirstLevel = creature.getThirstLevel();
						if (thirstLevel != Rogue.Logic.Creatures.Thirst.DYING)
						{
							creature.setThirst((thirstLevel + 1) * Rogue.Logic.Creatures.Thirst.LEVEL_RANGE - 1);
						}
						else
						{
							creature.setThirstLevel(Rogue.Logic.Creatures.Thirst.SATIATED);
						}
					}
				}
				// Runs after the gains, so the last use still applies its effects before the
				// method returns true.
				setUseCount(useCount - 1);
				if (useCount == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the stock food templates as an XML list whose root carries the list name and a
		/// probability of 4. Each entry is configured on a fresh Food, serialized with toXMLTree
		/// and appended under the root. Entries that never call setMaxUseCount keep the single-use
		/// default.
		/// </summary>
		public static XMLTree createFoodList()
		{
			XMLTree tree = new XMLTree("<list name=\"Food list\" probability=\"4\"/>");
			Food item = null;
			item = new Food();
			item.setName("Meat");
			item.setImageIndex(0);
			item.setProbability(5);
			item.setSize(1, 1);
			item.setProperties(281476084006912L);
			item.setBaseCost(5);
			// "360,2,10" gives 360 plus ten times Dice.roll("2D6") per use, and each raw meat
			// shares its spec with its fried form.
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Fried Meat");
			item.setImageIndex(1);
			item.setProbability(1);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(8);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Ribs");
			item.setImageIndex(2);
			item.setProbability(5);
			item.setSize(1, 1);
			item.setProperties(281476084006912L);
			item.setBaseCost(5);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Fried Ribs");
			item.setImageIndex(3);
			item.setProbability(1);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(8);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Fish");
			item.setImageIndex(4);
			item.setProbability(5);
			item.setSize(1, 1);
			item.setProperties(281476084006912L);
			item.setBaseCost(5);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Fried Fish");
			item.setImageIndex(5);
			item.setProbability(1);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(8);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Chicken");
			item.setImageIndex(6);
			item.setProbability(5);
			item.setSize(1, 1);
			item.setProperties(281476084006912L);
			item.setBaseCost(5);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Fried Chicken");
			item.setImageIndex(7);
			item.setProbability(1);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(8);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			// Neither cap sets a base cost here; both carry hunger and thirst specs.
			item.setName("Blood Cap");
			item.setImageIndex(8);
			item.setProbability(10);
			item.setSize(1, 1);
			item.setProperties(1125901014138880L);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Fried Cap");
			item.setImageIndex(9);
			item.setProbability(1);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(1);
			item.setHungerRegen(new Regen("120,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			// Single-use, so eating it takes the branch in consume that adds the eleven poisons.
			item.setName("Death Cap");
			item.setImageIndex(10);
			item.setProbability(1);
			item.setSize(1, 1);
			item.setProperties(1125901014138880L);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Bread");
			item.setImageIndex(11);
			item.setProbability(10);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(8);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Cheese");
			item.setImageIndex(12);
			item.setProbability(5);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(10);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			// Egg has both specs, but its fried form restores hunger only.
			item.setName("Egg");
			item.setImageIndex(13);
			item.setProbability(5);
			item.setSize(1, 1);
			item.setProperties(281476084006912L);
			item.setBaseCost(2);
			item.setHungerRegen(new Regen("60,3,10"));
			item.setThirstRegen(new Regen("60,3,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Fried Egg");
			item.setImageIndex(14);
			item.setProbability(1);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(1);
			item.setHungerRegen(new Regen("120,3,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Apple");
			item.setImageIndex(15);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Carrot");
			item.setImageIndex(16);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Pear");
			item.setImageIndex(17);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Tomato");
			item.setImageIndex(18);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Plum");
			item.setImageIndex(19);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Root");
			item.setImageIndex(20);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(281476084006912L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Berries");
			item.setImageIndex(21);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Cherries");
			item.setImageIndex(22);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Grapes");
			item.setImageIndex(23);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Cabbage");
			item.setImageIndex(24);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Potato");
			item.setImageIndex(25);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Acorn");
			item.setImageIndex(26);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(281476084006912L);
			item.setBaseCost(0);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			// Single-use; on a wounded player consume applies it to the wound instead of granting
			// any gain.
			item.setName("Grass");
			item.setImageIndex(27);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(281476084006912L);
			item.setBaseCost(0);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Garlic");
			item.setImageIndex(28);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(5);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Onion");
			item.setImageIndex(29);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(4);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Lemon");
			item.setImageIndex(30);
			item.setProbability(1);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(5);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Pepper");
			item.setImageIndex(31);
			item.setProbability(3);
			item.setSize(1, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(3);
			item.setHungerRegen(new Regen("60,1,10"));
			item.setThirstRegen(new Regen("60,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			// Four uses let consume log bites and let getLootTipString show a remaining count.
			item.setName("Food Ration");
			item.setImageIndex(364);
			item.setProbability(10);
			item.setSize(2, 1);
			item.setProperties(1107296256L);
			item.setBaseCost(20);
			item.setMaxUseCount(4);
			item.setHungerRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			// The flask's uses also act as fire-dousing charges in consume.
			item.setName("Water Flask");
			item.setImageIndex(380);
			item.setProbability(10);
			item.setSize(2, 1);
			item.setProperties(2181038080L);
			item.setBaseCost(20);
			item.setMaxUseCount(4);
			item.setThirstRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			// The hunger spec on these bottles also sets the first argument of the shield call in
			// consume when the alcoholic flag is set.
			item.setName("Beer Tankard");
			item.setImageIndex(378);
			item.setProbability(5);
			item.setSize(1, 2);
			item.setProperties(2251801994723328L);
			item.setBaseCost(10);
			item.setMaxUseCount(2);
			item.setHungerRegen(new Regen("120,1,10"));
			item.setThirstRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Mead Bottle");
			item.setImageIndex(379);
			item.setProbability(5);
			item.setSize(1, 2);
			item.setProperties(2251801994723328L);
			item.setBaseCost(10);
			item.setMaxUseCount(2);
			item.setHungerRegen(new Regen("120,1,10"));
			item.setThirstRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Cider Bottle");
			item.setImageIndex(380);
			item.setProbability(5);
			item.setSize(1, 2);
			item.setProperties(2251801994723328L);
			item.setBaseCost(10);
			item.setMaxUseCount(2);
			item.setHungerRegen(new Regen("120,1,10"));
			item.setThirstRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			item.setName("Wine Bottle");
			item.setImageIndex(381);
			item.setProbability(5);
			item.setSize(1, 2);
			item.setProperties(2251801994723328L);
			item.setBaseCost(10);
			item.setMaxUseCount(2);
			item.setHungerRegen(new Regen("120,1,10"));
			item.setThirstRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			// Booze has a hunger spec but no thirst spec, so drinking it leaves thirst unchanged.
			item.setName("Booze Bottle");
			item.setImageIndex(382);
			item.setProbability(5);
			item.setSize(1, 2);
			item.setProperties(2251801994723328L);
			item.setBaseCost(20);
			item.setMaxUseCount(4);
			item.setHungerRegen(new Regen("120,1,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			item = new Food();
			// Milk Jar cures bloody flux in consume without spending either of its two uses.
			item.setName("Milk Jar");
			item.setImageIndex(383);
			item.setProbability(5);
			item.setSize(1, 2);
			item.setProperties(2181038080L);
			item.setBaseCost(5);
			item.setMaxUseCount(2);
			item.setHungerRegen(new Regen("120,1,10"));
			item.setThirstRegen(new Regen("360,2,10"));
			tree.getRoot().addChild(item.toXMLTree().getRoot());
			// Each child is a node serialized from its own Food instance.
			return tree;
		}
	}
}
