/*
 * Shows a banner with a title line and an info line that drops in from above the screen, stays for
 * a while and fades out. showText sets both texts, plays the sound, restarts the movement and fade
 * mutators and makes the banner visible. The banner listens to its own anim events and hides
 * itself once the fade has reached zero opacity.
 */
using System;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic.Items;
using UnityEngine;

namespace Rogue.Gfx.Anims
{
    public class InfoTextAnim : ImageAnim, AnimListener
    {
        private TextAnim titleText;
        private TextAnim infoText;
        private Mutator mover;
        private Mutator blender;

        public InfoTextAnim(int offset = -240) : base("InfoTextAnim", "rogue/images/interface/infoText", 0, -240, AnimObject.Align.Center)
        {
            setZOffset(0.6f);
            titleText = new TextAnim("TitleText", 0, -26, null, FontDefines.DEFAULT_FONT, 32, AnimObject.Align.Center);
            titleText.setTintColor(ColorDefines.WHITE);
            addChild(titleText);
            infoText = new TextAnim("InfoText", 0, 21, null, FontDefines.DEFAULT_FONT, 42, AnimObject.Align.Center);
            infoText.setTintColor(ColorDefines.INFOTEXT);
            addChild(infoText);
            mover = new Mutator(this);
            // With the default offset of -240, the banner falls from above the screen to -224 in
            // 400 ms, rises to -248, drops to -236 and settles at -240, 600 ms in all.
            mover.addMutation(new Mutation(400L, new Position(0, -AnimObject.screenHeight / 2 - 120), new Position(0, offset + 16), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(100L, new Position(0, offset + 16), new Position(0, offset - 8), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(50L, new Position(0, offset - 8), new Position(0, offset + 4), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(50L, new Position(0, offset + 4), new Position(0, offset), Mutation.Movement.Linear));
            blender = new Mutator(this);
            // Holds the value at 1 for 5000 ms, then takes it to 0 over 1000 ms; the end of this
            // fade is what handleAnimEvent reacts to.
            blender.addMutation(new Mutation(5000L, 1f, 1f));
            blender.addMutation(new Mutation(1000L, 1f, 0f));
            addAnimListener(this);
        }

        /// <summary>
        /// Passes the opacity on so both text lines fade along with the image.
        /// </summary>
        public override void setOpacity(float opacity)
        {
            base.setOpacity(opacity);
            titleText.setOpacity(opacity);
            infoText.setOpacity(opacity);
        }

        /// <summary>
        /// Levels where level % 3 is 2, such as 2, 5 and 8, get Sound.Undefined instead of the
        /// ding.
        /// </summary>
        public void showLevelUp(int level)
        {
            showText(Localization.getString(StrCat.GUIPops, "You have reached", Array.Empty<object>()), Localization.getString(StrCat.GUIPops, "Level %d", new object[]
            {
                level
            }), (level % 3 != 2 ? Sound.LevelUpDing : Sound.Undefined));
        }

        public void showText(string title, string info, Sound sound = Sound.Undefined)
        {
            SoundDefines.playSound(sound);
            titleText.setText(title, 0);
            infoText.setText(info, 0);
            mover.stop();
            mover.start();
            blender.stop();
            blender.start();
            setVisible(true);
        }

        public void handleAnimEvent(AnimEvent e)
        {
            if (e.getID() == AnimEvent.ANIM_ENDED && e.getMutator() == blender && getOpacity() == 0f)
            {
                setVisible(false);
            }
        }
    }
}
