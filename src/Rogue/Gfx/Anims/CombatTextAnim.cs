/*
 * Floats a short coloured text away from a tile. show places it at tile offset (dx, dy) times 64
 * pixels and runs three mutators side by side for position, scale and opacity, each in two phases
 * of 300 and time. When the opacity mutator ends, the text hides itself through its own anim
 * listener.
 */
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Rogue.Gfx.Anims
{
    public class CombatTextAnim : TextAnim, AnimListener
    {
        private Mutator mover;
        private Mutator scaler;
        private Mutator blender;

        public CombatTextAnim (string name) : base (name, 0, 0, null, FontDefines.DEFAULT_FONT, 36, AnimObject.Align.Center)
        {
            mover = new Mutator (this);
            scaler = new Mutator (this);
            blender = new Mutator (this);
            addAnimListener (this);
        }

        public void show (string text, Color32 color, int dx, int dy, int time = 1000)
        {
            int mx = dx * 64;
            int my = dy * 64;
            // The target is random around the start: x lands within 32 pixels either side, and y
            // lands 32 to 96 below my. For example, my = 64 gives ty between 32 and -32.
            int tx = mx + (int)(Random.Range (0f, 1f) * 64) - 32;
            int ty = my - (int)(Random.Range (0f, 1f) * 64) - 32;

            setText (text, 0);
            setTintColor (color);
            setPosition (mx, my);
            setOpacity (1f);
            setScale (0.5f);

            // Each mutator is stopped and cleared first, so a text reused mid-animation restarts
            // from the new values instead of running old steps.
            mover.stop ();
            mover.clearMutations ();
            mover.addMutation (new Mutation (300, new Position (mx, my), new Position (tx, ty), Mutation.Movement.Linear));
            mover.addMutation (new Mutation (time, new Position (tx, ty), new Position (tx, ty), Mutation.Movement.Linear));
            mover.start ();

            scaler.stop ();
            scaler.clearMutations ();
            scaler.addMutation (new Mutation (300, new Scale (0.5f), new Scale (1f)));
            scaler.addMutation (new Mutation (time, new Scale (1f), new Scale (1f)));
            scaler.start ();

            blender.stop ();
            blender.clearMutations ();
            // Opacity holds at 1 while the text pops out, then falls to 0.5 over time. All three
            // mutators last 300 + time, so this one's end marks the end of the whole effect.
            blender.addMutation (new Mutation (300, 1f, 1f));
            blender.addMutation (new Mutation (time, 1f, 0.5f));
            blender.start ();

            setVisible (true);
        }

        public void hide ()
        {
            mover.stop ();
            scaler.stop ();
            blender.stop ();
            setVisible (false);
            setOpacity (1);
        }

        public void handleAnimEvent (AnimEvent e)
        {
            // Only the opacity mutator's end hides the text. End events from the mover and scaler,
            // which finish at the same time, are ignored.
            if (e.getID () == AnimEvent.ANIM_ENDED && e.getMutator () == blender)
            {
                setVisible (false);
            }
        }
    }
}
