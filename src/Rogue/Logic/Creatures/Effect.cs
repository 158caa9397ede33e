/*
 * Models a timed effect on one creature and applies it once per call to processEffect. Each call
 * checks that the creature's health is above zero, counts a positive duration down by one,
 * dispatches on the type to a private handler, and reports expiry when the count reaches zero. The
 * handlers roll dice against powerLevel and the creature's critical failure modifier. Their
 * outcomes are damage, healing, drained energy, hunger or thirst, or further status and damage
 * effects added through the creature's effect list. Log lines reach the combat log only when the
 * player is the affected creature or, for some spells, the source. State can be written to and
 * read back from an XML node.
 */
using System;

using Jaldalin.XML;
using Jaldalin.Utils;

using Rogue.Logic.Creatures;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Creatures
{
	/// <summary>
	/// Holds a type code, a subtype, the remaining duration, a power level, the affected creature
	/// and a source string. The source is passed to adjustHealth and to spawned effects as their
	/// origin.
	/// </summary>
	public class Effect : Extensible
	{
		/// <summary>
		/// Range enforced by setPowerLevel. Each level adds one to damage and heal rolls and raises
		/// most trigger thresholds by one.
		/// </summary>
		public const int MIN_POWER_LEVEL = 0;
		public const int MAX_POWER_LEVEL = 6;
		/// <summary>
		/// Cap applied by setDuration to requests between 361 and 999. Also reused as the fixed
		/// amount that the severe tier of the hunger and thirst curses removes.
		/// </summary>
		public const int MAX_DURATION = 360;

		/// <summary>
		/// Durations at or above SUPER_MAX escape the cap in setDuration, so values such as
		/// INFINITE are stored unchanged.
		/// </summary>
		public const int SUPER_MAX = 1000;
		public const int INFINITE = 6000;

		/// <summary>
		/// Only the first constructor and the setters normalise these fields. The copy constructor
		/// and fromXMLNode assign them directly.
		/// </summary>
		int type;
		int subtype;
		int duration;
		int powerLevel;
		/// <summary>
		/// Creature the effect acts on. processEffect and every handler dereference it.
		/// </summary>
		Creature creature;
		/// <summary>
		/// May be null. The mirror image, capture soul and enslave daemon handlers compare it with
		/// the player's ID.
		/// </summary>
		string source;

		/// <summary>
		/// Routes each value through its setter so type, duration and power level are normalised.
		/// Subtype always starts at zero.
		/// </summary>
		public Effect (int type, int duration, int powerLevel, Creature creature, string source)
		{
			setType (type);
			setSubType (0);
			setDuration (duration);
			setPowerLevel (powerLevel);
			this.creature = creature;
			this.source = source;
		}

		/// <summary>
		/// Copies every field without the setters, so unclamped values read from XML survive the
		/// copy. The copy shares the same creature reference.
		/// </summary>
		public Effect (Effect effect)
		{
			type = effect.type;
			subtype = effect.subtype;
			duration = effect.duration;
			powerLevel = effect.powerLevel;
			creature = effect.creature;
			source = effect.source;
		}

		/// <summary>
		/// The creature is set before reading. Attributes missing from the node leave their int
		/// fields at zero, and source ends up null.
		/// </summary>
		public Effect (XMLNode node, Creature creature)
		{
			this.creature = creature;
			fromXMLNode (node);
		}

		public override string ToString ()
		{
			return getName ();
		}

		#region XML-stuff
		/// <summary>
		/// Writes the five value fields as attributes of one empty effect element. The creature is
		/// not written and must be supplied again through the XML constructor.
		/// </summary>
		public XMLTree toXMLTree ()
		{
			return new XMLTree (
				"<effect" +
			                    XMLAttribute.toString ("type", type) +
			                    XMLAttribute.toString ("subtype", subtype) +
			                    XMLAttribute.toString ("duration", duration) +
			                    XMLAttribute.toString ("powerlevel", powerLevel) +
			                    XMLAttribute.toString ("source", source) +
			                    "/>"
			);
		}

		/// <summary>
		/// Each attribute is applied only if present, so a partial node updates just those fields.
		/// Values bypass the setters and are stored as read. A null node changes nothing.
		/// </summary>
		public void fromXMLNode (XMLNode node)
		{
			if (node != null) {
				if (node.getAttribute ("type") != null)
					type = node.getIntAttribute ("type");

				if (node.getAttribute ("subtype") != null)
					subtype = node.getIntAttribute ("subtype");

				if (node.getAttribute ("duration") != null)
					duration = node.getIntAttribute ("duration");

				if (node.getAttribute ("powerlevel") != null)
					powerLevel = node.getIntAttribute ("powerlevel");

				// A missing source attribute and the literal text null both produce a null source.
				if (node.getAttribute ("source") != null && node.getAttribute ("source").CompareTo ("null") != 0)
					source = node.getAttribute ("source");
				else
					source = null;
			}
		}
		#endregion XML-stuff

		#region Get
		/// <summary>
		/// The category checks and both name lookups defer to the static Effects tables, keyed by
		/// the stored type.
		/// </summary>
		public bool isBuffEffect ()
		{
			return Effects.isBuffEffect (type);
		}

		public bool isMagicEffect ()
		{
			return Effects.isMagicEffect (type);
		}

		public bool isCurseEffect ()
		{
			return Effects.isCurseEffect (type);
		}

		public bool isPoisonEffect ()
		{
			return Effects.isPoisonEffect (type);
		}

		public bool isDiseaseEffect ()
		{
			return Effects.isDiseaseEffect (type);
		}

		public bool isDamageEffect ()
		{
			return Effects.isDamageEffect (type);
		}

		public bool isMiscEffect ()
		{
			return Effects.isMiscEffect (type);
		}

		public string getName ()
		{
			return Effects.getName (type);
		}

		public string getLocalizedName ()
		{
			return Effects.getLocalizedName (type);
		}

		public int getType ()
		{
			return type;
		}

		public int getSubType ()
		{
			return subtype;
		}

		public int getDuration ()
		{
			return duration;
		}

		public int getPowerLevel ()
		{
			return powerLevel;
		}

		public Creature getCreature ()
		{
			return creature;
		}

		public string getSource ()
		{
			return source;
		}
		#endregion Get

		#region Set
		/// <summary>
		/// Only codes from 1 to Effects.ENTRIES minus one are kept. Anything else, including
		/// negatives, is stored as 0.
		/// </summary>
		public void setType (int type)
		{
			if (type > 0 && type < Effects.ENTRIES) {
				this.type = type;
			}
			else {
				this.type = 0;
			}
		}

		public void setSubType (int subtype)
		{
			this.subtype = subtype;
		}

		/// <summary>
		/// Requests from 361 to 999 are cut to MAX_DURATION. For example, 500 becomes 360, while
		/// 360, 1000 and INFINITE are stored as given.
		/// </summary>
		public void setDuration (int duration)
		{
			if (duration <= 0) {
				this.duration = -1;
			}

			/* Max duration so that the player doesn't live for super long,
			 * but doesn't go over that max duration for items like infinite torches.
			 */
			if (duration > MAX_DURATION && duration < SUPER_MAX) {
				this.duration = MAX_DURATION;
			}
			else {
				this.duration = duration;
			}
		}

		/// <summary>
		/// Clamps into MIN_POWER_LEVEL..MAX_POWER_LEVEL. For example, 9 becomes 6 and -2 becomes 0.
		/// </summary>
		public void setPowerLevel (int powerLevel)
		{
			if (powerLevel < MIN_POWER_LEVEL) {
				this.powerLevel = MIN_POWER_LEVEL;
			}
			else if (powerLevel > MAX_POWER_LEVEL) {
				this.powerLevel = MAX_POWER_LEVEL;
			}
			else {
				this.powerLevel = powerLevel;
			}
		}
		#endregion Set

		/// <summary>
		/// Returns true only on the call that leaves duration at exactly zero, after the handler
		/// has run and any removal message has been logged. Handlers see the already decremented
		/// duration. Starting at 7, the second call leaves 5 and prints the usual wearing-off
		/// warning; the fifth call after that returns true.
		/// </summary>
		public bool processEffect ()
		{
			// A creature at zero health or below is skipped entirely: no countdown, no handler,
			// and false is returned.
			if (creature.getHealth () > 0) {
				// Only positive durations count down. A duration already at zero stays there, so
				// that call still runs the handler and then returns true. A negative duration
				// never reaches zero here.
				if (duration > 0)
					duration--;

				// A type with no case below runs no handler but still counts down and expires.
				switch (type) {
					#region Magic
				case Effects.DIVINE_GRACE:
					handleDivineGrace ();
					break;

				case Effects.DIVINE_MIGHT:
					handleDivineMight ();
					break;

				case Effects.DIVINE_REACH:
					handleDivineReach ();
					break;

				case Effects.DIVINE_SHIELD:
					handleDivineShield ();
					break;

				case Effects.RENEWING_TOUCH:
					handleRenewingTouch ();
					break;

				case Effects.AMPLIFY_MAGIC:
					handleAmplifyMagic ();
					break;

				case Effects.ENLARGE_ORB:
					handleEnlargeOrb ();
					break;

				case Effects.ILLUMINATION:
					handleIllumination ();
					break;

				case Effects.MAGE_ARMOUR:
					handleMageArmour ();
					break;

				case Effects.MIRROR_IMAGE:
					handleMirrorImage ();
					break;
					#endregion Magic

					#region Curses
				case Effects.CAPTURE_SOUL:
					handleCaptureSoul ();
					break;

				case Effects.DEMONIC_VISAGE:
					handleDemonicVisage ();
					break;

				case Effects.ENSLAVE_DAEMON:
					handleEnslaveDaemon ();
					break;

				case Effects.CURSE_OF_AGONY:
					handleCurseOfAgony ();
					break;

				case Effects.CURSE_OF_ENVY:
					handleCurseOfEnvy ();
					break;

				case Effects.CURSE_OF_GLUTTONY:
					handleCurseOfGluttony ();
					break;

				case Effects.CURSE_OF_GREED:
					handleCurseOfGreed ();
					break;

				case Effects.CURSE_OF_HUNGER:
					handleCurseOfHunger ();
					break;

				case Effects.CURSE_OF_LUST:
					handleCurseOfLust ();
					break;

				case Effects.CURSE_OF_PRIDE:
					handleCurseOfPride ();
					break;

				case Effects.CURSE_OF_SLOTH:
					handleCurseOfSloth ();
					break;

				case Effects.CURSE_OF_THIRST:
					handleCurseOfThirst ();
					break;

				case Effects.CURSE_OF_WRATH:
					handleCurseOfWrath ();
					break;
					#endregion Curses

					#region Poisons
				case Effects.BLINDING_POISON:
					handleBlindingPoison ();
					break;

				case Effects.CHARMING_POISON:
					handleCharmingPoison ();
					break;

				case Effects.CONFUSING_POISON:
					handleConfusingPoison ();
					break;

				case Effects.DEADLY_POISON:
					handleDeadlyPoison ();
					break;

				case Effects.DEAFENING_POISON:
					handleDeafeningPoison ();
					break;

				case Effects.DRAINING_POISON:
					handleDrainingPoison ();
					break;

				case Effects.LEECHING_POISON:
					handleLeechingPoison ();
					break;

				case Effects.PARALYTIC_POISON:
					handleParalyticPoison ();
					break;

				case Effects.SILENCING_POISON:
					handleSilencingPoison ();
					break;

				case Effects.SLEEPING_POISON:
					handleSleepingPoison ();
					break;

				case Effects.SLOWING_POISON:
					handleSlowingPoison ();
					break;
					#endregion Poisons

					#region Diseases
				case Effects.ACHING_MUSCLE:
					handleAchingMuscleDisease ();
					break;

				case Effects.BLOODY_FLUX:
					handleBloodyFluxDisease ();
					break;

				case Effects.BONE_PLAGUE:
					handleBonePlagueDisease ();
					break;

				case Effects.BURNING_LUNG:
					handleBurningLungDisease ();
					break;

				case Effects.DUNGEON_FEVER:
					// Picks a disease handler at random on every tick, so the symptom can change
					// from tick to tick. Results 0 to 7 each map to one handler; any other value
					// runs none.
					switch (RNG.random(8)) {
					case 0:
						handleAchingMuscleDisease ();
						break;

					case 1:
						handleBloodyFluxDisease ();
						break;

					case 2:
						handleBonePlagueDisease ();
						break;

					case 3:
						handleBurningLungDisease ();
						break;

					case 4:
						handleItchingGroinDisease ();
						break;

					case 5:
						handlePutridBreathDisease ();
						break;

					case 6:
						handleSwollenJointDisease ();
						break;

					case 7:
						handleRottingFleshDisease ();
						break;
					}
					break;

				case Effects.ITCHING_GROIN:
					handleItchingGroinDisease ();
					break;

				case Effects.PUTRID_BREATH:
					handlePutridBreathDisease ();
					break;

				case Effects.SWOLLEN_JOINT:
					handleSwollenJointDisease ();
					break;

				case Effects.ROTTING_FLESH:
					handleRottingFleshDisease ();
					break;
					#endregion Diseases

					#region Misc
				case Effects.ON_FIRE:
					handleOnFire ();
					break;

				case Effects.REVITALISED:
					handleRevitalised ();
					break;

				case Effects.WOUNDED:
					handleWounded ();
					break;
					#endregion Misc
				}

				// getRemoveString may return null, and then nothing is logged. The message is
				// shown only when the affected creature is the player.
				if (duration == 0) {
					string str = Effects.getRemoveString (creature, type);

					if (creature == Singletons.player && str != null)
						Singletons.combatLog.println (str, false);

					return true;
				}
			}
			return false;
		}

		#region Magic
		/// <summary>
		/// Warns the player once, on the tick the remaining duration becomes 5. Most buff handlers
		/// below use the same pattern.
		/// </summary>
		private void handleDivineGrace ()
		{
			if (duration == 5 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", Spells.getUpperCaseName (Spells.DIVINE_GRACE)), false);
		}

		private void handleDivineMight ()
		{
			if (duration == 5 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", Spells.getUpperCaseName (Spells.DIVINE_MIGHT)), false);
		}

		private void handleDivineReach ()
		{
			if (duration == 5 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", Spells.getUpperCaseName (Spells.DIVINE_REACH)), false);
		}

		/// <summary>
		/// The warning text uses the name of Spells.ABJURATION.
		/// </summary>
		private void handleDivineShield ()
		{
			if (duration == 5 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", Spells.getUpperCaseName (Spells.ABJURATION)), false);
		}

		/// <summary>
		/// Warns at duration 1, one call before expiry. Each tick it heals D3 plus powerLevel; for
		/// example, a roll of 2 at power level 3 restores 5.
		/// </summary>
		private void handleRenewingTouch ()
		{
			if (duration == 1 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", Spells.getUpperCaseName (Spells.RENEWING_TOUCH)), false);

			// Health is sampled before healing so that the message below appears only when health
			// actually rose.
			int health = creature.getHealth ();
			if (health > 0)
				creature.adjustHealth (Dice.roll ("D3") + powerLevel, null);

			if (creature == Singletons.player && creature.getHealth () > health)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s heals you.", Spells.getUpperCaseName (Spells.RENEWING_TOUCH)), false);
		}

		private void handleAmplifyMagic ()
		{
			if (duration == 5 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", Spells.getUpperCaseName (Spells.AMPLIFY_MAGIC)), false);
		}

		/// <summary>
		/// Warns at duration 1, one call before the effect expires, instead of at 5.
		/// </summary>
		private void handleEnlargeOrb ()
		{
			if (duration == 1 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", Spells.getUpperCaseName (Spells.ENLARGE_ORB)), false);
		}

		private void handleIllumination ()
		{
			if (duration == 5 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", Spells.getUpperCaseName (Spells.ILLUMINATION)), false);
		}

		private void handleMageArmour ()
		{
			if (duration == 5 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", Spells.getUpperCaseName (Spells.MAGE_ARMOUR)), false);
		}

		/// <summary>
		/// Messages depend on the source matching the player's ID rather than on the affected
		/// creature, so the caster is told about the image. The worn-off branch fires on the
		/// expiring tick, before processEffect logs any removal string.
		/// </summary>
		private void handleMirrorImage ()
		{
			if (source != null) {
				if (duration == 5 && source.CompareTo (Singletons.player.getID ()) == 0) {
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.",
						Spells.getUpperCaseName (Spells.MIRROR_IMAGE)), false);
				}
				else if (duration == 0 && source.CompareTo (Singletons.player.getID ()) == 0) {
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s has worn off.",
						Spells.getUpperCaseName (Spells.MIRROR_IMAGE)), false);
				}
			}
		}
		#endregion Magic

		#region Curses
		/// <summary>
		/// Uses the same source-based reporting as mirror image, with the target's name in the
		/// text. Warns at duration 1 and reports wear-off at 0.
		/// </summary>
		private void handleCaptureSoul ()
		{
			if (source != null) {
				if (duration == 1 && source.CompareTo (Singletons.player.getID ()) == 0) {
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s's %s is wearing off.", 
						creature.getLocalizedName (), Spells.getLowerCaseName (Spells.CAPTURE_SOUL)), false);
				}
				else if (duration == 0 && source.CompareTo (Singletons.player.getID ()) == 0) {
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s's %s has worn off.", 
						creature.getLocalizedName (), Spells.getLowerCaseName (Spells.CAPTURE_SOUL)), false);
				}
			}
		}

		private void handleDemonicVisage ()
		{
			if (duration == 5 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s is wearing off.", 
					Spells.getUpperCaseName (Spells.DEMONIC_VISAGE)), false);
		}

		/// <summary>
		/// Works like capture soul, but the warning comes at duration 5.
		/// </summary>
		private void handleEnslaveDaemon ()
		{
			if (source != null) {
				if (duration == 5 && source.CompareTo (Singletons.player.getID ()) == 0) {
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s's %s is wearing off.", 
						creature.getLocalizedName (), Spells.getLowerCaseName (Spells.ENSLAVE_DAEMON)), false);
				}
				else if (duration == 0 && source.CompareTo (Singletons.player.getID ()) == 0) {
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "%s's %s has worn off.", 
						creature.getLocalizedName (), Spells.getLowerCaseName (Spells.ENSLAVE_DAEMON)), false);
				}
			}
		}

		/// <summary>
		/// Triggers when 2D6 is at most 2 plus powerLevel plus the critical failure modifier; at
		/// power 3 with modifier 0, rolls of 2 to 5 hit, 10 in 36. Damage is D3 plus powerLevel. It
		/// is doubled for magical vulnerability and doubled again for an ethereal creature outside
		/// blessed ghost form. A D3 of 2 at power 3 can therefore reach 20.
		/// </summary>
		private void handleCurseOfAgony ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier ()) {
				int adjust_by = Dice.roll ("D3") + powerLevel;

				if (creature.isVulnerableToMagical ()) {
					adjust_by *= 2;
				}

				if (creature.isEthereal () && !creature.isBlessedGhostForm ()) {
					adjust_by *= 2;
				}

				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "You feel agonized."), false);

				creature.adjustHealth (-adjust_by, source);

				// Cause of death is recorded only for the player, and only when health is zero or
				// below after the damage.
				if (creature.getHealth () <= 0 && creature == Singletons.player)
					Singletons.player.setCauseOfDeath (Localization.getString (StrCat.CauseOfDeath, Localization.COD_CURSE_OF_AGONY, Localization.getPronounString (Pronoun.He)));
			}
		}

		/// <summary>
		/// The sin curses use a threshold one lower than agony and the poisons. At power 3 and
		/// modifier 0 they trigger on 2 to 4, which is 6 in 36. At power 0 they need a modifier of
		/// at least 1, since 2D6 never rolls below 2. On a hit they add a status with a D6
		/// duration, the same power level and the same source.
		/// </summary>
		private void handleCurseOfEnvy ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () - 1)
				creature.getEffects ().addStatusEffect (Effects.ENVIOUS, Dice.roll ("D6"), powerLevel, source, false);
		}

		/// <summary>
		/// Eats the first Food carried and costs the creature its turn. The item is removed only
		/// when consume returns true. The method returns right after, so the item count read before
		/// the loop is never used after a removal. With no Food carried, a GREEDY status is added
		/// instead.
		/// </summary>
		private void handleCurseOfGluttony ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () - 1) {
				ItemArray itemArray = creature.getItemArray ();
				int itemCount = itemArray.getItemCount ();

				for (int i = 0; i < itemCount; i++) {
					Item item = itemArray.getItem (i);

					if (item is Food) {
						if (((Food)item).consume (creature)) {
							itemArray.removeItem (item);
						}

						creature.setMissTurn (true);

						return;
					}
				}
				creature.getEffects ().addStatusEffect (Effects.GREEDY, Dice.roll ("D6"), powerLevel, source,false);
			}
		}

		private void handleCurseOfGreed ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () - 1)
				creature.getEffects ().addStatusEffect (Effects.GREEDY, Dice.roll ("D6"), powerLevel, source, false);
		}

		/// <summary>
		/// Applies two tiers to one 2D6 roll. The severe tier ignores powerLevel and needs a
		/// modifier of at least 1; with modifier 1, a roll of 2 removes 360 hunger. Otherwise a
		/// roll up to 1 plus powerLevel plus the modifier removes (4 + powerLevel)D6. At power 3
		/// and modifier 0, that means 7D6 on rolls of 2 to 4.
		/// </summary>
		private void handleCurseOfHunger ()
		{
			int curse_mod = Dice.roll ("2D6");

			if (curse_mod <= 2 + creature.getCriticalFailureModifier () - 1) {
				creature.setHunger (creature.getHunger () - MAX_DURATION);
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "You feel unnaturally hungry."), false);
			}
			else if (curse_mod <= 2 + powerLevel + creature.getCriticalFailureModifier () - 1) {
				creature.setHunger (creature.getHunger () - Dice.roll ((4 + powerLevel).ToString () + "D6"));
			}
		}

		private void handleCurseOfLust ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () - 1)
				creature.getEffects ().addStatusEffect (Effects.LUSTFUL, Dice.roll ("D6"), powerLevel, source, false);
		}

		private void handleCurseOfPride ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () - 1)
				creature.getEffects ().addStatusEffect (Effects.RECKLESS, Dice.roll ("D6"), powerLevel, source, false);
		}

		/// <summary>
		/// Each hit drains one energy point and sets the miss-turn flag.
		/// </summary>
		private void handleCurseOfSloth ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () - 1) {
				creature.adjustEnergy (-1);
				creature.setMissTurn (true);
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "You feel exhausted."), false);
			}
		}

		/// <summary>
		/// Uses the same two tiers as hunger, but the milder threshold has no minus one. At power 3
		/// and modifier 0, rolls of 2 to 5 remove 7D6 thirst.
		/// </summary>
		private void handleCurseOfThirst ()
		{
			int curse_mod = Dice.roll ("2D6");

			if (curse_mod <= 2 + creature.getCriticalFailureModifier () - 1) {
				creature.setThirst (creature.getThirst () - MAX_DURATION);
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "You feel unnaturally thirsty."), false);
			}
			else if (curse_mod <= 2 + powerLevel + creature.getCriticalFailureModifier ()) {
				creature.setThirst (creature.getThirst () - Dice.roll ((4 + powerLevel).ToString () + "D6"));
			}
		}

		private void handleCurseOfWrath ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () - 1)
				creature.getEffects ().addStatusEffect (Effects.FRENZIED, Dice.roll ("D6"), powerLevel, source, false);
		}

		#endregion Curses

		#region Poisons
		/// <summary>
		/// The status poisons trigger on 2D6 at most 2 plus powerLevel plus the modifier. On a hit
		/// they add their status with a D6 duration at the same power level.
		/// </summary>
		private void handleBlindingPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier ())
				creature.getEffects ().addStatusEffect (Effects.BLINDED, Dice.roll ("D6"), powerLevel, source, false);
		}

		private void handleCharmingPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier ())
				creature.getEffects ().addStatusEffect (Effects.CHARMED, Dice.roll ("D6"), powerLevel, source, false);
		}

		private void handleConfusingPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier ())
				creature.getEffects ().addStatusEffect (Effects.CONFUSED, Dice.roll ("D6"), powerLevel, source, false);
		}

		/// <summary>
		/// Damage is D3 plus powerLevel, doubled for poison vulnerability and halved with integer
		/// division for an ethereal creature. Halving can reach zero: a D3 of 1 at power 0 gives
		/// 1/2 = 0, and then nothing is logged or applied.
		/// </summary>
		private void handleDeadlyPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToPoison ()) {
				int adjust_by = Dice.roll ("D3") + powerLevel;

				if (creature.isVulnerableToPoison ())
					adjust_by *= 2;

				if (creature.isEthereal ())
					adjust_by /= 2;

				if (adjust_by > 0) {
					if (creature == Singletons.player)
						Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "You are damaged by a poison."), false);

					creature.adjustHealth (-adjust_by, source);

					if (creature.getHealth () <= 0 && creature == Singletons.player)
						Singletons.player.setCauseOfDeath (Localization.getString (StrCat.CauseOfDeath, Localization.COD_DEADLY_POISON, Localization.getPronounString (Pronoun.He)));
				}
			}
		}

		private void handleDeafeningPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier ())
				creature.getEffects ().addStatusEffect (Effects.DEAFENED, Dice.roll ("D6"), powerLevel, source, false);
		}

		/// <summary>
		/// Drains one energy only when the creature has some left and is immune to neither poison
		/// nor energy drain.
		/// </summary>
		private void handleDrainingPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier ()) {
				int energy = creature.getEnergy ();

				if (!creature.isImmuneToPoison () && !creature.isImmuneToEnergyDrain () && energy > 0) {
					creature.adjustEnergy (-1);
					if (creature == Singletons.player)
						Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your energy is drained by a poison."), false);
				}
			}
		}

		/// <summary>
		/// Uses the same damage rule as deadly poison, also blocked by health drain immunity. It
		/// records a different cause of death.
		/// </summary>
		private void handleLeechingPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToPoison () && !creature.isImmuneToHealthDrain ()) {
				int adjust_by = Dice.roll ("D3") + powerLevel;

				if (creature.isVulnerableToPoison ())
					adjust_by *= 2;

				if (creature.isEthereal ())
					adjust_by /= 2;

				if (adjust_by > 0) {
					if (creature == Singletons.player)
						Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your health is drained by a poison."), false);

					creature.adjustHealth (-adjust_by, source);

					if (creature.getHealth () <= 0 && creature == Singletons.player)
						Singletons.player.setCauseOfDeath (Localization.getString (StrCat.CauseOfDeath, Localization.COD_LEECHING_POISON, Localization.getPronounString (Pronoun.He)));
				}
			}
		}

		private void handleParalyticPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier ())
				creature.getEffects ().addStatusEffect (Effects.PARALYSED, Dice.roll ("D6"), powerLevel, source, false);
		}

		private void handleSilencingPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier ())
				creature.getEffects ().addStatusEffect (Effects.SILENCED, Dice.roll ("D6"), powerLevel, source, false);
		}

		private void handleSleepingPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier ())
				creature.getEffects ().addStatusEffect (Effects.ASLEEP, Dice.roll ("D6"), powerLevel, source, false);
		}

		/// <summary>
		/// On a hit it only sets the miss-turn flag; no message is logged.
		/// </summary>
		private void handleSlowingPoison ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToPoison ())
				creature.setMissTurn (true);
		}

		#endregion Poisons

		#region Diseases
		/// <summary>
		/// Each disease makes two independent rolls per tick, so both outcomes and both log lines
		/// can occur on the same tick. The first roll adds a stat damage effect through
		/// addDamageEffect with duration 0. The second adds a status with a D6 duration.
		/// </summary>
		private void handleAchingMuscleDisease ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your muscles ache badly."), false);

				creature.getEffects ().addDamageEffect (Effects.STRENGTH_DAMAGE, 0, powerLevel, source);
			}

			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your muscles ache badly."), false);

				creature.getEffects ().addStatusEffect (Effects.SLOWED, Dice.roll ("D6"), powerLevel, source, false);
			}
		}

		/// <summary>
		/// The second roll deals direct damage instead of adding a status. It uses the same
		/// vulnerability doubling and ethereal halving as deadly poison, and skips when the halved
		/// value is zero.
		/// </summary>
		private void handleBloodyFluxDisease ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "You bleed from every orifice."), false);

				creature.getEffects ().addDamageEffect (Effects.STAMINA_DAMAGE, 0, powerLevel, source);
			}

			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				int adjust_by = Dice.roll ("D3") + powerLevel;

				if (creature.isVulnerableToDisease ())
					adjust_by *= 2;

				if (creature.isEthereal ())
					adjust_by /= 2;

				if (adjust_by > 0) {
					if (creature == Singletons.player)
						Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "You bleed from every orifice."), false);

					creature.adjustHealth (-adjust_by, source);

					if (creature.getHealth () <= 0 && creature == Singletons.player)
						Singletons.player.setCauseOfDeath (Localization.getString (StrCat.CauseOfDeath, Localization.COD_BLOODY_FLUX, Localization.getPronounString (Pronoun.He)));
				}
			}
		}

		private void handleBonePlagueDisease ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your bones feel plagued."), false);

				creature.getEffects ().addDamageEffect (Effects.STRENGTH_DAMAGE, 0, powerLevel, source);
			}

			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your bones feel plagued."), false);

				creature.getEffects ().addStatusEffect (Effects.PARALYSED, Dice.roll ("D6"), powerLevel, source, false);
			}
		}

		/// <summary>
		/// The second roll also requires no poison immunity, and it drains D3 energy instead of
		/// adding a status.
		/// </summary>
		private void handleBurningLungDisease ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your lungs feel like burning."), false);

				creature.getEffects ().addDamageEffect (Effects.STAMINA_DAMAGE, 0, powerLevel, source);
			}

			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease () && !creature.isImmuneToPoison ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your lungs feel like burning."), false);

				creature.adjustEnergy (-Dice.roll ("D3"));
			}
		}

		private void handleItchingGroinDisease ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your groin feels itchy."), false);

				creature.getEffects ().addDamageEffect (Effects.AGILITY_DAMAGE, 0, powerLevel, source);
			}

			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your groin feels itchy."), false);

				creature.getEffects ().addStatusEffect (Effects.BLINDED, Dice.roll ("D6"), powerLevel, source, false);
			}
		}

		private void handlePutridBreathDisease ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your breath smells putrid."), false);

				creature.getEffects ().addDamageEffect (Effects.CHARISMA_DAMAGE, 0, powerLevel, source);
			}

			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your breath smells putrid."), false);

				creature.getEffects ().addStatusEffect (Effects.SILENCED, Dice.roll ("D6"), powerLevel, source, false);
			}
		}

		private void handleSwollenJointDisease ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your joints feel swollen."), false);

				creature.getEffects ().addDamageEffect (Effects.AGILITY_DAMAGE, 0, powerLevel, source);
			}

			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your joints feel swollen."), false);

				creature.getEffects ().addStatusEffect (Effects.CONFUSED, Dice.roll ("D6"), powerLevel, source, false);
			}
		}

		private void handleRottingFleshDisease ()
		{
			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your flesh feels rotten."), false);

				creature.getEffects ().addDamageEffect (Effects.CHARISMA_DAMAGE, 0, powerLevel, source);
			}

			if (Dice.roll ("2D6") <= 2 + powerLevel + creature.getCriticalFailureModifier () && !creature.isImmuneToDisease ()) {
				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Your flesh feels rotten."), false);

				creature.getEffects ().addStatusEffect (Effects.ASLEEP, Dice.roll ("D6"), powerLevel, source, false);
			}
		}

		#endregion Diseases

		#region Misc
		/// <summary>
		/// Burns on every tick with no trigger roll unless the creature is immune to fire. The log
		/// line is printed before the multipliers are applied. Damage is D3 plus powerLevel,
		/// doubled for fire vulnerability and doubled again for an ethereal creature outside
		/// blessed ghost form. Poisons, by contrast, halve damage for ethereal creatures.
		/// </summary>
		private void handleOnFire ()
		{
			if (!creature.isImmuneToFire ()) {
				SoundDefines.playSound (Sound.OnFire, creature, null);

				int adjust_by = Dice.roll ("D3") + powerLevel;

				if (creature == Singletons.player)
					Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Fire burns you."), false);

				if (creature.isVulnerableToFire ())
					adjust_by *= 2;

				if (creature.isEthereal () && !creature.isBlessedGhostForm ())
					adjust_by *= 2;

				creature.adjustHealth (-adjust_by, source);

				if (creature.getHealth () <= 0 && creature == Singletons.player)
					Singletons.player.setCauseOfDeath (Localization.getString (StrCat.CauseOfDeath, Localization.COD_BEING_ON_FIRE, Localization.getPronounString (Pronoun.He)));
			}
		}

		/// <summary>
		/// Warns at duration 5. Regenerates 1 plus the creature's regeneration modifier each tick
		/// while health is above zero and below maximum.
		/// </summary>
		private void handleRevitalised ()
		{
			if (duration == 5 && creature == Singletons.player)
				Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "Troll blood is wearing off."), false);

			int health = creature.getHealth ();
			if (health > 0 && health < creature.getMaxHealth ())
				creature.adjustHealth (1 + creature.getRegenerationModifier (), null);
		}

		/// <summary>
		/// Bleeds D3 plus powerLevel each tick unless the creature is immune to bleeding. There is
		/// no trigger roll and no vulnerability or ethereal scaling.
		/// </summary>
		private void handleWounded ()
		{
			if (!creature.isImmuneToBleed ()) {
				int adjust_by = Dice.roll ("D3") + powerLevel;

				if (adjust_by > 0) {
					if (creature == Singletons.player)
						Singletons.combatLog.println (Localization.getString (StrCat.EffectLogs, "You are bleeding."), false);

					creature.adjustHealth (-adjust_by, source);

					if (creature.getHealth () <= 0 && creature == Singletons.player)
						Singletons.player.setCauseOfDeath (Localization.getString (StrCat.CauseOfDeath, Localization.COD_BLEEDING_WOUND, Localization.getPronounString (Pronoun.He)));
				}
			}
		}
		#endregion Misc
	}
}
