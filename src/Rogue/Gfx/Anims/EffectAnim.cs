/*
 * Draws the player's active effects as a grid of icons, with buffs in fifteen slots on the left
 * and debuffs in fifteen on the right, and a child clock layer over each slot that shows a
 * countdown frame. When the mouse hovers a filled slot, it shows a localized tooltip.
 * updateEffects rebuilds every slot from the player's effects and equipment, and setEffectData
 * records what each filled slot holds in effectData and sets its icon and clock frames through
 * updateClock. handleInputEvent maps the mouse position back to a slot index and reads effectData
 * and the static TOOLTIPS table, so initStaticData must have run before the first mouse move.
 * Effect types and the item constants share one numbering, used both as icon frame and as tooltip
 * index.
 */
namespace Rogue.Gfx.Anims
{
    using Jaldalin.Gfx;
    using Jaldalin.Gfx.Anims;
    using Rogue.Logic.Creatures;
    using Rogue.Logic.Items;
    using System.Collections.Generic;

    public class EffectAnim : MultiRectAnim, InputListener
    {
        /// <summary>
        /// Buff slots are 0 to 14, filled from index 0 upward; debuff slots start at this value.
        /// </summary>
        private const int BUFF_ICONS = 15;
        /// <summary>
        /// Debuff slots are 15 to 29; getIconRects and getClockRects build one rect per slot from
        /// BUFF_ICONS followed by this count.
        /// </summary>
        private const int DEBUFF_ICONS = 15;
        /// <summary>
        /// Size of effectData and the upper bound for slot indexes; it has to equal BUFF_ICONS plus
        /// DEBUFF_ICONS, or slots would lack rects or rects would lack data.
        /// </summary>
        private const int EFFECT_ICONS = 30;
        /// <summary>
        /// Highest arrow count with its own icon and tooltip, and also the highest duration
        /// updateClock turns into a countdown frame: 12 maps to frame 11.
        /// </summary>
        private const int MAX_ARROWS = 12;
        /// <summary>
        /// First of twelve consecutive TOOLTIPS entries and icon frames for 1 to 12 arrows: 1 arrow
        /// gives 83 and 12 arrows give 94.
        /// </summary>
        private const int ARROWS_REMAINING = 83;
        /// <summary>
        /// These constants are both icon frames and TOOLTIPS indexes, so they must stay in step
        /// with the last five entries built by initStaticData, at positions 95 to 99.
        /// </summary>
        private const int MAIN_HAND_SLOWED = 95;
        private const int MAIN_HAND_POISON = 96;
        private const int OFFHAND_POISON = 97;
        private const int AMULET_COOLDOWN = 98;
        private const int TALENT_AVAILABLE = 99;
        /// <summary>
        /// Tooltip texts indexed by effect type (0 to 82) or by the item constants above (83 to
        /// 99); null until initStaticData runs.
        /// </summary>
        private static string[] TOOLTIPS;
        /// <summary>
        /// Child layer drawn over the icons, with one clock rect per slot; updateClock sets its
        /// frame for each slot.
        /// </summary>
        private MultiRectAnim clockAnim;

        /// <summary>
        /// One entry per slot recording the effect or item constant shown there; entries are
        /// overwritten but never cleared, so readers first check that the slot's icon frame is
        /// above 0.
        /// </summary>
        private EffectAnim.EffectData[] effectData;
        /// <summary>
        /// Slot whose text the shared tooltip currently shows, or -1 when none; lets mouse moves
        /// within one slot skip setting the text again.
        /// </summary>
        private int tooltip = -1;

        /// <summary>
        /// Builds the tooltip table, with strings resolved by Localization at the time of the call.
        /// It must run before the mouse moves over this anim, because handleInputEvent indexes
        /// TOOLTIPS directly and would throw on null. Array position is the lookup key, so adding
        /// or removing an entry shifts every later index out of step with the effect types and the
        /// constants above.
        /// </summary>
        public static void initStaticData()
        {
            // Entries 1 to 43 join the shared "affected by" log line, naming the spell, curse,
            // poison or disease, with its own description. The deafening and silencing poison
            // descriptions are also formatted with the SILENT_CAST talent name. From entry 44 on,
            // each entry is a single string.
            EffectAnim.TOOLTIPS = new string[]
            {
                Localization.getString(StrCat.EffectAnim, "Oogled"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.DIVINE_GRACE)) + " " + Localization.getString(StrCat.EffectAnim, "Divine Grace"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.DIVINE_MIGHT)) + " " + Localization.getString(StrCat.EffectAnim, "Divine Might"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.DIVINE_REACH)) + " " + Localization.getString(StrCat.EffectAnim, "Divine Reach"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(1u << 30)) + " " + Localization.getString(StrCat.EffectAnim, "Divine Shield"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.RENEWING_TOUCH)) + " " + Localization.getString(StrCat.EffectAnim, "Renewing Touch"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.AMPLIFY_MAGIC)) + " " + Localization.getString(StrCat.EffectAnim, "Amplify Magic"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.ENLARGE_ORB)) + " " + Localization.getString(StrCat.EffectAnim, "Enlarge Orb"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.ILLUMINATION)) + " " + Localization.getString(StrCat.EffectAnim, "Illumination"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.MAGE_ARMOUR)) + " " + Localization.getString(StrCat.EffectAnim, "Mage Armour"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.MIRROR_IMAGE)) + " " + Localization.getString(StrCat.EffectAnim, "Mirror Image"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.CAPTURE_SOUL)) + " " + Localization.getString(StrCat.EffectAnim, "Capture Soul"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.DEMONIC_VISAGE)) + " " + Localization.getString(StrCat.EffectAnim, "Demonic Visage"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Spells.getLocalizedName(Rogue.Logic.Knowledge.Spells.ENSLAVE_DAEMON)) + " " + Localization.getString(StrCat.EffectAnim, "Enslave Daemon"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_AGONY)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Agony"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_ENVY)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Envy"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_GLUTTONY)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Gluttony"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_GREED)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Greed"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_HUNGER)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Hunger"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_LUST)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Lust"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_PRIDE)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Pride"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_SLOTH)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Sloth"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_THIRST)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Thirst"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Curses.getLocalizedName(Rogue.Logic.Knowledge.Curses.CURSE_OF_WRATH)) + " " + Localization.getString(StrCat.EffectAnim, "Curse of Wrath"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.BLINDING_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Blinding Poison"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.CHARMING_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Charming Poison"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.CONFUSING_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Confusing Poison"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.DEADLY_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Deadly Poison"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.DEAFENING_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Deafening Poison", Rogue.Logic.Knowledge.Talents.getName(Rogue.Logic.Knowledge.Talents.SILENT_CAST)),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.DRAINING_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Draining Poison"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.LEECHING_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Leeching Poison"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.PARALYTIC_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Paralytic Poison"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.SILENCING_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Silencing Poison", Rogue.Logic.Knowledge.Talents.getName(Rogue.Logic.Knowledge.Talents.SILENT_CAST)),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.SLEEPING_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Sleeping Poison"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Poisons.getLocalizedName(Rogue.Logic.Knowledge.Poisons.SLOWING_POISON)) + " " + Localization.getString(StrCat.EffectAnim, "Slowing Poison"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Diseases.getLocalizedName(Rogue.Logic.Knowledge.Diseases.ACHING_MUSCLE)) + " " + Localization.getString(StrCat.EffectAnim, "Aching Muscle"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Diseases.getLocalizedName(Rogue.Logic.Knowledge.Diseases.BLOODY_FLUX)) + " " + Localization.getString(StrCat.EffectAnim, "Bloody Flux"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Diseases.getLocalizedName(Rogue.Logic.Knowledge.Diseases.BONE_PLAGUE)) + " " + Localization.getString(StrCat.EffectAnim, "Bone Plague"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Diseases.getLocalizedName(Rogue.Logic.Knowledge.Diseases.BURNING_LUNG)) + " " + Localization.getString(StrCat.EffectAnim, "Burning Lung"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Diseases.getLocalizedName(Rogue.Logic.Knowledge.Diseases.DUNGEON_FEVER)) + " " + Localization.getString(StrCat.EffectAnim, "Dungeon Fever"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Diseases.getLocalizedName(Rogue.Logic.Knowledge.Diseases.ITCHING_GROIN)) + " " + Localization.getString(StrCat.EffectAnim, "Itching Groin"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Diseases.getLocalizedName(Rogue.Logic.Knowledge.Diseases.PUTRID_BREATH)) + " " + Localization.getString(StrCat.EffectAnim, "Putrid Breath"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Diseases.getLocalizedName(Rogue.Logic.Knowledge.Diseases.SWOLLEN_JOINT)) + " " + Localization.getString(StrCat.EffectAnim, "Swollen Joint"),
                
                Localization.getString(StrCat.SpellLogs, "You are affected by %s.", Rogue.Logic.Knowledge.Diseases.getLocalizedName(Rogue.Logic.Knowledge.Diseases.ROTTING_FLESH)) + " " + Localization.getString(StrCat.EffectAnim, "Rotting Flesh"),
                
                Localization.getString(StrCat.EffectAnim, "Afraid"),
                
                Localization.getString(StrCat.EffectAnim, "Asleep"),
                
                Localization.getString(StrCat.EffectAnim, "Blinded"),
                
                Localization.getString(StrCat.EffectAnim, "Charmed"),
                
                Localization.getString(StrCat.EffectAnim, "Chilled"),
                
                Localization.getString(StrCat.EffectAnim, "Confused"),
                
                Localization.getString(StrCat.EffectAnim, "Deafened"),
                
                Localization.getString(StrCat.EffectAnim, "Energised"),
                
                Localization.getString(StrCat.EffectAnim, "Envious"),
                
                Localization.getString(StrCat.EffectAnim, "Frenzied"),
                
                Localization.getString(StrCat.EffectAnim, "Greedy"),
                
                Localization.getString(StrCat.EffectAnim, "Hastened"),
                
                Localization.getString(StrCat.EffectAnim, "Insightful"),
                
                Localization.getString(StrCat.EffectAnim, "Invisible"),
                
                Localization.getString(StrCat.EffectAnim, "Levitated"),
                
                Localization.getString(StrCat.EffectAnim, "Lustful"),
                
                Localization.getString(StrCat.EffectAnim, "On fire"),
                
                Localization.getString(StrCat.EffectAnim, "Paralysed"),
                
                Localization.getString(StrCat.EffectAnim, "Polymorphed"),
                
                Localization.getString(StrCat.EffectAnim, "Reckless"),
                
                Localization.getString(StrCat.EffectAnim, "Shocked"),
                
                Localization.getString(StrCat.EffectAnim, "Silenced"),
                
                Localization.getString(StrCat.EffectAnim, "Slowed"),
                
                Localization.getString(StrCat.EffectAnim, "Stunned"),
                
                Localization.getString(StrCat.EffectAnim, "Vitalised"),
                
                Localization.getString(StrCat.EffectAnim, "Revitalised"),
                
                Localization.getString(StrCat.EffectAnim, "You have temporarily gained knowledge of the %s talent.", Rogue.Logic.Knowledge.Talents.getLocalizedName(Rogue.Logic.Knowledge.Talents.LITERACY_COMMON)),
                
                Localization.getString(StrCat.EffectAnim, "You have temporarily gained knowledge of the %s talent.", Rogue.Logic.Knowledge.Talents.getLocalizedName(Rogue.Logic.Knowledge.Talents.KEEN_EYE)),
                
                Localization.getString(StrCat.EffectAnim, "You have temporarily gained knowledge of the %s talent.", Rogue.Logic.Knowledge.Talents.getLocalizedName(Rogue.Logic.Knowledge.Talents.STRONG_WILL)),
                
                Localization.getString(StrCat.EffectAnim, "You have temporarily gained knowledge of the %s talent.", Rogue.Logic.Knowledge.Talents.getLocalizedName(Rogue.Logic.Knowledge.Talents.SHAPESHIFT_WOLF)),
                
                Localization.getString(StrCat.EffectAnim, "-1 Strength"),
                
                Localization.getString(StrCat.EffectAnim, "-1 Agility"),
                
                Localization.getString(StrCat.EffectAnim, "-1 Stamina"),
                
                Localization.getString(StrCat.EffectAnim, "-1 Charisma"),
                
                Localization.getString(StrCat.EffectAnim, "+1 Strength"),
                
                Localization.getString(StrCat.EffectAnim, "+1 Agility"),
                
                Localization.getString(StrCat.EffectAnim, "+1 Stamina"),
                
                Localization.getString(StrCat.EffectAnim, "+1 Charisma"),
                Localization.getString(StrCat.EffectAnim, "Wounded"),
                
                Localization.getString(StrCat.EffectAnim, "You have 1 bolt or arrow equipped."),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 2),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 3),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 4),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 5),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 6),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 7),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 8),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 9),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 10),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", 11),
                Localization.getString(StrCat.EffectAnim, "You have %d bolts or arrows equipped.", MAX_ARROWS),
                
                Localization.getString(StrCat.EffectAnim, "Your weapon must be reloaded by resting before it can be used again."),
                
                Localization.getString(StrCat.EffectAnim, "Your main hand weapon is poisoned."),
                
                Localization.getString(StrCat.EffectAnim, "Your offhand weapon is poisoned."),
                
                Localization.getString(StrCat.EffectAnim, Localization.AMULET_COOLDOWN_DESC),
                
                Localization.getString(StrCat.EffectAnim, Localization.CAN_LEARN_TALENT_DESC)
            };
        }

        /// <summary>
        /// Passes the 30 slot rects from getIconRects, buffs first, so rect order matches slot
        /// order in effectData.
        /// </summary>
        public EffectAnim() : base("EffectAnim", "rogue/images/interface/effectIcons", 0, 7,
            EffectAnim.getIconRects(), 10, 10, AnimObject.Align.Top)
        {
            // Clickable so the anim receives mouse events; a press hands focus back to the game
            // screen in handleInputEvent.
            this.setClickable(true);
            this.setZOffset(0.4f);

            // The clock layer has its own sheet and the 48-pixel rects from getClockRects, one per
            // slot in the same order as the icons.
            this.clockAnim = new MultiRectAnim("EffectClock", "rogue/images/interface/effectClock", 0, -5,
                    EffectAnim.getClockRects(), 4, 3, AnimObject.Align.Center);
            // Frame 11 is the frame updateClock uses when there is no countdown, so every clock
            // starts that way.
            this.clockAnim.setImageIndexes(11, true);
            this.addChild(this.clockAnim);

            // Entries start as default structs with a null effect and item effect 0, which the
            // tooltip code treats as holding nothing.
            this.effectData = new EffectData[EFFECT_ICONS];

            // Listens to its own events, so handleInputEvent receives presses, exits and moves
            // over this anim.
            this.addInputListener(this);
        }

        /// <summary>
        /// Within this class, the slots change only here. Buffs and debuffs each keep a running
        /// counter that goes on counting past capacity, so anything beyond the fifteenth of a kind
        /// is not shown. Slots are filled in this order: player effects, main hand poison and
        /// slowed state, matching arrows, offhand poison, amulet cooldown, then unused talent
        /// choices.
        /// </summary>
        public void updateEffects()
        {
            // Before the slots are refilled, icons are set to frame 0, which handleInputEvent
            // treats as an empty slot, and clocks are set to frame 11.
            for (int i = 0; i < EFFECT_ICONS; i++)
            {
                this.setImageIndexes(0, false);
                this.clockAnim.setImageIndexes(11, false);
            }

            // Buffs count up from slot 0 and debuffs from slot 15; for example, two buffs and one
            // debuff fill slots 0, 1 and 15.
            int buffCount = 0;
            int debuffCount = BUFF_ICONS;

            Effects effects = Singletons.player.getEffects();

            int n = effects.getEffectCount();
            for (int i = 0; i < n; i++)
            {
                Effect e = effects.getEffect(i);
                // Buff effects go to the left group, and every other effect goes to the right.
                if (e.isBuffEffect())
                {
                    // The counter still rises past 15 without writing, so effectData is never
                    // indexed out of range.
                    if (buffCount < BUFF_ICONS)
                    {
                        this.setEffectData(buffCount, e);
                    }

                    buffCount++;
                }
                else
                {
                    if (debuffCount < EFFECT_ICONS)
                    {
                        this.setEffectData(debuffCount, e);
                    }

                    debuffCount++;
                }
            }

            Item mainHand = Singletons.player.getMainHandItem();
            if (mainHand != null)
            {
                // Only the bits kept by the 0x7FF mask count; a nonzero result adds the main hand
                // poison buff.
                if (mainHand is Poisonable && (((Poisonable)mainHand).getPoison()&0x7FF) > 0)
                {
                    if (buffCount < BUFF_ICONS)
                    {
                        // Passing 12 gives clock frame 11, the same frame as no countdown.
                        this.setEffectData(buffCount, MAIN_HAND_POISON, MAX_ARROWS);
                    }

                    buffCount++;
                }

                // A slowed ranged main hand weapon counts as a debuff and shows the reload tooltip
                // at index 95.
                if (mainHand is Weapon && ((Weapon)mainHand).isRanged() && ((Weapon)mainHand).isSlowed())
                {
                    if (debuffCount < EFFECT_ICONS)
                    {
                        this.setEffectData(debuffCount, MAIN_HAND_SLOWED, MAX_ARROWS);
                    }

                    debuffCount++;
                }
            }

            Item offhand = Singletons.player.getOffhandItem();
            if (offhand != null)
            {
                if (offhand is Arrow)
                {
                    Arrow ammunition = (Arrow) offhand;
                    // Arrows count only when the main hand is a Weapon whose arrowsMatch accepts
                    // them; otherwise no arrow icon appears.
                    if (mainHand != null && mainHand is Weapon && ((Weapon) mainHand).arrowsMatch(ammunition))
                    {
                        int arrows = ammunition.getItemCount();
                        // Only counts of 1 to 12 have an icon; for example, 5 arrows give frame
                        // and tooltip 83 + 5 - 1 = 87, while 0, or 13 and more, show nothing.
                        if (arrows > 0 && arrows <= MAX_ARROWS)
                        {
                            if (buffCount < BUFF_ICONS)
                            {
                                this.setEffectData(buffCount, ARROWS_REMAINING + arrows - 1, MAX_ARROWS);
                            }

                            buffCount++;
                        }
                    }
                }

                if (offhand is Poisonable && (((Poisonable)offhand).getPoison()&0x7FF) > 0)
                {
                    if (buffCount < BUFF_ICONS)
                    {
                        this.setEffectData(buffCount, OFFHAND_POISON, MAX_ARROWS);
                    }

                    buffCount++;
                }
            }

            // The amulet is the one item-based slot whose clock shows its own value: a cooldown of
            // 3 gives clock frame 2, while 13 or more gives frame 11.
            Item amulet = Singletons.player.getEquippedItem(Equipment.AMULET);
            if (amulet != null && amulet is Amulet &&
                ((Amulet)amulet).getCooldown() > 0)
            {
                if (debuffCount < EFFECT_ICONS)
                {
                    this.setEffectData(debuffCount, AMULET_COOLDOWN, ((Amulet) amulet).getCooldown());
                }

                debuffCount++;
            }

            // Unused talent choices: for example, 8 choices with 2 known talents give 6 icons, and
            // a negative result makes the loop do nothing.
            int talentChoices = Singletons.player.getTalentChoices() -
                Singletons.player.getNumberOfKnownTalents();
            for (int i = 0; i < talentChoices; i++)
            {
                if (buffCount < BUFF_ICONS)
                {
                    this.setEffectData(buffCount, TALENT_AVAILABLE, MAX_ARROWS);
                }

                buffCount++;
            }

            // The achievement is marked on every call while the difference is 6 or more, not only
            // the first time.
            if (talentChoices >= 6)
            {
                Achievements.setCompleted(Challenge.THE_PRODIGAL_SON, true, true);
            }

            // The setters above pass false; the texture coordinates of both layers are refreshed
            // here once all slots are set.
            this.updateUVCoords();
            this.clockAnim.updateUVCoords();
        }

        /// <summary>
        /// Fills a slot from a player effect: its type is both the icon frame and the TOOLTIPS
        /// index, and its duration picks the clock frame.
        /// </summary>
        private void setEffectData(int index, Effect effect)
        {
            this.effectData[index] = new EffectData(effect);
            this.setImageIndex(index, effect.getType(), false);
            this.updateClock(index, effect.getDuration());
        }

        /// <summary>
        /// Fills a slot from an item constant such as ARROWS_REMAINING + n or AMULET_COOLDOWN,
        /// which serves as both icon frame and tooltip index; cooldown feeds updateClock.
        /// </summary>
        private void setEffectData(int index, int itemEffect, int cooldown = 12)
        {
            this.effectData[index] = new EffectData(itemEffect, cooldown);
            this.setImageIndex(index, itemEffect, false);
            this.updateClock(index, cooldown);
        }

        /// <summary>
        /// Maps a duration of 1 to 12 to clock frames 0 to 11, so 4 becomes frame 3; zero, negative
        /// or larger values get frame 11, so a duration of 12 looks the same as no countdown.
        /// </summary>
        private void updateClock(int index, int duration)
        {
            if (duration > 0 && duration <= MAX_ARROWS)
            {
                this.clockAnim.setImageIndex(index, duration - 1, false);
            }
            else
            {
                this.clockAnim.setImageIndex(index, 11, false);
            }
        }

        /// <summary>
        /// Event coordinates are relative to this anim: the slot math compares them with getWidth,
        /// and the tooltip adds getScreenX and getScreenY to them.
        /// </summary>
        public void handleInputEvent(InputEvent e)
        {
            switch (e.getID())
            {
                case InputEvent.MOUSE_PRESSED:
                {
                    // A press first completes any pending cursor action, then returns focus to the
                    // game screen if it is showing.
                    if (Singletons.cursorAnim.isVisible())
                    {
                        Singletons.cursorAnim.finishCursorAction();
                    }

                    if (Singletons.gameScreen.isVisible())
                    {
                        gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
                    }

                    break;
                }
                case InputEvent.MOUSE_EXITED:
                {
                    // Leaving the anim always hides the shared tooltip and forgets the slot, so
                    // re-entering the same slot sets the text again.
                    this.tooltip = -1;
                    ToolTipAnim.defaultToolTip.setVisible(false);
                    break;
                }
                case InputEvent.MOUSE_MOVED:
                {
                    // Stays -1 for points between the two groups; those points, like indexes of 30
                    // or more, leave the tooltip as it was.
                    int index = -1;
                    if (e.getX() < 5 * 60)
                    {
                        // Buff slots use the leftmost five 60-pixel columns, numbered right to
                        // left: x 250, y 10 gives 0*5 + 4 - 4 = 0, and x 10, y 70 gives 1*5 + 4 -
                        // 0 = 9.
                        index = e.getY() / 60 * 5 + 4 - e.getX() / 60;
                    }
                    else if (e.getX() >= this.getWidth() - 5 * 60)
                    {
                        // Debuff slots use the rightmost five columns, numbered left to right from
                        // 15: with width 1000, x 990, y 130 gives 15 + 2*5 + 290/60 = 15 + 10 + 4
                        // = 29.
                        index = 15 + e.getY() / 60 * 5 + (e.getX() - (this.getWidth() - 5 * 60)) / 60;
                    }

                    if (index >= 0 && index < EFFECT_ICONS)
                    {
                        string message = null;
                        // Frame 0 marks an empty slot, which also keeps stale effectData from an
                        // earlier update from being read.
                        if (this.getImageIndex(index) > 0)
                        {
                            // A player effect takes priority, then a nonzero item constant; a slot
                            // holding neither leaves message null and hides the tooltip.
                            if (this.effectData[index].effect != null)
                            {
                                message = TOOLTIPS[this.effectData[index].effect.getType()];
                            }
                            else if (this.effectData[index].itemEffect > 0)
                            {
                                message = TOOLTIPS[this.effectData[index].itemEffect];
                            }
                        }

                        if (message != null)
                        {
                            // Text and visibility are set only when the hovered slot changes; the
                            // position below follows every move.
                            if (this.tooltip != index)
                            {
                                this.tooltip = index;
                                ToolTipAnim.defaultToolTip.setText(message, 0);
                                ToolTipAnim.defaultToolTip.setVisible(true);
                            }

                            // Shifts the tooltip left of the cursor by its width plus 5, and up by
                            // 5, in screen coordinates: screen x 100, mouse x 250 and width 200
                            // give x 145.
                            ToolTipAnim.defaultToolTip.setPosition(this.getScreenX() + e.getX() -
                                ToolTipAnim.defaultToolTip.getWidth() - 5, this.getScreenY() +
                                e.getY() - 5);
                        }
                        else
                        {
                            this.tooltip = -1;
                            ToolTipAnim.defaultToolTip.setVisible(false);
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the 30 icon rects in slot order, each 60 by 60. Buff i sits at x 240 - (i % 5) *
        /// 60, so slot 0 is at 240 and slot 4 at 0, and each further row of five moves y down by 60
        /// from 120. Debuff i sits at x 728 + (i % 5) * 60, with the same rows.
        /// </summary>
        private static List<AnimRect> getIconRects()
        {
            List<AnimRect> rects = new List<AnimRect>();

            //Buffs
            for (int i = 0; i < BUFF_ICONS; i++)
            {
                rects.Add(new AnimRect(4 * 60 - (i % 5) * 60, 2 * 60 - (i / 5) * 60,
                        60, 60, AnimObject.Align.Center));
            }

            //Debuffs
            for (int i = 0; i < DEBUFF_ICONS; i++)
            {
                rects.Add(new AnimRect(728 + (i % 5) * 60,
                        2 * 60 - (i / 5) * 60, 60, 60, AnimObject.Align.Center));
            }

            return rects;
        }

        /// <summary>
        /// Same slot order as getIconRects, with 48 by 48 rects; buff x uses 8 * 30, which is 240
        /// like the icons, and every row starts at y 108 instead of 120.
        /// </summary>
        private static List<AnimRect> getClockRects()
        {
            List<AnimRect> rects = new List<AnimRect>();

            //Buffs
            for (int i = 0; i < BUFF_ICONS; i++)
            {
                rects.Add(new AnimRect(8 * 30 - (i % 5) * 60, 108 - (i / 5) * 60,
                        48, 48, AnimObject.Align.Center));
            }

            //Debuffs
            for (int i = 0; i < DEBUFF_ICONS; i++)
            {
                rects.Add(new AnimRect(728 + (i % 5) * 60,
                        108 - (i / 5) * 60, 48, 48, AnimObject.Align.Center));
            }

            return rects;
        }

        /// <summary>
        /// What one slot holds: either a player effect, or, with effect null, an item constant; a
        /// default value with both empty marks a slot never filled.
        /// </summary>
        private struct EffectData
        {
            public Effect effect;
            public int itemEffect;
            public int cooldown;

            /// <summary>
            /// Sets itemEffect to 0 so only the effect identifies this slot.
            /// </summary>
            public EffectData(Effect effect)
            {
                this.effect = effect;
                this.itemEffect = 0;
                this.cooldown = 0;
            }

            /// <summary>
            /// Leaves effect null so handleInputEvent falls back to itemEffect.
            /// </summary>
            public EffectData(int itemEffect, int cooldown = 0)
            {
                this.effect = null;
                this.itemEffect = itemEffect;
                this.cooldown = cooldown;
            }
        }
    }
}
