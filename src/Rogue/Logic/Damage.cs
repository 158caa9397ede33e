/*
 * Builds and applies combat damage. A `Damage` pairs a dice expression with a bitmask of damage
 * kinds and can be saved to and loaded from an XML element. `getWeaponDamage` (for a weapon or
 * arrow hit) or `getRandomDamage` (for a bare `Damage`) rolls those dice against the target's
 * resistances and packs the per-kind amounts into a `Result`. `applyDamageEffects` then takes that
 * `Result` and changes creatures: it applies auras, vulnerabilities, rings and item sets, status
 * effects, knock-back, health loss and achievements. The static `knockBackLocation` and the
 * game-wide `Singletons` are the state these steps share.
 */
using System;
using System.Collections.Generic;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic
{
	/// <summary>
	/// A dice expression plus a set of damage-kind flags; `getDamage` rolls a fresh amount from the
	/// expression on each call.
	/// </summary>
	public class Damage : Extensible
	{
		/// <summary>
		/// Each kind is one distinct bit, so kinds combine with OR; for example, `PHYSICAL | FIRE`
		/// is 0x0003, and the weapon and random damage routines then split the rolled amount
		/// between the two kinds.
		/// </summary>
		public const Int32 PHYSICAL      = 0x0001;
		public const Int32 FIRE          = 0x0002;
		public const Int32 FROST         = 0x0004;
		public const Int32 SHOCK         = 0x0008;
		public const Int32 POISON        = 0x0010;
		public const Int32 DISEASE       = 0x0020;
		public const Int32 MAGICAL       = 0x0040;
		public const Int32 ENERGY_DRAIN  = 0x0080;
		public const Int32 HEALTH_DRAIN  = 0x0100;
		public const Int32 KNOCK_BACK    = 0x0200;
		public const Int32 TELEPORT      = 0x0400;
		public const Int32 CORROSIVE     = 0x0800;

		/// <summary>
		/// Set only when the player is knocked onto a different tile; the player is not moved here,
		/// and nothing in this class resets the field.
		/// </summary>
		public static Location knockBackLocation;

		/// <summary>
		/// Rolled through `Dice.roll`; it holds null when unset or when the text "null" was given.
		/// </summary>
		private String expression;
		/// <summary>
		/// Bitmask of the kind constants above, read by the `is`/`drains`/`knocks` tests and
		/// changed by the matching setters.
		/// </summary>
		private Int32 properties;

		public Damage(String expression)
		{
			this.expression = expression;

			// Plain-expression damage counts as physical only.
			properties = PHYSICAL;
		}

		public Damage(String expression, Int32 properties)
		{
			this.expression = expression;
			this.properties = properties;
		}

		/// <summary>
		/// Copies the expression and flags; a null expression stays null.
		/// </summary>
		public Damage(Damage damage)
		{
			if (damage.expression != null)
				expression = String.Copy(damage.expression);

			properties = damage.properties;
		}

		public Damage(XMLNode node)
		{
			// `properties` keeps its default of 0 when the XML has no properties attribute, so a
			// damage loaded that way belongs to no kind, and its roll adds to none of the per-kind
			// amounts.
			fromXMLNode(node);
		}

		public override String ToString()
		{
			// Returns the raw expression, which may be null.
			return expression;
		}

		////////////////////////////////////
		// Methods to get object's status //
		////////////////////////////////////

		public new XMLTree toXMLTree()
		{
			// Writes the same two attribute names that `fromXMLNode` reads back, so a saved damage
			// restores both its expression and its flags.
			return new XMLTree(
				"<damage" +
				XMLAttribute.toString("expression", expression) +
				XMLAttribute.toString("properties", properties) +
				"/>");
		}

		/// <summary>
		/// Declared with `new`, so this hides the base member, and a call made through an
		/// `Extensible` reference does not reach it. A null node leaves both fields unchanged.
		/// </summary>
		public new void fromXMLNode(XMLNode node)
		{
			if (node != null)
			{
				// Routed through `setExpression` so that a saved "null" text comes back as a real
				// null.
				setExpression(node.getAttribute("expression"));

				// Only overwrites the flags when the attribute exists; otherwise the constructor's
				// value or the earlier value stays.
				if (node.getAttribute("properties") != null)
					properties = node.getIntAttribute("properties");
			}
		}

		public Boolean isPhysical()
		{
			// Each test is true when that kind's bit is set, whatever other bits are present; all
			// the constants are positive bits, so `> 0` works as "is set".
			return (properties & PHYSICAL) > 0;
		}

		public Boolean isFire()
		{
			return (properties & FIRE) > 0;
		}

		public Boolean isFrost()
		{
			return (properties & FROST) > 0;
		}

		public Boolean isShock()
		{
			return (properties & SHOCK) > 0;
		}

		public Boolean isPoison()
		{
			return (properties & POISON) > 0;
		}

		public Boolean isDisease()
		{
			return (properties & DISEASE) > 0;
		}

		public Boolean isMagical()
		{
			return (properties & MAGICAL) > 0;
		}

		public Boolean drainsEnergy()
		{
			return (properties & ENERGY_DRAIN) > 0;
		}

		public Boolean drainsHealth()
		{
			return (properties & HEALTH_DRAIN) > 0;
		}

		public Boolean knocksBack()
		{
			return (properties & KNOCK_BACK) > 0;
		}

		public Boolean teleports()
		{
			return (properties & TELEPORT) > 0;
		}

		public Boolean isCorrosive()
		{
			return (properties & CORROSIVE) > 0;
		}

		public String getExpression()
		{
			return expression;
		}

		public Int32 getProperties( )
		{
			return properties;
		}

		public Int32 getDamage()
		{
			// Each call rolls again, so callers that need one consistent value store the result
			// once, as the damage builders below do.
			return Dice.roll(expression);
		}

		////////////////////////////////////
		// Methods to set object's status //
		////////////////////////////////////

		public void setExpression(String expression)
		{
			// The exact text "null" counts the same as a null reference, so a missing expression
			// survives an XML round trip.
			if (expression != null && expression.CompareTo("null") != 0)
				this.expression = expression;
			else
				this.expression = null;
		}

		public void setPhysical(Boolean state)
		{
			// Sets or clears one bit and leaves the others alone; for example, with flags 0x0003,
			// `setFire(false)` leaves 0x0001.
			if (state)
				properties |= PHYSICAL;
			else
				properties &= ~PHYSICAL;
		}

		public void setFire(Boolean state)
		{
			if (state)
				properties |= FIRE;
			else
				properties &= ~FIRE;
		}

		public void setFrost(Boolean state)
		{
			if (state)
				properties |= FROST;
			else
				properties &= ~FROST;
		}

		public void setShock(Boolean state)
		{
			if (state)
				properties |= SHOCK;
			else
				properties &= ~SHOCK;
		}

		public void setPoison(Boolean state)
		{
			if (state)
				properties |= POISON;
			else
				properties &= ~POISON;
		}

		public void setDisease(Boolean state)
		{
			if (state)
				properties |= DISEASE;
			else
				properties &= ~DISEASE;
		}

		public void setMagical(Boolean state)
		{
			if (state)
				properties |= MAGICAL;
			else
				properties &= ~MAGICAL;
		}

		public void setEnergyDrain(Boolean state)
		{
			if (state)
				properties |= ENERGY_DRAIN;
			else
				properties &= ~ENERGY_DRAIN;
		}

		public void setHealthDrain(Boolean state)
		{
			if (state)
				properties |= HEALTH_DRAIN;
			else
				properties &= ~HEALTH_DRAIN;
		}

		public void setKnockback(Boolean state)
		{
			if (state)
				properties |= KNOCK_BACK;
			else
				properties &= ~KNOCK_BACK;
		}

		public void setTeleport(Boolean state)
		{
			if (state)
				properties |= TELEPORT;
			else
				properties &= ~TELEPORT;
		}

		public void setCorrosive(Boolean state)
		{
			if (state)
				properties |= CORROSIVE;
			else
				properties &= ~CORROSIVE;
		}

		/////////////////////////////////////////
		// Methods that modify damage's status //
		/////////////////////////////////////////

		public static void applyDamageEffects(Creature src, Creature dst, Result result)
		{
			// Does nothing without a target or a result; `src` may be null for damage with no
			// attacker.
			if (dst != null && result != null)
			{
				// A partial reflection halves every amount in the shared `Result` and clears its
				// flag. It then runs this method with the attacker as both source and target, so
				// the attacker takes the halved hit. After that the same halved amounts continue
				// against `dst`; for example, 9 physical gives 4 to each creature. Clearing the
				// flag first stops the inner call from reflecting again.
				if (result.isPartially())
				{
					result.applyPartialReflection();
					applyDamageEffects(src, src, result);
				}

				// Skipped for self-inflicted damage, including the inner reflection call. Friends
				// are looked up by ID in the current area, and IDs that resolve to no creature are
				// ignored.
				if (src != null && dst != src)
				{
					Int32 friendCount = dst.getFriendCount();
					for (Int32 i = 0; i < friendCount; i++)
					{
						Creature friend = Singletons.area.getCreature(dst.getFriend(i));
						if (friend != null)
						{
							if (friend.getTarget() != null && friend.getTarget().getCreature() == dst)
							{
								// Friends fighting for the target turn on the attacker.
								friend.setTarget(new Target(src));
							}
						}
					}
				}

				// Captured before any swap to the attacker below, so a reflection death message
				// can still name the creature that was originally hit.
				String dstPrefixedName = dst.getPrefixedName(false);
				Boolean critical    = result.isCritical();
				Boolean reflected   = result.isReflected();
				Boolean killingBlow = result.isKillingBlow();
				// These are local copies; the adjustments below do not write back into the
				// `Result`.
				Int32 combinedDamage      = result.getCombinedDamage();
				Int32 physicalDamage      = result.getPhysicalDamage();
				Int32 fireDamage          = result.getFireDamage();
				Int32 frostDamage         = result.getFrostDamage();
				Int32 shockDamage         = result.getShockDamage();
				Int32 poisonDamage        = result.getPoisonDamage();
				Int32 diseaseDamage       = result.getDiseaseDamage();
				Int32 magicalDamage       = result.getMagicalDamage();
				Int32 energyDrainDamage   = result.getEnergyDrainDamage();
				Int32 healthDrainDamage   = result.getHealthDrainDamage();
				Int32 knockBackDamage     = result.getKnockBackDamage();
				Int32 corrosionDamage     = result.getCorrosionDamage();
				Weapon weapon       = result.getWeapon();

				// With full reflection, every step below lands on the attacker; when `src` is
				// null, `dst` becomes null and the whole block is skipped.
				if (reflected)
					dst = src;

				if (dst != null)
				{
					// Auras zero their kind before vulnerability doubling, so a creature with both
					// an aura and a vulnerability to that element takes none of it.
					if (dst.hasFireAura())
						fireDamage = 0;

					if (dst.hasFrostAura())
						frostDamage = 0;

					if (dst.hasShockAura())
						shockDamage = 0;

					if (dst.hasPoisonAura())
						poisonDamage = 0;

					if (dst.hasDiseaseAura())
						diseaseDamage = 0;

					// Each vulnerability doubles only its own kind; for example, 3 fire against a
					// fire-vulnerable target becomes 6.
					if (dst.isVulnerableToPhysical())
						physicalDamage *= 2;

					if (dst.isVulnerableToFire())
						fireDamage *= 2;

					if (dst.isVulnerableToFrost())
						frostDamage *= 2;

					if (dst.isVulnerableToShock())
						shockDamage *= 2;

					if (dst.isVulnerableToPoison())
						poisonDamage *= 2;

					if (dst.isVulnerableToDisease())
						diseaseDamage *= 2;

					if (dst.isVulnerableToMagical())
						magicalDamage *= 2;

					// A target for which `isEthereal()` is true, hit by no weapon or by one with
					// no enchant bits, takes half of the bodily kinds. Unless it is in blessed
					// ghost form, it also takes double the elemental and magical kinds, on top of
					// any vulnerability. For example, 7 physical becomes 3, and 4 fire on a
					// fire-vulnerable target becomes 16.
					if (dst.isEthereal())
					{
						if (weapon == null || weapon.getEnchant() == 0)
						{
							physicalDamage /= 2;
							diseaseDamage /= 2;
							poisonDamage /= 2;
							knockBackDamage /= 2;
							corrosionDamage /= 2;
							energyDrainDamage /= 2;
							healthDrainDamage /= 2;

							if (!dst.isBlessedGhostForm())
							{
								magicalDamage *= 2;
								fireDamage *= 2;
								frostDamage *= 2;
								shockDamage *= 2;
							}
						}
					}

					// A multiplier below 1 folds every elemental, poison, disease and magical
					// amount into physical, then scales it with truncation. For example, 4
					// physical, 3 fire and 2 magical at 0.5 give (9 × 0.5) = 4 physical. Drains,
					// knock-back and corrosion are untouched, and at 1.0 or above nothing changes.
					Double ringOfConversionMultiplier = dst.getEquipment().getRingOfConversionMultiplier();
					if (ringOfConversionMultiplier < 1.0)
					{
						physicalDamage += diseaseDamage + poisonDamage + fireDamage + frostDamage + shockDamage + magicalDamage;

						shockDamage = frostDamage = fireDamage = poisonDamage = diseaseDamage = magicalDamage = 0;

						physicalDamage = (Int32)(physicalDamage * ringOfConversionMultiplier);
					}

					// The attacker's ring and item bonuses apply only when physical damage is left
					// after conversion.
					if (physicalDamage > 0 && src != null)
					{
						// The heal uses physical damage before the cracking ring scales it; for
						// example, 10 physical at 0.2 heals the attacker 2.
						Double ringOfBloodlustMultiplier = src.getEquipment().getRingOfBloodlustMultiplier();
						if (ringOfBloodlustMultiplier > 0.0)
							src.adjustHealth((Int32)(physicalDamage * ringOfBloodlustMultiplier), null, false);

						// Only values above 1 scale; for example, 10 physical at 1.5 becomes 15.
						Double ringOfCrackingMultiplier = src.getEquipment().getRingOfCrackingMultiplier();
						if (ringOfCrackingMultiplier > 1.0)
							physicalDamage = (Int32)(physicalDamage * ringOfCrackingMultiplier);

						// Applies only when the player carries the item checked by name and hits
						// some other real creature. Each such hit drops coins equal to the
						// physical damage, capped in `spawnGoldCoins`, and then rolls to see
						// whether the item breaks.
						if (src == Singletons.player && src.getItemArray().contains("Lucky Number Seven")
							&& src != dst && !dst.isSummoned() && !(dst is Illusion))
						{
							spawnGoldCoins(dst, physicalDamage);

							// Bigger hits and the critical failure modifier raise the break
							// chance; with 21 physical and modifier 0, the threshold is 2, so only
							// a roll of 2 (1 in 36) breaks it.
							if (Dice.roll("2D6") <= 1 + physicalDamage / 21 + src.getCriticalFailureModifier())
							{
								Item luckySeven = src.getItemArray().getFirstItem("Lucky Number Seven", false);
								if (luckySeven != null)
								{
									// The log, effect and sound run only if the inventory actually
									// removed the item.
									if (src.getItemArray().removeItem(luckySeven))
									{
										Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs,
											"%s shatters to pieces.", new object[] {
												luckySeven.getUpperCaseName()
											}), false);

										ParticleEffects.showPrefab(
											src.getX(), src.getY(), 0,
											PrefabColor.Arcane,
											PrefabEffect.Blast, Variation.Default, true);

										SoundDefines.playSound(Sound.BreakItem, src);
									}
								}
							}
						}
					}

					// Recomputed from the adjusted amounts; like `Result.getCombinedDamage`, it
					// leaves out energy drain, knock-back and corrosion, which act through their
					// own steps.
					combinedDamage = physicalDamage + magicalDamage + diseaseDamage + poisonDamage + fireDamage + frostDamage + shockDamage + healthDrainDamage;

					// A full Bloodrage set adds damage in proportion to the
					// attacker's missing health
					if (weapon != null && weapon.isMelee() && src.getSetItemCount("Bloodrage") >= 6)
					{
						Int32 maxHealth = src.getMaxHealth();
						Int32 missingHealth = maxHealth - src.getHealth();
						if (missingHealth > 0)
						{
							// For example, with max health 40 and health 10, the multiplier is (40
							// + 30) / 40 = 1.75, so 8 combined becomes 14. At full health the step
							// is skipped.
							Double multiplier = ((Double)maxHealth + (Double)(missingHealth)) / maxHealth;
							combinedDamage = (Int32)(combinedDamage * multiplier);
						}
					}

					// A full Blackthorn set may double the damage of large
					// weapons
					if (weapon != null && weapon.isLarge() && src.getSetItemCount("Blackthorn") >= 6
						&& Dice.roll("D6") >= 5)
					{
						// Happens on a D6 roll of 5 or 6 (1 in 3), and comes after the
						// health-based multiplier, so both can stack.
						combinedDamage *= 2;
					}

					// A killing blow kills at once and skips the secondary-effects branch. The
					// health loss further down still runs for any positive combined damage.
					if (killingBlow)
					{
						if (src != null)
							dst.killInstantly(src.getID());
						else
							dst.killInstantly(null);
					}
					else if (combinedDamage < dst.getHealth())
					{
						String casterID = null;

						if (src != null)
							casterID = src.getID();

						// Armour wear takes a sixth of physical, truncated, so 5 physical passes 0
						// and 12 passes 2.
						if (physicalDamage > 0)
							Actions.handleDamageToArmour(src, dst, critical, physicalDamage / 6);

						if (diseaseDamage > 0 && !dst.isImmuneToDisease())
						{
							// The amount makes infection likelier: 3 disease needs 7 or more on
							// 2D6 (21 in 36), and a vulnerable target is always infected. The
							// duration is `diseaseDamage`D6 × 10, and the potency roll is 0 or 1.
							if ((Dice.roll("2D6") + diseaseDamage) >= 10 || dst.isVulnerableToDisease())
							{
								dst.getEffects().addDiseaseEffect(
									Effects.DUNGEON_FEVER,
									Dice.roll(diseaseDamage + "D6") * 10,
									Dice.roll("D2") - 1,
									casterID);
							}
						}

						if (poisonDamage > 0 && !dst.isImmuneToPoison())
						{
							// The threshold is lower than for disease: 2 poison needs 5 or more on
							// 2D6 (30 in 36). The deadly poison always comes first, and the second
							// roll below may add one extra poison with the same duration and
							// potency.
							if ((Dice.roll("2D6") + poisonDamage) >= 7 || dst.isVulnerableToPoison())
							{
								Int32 durationBonus = Dice.roll(poisonDamage + "D6") * 10;
								Int32 potency   = Dice.roll("D3") - 1;
								dst.getEffects().addPoisonEffect(
									Effects.DEADLY_POISON,
									durationBonus,
									potency,
									casterID);

								Int32 effect = Dice.roll("2D6");
								// The extra poison depends on the second 2D6: 11–12 blinding, 10
								// slowing, 9 silencing, 5 deafening, 4 confusing, 2–3 paralytic,
								// and 6–8 add nothing.
								if (effect >= 11)
								{
									dst.getEffects().addPoisonEffect(
										Effects.BLINDING_POISON,
										durationBonus,
										potency,
										casterID);
								}
								else if (effect == 10)
								{
									dst.getEffects().addPoisonEffect(
										Effects.SLOWING_POISON,
										durationBonus,
										potency,
										casterID);
								}
								else if (effect == 9)
								{
									dst.getEffects().addPoisonEffect(
										Effects.SILENCING_POISON,
										durationBonus,
										potency,
										casterID);
								}
								else if (effect == 5)
								{
									dst.getEffects().addPoisonEffect(
										Effects.DEAFENING_POISON,
										durationBonus,
										potency,
										casterID);
								}
								else if (effect == 4)
								{
									dst.getEffects().addPoisonEffect(
										Effects.CONFUSING_POISON,
										durationBonus,
										potency,
										casterID);
								}
								else if (effect <= 3)
								{
									dst.getEffects().addPoisonEffect(
										Effects.PARALYTIC_POISON,
										durationBonus,
										potency,
										casterID);
								}
							}
						}

						if (fireDamage > 0 && !dst.isImmuneToFire())
						{
							// Burning lasts D6 and takes the fire amount as its strength; frost
							// and shock below use the same 10-or-more check.
							if ((Dice.roll("2D6") + fireDamage) >= 10 || dst.isVulnerableToFire())
							{
								dst.getEffects().addStatusEffect(
									Effects.ON_FIRE,
									Dice.roll("D6"),
									fireDamage,
									casterID);
							}
						}

						if (frostDamage > 0 && !dst.isImmuneToFrost())
						{
							if ((Dice.roll("2D6") + frostDamage) >= 10 || dst.isVulnerableToFrost())
							{
								dst.getEffects().addStatusEffect(
									Effects.CHILLED,
									Dice.roll("D6"),
									frostDamage,
									casterID);
							}
						}

						if (shockDamage > 0 && !dst.isImmuneToShock())
						{
							if ((Dice.roll("2D6") + shockDamage) >= 10 || dst.isVulnerableToShock())
							{
								// Shock lasts a fixed duration of 1, with the shock amount as its
								// strength.
								dst.getEffects().addStatusEffect(
									Effects.SHOCKED,
									1,
									shockDamage,
									casterID);
							}
						}

						// Energy moves from target to attacker in equal amounts; with no attacker,
						// the target still loses it.
						if (energyDrainDamage > 0 && !dst.isImmuneToEnergyDrain())
						{
							if ((src != null))
								src.adjustEnergy(energyDrainDamage);
							dst.adjustEnergy(-energyDrainDamage);
						}

						if (healthDrainDamage > 0 && !dst.isImmuneToHealthDrain())
						{
							// Health drain is already inside `combinedDamage`, so the target loses
							// it through the health step below, while the attacker is healed here.
							if (src != null)
								src.adjustHealth(healthDrainDamage, null, true);

							// Drain statistics count only the player's drains outside casual mode,
							// and not against charmed or illusory targets.
							if (src == Singletons.player && !Singletons.isCasual() && !dst.isCharmed() && !dst.isIllusion())
							{
								Statistics.inc(Statistic.VAMPIRE_DRAINS, healthDrainDamage);
							}
							// Marks a non-player attacker that drained the player while the player
							// was in wolf form.
							if (src != null && src != Singletons.player)
							{
								if (dst == Singletons.player)
								{
									if (dst.isWolfForm())
										src.setLifeLeeched(true);
								}
							}
						}

						if (knockBackDamage > 0 && src != null && !dst.isImmuneToKnockBack())
						{
							// The push direction is the offset from attacker to target; the area
							// turns it into a destination tile or null.
							Int32 offsetX = dst.getX() - src.getX();
							Int32 offsetY = dst.getY() - src.getY();

							Location location = Singletons.area.getKnockBackLocation(dst, offsetX, offsetY);

							if (location != null && !dst.isImmobile())
							{
								// For the player, a destination equal to the current tile counts
								// as a sidestep. Otherwise the tile is stored in
								// `knockBackLocation` and the player is not moved here.
								if (dst == Singletons.player)
								{
									if (location.x == dst.getX() && location.y == dst.getY())
									{
										Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs,
											"You sidestep to avoid being knocked back."), false);

										Statistics.inc(Statistic.REFLEX_SAVES, 1);

										Singletons.gameScreen.showCombatText(
											Localization.getString(StrCat.CombatTexts, "Reflex Save"),
											ColorDefines.ORANGE, dst.getX(), dst.getY(), 1000);
									}
									else
									{
										Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs,
											"You are knocked back."), false);

										knockBackLocation = location;
									}
								}
								else if (location.x != dst.getX() || location.y != dst.getY())
								{
									if (src == Singletons.player)
										Singletons.combatLog.println(Localization.getString(
											StrCat.ActionLogs, "%s is knocked back.", new object[] {
												dst.getLocalizedName()
											}), false);

									dst.setLocation(location.x, location.y);
									Actions.handleTileEntry(dst, location.x, location.y);
								}
							}
						}

						// Corrosion wears armour by its full amount, unlike physical, which passes
						// only a sixth.
						if (corrosionDamage > 0)
							Actions.handleDamageToArmour(src, dst, critical, corrosionDamage);

						if (critical && src != null)
						{
							// D6 picks the critical side effect: 1–3 confusion, 4–5 disarm
							// attempt, 6 bleeding wound.
							Int32 incidentType = Dice.roll("D6");
							switch (incidentType)
							{
								case 1:
								case 2:
								case 3:
									if (!dst.isImmuneToConfusion())
									{
										// The confusion duration is a third of the combined
										// damage, halved again under closed armour; for example,
										// 12 gives 4, or 2 in closed armour. A zero-damage
										// critical reaching this case becomes 1 point, which the
										// health step below then subtracts.
										Int32 effectBonus = combinedDamage / 3;
										if (combinedDamage == 0)
											combinedDamage = 1;

										Item armour = dst.getEquippedItem(Equipment.ARMOUR);
										if (armour != null && armour is Armour && ((Armour)armour).isClosed())
											effectBonus = effectBonus / 2;

										if (effectBonus > 0)
											dst.getEffects().addStatusEffect(
												Effects.CONFUSED,
												effectBonus,
												0,
												src.getID());
									}
									break;

								case 4:
								case 5:
									if (!dst.isImmuneToDisarm())
									{
										if (Dice.disarmCheck(src, dst))
											Actions.disarmItem(src, dst, false);
									}
									break;

								case 6:
									if (!dst.isImmuneToBleed())
									{
										// For 12 combined, the duration rolls (12 / 10 + 1) = 2D6
										// and the strength is (12 / 5) % 6 = 2; at 30 combined,
										// the strength wraps to 0.
										Int32 durationBonus = Dice.roll(((combinedDamage / 10) + 1) + "D6");
										dst.getEffects().addStatusEffect(
											Effects.WOUNDED,
											durationBonus,
											(combinedDamage / 5) % 6,
											src.getID());
									}
									break;
							}
						}

						if (weapon != null)
						{
							// Every seal or symbol present rolls on its own, so a weapon with
							// several can trigger several effects in one hit; most need 5 or more
							// on a D6 (1 in 3).
							var enchant = weapon.getEnchant();

							if ((enchant & Enchants.SEAL_OF_BLINDING) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToBlind())
									dst.getEffects().addStatusEffect(Effects.BLINDED, Dice.roll("D6"), 0, src.getID());
							}

							if ((enchant & Enchants.SEAL_OF_CHARMING) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToCharm())
									dst.getEffects().addStatusEffect(Effects.CHARMED, Dice.roll("D6"), 0, src.getID());
							}

							if ((enchant & Enchants.SEAL_OF_CONFUSION) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToConfusion())
									dst.getEffects().addStatusEffect(Effects.CONFUSED, Dice.roll("D6"), 0, src.getID());
							}

							if ((enchant & Enchants.SEAL_OF_DEAFENING) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToDeafen())
									dst.getEffects().addStatusEffect(Effects.DEAFENED, Dice.roll("D6"), 0, src.getID());
							}

							if ((enchant & Enchants.SEAL_OF_MORPHING) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToPolymorph())
									dst.getEffects().addStatusEffect(Effects.POLYMORPHED, Dice.roll("D6"), 0, src.getID());
							}

							if ((enchant & Enchants.SEAL_OF_PARALYSIS) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToParalysis())
									dst.getEffects().addStatusEffect(Effects.PARALYSED, Dice.roll("D6"), 0, src.getID());
							}

							if ((enchant & Enchants.SEAL_OF_SILENCING) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToSilence())
									dst.getEffects().addStatusEffect(Effects.SILENCED, Dice.roll("D6"), 0, src.getID());
							}

							if ((enchant & Enchants.SEAL_OF_SLEEPING) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToSleep())
									dst.getEffects().addStatusEffect(Effects.ASLEEP, Dice.roll("D6"), 0, src.getID());
							}

							if ((enchant & Enchants.SEAL_OF_SLOWING) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToSlow())
									dst.getEffects().addStatusEffect(Effects.SLOWED, Dice.roll("D6"), 0, src.getID());
							}

							if ((enchant & Enchants.SIGIL_OF_CURSE) > 0)
							{
								// The curse lasts 2D6 × 10 with potency 0 to 2.
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToCurse())
									dst.getEffects().addCurseEffect(
										Effects.CURSE_OF_SLOTH,
										Dice.roll("2D6") * 10, Dice.roll("D3") - 1,
										src.getID());
							}

							if ((enchant & Enchants.SYMBOL_OF_DEATH) > 0)
							{
								// Instant death needs a 6 (1 in 6), and the target must not be
								// immune.
								if (Dice.roll("D6") >= 6 && !dst.isImmuneToInstantDeath())
									dst.killInstantly(src.getID());
							}

							if ((enchant & Enchants.SYMBOL_OF_FEAR) > 0)
							{
								if (Dice.roll("D6") >= 5 && !dst.isImmuneToFear())
									dst.getEffects().addStatusEffect(Effects.AFRAID, Dice.roll("D6"), 0, src.getID());
							}
						}
					}

					// Health is reduced by the fully adjusted combined amount; `oldHealth` keeps
					// the value from before the hit for the achievement checks below.
					if (combinedDamage > 0)
					{
						Int32 oldHealth = dst.getHealth();
						if (src != null)
							dst.adjustHealth(-combinedDamage, src.getID());
						else
							dst.adjustHealth(-combinedDamage, null);

						Effects dstEffects = dst.getEffects();
						// Taking damage shortens invisibility by `combinedDamage`D6. The removal
						// message is logged only when `adjustDuration` returns true; mage armour
						// below shrinks the same way without a message.
						Effect effect = dstEffects.findEffect(Effects.INVISIBLE);
						if (effect != null)
						{
							if (dstEffects.adjustDuration(effect, -Dice.roll(combinedDamage + "D6")))
								Singletons.combatLog.println(Effects.getRemoveString(dst, Effects.INVISIBLE), false);
						}

						effect = dstEffects.findEffect(Effects.MAGE_ARMOUR);
						if (effect != null)
							dstEffects.adjustDuration(effect, -Dice.roll(combinedDamage + "D6"));

						// Poison
						if (weapon != null)
						{
							// A weapon coated in poison applies every poison bit in the coat. The
							// duration is D6 × 10 plus (potency − 1)D6 × 10, so at potency 3 it
							// ranges from 30 to 180.
							Int64 poison = weapon.getPoison();
							if ((poison & Poisons.EFFECT_MASK) > 0)
							{
								Int32 potency   = Poisons.getPotency(poison);
								Int32 duration  = Dice.roll("D6") * 10;
								if (potency > 1)
									duration += Dice.roll((potency - 1) + "D6") * 10;

								if (!dst.isImmuneToPoison())
								{
									if ((poison & Poisons.BLINDING_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.BLINDING_POISON, duration, potency, src.getID());

									if ((poison & Poisons.CHARMING_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.CHARMING_POISON, duration, potency, src.getID());

									if ((poison & Poisons.CONFUSING_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.CONFUSING_POISON, duration, potency, src.getID());

									if ((poison & Poisons.DEADLY_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.DEADLY_POISON, duration, potency, src.getID());

									if ((poison & Poisons.DEAFENING_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.DEAFENING_POISON, duration, potency, src.getID());

									if ((poison & Poisons.DRAINING_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.DRAINING_POISON, duration, potency, src.getID());

									if ((poison & Poisons.LEECHING_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.LEECHING_POISON, duration, potency, src.getID());

									if ((poison & Poisons.PARALYTIC_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.PARALYTIC_POISON, duration, potency, src.getID());

									if ((poison & Poisons.SILENCING_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.SILENCING_POISON, duration, potency, src.getID());

									if ((poison & Poisons.SLEEPING_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.SLEEPING_POISON, duration, potency, src.getID());

									if ((poison & Poisons.SLOWING_POISON) > 0)
										dst.getEffects().addPoisonEffect(Effects.SLOWING_POISON, duration, potency, src.getID());
								}

								// The coat wears with use: at potency 3, 2D6 of 5 or less (10 in
								// 36) drops it to 2. At potency 0, a roll of 2 (1 in 36) clears
								// the coat unless the attacker has the named legendary effect, and
								// an equipment-changed event is raised.
								if (potency > 0)
								{
									if ((Dice.roll("2D6") - potency) <= 2)
										weapon.setPoison(poison, potency - 1);
								}
								else if (Dice.roll("2D6") == 2
									&& !src.hasLegendaryEffect(Weapon.NIGHTSHADE))
								{
									weapon.setPoison(0, 0);
									src.processCreatureEvent(new CreatureEvent(
										CreatureEvent.EQUIPMENT_CHANGED, src, 0L));
								}
							}

							// Hit achievements for the player; most of them require a one-shot
							// from full health, meaning health was at max before the hit and the
							// damage reached max health.
							if (src == Singletons.player && !result.isKillingBlow())
							{
								if (weapon.isRanged())
								{
									if (combinedDamage >= 25)
									{
										Achievements.setCompleted(Challenge.ONE_STRAY_SHOT, true, true);
									}
								}

								if (weapon.isThrown() && !weapon.isMelee()
									&& dst.getLevel() >= 10
									&& oldHealth == dst.getMaxHealth()
									&& combinedDamage >= dst.getMaxHealth())
								{
									Achievements.setCompleted(Challenge.THE_CURVE_BALL, true, true);
								}

								if (weapon.isMelee()
									&& src.getLevel() == 20
									&& src.isBearForm()
									&& oldHealth == dst.getMaxHealth()
									&& combinedDamage >= dst.getMaxHealth())
								{
									Achievements.setCompleted(Heritage.URSUS_HORRIBILIS, true, true);
								}

								if (critical
									&& weapon.isMelee()
									&& src.getLevel() == 20
									&& src.isWolfForm()
									&& oldHealth == dst.getMaxHealth()
									&& combinedDamage >= dst.getMaxHealth())
								{
									Achievements.setCompleted(Heritage.FACE_MUNCHER, true, true);
								}

								if (weapon.isMelee()
									&& dst.isMonster()
									&& oldHealth == dst.getMaxHealth()
									&& combinedDamage >= dst.getMaxHealth())
								{
									Achievements.setCompleted(Challenge.BIGGER_THEY_ARE, true, true);
								}

								// The bearhand flag is set when a full-health monster takes an
								// unarmed fist hit with an empty offhand. It is cleared by any
								// player hit with another weapon or a held offhand item, and fist
								// hits below full health leave it as it is. The kill check below
								// reads it.
								if (dst is Monster)
								{
									if (oldHealth == dst.getMaxHealth()
										&& weapon == Weapon.FIST
										&& src.getOffhandItem() == null)
									{
										((Monster)dst).setBearhand(true);
									}
									else if (weapon != Weapon.FIST
										|| src.getOffhandItem() != null)
									{
										((Monster)dst).setBearhand(false);
									}
								}
							}

							if (weapon.isSerrated())
							{
								// The attacker's size modifier raises the chance; at modifier 0,
								// only a 6 wounds. The formula is the same as for the critical
								// bleed.
								if ((Dice.roll("D6") + src.getSizeModifier())>= 6)
								{
									Int32 durationBonus = Dice.roll(((combinedDamage / 10) + 1) + "D6");
									dst.getEffects().addStatusEffect(
										Effects.WOUNDED,
										durationBonus,
										(combinedDamage / 5) % 6,
										src.getID());
								}
							}
						}

						// The attacker's domination amulet rolls one D6 per point of combined
						// damage and counts sixes, or fives and sixes when blessed. The count
						// becomes the charm duration; for example, 6 damage with a blessed amulet
						// averages 2.
						if (src != null && src.getEquippedItem(Equipment.AMULET) != null)
						{
							Amulet amulet = (Amulet)src.getEquippedItem(Equipment.AMULET);
							if (amulet.getEffect() == Amulets.DOMINATION)
							{
								Int32 roll = 0;
								for (Int32 i = 0; i < combinedDamage; i++)
								{
									Int32 secondRoll = Dice.roll("D6");
									if (secondRoll >= 6 || (amulet.isBlessed() && secondRoll >= 5))
										roll++;
								}

								if (roll > 0)
								{
									dst.getEffects().addStatusEffect(Effects.CHARMED, roll, 0, src.getID());

									// Combat text and sound are shown only for the player's hits
									// on targets not immune to charm; the effect call itself is
									// made regardless.
									if (src == Singletons.player && !dst.isImmuneToCharm())
									{
										Singletons.gameScreen.showCombatText(
											Localization.getString(StrCat.CombatTexts, "Charmed (%d)", new object[] {
												roll
											}), ColorDefines.ORANGE,
											dst.getX(), dst.getY(), 1000);

										SoundDefines.playSound(Sound.Charmed, src);
									}
								}
							}
						}

						// The target's own submission amulet charms it toward the attacker; only
						// sixes count.
						if (src != null && dst.getEquippedItem(Equipment.AMULET) != null
							&& ((Amulet)dst.getEquippedItem(Equipment.AMULET)).getEffect() == Amulets.SUBMISSION)
						{
							Int32 roll = 0;
							for (Int32 i = 0; i < combinedDamage; i++)
							{
								if (Dice.roll("D6") >= 6)
									roll++;
							}

							if (roll > 0)
							{
								dst.getEffects().addStatusEffect(Effects.CHARMED, roll, 0, src.getID());

								if (src == Singletons.player && !dst.isImmuneToCharm())
								{
									Singletons.gameScreen.showCombatText(
										Localization.getString(StrCat.CombatTexts, "Charmed (%d)", new object[] {
											roll
										}), ColorDefines.ORANGE,
										dst.getX(), dst.getY(), 1000);

									SoundDefines.playSound(Sound.Charmed, src);
								}
							}
						}
					}

					// Runs after every step above, so it also sees deaths from `killInstantly`,
					// from seal effects and from reflected damage.
					if (dst.getHealth() <= 0)
					{
						if (dst == Singletons.player)
						{
							if (reflected)
							{
								// When the player dies from a reflected hit, `dst` is the player,
								// and the captured name is that of the creature the player
								// attacked.
								Singletons.player.setCauseOfDeath(Localization.getString(
									StrCat.CauseOfDeath, Localization.COD_REFLECTION, new object[] {
										Localization.getPronounString(Pronoun.He),
										Localization.getPronounString(Pronoun.his),
										dstPrefixedName
									}));
							}
							else if (src != null)
							{
								Singletons.player.setCauseOfDeath(Localization.getString(
									StrCat.CauseOfDeath, Localization.COD_KILLED_BY, new object[] {
										Localization.getPronounString(Pronoun.He),
										src.getPrefixedName(false)
									}));
							}
						}
						else if (src == Singletons.player)
						{
							// Needs the bearhand flag to have survived every player hit on this
							// monster, and the killing hit to be a fist with an empty offhand.
							if (dst is Monster && weapon == Weapon.FIST
								&& src.getOffhandItem() == null
								&& ((Monster)dst).isBearhand())
							{
								Achievements.setCompleted(Challenge.ITCH_BE_SLAPPED, true, true);
							}

							if (result.getChallenge() == Challenge.BOTTLED_RAGE)
							{
								Achievements.setCompleted(Challenge.BOTTLED_RAGE, true, true);
							}

							if (dst is Human && dst.getName().CompareTo("Boarstone") == 0
								&& src.isTalentKnown(Talents.SLOW_AND_STEADY)
								&& weapon != null && weapon.getName() != null && weapon.getName().CompareTo("Torquemada") == 0)
							{
								Achievements.setCompleted(Challenge.FITTING_JUST_US, true, true);
							}

							if (dst is King && weapon != null && weapon.getLegendaryEffectName() != null
								&& weapon.getLegendaryEffectName().CompareTo(Weapon.BLOODY_CLUB) == 0)
							{
								Achievements.setCompleted(Challenge.THE_SEAL_CLUB, true, true);
							}

							if (result.isCritical())
							{
								// A critical killing hit by the player sets this static flag;
								// nothing here clears it.
								GameLogic.headShot = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops one stack of coins, capped at 50, on a random tile within radius 1 of the
		/// creature; for example, 73 physical drops 50. Nothing happens when there are no coins or
		/// the area returns no tiles.
		/// </summary>
		private static void spawnGoldCoins(Creature creature, Int32 coins)
		{
			if (creature != null && coins > 0)
			{
				List<Location> surroundingLocations = Singletons.area.getLocationsWithinRadius(
					creature.getX(), creature.getY(), 1, true, false);

				if (surroundingLocations != null && surroundingLocations.Count > 0)
				{
					if (coins > 50)
						coins = 50;

					Item item = Item.createItem("Gold Coin");
					((Coin)item).setItemCount(coins);

					Location spawnLocation = surroundingLocations[RNG.random(surroundingLocations.Count)];

					// The drop goes through `Actions.checkWaterAndAddItem` rather than a plain
					// add.
					Actions.checkWaterAndAddItem(item, spawnLocation.x, spawnLocation.y, null);

					ParticleEffects.showPrefab(
						spawnLocation.x, spawnLocation.y, 0,
						PrefabColor.Arcane,
						PrefabEffect.Blast, Variation.Default, true);
				}
			}
		}

		/// <summary>
		/// Carries one hit from the damage builders to `applyDamageEffects`. The flags are set
		/// separately, and the amount setters clamp values below zero to 0.
		/// </summary>
		public class Result
		{
			private Boolean        critical;
			private Boolean        reflected;
			private Boolean        partially;
			private Boolean        killingBlow;

			private Int32          physicalDamage;
			private Int32          magicalDamage;
			private Int32          diseaseDamage;
			private Int32          poisonDamage;
			private Int32          fireDamage;
			private Int32          frostDamage;
			private Int32          shockDamage;
			private Int32          energyDrainDamage;
			private Int32          healthDrainDamage;
			private Int32          knockBackDamage;
			private Int32          corrosionDamage;
			
			/// <summary>
			/// Starts as `Challenge.UNDEFINED`; the kill step compares it to one specific
			/// challenge.
			/// </summary>
			private Challenge      challenge;
			private Weapon         weapon;

			public Result()
			{
				challenge = Challenge.UNDEFINED;
			}

			public Result(Boolean critical)
			{
				this.critical = critical;

				challenge = Challenge.UNDEFINED;
			}

			public override String ToString()
			{
				return "Result (" +
					"critical=" + critical +
					", reflected=" + reflected +
					", partially=" + partially +
					", killingBlow=" + killingBlow +
					", physicalDamage=" + physicalDamage +
					", magicalDamage=" + magicalDamage +
					", diseaseDamage=" + diseaseDamage +
					", poisonDamage=" + poisonDamage +
					", fireDamage=" + fireDamage +
					", frostDamage=" + frostDamage +
					", shockDamage=" + shockDamage +
					", energyDrainDamage=" + energyDrainDamage +
					", healthDrainDamage=" + healthDrainDamage +
					", knockBackDamage=" + knockBackDamage +
					", corrosionDamage=" + corrosionDamage +
					", challenge=" + challenge +
					", weapon=" + weapon +
				")";
			}

			////////////////////////////////////
			// Methods to get object's status //
			////////////////////////////////////

			public Boolean isCritical()
			{
				return critical;
			}

			public Boolean isReflected()
			{
				return reflected;
			}

			public Boolean isPartially()
			{
				return partially;
			}

			public Boolean isKillingBlow()
			{
				return killingBlow;
			}

			public Int32 getPhysicalDamage()
			{
				return physicalDamage;
			}

			public Int32 getMagicalDamage()
			{
				return magicalDamage;
			}

			public Int32 getDiseaseDamage()
			{
				return diseaseDamage;
			}

			public Int32 getPoisonDamage()
			{
				return poisonDamage;
			}

			public Int32 getFireDamage()
			{
				return fireDamage;
			}

			public Int32 getFrostDamage()
			{
				return frostDamage;
			}

			public Int32 getShockDamage()
			{
				return shockDamage;
			}

			public Int32 getEnergyDrainDamage()
			{
				return energyDrainDamage;
			}

			public Int32 getHealthDrainDamage()
			{
				return healthDrainDamage;
			}

			public Int32 getKnockBackDamage()
			{
				return knockBackDamage;
			}

			public Int32 getCorrosionDamage()
			{
				return corrosionDamage;
			}

			public Challenge getChallenge()
			{
				return challenge;
			}

			public Weapon getWeapon()
			{
				return weapon;
			}

			/// <summary>
			/// Leaves out energy drain, knock-back and corrosion; `applyDamageEffects` recomputes
			/// the same sum after its own adjustments.
			/// </summary>
			public Int32 getCombinedDamage()
			{
				return physicalDamage + magicalDamage + diseaseDamage + poisonDamage + fireDamage + frostDamage + shockDamage + healthDrainDamage;
			}

			////////////////////////////////////
			// Methods to set object's status //
			////////////////////////////////////

			public void setCritical(Boolean critical)
			{
				this.critical = critical;
			}

			public void setReflected(Boolean reflected)
			{
				this.reflected = reflected;
			}

			public void setPartially(Boolean partially)
			{
				this.partially = partially;
			}

			public void setKillingBlow(Boolean killingBlow)
			{
				this.killingBlow = killingBlow;
			}

			public void setPhysicalDamage(Int32 damage)
			{
				// The builders start elemental amounts at minus the target's resistance, so a kind
				// with no source (for example, −3 fire) is stored as 0 here.
				physicalDamage = damage > 0 ? damage : 0;
			}

			public void setFireDamage(Int32 damage)
			{
				fireDamage = damage > 0 ? damage : 0;
			}

			public void setFrostDamage(Int32 damage)
			{
				frostDamage = damage > 0 ? damage : 0;
			}

			public void setShockDamage(Int32 damage)
			{
				shockDamage = damage > 0 ? damage : 0;
			}

			public void setPoisonDamage(Int32 damage)
			{
				poisonDamage = damage > 0 ? damage : 0;
			}

			public void setDiseaseDamage(Int32 damage)
			{
				diseaseDamage = damage > 0 ? damage : 0;
			}

			public void setMagicalDamage(Int32 damage)
			{
				magicalDamage = damage > 0 ? damage : 0;
			}

			public void setEnergyDrainDamage(Int32 damage)
			{
				energyDrainDamage = damage > 0 ? damage : 0;
			}

			public void setHealthDrainDamage(Int32 damage)
			{
				healthDrainDamage = damage > 0 ? damage : 0;
			}

			public void setKnockBackDamage(Int32 damage)
			{
				knockBackDamage = damage > 0 ? damage : 0;
			}

			public void setCorrosionDamage(Int32 damage)
			{
				corrosionDamage = damage > 0 ? damage : 0;
			}

			public void setChallenge(Challenge challenge)
			{
				this.challenge = challenge;
			}

			public void setWeapon(Weapon weapon)
			{
				this.weapon = weapon;
			}

			/// <summary>
			/// Clears the flag so `applyDamageEffects` reflects only once. Integer halving rounds
			/// down for these non-negative amounts, so 1 becomes 0 and 9 becomes 4; critical,
			/// weapon and challenge are kept.
			/// </summary>
			public void applyPartialReflection()
			{
				partially = false;
				physicalDamage = physicalDamage / 2;
				magicalDamage = magicalDamage / 2;
				diseaseDamage = diseaseDamage / 2;
				poisonDamage = poisonDamage / 2;
				fireDamage = fireDamage / 2;
				frostDamage = frostDamage / 2;
				shockDamage = shockDamage / 2;
				energyDrainDamage = energyDrainDamage / 2;
				healthDrainDamage = healthDrainDamage / 2;
				knockBackDamage = knockBackDamage / 2;
				corrosionDamage = corrosionDamage / 2;
			}
		}

		/////////////////////////////////////////////
		// Methods to get calculated damage values //
		/////////////////////////////////////////////

		public static Result getWeaponDamage(Creature src, Creature dst, Weapon weapon, Arrow arrow,
			Int64 talent, Int32 modifier, Boolean critical, Boolean thrownWeapon, Boolean pairThrown)
		{
			// Returns null when the attacker, target or weapon is missing; an illusory attacker
			// gets an all-zero result that keeps only the critical flag.
			if (src != null && dst != null && weapon != null)
			{
				if (src.isIllusion())
					return new Result(critical);

				Boolean reflected    = false;
				Boolean partially    = false;
				if (src != null && dst.getEquipment().isEquipped(Amulets.getName(Amulets.REFLECTION)))
				{
					// A target wearing the reflection amulet sends the whole hit back on a 6 and
					// half of it on a 5 (1 in 6 each).
					Int32 roll = Dice.roll("D6");
					if (roll == 6)
					{
						reflected = true;
					}
					else if (roll == 5)
					{
						partially = true;
					}
					else if (((Amulet)dst.getEquippedItem(Equipment.AMULET)).isBlessed())
					{
						if (roll == 6)
						{
							reflected = true;
						}
						else if (roll == 5)
						{
							partially = true;
						}
					}
					if (reflected)
					{
						// After the swap, the resistances read below are the attacker's own.
						dst = src; // This is how reflection is simulated without lots of code duplication.
					}
				}

				Boolean killingBlow  = false;
				Boolean added        = false;
				Int32 physicalDamage = modifier;
				// Elemental amounts start at minus the target's resistance, so resistance is
				// subtracted from whatever the weapon adds; for example, resistance 2 with 5 fire
				// leaves 3. Physical instead starts at the modifier and loses armour near the end.
				Int32 fireDamage     = -dst.getModifiedFireResistance(critical);
				Int32 frostDamage    = -dst.getModifiedFrostResistance(critical);
				Int32 shockDamage    = -dst.getModifiedShockResistance(critical);
				Int32 poisonDamage   = -dst.getModifiedPoisonResistance(critical);
				Int32 diseaseDamage  = -dst.getModifiedDiseaseResistance(critical);
				Int32 magicalDamage  = 0;
				Int32 energyDrainDamage = 0;
				Int32 healthDrainDamage = 0;
				Int32 knockBackDamage   = 0;
				Int32 corrosionDamage   = 0;
				Int32 elementalDamage   = 0;

				// With no talent given, a slow weapon used by someone who knows Slow and Steady is
				// treated as a steady shot.
				if (talent == 0L && src.isTalentKnown(Talents.SLOW_AND_STEADY) && weapon.isSlow())
					talent = Talents.STEADY_SHOT;

				// A killing blow needs this talent and a paired throw, and the target must not be
				// immune to instant death.
				if ((talent == Talents.KILLING_BLOW) & pairThrown && !dst.isImmuneToInstantDeath())
					killingBlow = true;

				if (modifier > 0)
				{
					// These talents replace the flat modifier with that many D3; a modifier of 4
					// becomes 4D3 (4 to 12).
					if (talent == Talents.AIMED_SHOT || talent == Talents.STEADY_SHOT || talent == Talents.SLOW_AND_STEADY)
					{
						physicalDamage = Dice.roll(modifier + "D3");
					}
					else if (talent == Talents.SWEEPING_BLOW)
					{
						// Sweeping blow rolls D3s equal to the larger of strength and agility;
						// when they are equal or both are 0 or less, the flat modifier stays.
						Int32 strengthModifier = src.getStrengthModifier();
						Int32 agilityModifier = src.getAgilityModifier();
						if (strengthModifier > agilityModifier && strengthModifier > 0)
							physicalDamage = Dice.roll(strengthModifier + "D3");
						else if (agilityModifier > strengthModifier && agilityModifier > 0)
							physicalDamage = Dice.roll(agilityModifier + "D3");
					}
				}

				// This is the armour to be subtracted from physical. Crushing halves it on 5 or
				// more on a D6; piercing removes it on a 6. A weapon that is both crushing and
				// piercing gets the piercing roll only when the crushing roll fails.
				Int32 ignoreArmour = dst.getModifiedPhysicalResistance(critical);
				if (weapon.isCrushing() && Dice.roll("D6") >= 5)
				{
					ignoreArmour = ignoreArmour / 2;
				}
				else if (weapon.isPiercing() && Dice.roll("D6") >= 6)
				{
					ignoreArmour = 0;
				}

				if (weapon.getDamage() != null)
				{
					// For a thrown attack, the weapon's own dice count only if the weapon is
					// itself a throwing weapon.
					if (!thrownWeapon || weapon.isThrown())
					{
						Damage weaponDamage = weapon.getDamage();
						Int32 weaponGenericDamage = weaponDamage.getDamage();

						if (weapon.isDamaged()) {
							// A damaged weapon loses 1 from its roll.
							weaponGenericDamage--;
						}

						if (talent == Talents.CRUSHING_BLOW || talent == Talents.SLOW_AND_STEADY)
						{
							// `&&` binds before `||`, so tripling needs either a blessed amulet
							// with the battlemage bit or six pieces of the named set; otherwise
							// both the modifier and the roll are doubled.
							Item amulet = src.getEquippedItem(Equipment.AMULET);
							if (amulet != null && amulet.isBlessed()
								&& (((Amulet)amulet).getEffect() & Amulets.BATTLEMAGE) > 0
								|| src.getSetItemCount("Dragonhide") >= 6)
							{
								physicalDamage *= 3;
								weaponGenericDamage *= 3;
							}
							else
							{
								physicalDamage *= 2;
								weaponGenericDamage *= 2;
							}
						}

						// On 5 or more on a D6, slashing doubles the roll when armour is under
						// half the modifier; for example, modifier 6 and armour 2 qualify.
						if (weapon.isSlashing() && Dice.roll("D6") >= 5 && ignoreArmour < modifier / 2)
						{
							weaponGenericDamage *= 2;
						}

						if (weaponDamage.isPhysical())
							physicalDamage += weaponGenericDamage;

						// A weapon that is also physical or magical puts half its roll into this
						// kind. A purely elemental weapon puts in the whole roll plus the physical
						// so far, and `added` then zeroes physical. For example, a pure fire
						// weapon with modifier 3, roll 5 and fire resistance 1 gives 7 fire.
						if (weaponDamage.isFire())
						{
							if (weaponDamage.isPhysical() || weaponDamage.isMagical())
								fireDamage += weaponGenericDamage / 2;
							else if (physicalDamage > 0)
							{
								fireDamage += weaponGenericDamage + physicalDamage;
								added = true;
							}
							else
								fireDamage += weaponGenericDamage;
						}

						if (weaponDamage.isFrost())
						{
							if (weaponDamage.isPhysical() || weaponDamage.isMagical())
								frostDamage += weaponGenericDamage / 2;
							else if (physicalDamage > 0)
							{
								frostDamage += weaponGenericDamage + physicalDamage;
								added = true;
							}
							else
								frostDamage += weaponGenericDamage;
						}

						if (weaponDamage.isShock())
						{
							if (weaponDamage.isPhysical() || weaponDamage.isMagical())
								shockDamage += weaponGenericDamage / 2;
							else if (physicalDamage > 0)
							{
								shockDamage += weaponGenericDamage + physicalDamage;
								added = true;
							}
							else
								shockDamage += weaponGenericDamage;
						}

						if (weaponDamage.isPoison())
						{
							if (weaponDamage.isPhysical() || weaponDamage.isMagical())
								poisonDamage += weaponGenericDamage / 2;
							else if (physicalDamage > 0)
							{
								poisonDamage += weaponGenericDamage + physicalDamage;
								added = true;
							}
							else
								poisonDamage += weaponGenericDamage;
						}

						if (weaponDamage.isDisease())
						{
							if (weaponDamage.isPhysical() || weaponDamage.isMagical())
								diseaseDamage += weaponGenericDamage / 2;
							else if (physicalDamage > 0)
							{
								diseaseDamage += weaponGenericDamage + physicalDamage;
								added = true;
							}
							else
								diseaseDamage += weaponGenericDamage;
						}

						if (weaponDamage.isMagical())
						{
							if (weaponDamage.isPhysical())
								magicalDamage += weaponGenericDamage / 2;
							else if (physicalDamage > 0)
							{
								magicalDamage += weaponGenericDamage + physicalDamage;
								added = true;
							}
							else
								magicalDamage += weaponGenericDamage;
						}

						// Drain, knock-back and corrosion never take in the physical amount; they
						// get half the roll or all of it.
						if (weaponDamage.drainsEnergy())
						{
							if (weaponDamage.isPhysical() || weaponDamage.isMagical())
								energyDrainDamage += weaponGenericDamage / 2;
							else
								energyDrainDamage += weaponGenericDamage;
						}

						if (weaponDamage.drainsHealth())
						{
							if (weaponDamage.isPhysical() || weaponDamage.isMagical())
								healthDrainDamage += weaponGenericDamage / 2;
							else
								healthDrainDamage += weaponGenericDamage;
						}

						if (weaponDamage.knocksBack())
						{
							if (weaponDamage.isPhysical() || weaponDamage.isMagical())
								knockBackDamage += weaponGenericDamage / 2;
							else
								knockBackDamage += weaponGenericDamage;
						}

						if (weaponDamage.isCorrosive())
						{
							if (weaponDamage.isPhysical() || weaponDamage.isMagical())
								corrosionDamage += weaponGenericDamage / 2;
							else
								corrosionDamage += weaponGenericDamage;

							// Corrosion also gains the attacker's strength modifier.
							corrosionDamage += src.getStrengthModifier();
						}

						// Physical was folded into each non-physical kind above; each such kind
						// received it, so zeroing physical keeps it from counting again.
						if (added)
							physicalDamage = 0;
					}
				}

				if (arrow != null && arrow.getDamage() != null)
				{
					Damage arrowDamage = arrow.getDamage();
					Int32 arrowGenericDamage = arrowDamage.getDamage();

					// An arrow has its own 1 in 6 chance to ignore all armour, and its roll is
					// split between kinds without folding in physical.
					if (Dice.roll("D6") == 6)
						ignoreArmour = 0;

					if (arrowDamage.isPhysical())
						physicalDamage += arrowGenericDamage;

					if (arrowDamage.isFire())
					{
						if (arrowDamage.isPhysical() || arrowDamage.isMagical())
							fireDamage += arrowGenericDamage / 2;
						else
							fireDamage += arrowGenericDamage;
					}

					if (arrowDamage.isFrost())
					{
						if (arrowDamage.isPhysical() || arrowDamage.isMagical())
							frostDamage += arrowGenericDamage / 2;
						else
							frostDamage += arrowGenericDamage;
					}

					if (arrowDamage.isShock())
					{
						if (arrowDamage.isPhysical() || arrowDamage.isMagical())
							shockDamage += arrowGenericDamage / 2;
						else
							shockDamage += arrowGenericDamage;
					}

					if (arrowDamage.isPoison())
					{
						if (arrowDamage.isPhysical() || arrowDamage.isMagical())
							poisonDamage += arrowGenericDamage / 2;
						else
							poisonDamage += arrowGenericDamage;
					}

					if (arrowDamage.isDisease())
					{
						if (arrowDamage.isPhysical() || arrowDamage.isMagical())
							diseaseDamage += arrowGenericDamage / 2;
						else
							diseaseDamage += arrowGenericDamage;
					}

					if (arrowDamage.isMagical())
					{
						if (arrowDamage.isPhysical())
							magicalDamage += arrowGenericDamage / 2;
						else
							magicalDamage += arrowGenericDamage;
					}

					if (arrowDamage.drainsEnergy())
					{
						if (arrowDamage.isPhysical() || arrowDamage.isMagical())
							energyDrainDamage += arrowGenericDamage / 2;
						else
							energyDrainDamage += arrowGenericDamage;
					}

					if (arrowDamage.drainsHealth())
					{
						if (arrowDamage.isPhysical() || arrowDamage.isMagical())
							healthDrainDamage += arrowGenericDamage / 2;
						else
							healthDrainDamage += arrowGenericDamage;
					}

					if (arrowDamage.knocksBack())
					{
						if (arrowDamage.isPhysical() || arrowDamage.isMagical())
							knockBackDamage += arrowGenericDamage / 2;
						else
							knockBackDamage += arrowGenericDamage;
					}

					if (arrowDamage.isCorrosive())
					{
						if (arrowDamage.isPhysical() || arrowDamage.isMagical())
							corrosionDamage += arrowGenericDamage / 2;
						else
							corrosionDamage += arrowGenericDamage;
					}
				}

				if (src.getItemArray().contains("Glove of Liberalism") && dst.isDaemon())
				{
					// Applied before armour is subtracted; for example, 7 physical becomes 10.
					physicalDamage = (Int32)(physicalDamage * 1.5);
				}

				if (weapon.getName().CompareTo("Rock") == 0 && src.getItemArray().contains("Mad Torque Slingshot"))
				{
					// Moving physical into magical before the armour step means armour reduces
					// none of it.
					magicalDamage += physicalDamage;
					physicalDamage = 0;
				}

				// Armour comes off after all flat and dice physical bonuses but before the enchant
				// bonuses below; a negative result is clamped to 0 by the setter.
				physicalDamage -= ignoreArmour;

				var enchant = weapon.getEnchant();

				if ((enchant & Enchants.DAMAGE_MASK) > 0)
				{
					// Tests each enchant bit by index against the mask table and adds that
					// enchant's bonus; several enchants can add in one hit.
					for (Int32 i = 0; i < Enchants.ENTRIES; i++)
					{
						var enchantMask = BitDefines.BITSL[i];
						if ((enchant & enchantMask) > 0)
						{
							switch (enchantMask)
							{
								case Enchants.SEAL_OF_DRAINING:
									if (!dst.isImmuneToEnergyDrain())
										energyDrainDamage++;
									break;

								case Enchants.SEAL_OF_LEECHING:
									if (!dst.isImmuneToHealthDrain())
										healthDrainDamage += Dice.roll("D2");
									break;

								case Enchants.SYMBOL_OF_MIGHT:
									physicalDamage += Dice.roll("D3");
									break;
								
								case Enchants.SIGIL_OF_POISON:
									poisonDamage += Dice.roll("D6");
									break;
								
								case Enchants.SIGIL_OF_DISEASE:
									diseaseDamage += Dice.roll("D6");
									break;
								
								case Enchants.SIGN_OF_FIRE:
									Int32 temperature = Dice.roll("D6");
									if (src.getItemArray().contains("Fragment of Volcanus"))
										temperature += Dice.roll("D6");
									// The elemental signs also add to `elementalDamage`, which is
									// used only for the achievement check below; each can reach 12
									// with its matching fragment.
									elementalDamage += temperature;
									fireDamage += temperature;
									break;

								case Enchants.SIGN_OF_FROST:
									Int32 age = Dice.roll("D6");
									if (src.getItemArray().contains("Fragment of Aquarius"))
										age += Dice.roll("D6");
									elementalDamage += age;
									frostDamage += age;
									break;

								case Enchants.SIGN_OF_SHOCK:
									Int32 cycles = Dice.roll("D6");
									if (src.getItemArray().contains("Fragment of Aetherus"))
										cycles += Dice.roll("D6");
									elementalDamage += cycles;
									shockDamage += cycles;
									break;

								case Enchants.SEAL_OF_KNOCKING:
									if (!dst.isImmuneToKnockBack())
										knockBackDamage++;
									break;
							}
						}
					}
				}

				// Negative totals, such as unmet resistances or physical below armour, become 0 in
				// the setters here.
				Result result = new Result(critical);
				result.setReflected(reflected);
				result.setPartially(partially);
				result.setKillingBlow(killingBlow);
				result.setPhysicalDamage(physicalDamage);
				result.setMagicalDamage(magicalDamage);
				result.setDiseaseDamage(diseaseDamage);
				result.setPoisonDamage(poisonDamage);
				result.setFireDamage(fireDamage);
				result.setFrostDamage(frostDamage);
				result.setShockDamage(shockDamage);
				result.setEnergyDrainDamage(energyDrainDamage);
				result.setHealthDrainDamage(healthDrainDamage);
				result.setKnockBackDamage(knockBackDamage);
				result.setCorrosionDamage(corrosionDamage);
				result.setWeapon(weapon);

				if (src == Singletons.player)
				{
					// Any physical hit by the player with something other than a fist records this
					// game event.
					if (physicalDamage > 0 && weapon != Weapon.FIST)
						Singletons.player.setCompleted(Player.GameEvent.PANDAMONIUM_FAILED, true);
				}

				if (src == Singletons.player && elementalDamage >= 25)
				{
					Achievements.setCompleted(Challenge.ITS_ELEMENTARY, true, true);
				}

				return result;
			}

			return null;
		}

		/// <summary>
		/// Builds a `Result` for damage with no weapon or attacker. Physical also starts at minus
		/// the target's physical resistance, and the roll is split between kinds as for arrows.
		/// Returns null when the target or damage is missing.
		/// </summary>
		public static Result getRandomDamage(Creature dst, Damage damage, Boolean critical = false)
		{
			if (dst != null && damage != null)
			{
				Boolean killingBlow = false;
				Int32 physicalDamage = -dst.getModifiedPhysicalResistance(critical);
				Int32 fireDamage     = -dst.getModifiedFireResistance(critical);
				Int32 frostDamage    = -dst.getModifiedFrostResistance(critical);
				Int32 shockDamage    = -dst.getModifiedShockResistance(critical);
				Int32 poisonDamage   = -dst.getModifiedPoisonResistance(critical);
				Int32 diseaseDamage  = -dst.getModifiedDiseaseResistance(critical);
				Int32 magicalDamage  = 0;
				Int32 energyDrainDamage = 0;
				Int32 healthDrainDamage = 0;
				Int32 knockBackDamage   = 0;
				Int32 corrosionDamage   = 0;

				Int32 genericDamage  = damage.getDamage();

				if (damage.isPhysical())
					physicalDamage += genericDamage;

				if (damage.isFire())
				{
					if (damage.isPhysical() || damage.isMagical())
						fireDamage += genericDamage / 2;
					else
						fireDamage += genericDamage;
				}

				if (damage.isFrost())
				{
					if (damage.isPhysical() || damage.isMagical())
						frostDamage += genericDamage / 2;
					else
						frostDamage += genericDamage;
				}

				if (damage.isShock())
				{
					if (damage.isPhysical() || damage.isMagical())
						shockDamage += genericDamage / 2;
					else
						shockDamage += genericDamage;
				}

				if (damage.isPoison())
				{
					if (damage.isPhysical() || damage.isMagical())
						poisonDamage += genericDamage / 2;
					else
						poisonDamage += genericDamage;
				}

				if (damage.isDisease())
				{
					if (damage.isPhysical() || damage.isMagical())
						diseaseDamage += genericDamage / 2;
					else
						diseaseDamage += genericDamage;
				}

				if (damage.isMagical())
				{
					if (damage.isPhysical())
						magicalDamage += genericDamage / 2;
					else
						magicalDamage += genericDamage;
				}

				if (damage.drainsEnergy())
				{
					if (damage.isPhysical() || damage.isMagical())
						energyDrainDamage += genericDamage / 2;
					else
						energyDrainDamage += genericDamage;
				}

				if (damage.drainsHealth())
				{
					if (damage.isPhysical() || damage.isMagical())
						healthDrainDamage += genericDamage / 2;
					else
						healthDrainDamage += genericDamage;
				}

				if (damage.knocksBack())
				{
					if (damage.isPhysical() || damage.isMagical())
						knockBackDamage += genericDamage / 2;
					else
						knockBackDamage += genericDamage;
				}

				if (damage.isCorrosive())
				{
					if (damage.isPhysical() || damage.isMagical())
						corrosionDamage += genericDamage / 2;
					else
						corrosionDamage += genericDamage;
				}

				// In casual mode, damage to the player is halved, rounding up: 7 becomes 3 + 1 =
				// 4, and amounts of 1 or less stay as they are.
				if (Singletons.isCasual() && dst == Singletons.player)
				{
					if (physicalDamage > 1)
						physicalDamage = (physicalDamage / 2) + physicalDamage % 2;

					if (magicalDamage > 1)
						magicalDamage = (magicalDamage / 2) + magicalDamage % 2;

					if (diseaseDamage > 1)
						diseaseDamage = (diseaseDamage / 2) + diseaseDamage % 2;

					if (poisonDamage > 1)
						poisonDamage = (poisonDamage / 2) + poisonDamage % 2;

					if (fireDamage > 1)
						fireDamage = (fireDamage / 2) + fireDamage % 2;

					if (frostDamage > 1)
						frostDamage = (frostDamage / 2) + frostDamage % 2;

					if (shockDamage > 1)
						shockDamage = (shockDamage / 2) + shockDamage % 2;

					if (energyDrainDamage > 1)
						energyDrainDamage = (energyDrainDamage / 2) + energyDrainDamage % 2;

					if (healthDrainDamage > 1)
						healthDrainDamage = (healthDrainDamage / 2) + healthDrainDamage % 2;

					if (knockBackDamage > 1)
						knockBackDamage = (knockBackDamage / 2) + knockBackDamage % 2;

					if (corrosionDamage > 1)
						corrosionDamage = (corrosionDamage / 2) + corrosionDamage % 2;
				}

				Result result = new Result(critical);
				result.setKillingBlow(killingBlow);

				// A target for which `isEthereal()` is true takes no physical part from this kind
				// of damage; the field stays 0.
				if (!dst.isEthereal())
					result.setPhysicalDamage(physicalDamage);

				result.setMagicalDamage(magicalDamage);
				result.setDiseaseDamage(diseaseDamage);
				result.setPoisonDamage(poisonDamage);
				result.setFireDamage(fireDamage);
				result.setFrostDamage(frostDamage);
				result.setShockDamage(shockDamage);
				result.setEnergyDrainDamage(energyDrainDamage);
				result.setHealthDrainDamage(healthDrainDamage);
				result.setKnockBackDamage(knockBackDamage);
				result.setCorrosionDamage(corrosionDamage);

				// The result never carries reflection, a weapon or a killing blow, so
				// `applyDamageEffects` skips those paths for it.
				return result;
			}

			return null;
		}
	}
}
