/*
 * Draws the player status bar: name and title, a health counter over a shader-trimmed fill image,
 * up to nine energy slots, an optional shield line, and a half-scale figure of the player. The
 * constructor builds the child anims once. setVisible subscribes the bar to the current player
 * while it is shown and unsubscribes it when it is hidden. Every refresh goes through
 * updateValues, which rereads all values from Singletons.player. Hovering fades the bar, and a
 * click hands focus back to the game screen.
 */
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Gfx;
using Rogue.Gfx.Anims;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using UnityEngine;

namespace Rogue.Gfx.Anims
{
    public class HealthBarAnim : ImageAnim, InputListener, CreatureListener
    {
        /// <summary>
        /// Number of energy slots that are built and the most that are ever drawn; a player max
        /// energy above this is clipped to it.
        /// </summary>
        private const int MAX_ENERGY = 9;
        private TextAnim nameText;
        private TextAnim healthText;
        private ImageAnim healthLevel;
        private MultiRectAnim energyLevels;
        private TextAnim shieldText;
        private CreatureAnim creatureAnim;

        public HealthBarAnim() : base("HealthBar", "rogue/images/interface/healthBar", 0, 50, AnimObject.Align.Top)
        {
            // Clickable so that mouse presses and hover events reach handleInputEvent through the
            // listener added at the end of the constructor.
            setClickable(true);
            setZOffset(0.6f);
            nameText = new TextAnim("NameText", 94, -30, null, FontDefines.DEFAULT_FONT, 32, AnimObject.Align.TopLeft);
            addChild(nameText);
            healthText = new TextAnim("HealthText", 160, -3, null, FontDefines.DEFAULT_FONT, 32, AnimObject.Align.Center);
            addChild(healthText);
            healthLevel = new ImageAnim("HealthLevel", "rogue/images/interface/healthLevel", 87, 19, AnimObject.Align.TopLeft);
            // updateValues sets _Cutoff on this material to the health fraction.
            healthLevel.setShader((Shader)Resources.Load("rogue/shaders/HealthShader"));
            addChild(healthLevel);
            System.Collections.Generic.List<AnimRect> energyRects = new System.Collections.Generic.List<AnimRect>();
            // Nine 36-pixel slots sit side by side: slot i starts at i * 36, so slot 8 starts at
            // 288.
            for (int i = 0; i < MAX_ENERGY; i++)
            {
                energyRects.Add(new AnimRect(i * 36, 0, 36, 36, AnimObject.Align.Center));
            }
            // The trailing 3, 1 give the frame grid that updateValues indexes with 0, 1 or 2 for
            // each slot.
            energyLevels = new MultiRectAnim("EnergyLevels", "rogue/images/interface/energyLevel", 88, 82, energyRects, 3, 1, AnimObject.Align.TopLeft);
            addChild(energyLevels);
            shieldText = new TextAnim("ShieldText", 0, -5, null, FontDefines.DEFAULT_FONT, 24, AnimObject.Align.Left);
            shieldText.setTintColor(new Color32(95, 159, 255, 255));
            shieldText.setVisible(false);
            // Parented to energyLevels rather than to the bar, so its x is measured from the slot
            // row and setOpacity has to reach it separately.
            energyLevels.addChild(shieldText);
            creatureAnim = new CreatureAnim("PlayerAnim", -56, -30, AnimObject.Align.Left);
            creatureAnim.setAnimScale(0.5f);
            addChild(creatureAnim);
            addInputListener(this);
        }

        /// <summary>
        /// Sets the opacity on each direct child by walking the sibling chain from getChild for
        /// countChildren steps; shieldText sits one level deeper under energyLevels, so it is set
        /// explicitly.
        /// </summary>
        public override void setOpacity(float opacity)
        {
            base.setOpacity(opacity);
            AnimObject child = getChild();
            int childCount = countChildren();
            for (int i = 0; i < childCount; i++)
            {
                child.setOpacity(opacity);
                child = child.getNext();
            }
            shieldText.setOpacity(opacity);
        }

        public override void setVisible(bool visible)
        {
            base.setVisible(visible);
            // The bar is a creature listener only while shown, so a hidden bar receives no
            // creature events; with no player, showing still fills in fixed values through
            // updateValues.
            if (visible)
            {
                if (Singletons.player != null)
                {
                    creatureAnim.setCreature(Singletons.player);
                    Singletons.player.addCreatureListener(this);
                }
                updateValues();
            }
            else if (Singletons.player != null)
            {
                creatureAnim.setCreature(null);
                Singletons.player.removeCreatureListener(this);
            }
        }

        /// <summary>
        /// Reads every displayed value from Singletons.player rather than from event data, so any
        /// accepted event can trigger a full refresh.
        /// </summary>
        private void updateValues()
        {
            if (Singletons.player != null)
            {
                string localizedTitle = Singletons.player.getLocalizedTitle();
                if (localizedTitle != null)
                {
                    nameText.setText(Singletons.player.getName() + " " + localizedTitle, 0);
                }
                else
                {
                    nameText.setText(Singletons.player.getName(), 0);
                }
                healthText.setText(Singletons.player.getHealth() + "/" + Singletons.player.getMaxHealth(), 0);
                // Health over max health as a float: 3 of 7 gives about 0.43. A negative result is
                // clamped to 0 before it reaches the material.
                float healthFraction = (float)Singletons.player.getHealth() / (float)Singletons.player.getMaxHealth();
                healthLevel.getMaterial().SetFloat("_Cutoff", healthFraction > 0f ? healthFraction : 0f);
                // Slots at or above the shown maximum keep the array default 0; below it, 2 marks
                // a filled slot and 1 an empty one. With energy 4 and max 6 the array is
                // 2,2,2,2,1,1,0,0,0.
                int[] energyIndexes = new int[MAX_ENERGY];
                int shownEnergy = Singletons.player.getMaxEnergy();
                if (shownEnergy > MAX_ENERGY)
                {
                    shownEnergy = MAX_ENERGY;
                }
                for (int i = 0; i < shownEnergy; i++)
                {
                    energyIndexes[i] = Singletons.player.getEnergy() > i ? 2 : 1;
                }
                energyLevels.setImageIndexes(energyIndexes, true);
                shieldText.setX(shownEnergy * 36 + 6);
                string shieldLine = "";
                // Mana shield values appear only while the ring of shielding modifier from the
                // equipment is positive.
                if (Singletons.player.getEquipment().getRingOfShieldingModifier() > 0)
                {
                    shieldLine = Singletons.player.getManaShield() + "/" + Singletons.player.getMaxManaShield();
                }
                Effect effect = Singletons.player.getEffects().findEffect(Effects.DIVINE_SHIELD);
                if (effect != null)
                {
                    // Remaining divine shield is shown as a tenth of the duration plus one, capped
                    // at 36: duration 25 shows 3, and duration 400 gives 41 and shows 36.
                    int divineShieldLeft = effect.getDuration() / 10 + 1;
                    if (divineShieldLeft > 36)
                    {
                        divineShieldLeft = 36;
                    }
                    if (shieldLine.Length > 0)
                    {
                        shieldLine = shieldLine + " DS: " + divineShieldLeft;
                    }
                    else
                    {
                        shieldLine = "DS: " + divineShieldLeft;
                    }
                }
                // An empty line means that neither shield applies, so the text is hidden rather
                // than shown blank.
                if (shieldLine.Length > 0)
                {
                    shieldText.setText(shieldLine, 0);
                    shieldText.setVisible(true);
                }
                else
                {
                    shieldText.setVisible(false);
                }
            }
            else
            {
                // With no player, fixed text, a full health bar and three filled energy slots are
                // shown.
                nameText.setText("Player", 0);
                healthText.setText("7/7", 0);
                healthLevel.getMaterial().SetFloat("_Cutoff", 1f);
                int[] imageIndexes = new int[]
                {
                    2,
                    2,
                    2,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0
                };
                energyLevels.setImageIndexes(imageIndexes, true);
                shieldText.setVisible(false);
            }
        }

        public void handleInputEvent(InputEvent e)
        {
            switch (e.getID())
            {
                case InputEvent.MOUSE_PRESSED:
                    // A click first completes any pending cursor action, then returns focus to the
                    // game screen's focus target if that screen is visible.
                    if (Singletons.cursorAnim.isVisible())
                    {
                        Singletons.cursorAnim.finishCursorAction();
                    }
                    if (Singletons.gameScreen.isVisible())
                    {
                        AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
                        return;
                    }
                    return;

                case InputEvent.MOUSE_ENTERED:
                    // Hovering fades the bar to 0.1. Leaving it breaks out of the switch to the
                    // setOpacity(1f) call below.
                    setOpacity(0.1f);
                    return;

                case InputEvent.MOUSE_EXITED:
                    break;

                case InputEvent.MOUSE_RELEASED:
                case InputEvent.MOUSE_HELD_DOWN:
                    return;

                default:
                    return;
            }
            setOpacity(1f);
        }

        public void handleCreatureEvent(CreatureEvent e)
        {
            // Event ids are tested as ranges, so this depends on the numeric order of the
            // CreatureEvent constants. Health and energy changes trigger a refresh, as do any id
            // from LEVEL_GAINED through EFFECTS_CHANGED and STATUS_CHANGED; other ids return
            // early.
            int eventId = e.getID();
            if (eventId <= CreatureEvent.ENERGY_MODIFIED)
            {
                if (eventId == CreatureEvent.TURN_FINISHED)
                {
                    // At the end of a turn the refresh runs only while divine shield is active,
                    // since its countdown is shown in the shield line.
                    if (Singletons.player.isAffectedBy(Effects.DIVINE_SHIELD))
                    {
                        updateValues();
                    }
                    return;
                }
                else if (eventId != CreatureEvent.HEALTH_MODIFIED && eventId != CreatureEvent.ENERGY_MODIFIED)
                {
                    return;
                }
            }
            else if ((eventId < CreatureEvent.LEVEL_GAINED || eventId > CreatureEvent.EFFECTS_CHANGED) && eventId != CreatureEvent.STATUS_CHANGED)
            {
                return;
            }
            updateValues();
        }
    }
}
