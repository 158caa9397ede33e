/*
 * Tracks creature hunger as one integer that falls as consume is called. Seven levels of 360
 * points each cover 0 to 2519, and any value outside that range means dying, from starvation below
 * zero or from overeating above the top. consume works out the cost from haste effects and the two
 * ring slots through getConsumption, then subtracts it. When the creature was already out of
 * range, consume deals 1 damage, and for the player it also logs a message and records a cause of
 * death. The is* helpers and getLocalizedName map raw values and level numbers to states and
 * status text.
 */
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;

namespace Rogue.Logic.Creatures
{
	public static class Hunger
	{
		/// <summary>
		/// Each named level spans this many points: level n covers n*360 up to (n+1)*360-1, so
		/// HUNGRY (2) is 720..1079.
		/// </summary>
		public const int LEVEL_RANGE = 360;
		
		public const int MIN_LEVEL = 0;
		public const int MAX_LEVEL = 6;
		public const int MIN_VALUE = 0;
		/// <summary>
		/// Equals 7*360-1, the top of CHOKING; any hunger above it, or below MIN_VALUE, counts as
		/// dying.
		/// </summary>
		public const int MAX_VALUE = 2519;
	
		public const int FAMISHED = 0;
		public const int STARVING = 1;
		public const int HUNGRY = 2;	
		public const int NOT_HUNGRY = 3;
		public const int SATIATED = 4;
		public const int BLOATED = 5;
		public const int CHOKING = 6;	
		public const int DYING = 7;
	
		/// <summary>
		/// Maps a level constant to its status-bar text; any value without a case, including
		/// NOT_HUNGRY, gives an empty string.
		/// </summary>
		public static string getLocalizedName(int hungerLevel)
		{
			switch (hungerLevel)
			{
			case FAMISHED:
				return Localization.getString(StrCat.StatusBarAnim, "Famished");
			case STARVING:
				return Localization.getString(StrCat.StatusBarAnim, "Starving");
			case HUNGRY:
				return Localization.getString(StrCat.StatusBarAnim, "Hungry");
			case SATIATED:
				return Localization.getString(StrCat.StatusBarAnim, "Satiated");
			case BLOATED:
				return Localization.getString(StrCat.StatusBarAnim, "Bloated");
			case CHOKING:
				return Localization.getString(StrCat.StatusBarAnim, "Choking");
			case DYING:
				return Localization.getString(StrCat.StatusBarAnim, "Dying");
			default:
				return "";
			}
		}
	
		/* HELPER FUNCTIONS ***************************************************/
	
		// Check if a creature's hunger level qualifies it as starving, hungry, etc.
		public static bool isFamished(int hunger)	{ return hunger >= 0 && hunger < LEVEL_RANGE; }
		public static bool isStarving(int hunger)	{ return hunger >= LEVEL_RANGE && hunger < LEVEL_RANGE*2; }
		public static bool isHungry(int hunger)		{ return hunger >= LEVEL_RANGE*2 && hunger < LEVEL_RANGE*3; }
		public static bool isNotHungry(int hunger)	{ return hunger >= LEVEL_RANGE*3 && hunger < LEVEL_RANGE*4; }
		public static bool isSatiated(int hunger)	{ return hunger >= LEVEL_RANGE*4 && hunger < LEVEL_RANGE*5; }
		public static bool isBloated(int hunger)	{ return hunger >= LEVEL_RANGE*5 && hunger < LEVEL_RANGE*6; }
		public static bool isChoking(int hunger)	{ return hunger >= LEVEL_RANGE*6 && hunger < LEVEL_RANGE*7; }
		/// <summary>
		/// Unlike the others this tests for values outside 0..2519, so it covers both starvation
		/// below zero and overeating above the maximum.
		/// </summary>
		public static bool isDying(int hunger)		{ return hunger < 0 || hunger > MAX_VALUE; }

		public static void consume(Creature creature)
		{
			// Null, undead, illusions, allies of the player and immobile creatures skip hunger
			// entirely.
			if (creature != null && !creature.isUndead() && !creature.isIllusion() && !creature.isFriend(Singletons.player) && !creature.isImmobile())
			{
				int hunger = creature.getHunger();
				// Each haste effect adds one point, e.g. one haste effect makes the base cost 2.
				int consumption = 1 + creature.getNumberOfHasteEffects();
				
				Equipment equipment = creature.getEquipment();
				if (equipment != null)
				{
					Ring ring = (Ring)equipment.getItem(Equipment.RING_1);
					// Rings act in slot order as multipliers: a base of 2 with an unblessed haste
					// ring becomes 4, and a hunger ring in the second slot then makes it 12.
					consumption = getConsumption(consumption, ring, false);
				
					ring = (Ring)equipment.getItem(Equipment.RING_2);
					consumption = getConsumption(consumption, ring, true);
				}
				
				// Third leg
				if (creature.hasThirdLegEffect(Knowledge.Rings.SUSTENANCE))
				{
					consumption = 0;
				}
				
				creature.setHunger(hunger-consumption);
				
				// The dying test reads the hunger value from before this call's subtraction, while
				// the messages below read the updated value to tell overeating from starvation.
				if (Hunger.isDying(hunger))
				{
					if (creature == Singletons.player)
					{
						if (Singletons.player.getHunger() > Hunger.MAX_VALUE)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.StatusBarAnim, "You feel like choking to death."), false);
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.StatusBarAnim, "You feel like dying of hunger."), false);
						}
					
						// Dying costs 1 health per call; the cause of death is recorded only once
						// health reaches zero.
						creature.adjustHealth(-1, null);
						if (Singletons.player.getHealth() <= 0)
						{
							if (Singletons.player.getHunger() > Hunger.MAX_VALUE)
							{
								Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_EAT_TOO_MUCH, Localization.getPronounString(Pronoun.He)));
							}
							else
							{
								Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_HUNGER_DAMAGE, Localization.getPronounString(Pronoun.He)));
							}
						}
					}
					else
					{
						creature.adjustHealth(-1, null);
					}
				}
			}
		}
		
		/// <summary>
		/// Folds one ring's effect flags into the running cost; a null ring leaves it unchanged.
		/// </summary>
		private static int getConsumption(int consumption, Ring ring, bool offhand)
		{
			if (ring != null)
			{
				long effect = ring.getEffect();
				if ((effect & Knowledge.Rings.HASTE) > 0 && !ring.isBlessed())
				{
					consumption *= 2;
				}
				if ((effect & Knowledge.Rings.HUNGER) > 0)
				{
					consumption *= 3;
				}
				// An unblessed sustenance ring cancels the cost only on alternate turns, the first
				// slot on even turns and the second on odd ones, so a pair covers every turn; a
				// blessed one cancels it on any turn.
				if ((effect & Knowledge.Rings.SUSTENANCE) > 0)
				{
					bool evenTurn = Statistics.isEvenTurn();
					if (ring.isBlessed() ||
						((evenTurn && !offhand) || (!evenTurn && offhand)))
					{
						consumption = 0;
					}
				}
			}
			
			return consumption;
		}
	}
}
