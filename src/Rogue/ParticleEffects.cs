/*
 * Turns game events into on-screen particle prefabs and their hit sounds, placed on dungeon tiles.
 * Callers pass a spell, amulet, scroll, wand or talent id, and one of the show methods maps it to
 * a colour, an effect kind and a variation. getPrefab builds a resource path from those three
 * values, and getPrefabSound picks the matching sound. showPrefab spawns the prefab only while the
 * game screen is visible, the town window is closed and the tile can be seen. A positive delay
 * queues a DelayedEffect, whose timer later calls showPrefab again with no delay.
 */
using UnityEngine.Assertions;

using static Rogue.SoundDefines;

using Rogue;
using Rogue.Logic.Dungeons;

using Coord = Rogue.Logic.Dungeons.Location;
using Component = UnityEngine.Component;
using Jaldalin.Utils;
using Jaldalin.Gfx;


namespace Rogue
{
    public static class ParticleEffects
    {

        /// <summary>
        /// Passed to client.instantiate together with the spawner position for every prefab spawned
        /// here, whether by path or by colour and effect.
        /// </summary>
        private const float Z_OFFSET = 0.27f;
        
        /// <summary>
        /// Holds the arguments of one deferred showPrefab call until its timer stops, then replays
        /// them with zero delay, so the visibility and hearing checks run again at that moment.
        /// </summary>
        private class DelayedEffect : TimerListener
        {

            /// <summary>
            /// Set once in the constructor and read only by handleTimerEvent; muted is carried
            /// through so a delayed effect keeps its silent or audible choice.
            /// </summary>
            private Timer       timer;
            private int         x;
            private int         y;
            private PrefabColor color;
            private PrefabEffect effect;
            private Variation   variation;
            private bool        muted;

            /// <summary>
            /// Creates a Timer with this object as listener, the delay and a count of 1, and
            /// registers it with AnimObject.gfx so it starts ticking. The caller then adds the new
            /// object to delayedEffects.
            /// </summary>
            public DelayedEffect(int x, int y, int delay,  PrefabColor color, PrefabEffect effect, Variation variation, bool muted)
            {
                this.timer     = new Timer(this, delay, 1);
                this.x         = x;
                this.y         = y;
                this.color     = color;
                this.effect    = effect;
                this.variation = variation;
                this.muted     = muted;
                AnimObject.gfx.addTimer(timer);
            }

            /// <summary>
            /// Acts only on a TIMER_STOPPED event whose source is this object's own timer, so
            /// events from other timers reaching this listener are ignored.
            /// </summary>
            public void handleTimerEvent(TimerEvent e)
            {
                if (e.getID() == TimerEvent.TIMER_STOPPED && e.getSource() == timer)
                {
                    // The entry is removed before the replay, so the list holds only effects that
                    // are still waiting. The replay passes delay 0, which makes showPrefab spawn
                    // at once rather than queue again.
                    delayedEffects.Remove(this);
                    ParticleEffects.showPrefab(x, y, 0, color, effect, variation, muted);
                }
            }

        }

        /// <summary>
        /// Keeps a reference to every DelayedEffect created by showPrefab until its timer stops and
        /// it removes itself.
        /// </summary>
        private static System.Collections.Generic.List<DelayedEffect> delayedEffects = new System.Collections.Generic.List<DelayedEffect>();



        /// <summary>
        /// Concatenates a folder for the effect, a numbered colour name and an optional variation
        /// suffix. For example, Fire, Blast and Enlarged give "rogue/prefabs/blasts/06-Fire2", and
        /// Arcane, Missile and Blasted give "rogue/prefabs/missiles/00-ArcaneB". An enum value with
        /// no case adds nothing at that step, and Default adds no suffix.
        /// </summary>
        public static string getPrefab(PrefabColor color, PrefabEffect effect, Variation variation = Variation.Default)
        {
            string prefab = "rogue/prefabs/";

            switch (effect)
            {
                case PrefabEffect.Missile: prefab += "missiles/"; break;
                case PrefabEffect.Blast:   prefab += "blasts/";   break;
                case PrefabEffect.Buff1:   prefab += "buffs1/";   break;
                case PrefabEffect.Buff2:   prefab += "buffs2/";   break;
                case PrefabEffect.Burst:   prefab += "bursts/";   break;
                case PrefabEffect.Dispel:  prefab += "dispels/";  break;
                case PrefabEffect.Effect1: prefab += "effects1/"; break;
                case PrefabEffect.Effect2: prefab += "effects2/"; break;
                case PrefabEffect.Swirl:   prefab += "swirls/";   break;
            }
            switch (color)
            {
                case PrefabColor.Arcane:   prefab += "00-Arcane";  break;
                case PrefabColor.Blood:    prefab += "01-Blood";   break;
                case PrefabColor.Death:    prefab += "02-Death";   break;
                case PrefabColor.Divine:   prefab += "03-Divine";  break;
                case PrefabColor.Health:   prefab += "04-Health";  break;
                case PrefabColor.Magic:    prefab += "05-Magic";   break;             
                case PrefabColor.Fire:     prefab += "06-Fire";    break;
                case PrefabColor.Frost:    prefab += "07-Frost";   break;
                case PrefabColor.Shock:    prefab += "08-Shock";   break;
                case PrefabColor.Poison:   prefab += "09-Poison";  break;
                case PrefabColor.Disease:  prefab += "10-Disease"; break;
                case PrefabColor.Elemental:prefab += "11-Elem";    break;
            }
            // Only Blasted and Enlarged change the name. Any other variation leaves the base
            // colour name unchanged.
            switch (variation)
            {
                case Variation.Blasted:  prefab += "B"; break;
                case Variation.Enlarged: prefab += "2"; break;
            }

            return prefab;
        }


        /// <summary>
        /// Blast is the only effect whose sound depends on the variation: Enlarged gives
        /// SpellHitBlast2 and anything else gives SpellHitBlast1. Effect1 and Effect2 share
        /// SpellHitEffect. Missile, and any effect without a case, falls through to
        /// Sound.Undefined.
        /// </summary>
        public static Sound getPrefabSound(PrefabEffect effect, Variation variation)
        {
            switch (effect)
            {
                case PrefabEffect.Blast:   return (variation == Variation.Enlarged) ? Sound.SpellHitBlast2 : Sound.SpellHitBlast1;
                case PrefabEffect.Buff1:   return Sound.SpellHitBuff1;
                case PrefabEffect.Buff2:   return Sound.SpellHitBuff2;
                case PrefabEffect.Burst:   return Sound.SpellHitBurst;
                case PrefabEffect.Dispel:  return Sound.SpellHitDispel;
                case PrefabEffect.Effect1: return Sound.SpellHitEffect;
                case PrefabEffect.Effect2: return Sound.SpellHitEffect;
                case PrefabEffect.Swirl:   return Sound.SpellHitSwirl;
            }
            return Sound.Undefined;
        }


        /// <summary>
        /// Spawns a prefab from a ready-made path, with no delay, no sound and no exception for any
        /// colour or effect. It needs a visible game screen, a closed town window, and a target
        /// tile that is either in the player's line of sight or a wall the player can see.
        /// </summary>
        private static void showPrefab(string prefab, int x, int y)
        {
            if (Singletons.gameScreen.isVisible() && !Singletons.townWindow.isShown())
            {
                if (Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), x, y) ||
                    Singletons.area.wallCanBeSeen(Singletons.player, x, y))
                {
                    // The spawner must be moved first, because its transform position after the
                    // move is the spawn point passed to instantiate. Reversing the two calls would
                    // place the prefab at the spawner's previous tile.
                    Singletons.areaAnim.movePrefabSpawnerTo(x, y);
                    Singletons.client.instantiate(prefab, Singletons.areaAnim.getPrefabSpawner().getGameObject().transform.position, Z_OFFSET);
                }
            }
        }


        /// <summary>
        /// Shows a colour, effect and variation prefab at tile x, y and plays its sounds. The
        /// checks run in this order: screen and town window, then visibility, then delay, so an
        /// effect that cannot be seen is dropped rather than queued. A queued effect runs through
        /// the same checks again when its timer fires.
        /// </summary>
        public static void showPrefab(int x, int y, int delay, PrefabColor color, PrefabEffect effect, Variation variation = Variation.Default, bool muted = false)
        {
            // Arcane with Effect2 is the only pairing that skips the line-of-sight and
            // visible-wall tests. It is still bound by the game-screen and town-window checks.
            // ILLUMINATION and the LIGHT scroll use this pairing.
            bool always = (color == PrefabColor.Arcane && effect == PrefabEffect.Effect2);

            if (Singletons.gameScreen.isVisible() && !Singletons.townWindow.isShown())
            {
                if (always || Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), x, y) ||
                    Singletons.area.wallCanBeSeen(Singletons.player, x, y))
                {
                    // Any positive delay defers everything, both the visual and the sound. Zero or
                    // a negative delay shows the effect at once.
                    if (delay > 0)
                    {
                        delayedEffects.Add(new DelayedEffect(x, y, delay, color, effect, variation, muted));
                    }
                    else
                    {
                        Singletons.areaAnim.movePrefabSpawnerTo(x, y);
                        Singletons.client.instantiate(getPrefab(color, effect, variation), Singletons.areaAnim.getPrefabSpawner().getGameObject().transform.position, Z_OFFSET);

                        // The sound is skipped when the player is deafened, when the caller passed
                        // muted, or when isWithinHearRange rejects the target location. The prefab
                        // has already been spawned by this point either way.
                        if (!( Singletons.player.isDeafened() || muted || !isWithinHearRange(new Rogue.Logic.Dungeons.Location(x, y)) ) )
                        {
                            // For any effect other than Blast, SpellHitBlast1 is played first,
                            // followed by the effect's own sound from getPrefabSound. For Blast,
                            // Sound.Undefined is passed first, and then Blast1 or Blast2,
                            // depending on the variation.
                            playSound((effect != PrefabEffect.Blast) ? Sound.SpellHitBlast1 : Sound.Undefined);
                            playSound(getPrefabSound(effect, variation));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Maps a spell id to a fixed immediate, unmuted prefab. An id with no case shows nothing.
        /// The enlarged flag only matters for the cases that pass variation: the elemental orbs and
        /// RITUAL_SACRIFICE. For example, FLAMING_ORB with enlarged true spawns
        /// "rogue/prefabs/blasts/06-Fire2" and plays SpellHitBlast2.
        /// </summary>
        public static void showSpellEffect(long spell, int x, int y, bool enlarged = false)
        {
            // This is computed once, but most cases ignore it and pass a fixed Variation instead.
            Variation variation = (enlarged) ? Variation.Enlarged : Variation.Default;

            switch (spell)
            {
                // Several schools, such as ABJURATION or NECROMANCY, share their colour, effect
                // and variation with the matching cases in showAmuletEffect. Changing one mapping
                // does not change the other.
                case Logic.Knowledge.Spells.CURE_DISEASE        : showPrefab(x, y, 0, PrefabColor.Disease,   PrefabEffect.Dispel,  Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.CURE_POISON         : showPrefab(x, y, 0, PrefabColor.Poison,    PrefabEffect.Dispel,  Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.DISPEL_MAGIC           : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Dispel,  Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.DIVINE_GRACE          : showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Buff1,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.DIVINE_MIGHT        : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Buff1,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.DIVINE_REACH : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Buff1,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.HEALING_TOUCH    : showPrefab(x, y, 0, PrefabColor.Health,    PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.LAY_ON_HANDS         : showPrefab(x, y, 0, PrefabColor.Health,    PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Spells.RENEWING_TOUCH   : showPrefab(x, y, 0, PrefabColor.Health,    PrefabEffect.Buff1,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.TURN_UNDEAD   : showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.AMPLIFY_MAGIC       : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.ELECTRIC_ORB          : showPrefab(x, y, 0, PrefabColor.Shock,     PrefabEffect.Blast,   variation,          false); break;
                case Logic.Knowledge.Spells.ENLARGE_ORB     : showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.FLAMING_ORB       : showPrefab(x, y, 0, PrefabColor.Fire,      PrefabEffect.Blast,   variation,          false); break;
                case Logic.Knowledge.Spells.FROZEN_ORB      : showPrefab(x, y, 0, PrefabColor.Frost,     PrefabEffect.Blast,   variation,          false); break;
                // Arcane with Effect2 means this effect is shown even when the tile is out of the
                // player's sight.
                case Logic.Knowledge.Spells.ILLUMINATION     : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.MAGE_ARMOUR      : showPrefab(x, y, 0, PrefabColor.Frost,     PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.MIRROR_IMAGE           : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.REMOVE_CURSE     : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Dispel,  Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.SLUMBER     : showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.BANISH_DAEMON      : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.BLINK    : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Buff2,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.CAPTURE_SOUL     : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Buff2,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.DEMONIC_VISAGE : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.ENSLAVE_DAEMON     : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Buff2,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.PLANE_SHIFT    : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.RELEASE_SOUL    : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.SUMMON_DAEMON   : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Swirl,   Variation.Blasted,  false); break;            
                case Logic.Knowledge.Spells.VENOMOUS_ORB     : showPrefab(x, y, 0, PrefabColor.Poison,    PrefabEffect.Blast,   variation,          false); break;
                case Logic.Knowledge.Spells.VIRULENT_ORB : showPrefab(x, y, 0, PrefabColor.Disease,   PrefabEffect.Blast,   variation,          false); break;   
                case Logic.Knowledge.Spells.ABJURATION      : showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Buff1,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.CONJURATION   : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.DIVINATION    : showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Effect1, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.ENCHANTMENT    : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Effect1, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.EVOCATION: showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Spells.ILLUSION      : showPrefab(x, y, 0, PrefabColor.Health,    PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.NECROMANCY   : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Swirl,   Variation.Blasted,  false); break;    
                case Logic.Knowledge.Spells.TRANSMUTATION      : showPrefab(x, y, 0, PrefabColor.Fire,      PrefabEffect.Blast,   Variation.Default,  false); break;             
                case Logic.Knowledge.Spells.GEOMANCY : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Blast,   Variation.Default,  false); break;            
                case Logic.Knowledge.Spells.WIZARDRY        : showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.BARBED_VINES          : showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.BERSERK                  : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.BIND_WOUNDS                  : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Dispel,  Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.FUNGAL_BURST                  : showPrefab(x, y, 0, PrefabColor.Disease,   PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.IRON_SKIN                 : showPrefab(x, y, 0, PrefabColor.Fire,      PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.REGROWTH       : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Spells.SAVAGE_ROAR                 : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.SHROOM_GRENADE                : showPrefab(x, y, 0, PrefabColor.Poison,    PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.STINGING_SWARM                : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Effect1, Variation.Default,  false); break;
                case Logic.Knowledge.Spells.SUMMON_BEASTS                : showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.ABYSSAL_CLAW               : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.ARMY_OF_THE_DEAD               : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.DARK_ORB      : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Spells.LURKER       : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.RITUAL_SACRIFICE       : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Blast,   variation,          false); break;
                case Logic.Knowledge.Spells.SEVER       : showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Spells.SOUL_REND : showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Spells.TENTACLES : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Spells.VOID_GAZE          : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Spells.WITHER    : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Effect1, Variation.Blasted,  false); break;
            }
        }


        /// <summary>
        /// Maps an amulet id to an immediate, unmuted prefab, and shows nothing for an id with no
        /// case. Most entries repeat the like-named school case in showSpellEffect. GEOMANCY and
        /// WIZARDRY differ here: they use Elemental Swirl Blasted and Arcane Blast Default
        /// respectively.
        /// </summary>
        public static void showAmuletEffect(long effect, int x, int y)
        {
            switch (effect)
            {
                case Logic.Knowledge.Amulets.ABJURATION:       showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Buff1,  Variation.Default,  false); break;       
                case Logic.Knowledge.Amulets.CONJURATION:       showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Swirl,  Variation.Blasted,  false); break;
                case Logic.Knowledge.Amulets.DIVINATION:        showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Effect1,Variation.Default,  false); break;
                case Logic.Knowledge.Amulets.ENCHANTMENT:        showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Effect1,Variation.Default,  false); break;
                case Logic.Knowledge.Amulets.EVOCATION:            showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Blast,  Variation.Enlarged, false); break;
                case Logic.Knowledge.Amulets.ILLUSION: showPrefab(x, y, 0, PrefabColor.Health,    PrefabEffect.Swirl,  Variation.Blasted,  false); break;
                case Logic.Knowledge.Amulets.NECROMANCY: showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Swirl,  Variation.Blasted,  false); break;
                case Logic.Knowledge.Amulets.TRANSMUTATION:  showPrefab(x, y, 0, PrefabColor.Fire,      PrefabEffect.Blast,  Variation.Default,  false); break;
                case Logic.Knowledge.Amulets.GEOMANCY:          showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Swirl,  Variation.Blasted,  false); break;
                case Logic.Knowledge.Amulets.WIZARDRY:              showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Blast,  Variation.Default,  false); break;
            }
        }         


        /// <summary>
        /// Maps a scroll id to a prefab with no variation from the caller. Each case calls
        /// showPrefab with a literal zero delay and muted set to false, so every mapped scroll
        /// effect is spawned at once. An id with no case shows nothing.
        /// </summary>
        public static void showScrollEffect(long effect, int x, int y, int delay = 0)
        {
           switch(effect)
           {    
                case Logic.Knowledge.Scrolls.AGGRAVATION  : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Effect1, Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.AMNESIA     : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.ANIMATION      : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Scrolls.BANISHMENT     : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Burst,   Variation.Default,  false); break; 
                case Logic.Knowledge.Scrolls.BLESSING       : showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Effect1, Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.DARKNESS         : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.DETECTION       : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.DISLOCATION    : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Effect1, Variation.Blasted,  false); break;       
                case Logic.Knowledge.Scrolls.DISPEL           : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Dispel,  Variation.Blasted,  false); break;      
                case Logic.Knowledge.Scrolls.ENCHANTING   : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Effect1, Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.IDENTIFY        : showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Effect1, Variation.Default,  false); break; 
                case Logic.Knowledge.Scrolls.INVISIBILITY: showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Buff2,  Variation.Blasted,  false); break;   
                case Logic.Knowledge.Scrolls.KNOWLEDGE     : showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Buff1,  Variation.Default,  false); break; 
                case Logic.Knowledge.Scrolls.LEVITATION        : showPrefab(x, y, 0, PrefabColor.Fire,      PrefabEffect.Effect2, Variation.Default,  false); break; 
                // Arcane with Effect2 is the pairing that bypasses the line-of-sight test in
                // showPrefab, so this effect appears even on unseen tiles.
                case Logic.Knowledge.Scrolls.LIGHT            : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.POLYMORPH                          : showPrefab(x, y, 0, PrefabColor.Disease,   PrefabEffect.Buff2,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Scrolls.RECHARGING        : showPrefab(x, y, 0, PrefabColor.Shock,     PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.SUMMONING        : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Scrolls.TELEPORT : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Scrolls.TURNING       : showPrefab(x, y, 0, PrefabColor.Divine,    PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.BOOMSHROOM         : showPrefab(x, y, 0, PrefabColor.Poison,    PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Scrolls.CULTIVATION     : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Scrolls.DISORDER    : showPrefab(x, y, 0, PrefabColor.Poison,    PrefabEffect.Buff1,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Scrolls.DISTRACTION      : showPrefab(x, y, 0, PrefabColor.Arcane,    PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Scrolls.ENTANGLING        : showPrefab(x, y, 0, PrefabColor.Magic,     PrefabEffect.Effect2, Variation.Blasted,  false); break;
                case Logic.Knowledge.Scrolls.FIRST_AID    : showPrefab(x, y, 0, PrefabColor.Health,    PrefabEffect.Effect1, Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.FORESTATION  : showPrefab(x, y, 0, PrefabColor.Disease,   PrefabEffect.Swirl,   Variation.Blasted,  false); break;
                case Logic.Knowledge.Scrolls.GIMMIEDAT : showPrefab(x, y, 0, PrefabColor.Elemental, PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Scrolls.SOOTHING       : showPrefab(x, y, 0, PrefabColor.Blood,     PrefabEffect.Effect1, Variation.Default,  false); break;
                case Logic.Knowledge.Scrolls.TIME_WARP     : showPrefab(x, y, 0, PrefabColor.Death,     PrefabEffect.Buff1,   Variation.Default,  false); break;
            }

        }



        /// <summary>
        /// Maps a wand id to a prefab in the same way as the scroll mapping. Each case hands
        /// showPrefab a literal zero delay and muted false. An id with no case shows nothing.
        /// </summary>
        public static void showWandEffect(long effect, int x, int y, int delay = 0)
        {
            switch (effect)
            {
                // With Enlarged, a Blast uses the "2" prefab suffix and the SpellHitBlast2 sound.
                // With Default, it uses the base prefab and SpellHitBlast1.
                case Logic.Knowledge.Wands.BLIZZARD        : showPrefab(x, y, 0, PrefabColor.Frost,      PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Wands.BURNING          : showPrefab(x, y, 0, PrefabColor.Fire,       PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.CHILLING         : showPrefab(x, y, 0, PrefabColor.Frost,      PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.CORRUPTION       : showPrefab(x, y, 0, PrefabColor.Death,      PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Wands.CRIPPLING            : showPrefab(x, y, 0, PrefabColor.Poison,     PrefabEffect.Buff2,   Variation.Blasted,  false); break;            
                case Logic.Knowledge.Wands.CRUSHING         : showPrefab(x, y, 0, PrefabColor.Elemental,  PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.ENTRAPMENT         : showPrefab(x, y, 0, PrefabColor.Health,     PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Wands.EXCAVATION           : showPrefab(x, y, 0, PrefabColor.Elemental,  PrefabEffect.Blast,   Variation.Default,  false); break;                     
                case Logic.Knowledge.Wands.FREEZING            : showPrefab(x, y, 0, PrefabColor.Frost,      PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.INFECTION              : showPrefab(x, y, 0, PrefabColor.Disease,    PrefabEffect.Blast,   Variation.Enlarged, false); break;            
                case Logic.Knowledge.Wands.INFERNO    : showPrefab(x, y, 0, PrefabColor.Fire,       PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Wands.KNOCKING               : showPrefab(x, y, 0, PrefabColor.Arcane,     PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.MAELSTROM        : showPrefab(x, y, 0, PrefabColor.Magic,      PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Wands.MELTING         : showPrefab(x, y, 0, PrefabColor.Fire,       PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.POLLUTION           : showPrefab(x, y, 0, PrefabColor.Poison,     PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Wands.SHIFTING  : showPrefab(x, y, 0, PrefabColor.Magic,      PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Wands.SHOCKING    : showPrefab(x, y, 0, PrefabColor.Shock,      PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.TEMPEST         : showPrefab(x, y, 0, PrefabColor.Shock,      PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Wands.WISHING           : showPrefab(x, y, 0, PrefabColor.Magic,      PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.WONDERS         : showPrefab(x, y, 0, PrefabColor.Divine,     PrefabEffect.Burst,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.ZAPPING         : showPrefab(x, y, 0, PrefabColor.Shock,      PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.BAFFLING        : showPrefab(x, y, 0, PrefabColor.Divine,     PrefabEffect.Effect2, Variation.Blasted,  false); break;
                case Logic.Knowledge.Wands.BLOODLETTING        : showPrefab(x, y, 0, PrefabColor.Blood,      PrefabEffect.Blast,   Variation.Default,  false); break;
                case Logic.Knowledge.Wands.DISARMING               : showPrefab(x, y, 0, PrefabColor.Elemental,  PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Wands.ENSNARING       : showPrefab(x, y, 0, PrefabColor.Arcane,     PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Wands.GOBSMACKING              : showPrefab(x, y, 0, PrefabColor.Magic,      PrefabEffect.Effect1, Variation.Blasted,  false); break;
                case Logic.Knowledge.Wands.RITUALS     : showPrefab(x, y, 0, PrefabColor.Blood,      PrefabEffect.Blast,   Variation.Enlarged, false); break;
                case Logic.Knowledge.Wands.SCRIPTING            : showPrefab(x, y, 0, PrefabColor.Divine,     PrefabEffect.Effect2, Variation.Default,  false); break;
                case Logic.Knowledge.Wands.TORTURE             : showPrefab(x, y, 0, PrefabColor.Magic,      PrefabEffect.Blast,   Variation.Default,  false); break;                    
            }
        }



        /// <summary>
        /// Forwards delay to showPrefab, so with a positive delay the Elemental burst at
        /// "rogue/prefabs/bursts/11-Elem" waits for its timer. The SpellMiscast call on the next
        /// line runs right away. It does not go through showPrefab's screen, visibility or mute
        /// checks.
        /// </summary>
        public static void showMiscastEffect(int x, int y, int delay = 0)
        {
            showPrefab(x, y, delay, PrefabColor.Elemental, PrefabEffect.Burst);
            playSound(Sound.SpellMiscast, null, new Coord(x, y));
        }



        /// <summary>
        /// Uses the path overload, so it makes no sound and has no delay. RNG.random(2) supplies
        /// the number appended to the name, choosing one of the numbered slash prefabs.
        /// </summary>
        public static void showMeleeAttack(int x, int y)
        {
            showPrefab($"rogue/prefabs/slashes/meleeAttack{RNG.random(2)}", x, y);
        }



        /// <summary>
        /// The path overload applies the same screen and visibility rules. RNG.random(8) picks
        /// which numbered spatter prefab is spawned.
        /// </summary>
        public static void showBloodSpatter(int x, int y)
        {
            showPrefab($"rogue/prefabs/spatters/bloodSpatter{RNG.random(8)}", x, y);
        }


        /// <summary>
        /// Always uses the single fixed splash prefab, with the same visibility rules and no sound.
        /// </summary>
        public static void showBloodSplash(int x, int y)
        {
            showPrefab("rogue/prefabs/spatters/bloodSplash", x, y);
        }



        /// <summary>
        /// Forwards delay, so the Divine burst at "rogue/prefabs/bursts/03-Divine" and its
        /// SpellHitBurst sound can be deferred together through DelayedEffect.
        /// </summary>
        public static void showRefillEffect(int x, int y, int delay = 0)
        {
            showPrefab(x, y, delay, PrefabColor.Divine, PrefabEffect.Burst);
        }



        /// <summary>
        /// Only the wolf and bear shapeshift talents have a visual, each a Burst with the caller's
        /// delay forwarded. Any other talent id shows nothing.
        /// </summary>
        public static void showTalentEffect(long talent, int x, int y, int delay = 0)
        {
            switch (talent)
            {
                case Logic.Knowledge.Talents.SHAPESHIFT_WOLF: showPrefab(x, y, delay, PrefabColor.Health,  PrefabEffect.Burst); break;
                case Logic.Knowledge.Talents.SHAPESHIFT_BEAR:showPrefab(x, y, delay, PrefabColor.Divine, PrefabEffect.Burst); break;
            }
        }


    }
}
