/*
 * Spawns scripted encounters into the current area and changes dungeon tiles when triggers fire.
 * It covers spiders from web traps, bit-flag trigger actions on a target tile, one-time groups or
 * effects keyed by shirt color, and boss or pack encounters near the up entrance. All four methods
 * work through shared global state in Singletons: the area for tiles and creatures, the player,
 * the combat log and the game screen. Achievements and the player's completed-event flags guard
 * against repeats. Group spawns place a leader first, then try to place escorts around the
 * leader's position and link each escort to the leader with addFriend.
 */
using System.Resources;
using System.Runtime.InteropServices;

namespace Rogue.Logic
{
    /**
	 * Class for handling special actions and encounters
	 */
    public static partial class Actions
    {
        /** Handle spider web encounter */
        public static void handleSpiderWeb(Creatures.Creature creature, Dungeons.Snareable snare)
        {
            // Only a live creature that is not an illusion, caught in a snare whose concrete type
            // is a Trap with the spider-web subtype, gets a spider. Any other snare, including a
            // null one, leaves the method with no effect. The type test runs before the cast, so
            // the cast cannot fail here.
            if (creature != null && !creature.isIllusion() && snare != null && snare is Dungeons.Trap && ((Dungeons.Trap)snare).getSubType() == Dungeons.Trap.SPIDER_WEB)
            {
                // The spider first goes to a random tile next to the caught creature. The true
                // flag here differs from the false used for shirt encounters below.
                Dungeons.Location location = Singletons.area.getRandomAdjacentLocation(creature.getX(), creature.getY(), true);
                // If no adjacent tile is returned, a random spot anywhere in the area is tried
                // instead.
                if (location == null)
                    location = Singletons.area.getRandomLocation(false, false);
                // When both searches fail, nothing spawns, and the lucky-spider bonus further down
                // is skipped as well, because it sits inside this block.
                if (location != null)
                {
                    // The same variable later holds each bonus spider, so after the bonus loop it
                    // no longer refers to the first spider.
                    Creatures.Creature spider = null;
                    // In standard dice notation 2D6 gives 2 to 12. The creature's critical failure
                    // modifier is subtracted before comparing with 2, so a larger modifier makes
                    // the stronger spawn likelier. With modifier 0, only a roll of 2 qualifies.
                    // With modifier 3, a roll of 5 still qualifies, since 5 - 3 = 2.
                    int dice = Dice.roll("2D6");
                    // The sound plays before the spider type is chosen, so it sounds for either
                    // outcome.
                    SoundDefines.playSound(Sound.SpawnSpider);
                    if ((dice - creature.getCriticalFailureModifier()) <= 2)
                        spider = new Creatures.Monster("Mamalob");
                    else
                        spider = new Creatures.Beast("Spider");
                    // The spider is recorded as an enemy of the caught creature before it is
                    // placed on the map.
                    creature.addEnemy(spider);
                    Singletons.area.addCreature(spider, location.x, location.y);
                    // The arrival message is logged only when the player is the one caught. The
                    // bonus below also runs when a friend of the player is caught.
                    if (creature == Singletons.player)
                        Singletons.combatLog.println(Localization.getString(StrCat.Encounters, "%s descends down from the ceiling."
                            , spider.getPrefixedName(true)), false);
                    if (creature == Singletons.player || creature.isFriend(Singletons.player))
                    {
                        // The item is looked up by name in the player's items, not in the caught
                        // creature's items. A friend caught in a web therefore counts whenever the
                        // player carries the item.
                        if (Singletons.player.getItemArray().contains("Lucky Number Seven"))
                        {
                            // The counter grows on every qualifying web, and the bonus fires when
                            // the new count is a multiple of seven, that is at 7, 14, 21 and so
                            // on. Counts in between only advance the counter.
                            Statistics.inc(Statistic.LUCKY_SPIDERS);
                            if (Statistics.get(Statistic.LUCKY_SPIDERS) % 7 == 0)
                            {
                                // Up to three extra spiders are tried. Each attempt can fail
                                // either at finding a spot or at creating the creature, and only
                                // fully placed spiders are counted.
                                int spawned = 0;
                                for (int i = 0; i < 3; ++i)
                                {
                                    // The location variable is reused here. Its first value is no
                                    // longer needed because the first spider has already been
                                    // placed. Spots are searched around the caught creature, which
                                    // may be a friend rather than the player.
                                    location = Singletons.area.getRandomLocationWithin(creature.getX(), creature.getY(), 3, true, false);
                                    if (location != null)
                                    {
                                        // Named creation is null-checked, so a failed lookup just
                                        // skips this attempt.
                                        spider = Creatures.Creature.createNamedCreature("Papalob");
                                        if (spider != null)
                                        {
                                            Singletons.area.addCreature(spider, location.x, location.y);
                                            // Unlike the first spider's message, this one is
                                            // logged whenever the bonus fires, even when the
                                            // caught creature is a friend rather than the player.
                                            Singletons.combatLog.println(Localization.getString(StrCat.Encounters, "%s descends down from the ceiling."
                                                    , spider.getPrefixedName(true)), false);
                                            spawned++;
                                        }
                                    }
                                }
                                // The game event is set only when all three attempts succeed. For
                                // example, if one spot search returns null, spawned ends at 2 and
                                // the event stays unset, although the counter has still advanced.
                                if (spawned == 3)
                                    Singletons.player.setCompleted(Creatures.Player.GameEvent.THREE_ANGRY_POPS_MET, true);
                            }
                        }
                    }
                }
            }
        }
        /** Handle any trigger actions the creature has entered to */
        public static void handleTriggerActions(Creatures.Creature creature, Dungeons.Triggerable triggerable)
        {
            // The action word is applied to the tile at the triggerable's target location. A null
            // creature or trigger, a null target, or a target with no tile leaves everything
            // unchanged. The creature is only null-checked; the alarm below uses the player's
            // position, not the triggering creature's.
            if (creature != null && triggerable != null)
            {
                // The action is a bitmask read once. Each of the four tile properties below has
                // its own independent if/else chain.
                int action = triggerable.getTriggerAction();
                Dungeons.Location loc = triggerable.getTriggerTarget();
                if (loc != null)
                {
                    Dungeons.Tile terrain = Singletons.area.getTile(loc.x, loc.y);
                    if (terrain != null)
                    {
                        // Within each property the order of precedence is set, then unset, then
                        // toggle. A mask carrying both SET_CLOSED and TOGGLE_CLOSED only closes
                        // the tile. Flags are tested with "> 0" on the masked value.
                        if ((action & Dungeons.Trigger.SET_CLOSED) > 0)
                        {
                            terrain.setClosed(true);
                            // The alarm flag is checked only inside the SET_CLOSED branch, so an
                            // alarm bit without the closing bit does nothing.
                            if ((action & Dungeons.Trigger.ALARM_ON_ENTRY) > 0)
                            {
                                // With no up entrance the condition below is false and no
                                // defenders appear.
                                Dungeons.Location entrance = Singletons.area.getEntranceUp();
                                // The path search starts at the player's tile, not at the
                                // triggering creature's tile.
                                int ex = Singletons.player.getX(), ey = Singletons.player.getY();

                                // If we can't get back
                                if (entrance != null && Singletons.area.getShortestPath(ex, ey, entrance.x, entrance.y, 50, true, true, true, true) == null)
                                {
                                    // In dice notation 3+D3 gives 4 to 6, which never exceeds the
                                    // six names in the array, so defenders[i] stays in range. A
                                    // roll of 4 uses the first four names in order: two miners, a
                                    // grunt and an archer.
                                    int count = Dice.roll("3+D3");
                                    string[] defenders = new string[] {
                                        "Orc miner", "Orc miner", "Orc grunt", "Orc archer", "Dire wolf", "Dire wolf" };
                                    
                                    for (int i = 0; i < count; ++i)
                                    {
                                        // Each defender gets its own random spot around the
                                        // player's position. A failed search or creation skips
                                        // that index, so fewer defenders than the roll can appear.
                                        Dungeons.Location spawnLocation = Singletons.area.getRandomLocationWithin(ex, ey, 6, true, false);
                                        if (spawnLocation != null)
                                        {
                                            // Names are taken by index, so a roll of 6 adds both
                                            // wolves at the end of the list.
                                            Creatures.Creature defender = Creatures.Creature.createNamedCreature(defenders[i]);
                                            if (defender != null)
                                            {
                                                Singletons.area.addCreature(defender, spawnLocation.x, spawnLocation.y);
                                                // The particle effect is shown on each defender's
                                                // tile, right after placement.
                                                ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, spawnLocation.x, spawnLocation.y);
                                            }
                                        }
                                    }
                                    // The taunt is printed once after the loop, whether or not any
                                    // defender was placed. The "$0" prefix is joined outside the
                                    // Localization lookup, so the key string does not contain it.
                                    Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Orc miner says: Wrok wrok..."), false);
                                }
                            }
                        }
                        else if ((action & Dungeons.Trigger.UNSET_CLOSED) > 0)
                            terrain.setClosed(false);
                        else if ((action & Dungeons.Trigger.TOGGLE_CLOSED) > 0)
                            terrain.setClosed(!terrain.isClosed());

                        // Lock state follows the same set, unset, toggle precedence and is
                        // independent of the closed chain. One action can therefore, for example,
                        // close and lock a tile together.
                        if ((action & Dungeons.Trigger.SET_LOCKED) > 0)
                            terrain.setLocked(true);
                        else if ((action & Dungeons.Trigger.UNSET_LOCKED) > 0)
                            terrain.setLocked(false);
                        else if ((action & Dungeons.Trigger.TOGGLE_LOCKED) > 0)
                            terrain.setLocked(!terrain.isLocked());

                        // Trapped state uses the same precedence and is independent of the other
                        // chains.
                        if ((action & Dungeons.Trigger.SET_TRAPPED) > 0)
                            terrain.setTrapped(true);
                        else if ((action & Dungeons.Trigger.UNSET_TRAPPED) > 0)
                            terrain.setTrapped(false);
                        else if ((action & Dungeons.Trigger.TOGGLE_TRAPPED) > 0)
                            terrain.setTrapped(!terrain.isTrapped());

                        // Hidden state works the same way. With TOGGLE_HIDDEN alone, a hidden tile
                        // becomes visible and a visible one becomes hidden.
                        if ((action & Dungeons.Trigger.SET_HIDDEN) > 0)
                            terrain.setHidden(true);
                        else if ((action & Dungeons.Trigger.UNSET_HIDDEN) > 0)
                            terrain.setHidden(false);
                        else if ((action & Dungeons.Trigger.TOGGLE_HIDDEN) > 0)
                            terrain.setHidden(!terrain.isHidden());
                    }
                }
            }
        }
        /** Handle shirt encounters */
        public static void handleShirtEncounter(Creatures.ShirtColor shirtColor)
        {
            // All colors share this single tile next to the player. If none is found, no case runs
            // and no achievement is marked, so the encounter stays available for a later call.
            Dungeons.Location target = Singletons.area.getRandomAdjacentLocation(Singletons.player.getX(), Singletons.player.getY(), false);
            if (target != null)
            {
                // Each color is a one-time event guarded by its own Heritage achievement. The
                // achievement is marked before anything is created, so a later failed creation
                // still uses it up. Colors without a case do nothing.
                switch (shirtColor)
                {
                    case Creatures.ShirtColor.Red:
                        // Once the red heritage is completed, later red calls return without
                        // spawning.
                        if (!Achievements.isCompleted(Heritage.HEALTHY_DIET))
                        {
                            Achievements.setCompleted(Heritage.HEALTHY_DIET, true);
                            Creatures.Creature red = Creatures.Creature.createNamedCreature("Cave bear");
                            // Spawned leaders here and their escorts below all get the stunned
                            // status added before being placed.
                            red.getEffects().addStatusEffect(Creatures.Effects.STUNNED, 1, 0, null);
                            Singletons.area.addCreature(red, target.x, target.y);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Cave bear roars: Rrraaarrgghhrr!!!"), false);
                            // The SUMMON_DAEMON particle effect marks each spawn tile throughout
                            // this file.
                            ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, target.x, target.y);
                        }
                        break;
                    case Creatures.ShirtColor.Green:
                        if (!Achievements.isCompleted(Heritage.MIGHTY_HULK))
                        {
                            Achievements.setCompleted(Heritage.MIGHTY_HULK, true);
                            // This case null-checks the leader before touching it. Escorts are
                            // only tried when the leader exists.
                            Creatures.Creature green = Creatures.Creature.createNamedCreature("Orc boss");
                            if (green != null)
                            {
                                green.getEffects().addStatusEffect(Creatures.Effects.STUNNED, 1, 0, null);
                                Singletons.area.addCreature(green, target.x, target.y);
                                Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Orc boss yells: Wraaagh kek Hulk!"), false);
                                ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, target.x, target.y);

                                // Four escort attempts are made around the boss's position, read
                                // back with getX and getY after addCreature. Failed spots or
                                // creations are skipped, so zero to four escorts may appear.
                                for (int i = 0; i < 4; ++i)
                                {
                                    // target is reused, so after this loop it no longer holds the
                                    // tile next to the player.
                                    target = Singletons.area.getRandomLocationWithin(green.getX(), green.getY(), 3, true, false);
                                    if (target != null)
                                    {
                                        // Give the orc a random subspecies
                                        Creatures.Creature orc = Creatures.Creature.createSubClass(Creatures.CreatureType.Orc);
                                        // A null subtype result skips this escort.
                                        if (orc != null)
                                        {
                                            orc.getEffects().addStatusEffect(Creatures.Effects.STUNNED, 1, 0, null);
                                            Singletons.area.addCreature(orc, target.x, target.y);
                                            // addFriend links each escort to the boss only; the
                                            // escorts are not made friends of each other here.
                                            green.addFriend(orc);
                                            ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, target.x, target.y);
                                        }
                                    }
                                }
                                
                            }
                        }
                        break;
                    case Creatures.ShirtColor.Blue:
                        if (!Achievements.isCompleted(Heritage.LOOSE_WEIGHT))
                        {
                            Achievements.setCompleted(Heritage.LOOSE_WEIGHT, true);
                            // The blue case spawns no creature. It drops a boulder on the player's
                            // own tile, and the adjacent target found above is unused.
                            Dungeons.Boulder.dropBoulder(Singletons.player.getX(), Singletons.player.getY());
                        }
                        break;
                    case Creatures.ShirtColor.Orange:
                        // The orange case follows the green pattern: a stunned leader on the
                        // adjacent tile, then up to four stunned escorts around it, each added as
                        // the leader's friend.
                        if (!Achievements.isCompleted(Heritage.THE_WANDERER))
                        {
                            Achievements.setCompleted(Heritage.THE_WANDERER, true);
                            Creatures.Creature orange = Creatures.Creature.createNamedCreature("Knight");
                            if (orange != null)
                            {
                                orange.getEffects().addStatusEffect(Creatures.Effects.STUNNED, 1, 0, null);
                                Singletons.area.addCreature(orange, target.x, target.y);
                                Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Knight yells: Kill the Wanderer!!!"), false);
                                ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, target.x, target.y);

                                for (int i = 0; i < 4; ++i)
                                {
                                    target = Singletons.area.getRandomLocationWithin(orange.getX(), orange.getY(), 3, true, false);
                                    if (target != null)
                                    {
                                        // Every escort here is created by the same fixed name
                                        // rather than a random subtype.
                                        Creatures.Creature guard = Creatures.Creature.createNamedCreature("Guard");
                                        if (guard != null)
                                        {
                                            guard.getEffects().addStatusEffect(Creatures.Effects.STUNNED, 1, 0, null);
                                            Singletons.area.addCreature(guard, target.x, target.y);
                                            orange.addFriend(guard);
                                            ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, target.x, target.y);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case Creatures.ShirtColor.Yellow:
                        if (!Achievements.isCompleted(Heritage.THREE_TAILS))
                        {
                            Achievements.setCompleted(Heritage.THREE_TAILS, true);
                            // The yellow case spawns a single leader with no escorts.
                            Creatures.Creature yellow = Creatures.Creature.createNamedCreature("Drake");
                            yellow.getEffects().addStatusEffect(Creatures.Effects.STUNNED, 1, 0, null);
                            Singletons.area.addCreature(yellow, target.x, target.y);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Drake roars: Rrraaarrgghhrr nom nom!!!"), false);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, target.x, target.y);
                        }
                        break;
                    case Creatures.ShirtColor.Pink:
                        if (!Achievements.isCompleted(Heritage.THE_PINK_ORDER))
                        {
                            Achievements.setCompleted(Heritage.THE_PINK_ORDER, true);
                            // The leader and each escort below get the same seven changes after
                            // creation, so the whole group ends up configured alike.
                            Creatures.Creature pink = Creatures.Creature.createNamedCreature("Wizard");
                            if (pink != null)
                            {
                                pink.getEffects().addStatusEffect(Creatures.Effects.STUNNED, 1, 0, null);
                                // Armour and gloves are cleared by equipping null into those
                                // slots.
                                pink.setEquippedItem(Creatures.Equipment.ARMOUR, null);
                                pink.setEquippedItem(Creatures.Equipment.GLOVES, null);
                                pink.setShirtColor(Creatures.ShirtColor.Pink);
                                pink.setFaceCover(false);
                                pink.setCloakColor(Creatures.CloakColor.Purple);
                                // Hostility is set explicitly on every wizard in this group.
                                pink.setHostile(true);
                                pink.setTalentKnown(Knowledge.Talents.FOCUSED_CAST, true);
                                Singletons.area.addCreature(pink, target.x, target.y);
                                Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Wizard yells: Who dares to insult the Sacred Order of the Pink?!?"), false);
                                ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, target.x, target.y);
                                // Up to four more wizards are tried around the leader, each
                                // configured as above and then befriended to it.
                                for (int i = 0; i < 4; ++i)
                                {
                                    target = Singletons.area.getRandomLocationWithin(pink.getX(), pink.getY(), 3, true, false);
                                    if (target != null)
                                    {
                                        Creatures.Creature wiz = Creatures.Creature.createNamedCreature("Wizard");
                                        if (wiz != null)
                                        {
                                            wiz.getEffects().addStatusEffect(Creatures.Effects.STUNNED, 1, 0, null);
                                            wiz.setEquippedItem(Creatures.Equipment.ARMOUR, null);
                                            wiz.setEquippedItem(Creatures.Equipment.GLOVES, null);
                                            wiz.setShirtColor(Creatures.ShirtColor.Pink);
                                            wiz.setFaceCover(false);
                                            wiz.setCloakColor(Creatures.CloakColor.Purple);
                                            wiz.setHostile(true);
                                            wiz.setTalentKnown(Knowledge.Talents.FOCUSED_CAST, true);
                                            Singletons.area.addCreature(wiz, target.x, target.y);
                                            pink.addFriend(wiz);
                                            ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, target.x, target.y);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case Creatures.ShirtColor.White:
                        if (!Achievements.isCompleted(Heritage.BIG_BADA_BOOM))
                        {
                            Achievements.setCompleted(Heritage.BIG_BADA_BOOM, true);
                            // x and y start as the player's coordinates for the effect pattern,
                            // then hold each creature's coordinates inside the loop.
                            int x = Singletons.player.getX(), y = Singletons.player.getY();
                            // Nine orb effects are drawn: the player's tile plus the eight
                            // knight-move offsets (±2, ±1) and (±1, ±2). For a player at (10, 10)
                            // the others land at (8, 9), (8, 11), (9, 8), (11, 8), (12, 9), (12,
                            // 11), (9, 12) and (11, 12).
                            ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x, y, true);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x - 2, y - 1, true);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x - 2, y + 1, true);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x - 1, y - 2, true);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x + 1, y - 2, true);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x + 2, y - 1, true);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x + 2, y + 1, true);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x - 1, y + 2, true);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x + 1, y + 2, true);
                            // The loop runs from the last index down. If removeCreature shortens
                            // the list, the indices below the current one stay valid and no
                            // creature is skipped.
                            for (int i = Singletons.area.getCreatureCount() - 1; i >= 0; --i)
                            {
                                Creatures.Creature creature = Singletons.area.getCreature(i);
                                x = creature.getX();
                                y = creature.getY();
                                // Creatures already dead are taken off the map and replaced by a
                                // blood tile and splash. Every other creature except the player
                                // goes to the kill branch.
                                if (creature.isDead())
                                {
                                    Singletons.area.removeCreature(creature);
                                    // The blood tile uses the coordinates read before removal, so
                                    // it lands where the corpse lay.
                                    Singletons.area.addTile(new Dungeons.Blood(), x, y, false);
                                    ParticleEffects.showBloodSplash(x, y);
                                }
                                else if (creature != Singletons.player)
                                {
                                    // revealHiddenCreature is called before killInstantly, and an
                                    // orb effect then marks the creature's tile.
                                    revealHiddenCreature(creature);
                                    creature.killInstantly(null);
                                    ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, x, y, true);
                                }
                            }
                        }
                        break;
                }
            }
        }
        /** Handle random encounters */
        public static void handleRandomEncounter()
        {
            // Action music starts before any checks. If no leader ends up placed, finishAction at
            // the end pairs with this call on that path.
            Singletons.gameScreen.startAction(Music.ActionMusic);
            // Encounters start from the upper level by default
            Dungeons.Location start = Singletons.area.getEntranceUp();
            // With no up entrance, start stays null, no encounter is drawn, and control falls
            // through to the failure message.
            if (start != null)
                start = Singletons.area.getRandomAdjacentLocation(start.x, start.y, false);
            // spawned records only whether a leader was placed. Missing escorts do not affect it.
            bool spawned = false;
            if (start != null)
            {
                // The player supplies the encounter kind. The call runs only once a start tile
                // exists.
                Creatures.Player.Encounter encounter = Singletons.player.getRandomEncounter();
                // In case there would be only one map, no sense in always limiting those encounters
                // On normal level 1, Canis Woofus will be spawned instead of travel now
                if (!Singletons.area.isTravelPossible(false) ||
                    (Singletons.isNormal() && !Achievements.isCompleted(Heritage.CANIS_WOOFUS)))
                    encounter = Creatures.Player.Encounter.RandomEncounter;

                // Each named encounter spawns one leader on the start tile, sets a matching player
                // GameEvent and logs one line. Some also add escorts around the leader. A null
                // leader leaves spawned false.
                switch (encounter)
                {
                    case Creatures.Player.Encounter.PrinceAltren:
                        // The leader is placed on the tile next to the up entrance found above.
                        Creatures.Creature altren = Creatures.Creature.createNamedCreature("Prince Altren");
                        if (altren != null)
                        {
                            Singletons.area.addCreature(altren, start.x, start.y);
                            // The event is recorded only after the leader is on the map.
                            Singletons.player.setCompleted(Creatures.Player.GameEvent.PRINCE_SPAWNED, true);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Prince Altren yells: Find %s and bring me %s head!",
                                Localization.getPronounString(Pronoun.him), Localization.getPronounString(Pronoun.his)), false);
                            // Four escort attempts alternate by index: even indices 0 and 2 create
                            // a Guard, and odd indices 1 and 3 create a Sentry.
                            for (int i = 0; i < 4; ++i)
                            {
                                // start is reused for escort spots, so after the loop it holds the
                                // last spot found or null.
                                start = Singletons.area.getRandomLocationWithin(altren.getX(), altren.getY(), 3, true, false);
                                if (start != null)
                                {
                                    Creatures.Creature guard = null;
                                    if (i % 2 == 0)
                                        guard = Creatures.Creature.createNamedCreature("Guard");
                                    else
                                        guard = Creatures.Creature.createNamedCreature("Sentry");
                                    // setSentry(false) is applied to every escort of this group,
                                    // whichever name it was created from.
                                    guard.setSentry(false);
                                    Singletons.area.addCreature(guard, start.x, start.y);
                                    // Escorts are linked to the leader as friends, just as in the
                                    // shirt encounters.
                                    altren.addFriend(guard);
                                }
                            }
                            spawned = true;
                        }
                        break;
                    case Creatures.Player.Encounter.MasterGifinGif:
                        Creatures.Creature gifin = Creatures.Creature.createNamedCreature("Master Gifin-Gif");
                        if (gifin != null)
                        {
                            Singletons.area.addCreature(gifin, start.x, start.y);
                            Singletons.player.setCompleted(Creatures.Player.GameEvent.ASSASSIN_SPAWNED, true);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Master Gifin-Gif yells: Find %s and bring me %s head!",
                                Localization.getPronounString(Pronoun.him), Localization.getPronounString(Pronoun.his)), false);
                            // Four attempts are made, each placing one escort befriended to the
                            // leader. A failed spot search skips that attempt.
                            for (int i = 0; i < 4; ++i)
                            {
                                start = Singletons.area.getRandomLocationWithin(gifin.getX(), gifin.getY(), 3, true, false);
                                if (start != null)
                                {
                                    Creatures.Creature hand = Creatures.Creature.createNamedCreature("Blackhand");
                                    Singletons.area.addCreature(hand, start.x, start.y);
                                    gifin.addFriend(hand);
                                }
                            }
                            spawned = true;
                        }
                        break;
                    case Creatures.Player.Encounter.BeartamerGareth:
                        Creatures.Creature beartamer = Creatures.Creature.createNamedCreature("Beartamer Gareth");
                        if (beartamer != null)
                        {
                            Singletons.area.addCreature(beartamer, start.x, start.y);
                            Singletons.player.setCompleted(Creatures.Player.GameEvent.BEARTAMER_SPAWNED, true);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Beartamer Gareth yells: There's something for you to chew here!"), false);
                            // Only two escort attempts are made here, against four in the two
                            // previous cases.
                            for (int i = 0; i < 2; ++i)
                            {
                                start = Singletons.area.getRandomLocationWithin(beartamer.getX(), beartamer.getY(), 3, true, false);
                                if (start != null)
                                {
                                    Creatures.Creature bear = Creatures.Creature.createNamedCreature("Cave bear");
                                    Singletons.area.addCreature(bear, start.x, start.y);
                                    beartamer.addFriend(bear);
                                }
                            }
                            spawned = true;
                        }
                        break;
                    case Creatures.Player.Encounter.IceQueenAltara:
                        Creatures.Creature altara = Creatures.Creature.createNamedCreature("Ice Queen Altara");
                        if (altara != null)
                        {
                            Singletons.area.addCreature(altara, start.x, start.y);
                            Singletons.player.setCompleted(Creatures.Player.GameEvent.ICE_QUEEN_SPAWNED, true);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Ice Queen Altara yells: Come and face your doom!"), false);
                            // Two escort attempts are made, as in the previous case.
                            for (int i = 0; i < 2; ++i)
                            {
                                start = Singletons.area.getRandomLocationWithin(altara.getX(), altara.getY(), 3, true, false);
                                if (start != null)
                                {
                                    Creatures.Creature drake = Creatures.Creature.createNamedCreature("Drake");
                                    Singletons.area.addCreature(drake, start.x, start.y);
                                    altara.addFriend(drake);
                                }
                            }
                            spawned = true;
                        }
                        break;
                    // This case and the four after it spawn the leader alone, with no escorts.
                    case Creatures.Player.Encounter.ArchmageGyffendal:
                        Creatures.Creature gyffendal = Creatures.Creature.createNamedCreature("Archmage Gyffendal");
                        if (gyffendal != null)
                        {
                            Singletons.area.addCreature(gyffendal, start.x, start.y);
                            Singletons.player.setCompleted(Creatures.Player.GameEvent.ARCHMAGE_SPAWNED, true);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Archmage Gyffendal yells: Come out, come out wherever you are!"), false);
                            spawned = true;
                        }
                        break;
                    case Creatures.Player.Encounter.RyanTheTrickster:
                        // Trigger battle with Ryan the Trickster
                        Creatures.Creature ryan = Creatures.Creature.createNamedCreature("Ryan the Trickster");
                        // Like the other solo cases, a missing creature just leaves spawned false.
                        if (ryan != null)
                        {
                            Singletons.area.addCreature(ryan, start.x, start.y);
                            Singletons.player.setCompleted(Creatures.Player.GameEvent.TRICKSTER_SPAWNED, true);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Ryan the Trickster yells: Squeeeeeeeeeeeeeeeeeeck!"), false);
                            spawned = true;
                        }
                        break;
                    case Creatures.Player.Encounter.SwordmasterLogar:
                        Creatures.Creature swordmaster = Creatures.Creature.createNamedCreature("Swordmaster Logar");
                        if (swordmaster != null)
                        {
                            Singletons.area.addCreature(swordmaster, start.x, start.y);
                            Singletons.player.setCompleted(Creatures.Player.GameEvent.SWORDMASTER_SPAWNED, true);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Swordmaster Logar yells: Come here, I need some practice!"), false);
                            spawned = true;
                        }
                        break;
                    case Creatures.Player.Encounter.RangerSatyrDae:
                        Creatures.Creature ranger = Creatures.Creature.createNamedCreature("Ranger Satyr'Dae");
                        if (ranger != null)
                        {
                            Singletons.area.addCreature(ranger, start.x, start.y);
                            Singletons.player.setCompleted(Creatures.Player.GameEvent.RANGER_SPAWNED, true);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Ranger Satyr'Dae yells: Haha, there is no escape for you!"), false);
                            spawned = true;
                        }
                        break;
                    case Creatures.Player.Encounter.DawidThePaladin:
                        Creatures.Creature paladin = Creatures.Creature.createNamedCreature("Dawid the Paladin");
                        if (paladin != null)
                        {
                            Singletons.area.addCreature(paladin, start.x, start.y);
                            Singletons.player.setCompleted(Creatures.Player.GameEvent.PALADIN_SPAWNED, true);
                            Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Dawid the Paladin yells: Feel the divine wrath of my hammer!"), false);
                            spawned = true;
                        }
                        break;
                    case Creatures.Player.Encounter.RandomEncounter:
                        // special holds the pack leader, and minion is reused for each pack
                        // member.
                        Creatures.Creature special = null;
                        Creatures.Creature minion = null;
                        // D6 gives 1 to 6, one value per pack below.
                        int type = Dice.roll("D6");
                        // In normal mode before the CANIS_WOOFUS heritage is completed, the roll
                        // is forced to 1, the wolf pack. This matches the earlier override of the
                        // encounter kind.
                        if (Singletons.isNormal() && !Achievements.isCompleted(Heritage.CANIS_WOOFUS))
                            type = 1;
                        // Every value from 1 to 6 has a case. The pack cases share one shape: a
                        // quest-boss leader, the RANDOM_SPAWNED event, a log line, then a sized
                        // loop of minions befriended to the leader.
                        switch (type)
                        {
                            case 1:
                                // Dire wolf pack
                                special = Creatures.Creature.createNamedCreature("Dread wolf");
                                if (special != null)
                                {
                                    // Every pack leader is marked as a quest boss. The named
                                    // leaders above are not.
                                    special.setQuestBoss(true);
                                    Singletons.area.addCreature(special, start.x, start.y);
                                    Singletons.player.setCompleted(Creatures.Player.GameEvent.RANDOM_SPAWNED, true);
                                    Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Dread wolf howls: OOOOooooouuuuuu!"), false);
                                    // 2D3 gives 2 to 6, so 6 to 10 wolf attempts. For example,
                                    // rolls of 1 and 3 give 4 + 4 = 8.
                                    int size = 4 + Dice.roll("2D3");
                                    for (int i = 0; i < size; ++i)
                                    {
                                        // Each attempt searches around the leader's placed
                                        // position. Failures are skipped, so the real pack can be
                                        // smaller than size.
                                        start = Singletons.area.getRandomLocationWithin(special.getX(), special.getY(), 3, true, false);
                                        if (start != null)
                                        {
                                            minion = Creatures.Creature.createNamedCreature("Dire wolf");
                                            if (minion != null)
                                            {
                                                Singletons.area.addCreature(minion, start.x, start.y);
                                                special.addFriend(minion);
                                            }
                                        }
                                    }
                                    spawned = true;
                                }
                                break;
                            case 2:
                                // Bandit pack
                                special = Creatures.Creature.createNamedCreature("Bandit leader");
                                if (special != null)
                                {
                                    special.setQuestBoss(true);
                                    Singletons.area.addCreature(special, start.x, start.y);
                                    Singletons.player.setCompleted(Creatures.Player.GameEvent.RANDOM_SPAWNED, true);
                                    Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Bandit leader yells: Here kitty, kitty!"), false);
                                    // D3 gives 1 to 3, so 5 to 7 bandit attempts.
                                    int size = 4 + Dice.roll("D3");
                                    for (int i = 0; i < size; ++i)
                                    {
                                        start = Singletons.area.getRandomLocationWithin(special.getX(), special.getY(), 3, true, false);
                                        if (start != null)
                                        {
                                            // Bandits are random human subtypes, each given a face
                                            // cover and made hostile.
                                            minion = Creatures.Creature.createSubClass(Creatures.CreatureType.Human);
                                            minion.setFaceCover(true);
                                            minion.setHostile(true);
                                            if (minion != null)
                                            {
                                                Singletons.area.addCreature(minion, start.x, start.y);
                                                special.addFriend(minion);
                                            }
                                        }
                                    }
                                    spawned = true;
                                }
                                break;
                            case 3:
                                // Orc horde
                                special = Creatures.Creature.createNamedCreature("Orc boss");
                                if (special != null)
                                {
                                    special.setQuestBoss(true);
                                    Singletons.area.addCreature(special, start.x, start.y);
                                    Singletons.player.setCompleted(Creatures.Player.GameEvent.RANDOM_SPAWNED, true);
                                    Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Orc boss yells: Wraaagh kek rega!"), false);
                                    // 4 + D3 gives 5 to 7 orc attempts, each a random orc subtype.
                                    int size = 4 + Dice.roll("D3");
                                    for (int i = 0; i < size; ++i)
                                    {
                                        start = Singletons.area.getRandomLocationWithin(special.getX(), special.getY(), 3, true, false);
                                        if (start != null)
                                        {
                                            minion = Creatures.Creature.createSubClass(Creatures.CreatureType.Orc);
                                            if (minion != null)
                                            {
                                                Singletons.area.addCreature(minion, start.x, start.y);
                                                special.addFriend(minion);
                                            }
                                        }
                                    }
                                    spawned = true;
                                }
                                break;
                            case 4:
                                // Undead horde
                                special = Creatures.Creature.createNamedCreature("Undead captain");
                                if (special != null)
                                {
                                    special.setQuestBoss(true);
                                    Singletons.area.addCreature(special, start.x, start.y);
                                    Singletons.player.setCompleted(Creatures.Player.GameEvent.RANDOM_SPAWNED, true);
                                    Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Undead captain rattles its bones!"), false);
                                    // 4 + D3 gives 5 to 7 undead attempts, each a random undead
                                    // subtype.
                                    int size = 4 + Dice.roll("D3");
                                    for (int i = 0; i < size; ++i)
                                    {
                                        start = Singletons.area.getRandomLocationWithin(special.getX(), special.getY(), 3, true, false);
                                        if (start != null)
                                        {
                                            minion = Creatures.Creature.createSubClass(Creatures.CreatureType.Undead);
                                            if (minion != null)
                                            {
                                                Singletons.area.addCreature(minion, start.x, start.y);
                                                special.addFriend(minion);
                                            }
                                        }
                                    }
                                    spawned = true;
                                }
                                break;
                            case 5:
                                // Spider horde
                                special = Creatures.Creature.createNamedCreature("Papalob");
                                if (special != null)
                                {
                                    special.setQuestBoss(true);
                                    Singletons.area.addCreature(special, start.x, start.y);
                                    Singletons.player.setCompleted(Creatures.Player.GameEvent.RANDOM_SPAWNED, true);
                                    Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Papalob shrieks: Tsihihi-tsi-hih!"), false);
                                    // 4 + 2D3 gives 6 to 10 spider attempts, the same range as the
                                    // wolf pack.
                                    int size = 4 + Dice.roll("2D3");
                                    for (int i = 0; i < size; ++i)
                                    {
                                        start = Singletons.area.getRandomLocationWithin(special.getX(), special.getY(), 3, true, false);
                                        if (start != null)
                                        {
                                            minion = Creatures.Creature.createNamedCreature("Spider");
                                            if (minion != null)
                                            {
                                                Singletons.area.addCreature(minion, start.x, start.y);
                                                special.addFriend(minion);
                                            }
                                        }
                                    }
                                    spawned = true;
                                }

                                break;
                            case 6:
                                // Demon horde
                                special = Creatures.Creature.createNamedCreature("Infernal");
                                if (special != null)
                                {
                                    special.setQuestBoss(true);
                                    Singletons.area.addCreature(special, start.x, start.y);
                                    Singletons.player.setCompleted(Creatures.Player.GameEvent.RANDOM_SPAWNED, true);
                                    Singletons.combatLog.println("$0" + Localization.getString(StrCat.Encounters, "Infernal shouts: Kar eth ihm'nen!"), false);
                                    // The base is 3 here, so only 4 to 6 daemon attempts, fewer
                                    // than the other packs.
                                    int size = 3 + Dice.roll("D3");
                                    for (int i = 0; i < size; ++i)
                                    {
                                        start = Singletons.area.getRandomLocationWithin(special.getX(), special.getY(), 3, true, false);
                                        if (start != null)
                                        {
                                            minion = Creatures.Creature.createSubClass(Creatures.CreatureType.Daemon);
                                            if (minion != null)
                                            {
                                                Singletons.area.addCreature(minion, start.x, start.y);
                                                special.addFriend(minion);
                                            }
                                        }
                                    }
                                    spawned = true;
                                }
                                break;
                        }
                        // This break ends the outer encounter switch after whichever pack ran.
                        break;
                }
            }
            // This runs when there was no start tile, the leader could not be created, or the
            // encounter matched no case. The action started at the top is then closed and a
            // message logged under the "$3" prefix.
            if (!spawned)
            {
                Singletons.gameScreen.finishAction();
                Singletons.combatLog.println("$3" + Localization.getString(StrCat.Encounters, "That feeling quickly dissipates in the wind."), false);
            }
        }
    }
}
