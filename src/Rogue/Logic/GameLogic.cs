/*
 * Runs the turn cycle as a static state machine in which the private state decides which player
 * commands are accepted and what update() does. Player commands act only in WaitForInput and
 * usually end with skipTurn, which closes the player's turn and switches to CreatureLoop. The next
 * update() fills the shared creatures list, and proceed and finishAction walk it through the
 * shared index, pausing in WaitForNextFrame after an animated action until update() resumes them.
 * Running past the end of the list returns to WaitForInput, which starts the player's next turn.
 */
using System;
using System.Collections.Generic;
using Rogue.Logic;
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic {
    public static class GameLogic {
        // -- static members --
        public static bool skipAnim = false;
        /// <summary>
        /// Kept set during a multi-turn full rest; update() calls rest(true) at each WaitForInput
        /// until rest clears it.
        /// </summary>
        public static bool fullRest = false;

        /// <summary>
        /// Written only through setGameState, so entering WaitForInput always runs the
        /// start-of-turn bookkeeping there.
        /// </summary>
        private static GameState state = GameState.WaitForInput; // current gamestate
        /// <summary>
        /// Passed to Actions.move and reset to 0 when skipTurn finishes the player's turn.
        /// </summary>
        private static long talent = 0;
        /// <summary>
        /// Searches left in a repeated search; while above 0, update() calls search() at each
        /// WaitForInput.
        /// </summary>
        private static int searches = 0;
        /// <summary>
        /// Per-turn tallies: setGameState folds killCount into killSpree and clears these when the
        /// player's next turn starts.
        /// </summary>
        public static int killCount = 0;
        public static int killSpree = 0;
        public static bool headShot = false;
        public static bool questBoss = false;

        public static GameState getGameState() { // gets current gamestate
            return state;
        }

        public static long getTalent() { // gets current talent
            return talent;
        }

        /// <summary>
        /// The parameter shadows the field, hence the class-qualified assignment. Entering
        /// WaitForInput starts a player turn only if the player cannot act twice, so the bonus
        /// action granted by skipTurn does not restart the turn. killSpree counts consecutive turns
        /// with kills: kills in two turns in a row give 2, and a turn with killCount 0 resets it to
        /// 0.
        /// </summary>
        public static void setGameState(GameState state) { // sets current gamestate
            Debugger.debug("GameLogic.setGameState("+state+");");
            GameLogic.state = state;
            if (state == GameState.WaitForInput &&  !Singletons.player.canActTwice()) {
                Debugger.debug("----- Turn "+Statistics.get(Statistic.TURNS_PLAYED)+" -----");
                Singletons.player.startTurn();
                if (killCount == 0) {
                    killSpree = 0;
                }
                else {
                    killSpree++;
                }
                killCount = 0;
                headShot = false;
                questBoss = false;
            }
        }

        public static void setTalent(long talent) { // sets current talent
            GameLogic.talent = talent;
        }

        /// <summary>
        /// Advances one step for the current state: in WaitForInput it handles conditions that take
        /// control from the player or continues a pending search or full rest, in CreatureLoop it
        /// starts the creatures' round, and in WaitForNextFrame it resumes that round; other states
        /// do nothing here.
        /// </summary>
        public static void update() { // silent update cycle
            if (state == GameState.WaitForInput) {
                // player
                if (Singletons.player.isDead()) {
                    Singletons.lootWindow.hide();
                    Singletons.inventoryWindow.hide();
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You die. Press %s to continue.", "$7[Enter]$0"));
                    // The hero is saved and the death dialogue shown before WaitForDeath, in which
                    // skipTurn and proceed do nothing.
                    Singletons.client.handleGUIEvent(GUIEvent.SaveHero);
                    Singletons.dialogueWindow.showDeath();

                    setGameState(GameState.WaitForDeath);
                }
                else if (Singletons.player.isAsleep()) {
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You are asleep and miss your turn."));
                    setGameState(GameState.LossOfControl);
                    skipTurn();
                }
                else if (Singletons.player.isParalysed()) {
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You are paralysed and miss your turn."));
                    setGameState(GameState.LossOfControl);
                    skipTurn();
                }
                else if (Singletons.player.isShocked()) {
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You are shocked and miss your turn."));
                    setGameState(GameState.LossOfControl);
                    skipTurn();
                }
                else if (Singletons.player.isStunned()) {
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You are stunned and miss your turn."));
                    setGameState(GameState.LossOfControl);
                    skipTurn();
                }
                else if (Singletons.player.missNextTurn()) {
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You feel slow and miss your turn."));
                    setGameState(GameState.LossOfControl);
                    skipTurn();
                }
                else if (Singletons.player.isAfraid()) {
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You are afraid and try to run away."));
                    setGameState(GameState.LossOfControl);
                    AI.handleAfraid(Singletons.player);
                    skipTurn();
                }
                else if (Singletons.player.isCharmed()) {
                    setGameState(GameState.LossOfControl);
                    AI.handleCharmed(Singletons.player);
                    skipTurn();
                }
                else if (Singletons.player.isEnvious()) {
                    setGameState(GameState.LossOfControl);
                    AI.handleEnvious(Singletons.player);
                    skipTurn();
                }
                else if (Singletons.player.isFrenzied()) {
                    setGameState(GameState.LossOfControl);
                    AI.handleFrenzied(Singletons.player);
                    skipTurn();
                }
                else if (Singletons.player.isReckless()) {
                    setGameState(GameState.LossOfControl);
                    AI.handleReckless(Singletons.player);
                    skipTurn();
                }
                else if (Singletons.player.isGreedy()) {
                    setGameState(GameState.LossOfControl);
                    AI.handleGreedy(Singletons.player);
                    skipTurn();
                }
                else if (Singletons.player.isLustful()) {
                    setGameState(GameState.LossOfControl);
                    AI.handleLustful(Singletons.player);
                    skipTurn();
                }
                else if (searches > 0) {
                    search();
                }
                else if (fullRest) {
                    rest(true);
                }
            }
            else if (state == GameState.CreatureLoop) { // creature loop
                // Collects this round's actors: creatures not on a hidden tile, alive, not the
                // player, and either within 16 tiles on both axes, on a lit tile, or an enemy of
                // the player. Because && binds tighter than ||, both axes must be near: a creature
                // 10 tiles east and 20 south acts only if its tile is lit or it is an enemy.
                index = -1;
                creatures.Clear();
                for (int i=0;i<Singletons.area.getCreatureCount();i++) {
                    Creature creature = Singletons.area.getCreature(i);
                    if (!Singletons.area.isHidden(creature.getX(), creature.getY()) && !creature.isDead() &&
                        creature != Singletons.player && (
                        Math.Abs(creature.getX() - Singletons.player.getX()) <= 16 && Math.Abs(creature.getY() - Singletons.player.getY()) <= 16 ||
                        Singletons.area.isLit(creature.getX(), creature.getY()) || creature.isEnemy(Singletons.player)))
                        {
                        creatures.Add(creature);
                    }
                }

                // An empty list ends the round at once, with the same steps proceed uses past the
                // end of the list.
                if (creatures.Count > 0) {
                    index = 0;
                    proceed();
                }
                else {
                    index = -1;
                    skipAnim = false;
                    Actions.handleEndOfTurn();
                    setGameState(GameState.WaitForInput);
                }
            }
            else if (state == GameState.WaitForNextFrame) { // wait for next frame
                proceed();
            }
        }

        /// <summary>
        /// Uses the entrance under the player. Going up leads to the previous area's down entrance;
        /// going down leads to the next area's up entrance, generating and linking a new area when
        /// none exists. When no area or entrance results, as when going up from the first area, the
        /// player goes to town unless polymorphed or shapeshifted.
        /// </summary>
        public static void enter() { // enter
            if (state == GameState.WaitForInput) {
                if (Singletons.area.isEnterPossible()) {
                    if (Singletons.player.isQuestInProgress()) {
                        Singletons.dialogueWindow.showExitPrompt();
                        return;
                    }
                    bool newArea = false;
                    Area area = Singletons.area;
                    Area nextArea = null;
                    Location nextLocation = null;
                    // The cast relies on the player standing on an Entrance tile.
                    Entrance entrance = (Entrance)area.getTile(Singletons.player.getX(), Singletons.player.getY());
                    if (entrance.goingUp()) {
                        nextArea = area.getPrevArea();
                        if (nextArea != null) {
                            if (entrance.isStairs()) {
                                Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You ascend the stairs."));
                            }
                            else {
                                Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You ascend the ladder."));
                            }
                            nextLocation = nextArea.getEntranceDown(true);
                            Singletons.player.setHidden(false);
                        }
                    }
                    else {
                        nextArea = area.getNextArea();
                        if (nextArea != null) {
                            if (entrance.isStairs()) {
                                Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You descend the stairs."));
                            }
                            else {
                                Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You descend the ladder."));
                            }
                            nextLocation = nextArea.getEntranceUp();
                            Singletons.player.setHidden(false);

                        }
                        else {
                            int areaCount = area.getAreaCount();
                            // Generation repeats until the new area has an up entrance, since the
                            // player is placed there.
                            while (nextArea == null || nextArea.getEntranceUp() == null)  {
                                // Dice.roll("D3+2") gives 3 to 5, so with 5 or more areas the
                                // third argument is always 1, with 4 areas it is 1 unless a 5 is
                                // rolled, with 3 it is 1 only on a 3, and with 2 or fewer it is
                                // always 2.
                                if (Dice.roll("D3+2")-areaCount <= 0) {
                                    nextArea = MapUtils.createArea(MapType.Random, MapSize.Random, 1, entrance.isStairs());
                                }
                                else {
                                    nextArea = MapUtils.createArea(MapType.Random, MapSize.Random, 2, entrance.isStairs());
                                }
                            }
                            newArea = true;
                            area.setNextArea(nextArea);
                            nextArea.setPrevArea(area);
                            nextLocation = nextArea.getEntranceUp();
                        }
                    }

                    if (nextArea != null && nextLocation != null) {
                        Singletons.setArea(nextArea, nextLocation, newArea);
                        SoundDefines.playSound(Sound.UseStairs, null, null);
                    }
                    else {
                        if (Singletons.player.isPolymorphed()) {
                            Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You can't enter town while polymorphed."));
                            SoundDefines.playSound(Sound.CantUse, null, null);
                        }
                        else if (Singletons.player.isShapeshifted()) {
                            Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You can't enter town while shapeshifted."));
                            SoundDefines.playSound(Sound.CantUse, null, null);
                        }
                        else {
                            Singletons.townWindow.show();
                            Singletons.client.handleGUIEvent(GUIEvent.SaveHero);
                        }
                    }
                }
                else {
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You can't use entrances at the moment."));
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }
        }

        /// <summary>
        /// Only arms travel: it asks for Enter and switches to WaitForTravel, and finishTravel
        /// makes the trip. A quest in progress shows the exit prompt instead.
        /// </summary>
        public static void travel() { // travel
            if (state == GameState.WaitForInput) {
                if (Singletons.area.isTravelPossible(true)) {
                    if (Singletons.player.isQuestInProgress()) {
                        Singletons.dialogueWindow.showExitPrompt();
                        return;
                    }
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "Press %s to travel back to town.", "$7[Enter]$0"));
                    SoundDefines.playDefaultClickSound();
                    setGameState(GameState.WaitForTravel);
                }
                else {
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You can't travel at the moment."));
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }
        }

        /// <summary>
        /// Completes travel armed by travel(). In an area with a boss, the town is shown and the
        /// dungeon reset if the boss lives, or the hero saved if it is dead. Without a boss,
        /// carrying a certain named item shows the town and saves without leaving the area;
        /// otherwise the player is moved to the first area's up entrance, with setArea's new-area
        /// flag set, and the town is shown. Every branch ends back in WaitForInput.
        /// </summary>
        public static void finishTravel() { // travel
            if (state == GameState.WaitForTravel) {
                if (Singletons.area.getBoss() != null) {
                    Singletons.townWindow.show();
                    Singletons.townWindow.updateButtonStates();
                    if (!Singletons.area.getBoss().isDead()) {
                        Singletons.resetDungeon();
                    }
                    else {
                        Singletons.client.handleGUIEvent(GUIEvent.SaveHero);
                    }
                }
                else if (Singletons.player.getItemArray().contains("Uberlyft's Lost Shoe")) {
                    Singletons.townWindow.show();
                    Singletons.client.handleGUIEvent(GUIEvent.SaveHero);
                }
                else {
                    Area area = Singletons.area.getFirstArea();
                    Location location = area.getEntranceUp();
                    if (location != null) {
                        Singletons.setArea(area, location, true);
                        Singletons.townWindow.show();
                    }
                }
                setGameState(GameState.WaitForInput);
            }
        }

        /// <summary>
        /// With the same named item, places the player at the first area's up entrance; unlike the
        /// commands above, it does not check the state.
        /// </summary>
        public static void enterDungeon() { // travel
            if (Singletons.player.getItemArray().contains("Uberlyft's Lost Shoe")) {
                Area area = Singletons.area.getFirstArea();
                Location location = area.getEntranceUp();
                
                if (location != null) {
                    Singletons.setArea(area, location, true);
                }
            }
        }

        /// <summary>
        /// Does one search per call: the first call loads the configured count, and each call
        /// searches, ends the turn and decrements. When a hostile or enemy creature within 8 tiles
        /// can see the player, a repeated search already under way is cancelled without searching,
        /// while a new one is cut to this single search. With 5 configured, calls leave 4, 3, and
        /// so on; if an enemy sees the player while 3 remain, the counter drops to 0 and no turn
        /// passes.
        /// </summary>
        public static void search() { // use
            if (state == GameState.WaitForInput) {
                if (searches == 0) {
                    searches = KeyConfig.getSearches();
                }
                List<Creature> creatures = Singletons.area.getCreaturesWithin(Singletons.player.getX(), Singletons.player.getY(), 8, false, false);
                if (creatures != null && creatures.Count > 0) {
                    for (int i=0;i<creatures.Count;i++) {
                        Creature creature = creatures[i];
                        if (creature.isHostileTowards(Singletons.player) || creature.isEnemy(Singletons.player)) {
                            if (AI.canSee(creature, Singletons.player, false)) {
                                // searches equals the configured count only on the first
                                // iteration, which tells a new search from a continued one; with a
                                // count of 1, every search counts as new.
                                if (KeyConfig.getSearches() > 1 && searches != KeyConfig.getSearches()) {
                                    searches = 0;
                                    return;
                                }
                                else {
                                    searches = 1;
                                    break;
                                }
                            }
                        }
                    }
                }
                // perform search on first iteration
                Actions.search(Singletons.player, false);
                skipTurn();
                // subtract searches amount
                if (searches > 0) {
                    searches--;
                }
            }
        }

        /// <summary>
        /// Only FinishAction ends the turn; any other result leaves the player in WaitForInput.
        /// </summary>
        public static void use(int dx, int dy) { // use
            if (state == GameState.WaitForInput) {
                if (Actions.use(Singletons.player, dx, dy) == ActionState.FinishAction) {
                    skipTurn();
                }
            }
        }

        /// <summary>
        /// An animated move switches to WaitForAnim instead of ending the turn here; results other
        /// than WaitForAnim and FinishAction keep the player in WaitForInput.
        /// </summary>
        public static void move(int dx, int dy) { // move
            if (state == GameState.WaitForInput) {
                ActionState res = Actions.move(Singletons.player, dx, dy, talent, true);
                if (res == ActionState.WaitForAnim) {
                    setGameState(GameState.WaitForAnim);
                }
                else if (res == ActionState.FinishAction) {
                    skipTurn();
                }
            }
        }

        /// <summary>
        /// Accepted only in WaitForJump; a refused jump is reported and returns to WaitForInput so
        /// another action can be chosen.
        /// </summary>
        public static void jumpAt(Direction direction) { // jump at
            if (state == GameState.WaitForJump) {
                ActionState res = Actions.jumpAt(Singletons.player, direction, true);
                if (res == ActionState.WaitForAnim) {
                    setGameState(GameState.WaitForAnim);
                }
                else if (res == ActionState.CancelAction) {
                    Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You can't jump there."));
                    SoundDefines.playSound(Sound.CantUse, null, null);
                    setGameState(GameState.WaitForInput);
                }
            }
        }

        /// <summary>
        /// The parameter shadows the static flag, which is therefore written through the class
        /// name. A confused player stumbles diagonally via move(1, 1) instead. A full rest is
        /// refused with a message while a living hostile or enemy creature within 8 tiles can see
        /// the player, or unless hunger and thirst are both at level 4. Once energy is full, it
        /// stops silently when health is also full or the player stands on a trap or chasm;
        /// otherwise the flag stays set and update() repeats the rest.
        /// </summary>
        public static void rest(bool fullRest) { // rest
            if (state == GameState.WaitForInput) {
                if (Singletons.player.isConfused()) {
                    move(1, 1);
                }
                else {
                    if (fullRest) {
                        List<Creature> creatures = Singletons.area.getCreaturesWithin(Singletons.player.getX(), Singletons.player.getY(), 8, false, false);
                        if (creatures != null && creatures.Count > 0) {
                            for (int i=0;i<creatures.Count;i++) {
                                Creature creature = creatures[i];
                                if (!creature.isDead()) {
                                    if (creature.isHostileTowards(Singletons.player) || creature.isEnemy(Singletons.player)) {
                                        if (AI.canSee(creature, Singletons.player, false)) {
                                            Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You can't fully rest while enemies are nearby."));
                                            GameLogic.fullRest = false;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        if (Singletons.player.getHungerLevel() != 4 || Singletons.player.getThirstLevel() != 4) {
                            Singletons.combatLog.println(Localization.getString(StrCat.GameLogic, "You can't fully rest while hunger or thirst is not satiated."));
                            GameLogic.fullRest = false;
                            return;
                        }
                        
                        if (Singletons.player.getEnergy() == Singletons.player.getMaxEnergy()) {
                            Tile posTile = Singletons.area.getTile(Singletons.player.getX(), Singletons.player.getY());
                            bool isOnTrapOrChasm = posTile is Trap;
                            if (!isOnTrapOrChasm) {
                                isOnTrapOrChasm = Singletons.area.isChasm(Singletons.player.getX(), Singletons.player.getY());
                            }
                            if (isOnTrapOrChasm || Singletons.player.getHealth() == Singletons.player.getMaxHealth()) {
                                GameLogic.fullRest = false;
                                return;
                            }
                        }
                        GameLogic.fullRest = true;
                    }
                    if (Actions.rest(Singletons.player, true) == ActionState.FinishAction) {
                        skipTurn();
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while dead or in town. A quick move becomes a quick shot and the player acts
        /// again. A player who can act twice gets WaitForInput while canActTwice still holds, so
        /// setGameState starts no new turn, and the free turn is then spent. Otherwise talent is
        /// cleared, the turn finished, and CreatureLoop lets the next update() run the creatures.
        /// </summary>
        public static void skipTurn() { // skip turn
            if (state != GameState.WaitForDeath && !Singletons.townWindow.isShown()) {
                Debugger.debug("GameLogic.skipTurn("+Statistics.get(Statistic.TURNS_PLAYED)+");");

                if (Singletons.player.isQuickMoving()) {
                    Singletons.player.setQuickMoving(false);
                    Singletons.player.setQuickShooting(true);
                    setGameState(GameState.WaitForInput);
                }
                else if (Singletons.player.canActTwice()) {
                    setGameState(GameState.WaitForInput);
                    Singletons.player.setFreeTurn(false);
                    Singletons.areaAnim.repaint();
                }
                else {
                    talent = 0;
                    Singletons.player.finishTurn();
                    // The kill count sound plays before the next player turn resets killCount, and
                    // not when the player is dead or questBoss is set.
                    if (!Singletons.player.isDead() && !questBoss) {
                        SoundDefines.playKillCountSound();
                    }
                    setGameState(GameState.CreatureLoop);
                }
            }
        }




        // -- private static members --
        private static List<Creature> creatures = new List<Creature>();
        /// <summary>
        /// Index of the acting creature, -1 when no round runs; advanced by finishAction and by
        /// skipping dead creatures.
        /// </summary>
        private static int index = -1;

        // -- private static methods -- //
        private static void proceed() { // continues creature loop from current index
            Debugger.debug("GameLogic.proceed("+index+");");
            if (index >= 0 && index < creatures.Count) {
                Creature creature = creatures[index];
                if (state != GameState.WaitForDeath) {
                    setGameState(GameState.ObserveDecideAct);
                    if (!creature.isDead()) {
                        creature.startTurn();
                        if (!creature.missNextTurn()) {
                            if (!AI.observeDecideAct(creature)) {
                                finishAction(creature, false);
                            }
                        }
                        else {
                            finishAction(creature, false);
                        }
                    }
                    else {
                        index ++;
                        proceed();
                    }
                }
            }
            else {
                index = -1;
                skipAnim = false;
                Actions.handleEndOfTurn();
                setGameState(GameState.WaitForInput);
            }
        }

        /// <summary>
        /// A quick move becomes a quick shot, and a creature that can act twice keeps its index, so
        /// the same creature acts again; otherwise its turn finishes and index moves on. Direct
        /// calls continue through proceed at once, while after an animation the next step waits for
        /// the following update() in WaitForNextFrame.
        /// </summary>
        private static void finishAction(Creature creature, bool waitForFrame) { // finishes single creature action
            Debugger.debug("GameLogic.finishAction("+creature+");");
            if (creature.isQuickMoving()) {
                creature.setQuickMoving(false);
                creature.setQuickShooting(true);
            }
            else if (!creature.canActTwice()) {
                creature.finishTurn();
                index ++;
            }
            if (waitForFrame) {
                setGameState(GameState.WaitForNextFrame);
            }
            else {
                proceed();
            }
        }

        public static void handleAnimEnded(Creature creature) { // animations callback
            finishAction(creature, true);
        }
    }
}
