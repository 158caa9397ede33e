/*
 * Spawns the leader of an end-game encounter at a spawn point of the current area, records the
 * matching game event, logs a yell whose wording depends on whether the ruler is female, and
 * places up to four escorts around the leader as its friends. The class also declares static
 * flags, a table of rest messages and a counter.
 */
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
		/// Only the two end-game encounters are handled; any other value does nothing. If no spawn
		/// location is found or the leader cannot be created, nothing is spawned and no event is
		/// recorded.
		/// </summary>
		public static void handleEndGameEncounter(Encounter encounter)
		{
			if (encounter == Encounter.MasterGifinGif)
			{
				Location spawnLocation = Singletons.area.getSpawnLocation(SpawnType.First);
				if (spawnLocation != null)
				{
					// The coordinates are copied because spawnLocation is reused for the escort
					// positions in the loop below.
					int x = spawnLocation.x;
					int y = spawnLocation.y;
					Creature boss = Creature.createNamedCreature("Master Gifin-Gif");
					if (boss != null)
					{
						Singletons.area.addCreature(boss, spawnLocation.x, spawnLocation.y);
						Singletons.player.setCompleted(GameEvent.ASSASSIN_SPAWNED, true);
						if (Singletons.king.isFemale() == true)
						{
							// The %s placeholder is filled with the localized form of the pronoun
							// his.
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
						// The offsets trace the four diagonal neighbours of the boss: i=0 gives
						// (-1,-1), i=1 (1,-1), i=2 (-1,1), i=3 (1,1). An escort goes on a random
						// location adjacent to each corner, and a corner is skipped if none is
						// returned.
						for (int i = 0; i < 4; i++)
						{
							int dx = -1 + i % 2 * 2;
							int dy = -1 + i / 2 * 2;
							spawnLocation = Singletons.area.getRandomAdjacentLocation(x + dx, y + dy, false);
							if (spawnLocation != null)
							{
								Creature escort = Creature.createNamedCreature("Blackhand");
								Singletons.area.addCreature(escort, spawnLocation.x, spawnLocation.y);
								// Each escort is added to the boss's friends after it is placed.
								boss.addFriend(escort);
							}
						}
					}
				}
			}
			else if (encounter == Encounter.PrinceAltren)
			{
				Location spawnLocation = Singletons.area.getSpawnLocation(SpawnType.Second);
				if (spawnLocation != null)
				{
					int x = spawnLocation.x;
					int y = spawnLocation.y;
					Creature prince = Creature.createNamedCreature("Prince Altren");
					if (prince != null)
					{
						Singletons.area.addCreature(prince, spawnLocation.x, spawnLocation.y);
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
							int dx = -1 + j % 2 * 2;
							int dy = -1 + j / 2 * 2;
							spawnLocation = Singletons.area.getRandomAdjacentLocation(x + dx, y + dy, false);
							if (spawnLocation != null)
							{
								Creature escort = null;
								// Even j (dx of -1, the left corners) get a Guard, and odd j (the
								// right corners) get a Sentry.
								if (j % 2 == 0)
								{
									escort = Creature.createNamedCreature("Guard");
								}
								else
								{
									escort = Creature.createNamedCreature("Sentry");
								}
								Singletons.area.addCreature(escort, spawnLocation.x, spawnLocation.y);
								prince.addFriend(escort);
							}
						}
					}
				}
			}
		}

		private static bool castWarningShown = false;

		private static bool finishPush = false;

		private static bool trapWarningShown = false;

		/// <summary>
		/// Seven fixed messages, in English, that make up the rest message table.
		/// </summary>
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

		/// <summary>
		/// Public counter that starts at zero.
		/// </summary>
		public static int tailsThrown = 0;
	}
}
