using System.Linq;
using Rogue.Logic.Creatures;
using static Rogue.Logic.Creatures.Player;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using UnityEngine;

namespace Rogue.Logic
{
	public static partial class Actions
	{
		/// <summary>
		/// Encounters other than these two are ignored.
		/// </summary>
		public static void handleEndGameEncounter(Encounter encounter)
		{
			if (encounter == Encounter.MasterGifinGif)
			{
				Location spawnLocation = Singletons.area.getSpawnLocation(SpawnType.First);
				if (spawnLocation != null)
				{
					int x = spawnLocation.x;
					int y = spawnLocation.y;
					Creature creature = Creature.createNamedCreature("Master Gifin-Gif");
					if (creature != null)
					{
						Singletons.area.addCreature(creature, spawnLocation.x, spawnLocation.y);
						// Marked only after the boss is actually created and placed; if the spawn
						// point or the creature is missing, nothing happens and the event stays
						// open.
						Singletons.player.setCompleted(GameEvent.ASSASSIN_SPAWNED, true);
						// The ruler's sex picks which localized line is logged; both lines take
						// the same pronoun argument.
						if (Singletons.king.isFemale() == true)
						{
							Singletons.combatLog.println("[#FF]" + Localization.getString(StrCat.Encounters, "Master Gifin-Gif yells: Find the intruder and bring %s head to the Queen!", new object[]
							{
								Localization.getPronounString(Pronoun.his)
							}), false);
						}
						else
						{
							Singletons.combatLog.println("[#FF]" + Localization.getString(StrCat.Encounters, "Master Gifin-Gif yells: Find the intruder and bring %s head to the King!", new object[]
							{
								Localization.getPronounString(Pronoun.his)
							}), false);
						}
						for (int i = 0; i < 4; i++)
						{
							// For i = 0..3 these give offsets (-1,-1), (1,-1), (-1,1), (1,1): one
							// escort aimed at each diagonal corner around the boss.
							int num = -1 + i % 2 * 2;
							int num2 = -1 + i / 2 * 2;
							// Reassigning spawnLocation is fine here because x and y were copied
							// out before the loop, so later corners still use the boss's position.
							spawnLocation = Singletons.area.getRandomAdjacentLocation(x + num, y + num2, false);
							// A corner with no free adjacent tile is skipped, so fewer than four
							// escorts can appear.
							if (spawnLocation != null)
							{
								Creature creature2 = Creature.createNamedCreature("Blackhand");
								Singletons.area.addCreature(creature2, spawnLocation.x, spawnLocation.y);
								creature.addFriend(creature2);
							}
						}
					}
				}
			}
			else if (encounter == Encounter.PrinceAltren)
			{
				Location spawnLocation2 = Singletons.area.getSpawnLocation(SpawnType.Second);
				if (spawnLocation2 != null)
				{
					int x2 = spawnLocation2.x;
					int y2 = spawnLocation2.y;
					Creature creature3 = Creature.createNamedCreature("Prince Altren");
					if (creature3 != null)
					{
						Singletons.area.addCreature(creature3, spawnLocation2.x, spawnLocation2.y);
						Singletons.player.setCompleted(GameEvent.PRINCE_SPAWNED, true);
						if (Singletons.king.isFemale() == true)
						{
							Singletons.combatLog.println("[#FF]" + Localization.getString(StrCat.Encounters, "Prince Altren yells: Don't worry mother, I will take care of this."), false);
						}
						else
						{
							Singletons.combatLog.println("[#FF]" + Localization.getString(StrCat.Encounters, "Prince Altren yells: Don't worry father, I will take care of this."), false);
						}
						for (int j = 0; j < 4; j++)
						{
							int num3 = -1 + j % 2 * 2;
							int num4 = -1 + j / 2 * 2;
							spawnLocation2 = Singletons.area.getRandomAdjacentLocation(x2 + num3, y2 + num4, false);
							if (spawnLocation2 != null)
							{
								Creature creature4 = null;
								// Even j (corners -1,-1 and -1,1, the left side) get Guards; odd j
								// (the right side) get Sentries.
								if (j % 2 == 0)
								{
									creature4 = Creature.createNamedCreature("Guard");
								}
								else
								{
									creature4 = Creature.createNamedCreature("Sentry");
								}
								Singletons.area.addCreature(creature4, spawnLocation2.x, spawnLocation2.y);
								// Escorts are made friends of the prince so they count as his
								// allies.
								creature3.addFriend(creature4);
							}
						}
					}
				}
			}
		}

		private static bool castWarningShown = false;

		private static bool finishPush = false;

		private static bool trapWarningShown = false;

		private static string[] REST_STRINGS = new string[]
		{
			"You roll your eyes.",
			"You pick your nose.",
			"You feel your butt.",
			"You suck your thumb.",
			"You wiggle your toe.",
			"You sniff your armpit.",
			"You fart silently, whew."
		};

		public static int tailsThrown = 0;
	}
}
