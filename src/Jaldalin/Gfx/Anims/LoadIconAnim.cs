/*
 * A loading icon that fades in, spins and fades out over a given duration, then hides itself. It
 * listens to its own anim events, and the TRIGGERED event from its blender hides it.
 */
namespace Jaldalin.Gfx.Anims
{
	public class LoadIconAnim : MutableAnim, AnimListener
	{
		public LoadIconAnim(string name, string file, int x, int y, AnimObject.Align align = AnimObject.Align.Center): base(name, file ?? DEFAULT_LOAD_ICON, x, y, align)
		{
			addAnimListener(this);
		}
		
		public void showLoadIcon(int duration)
		{
			// Durations under 1000 do nothing. The fade-in takes 500, the hold takes duration −
			// 1000 and the fade-out takes 500, so the whole run equals the duration. Example: 3000
			// gives 500 + 2000 + 500.
			if (duration >= 1000) {
				setOpacity(0);
				setVisible(true);
				spin(duration, 0, duration / 5);
				Mutator iconBlender = getBlender();
				// Any run still in progress is stopped and cleared, so calling again restarts the
				// sequence.
				iconBlender.stop();
				iconBlender.clearMutations();
				iconBlender.addMutation(new Mutation(500, 0, 1));
				if (duration > 1000) {
					iconBlender.addMutation(new Mutation(duration - 1000, 1, 1));
				}
				iconBlender.addMutation(new Mutation(500, 1, 0));
				setTrigger(Trigger.Blender, 1);
				iconBlender.start();
			}
		}
		
		public void handleAnimEvent(AnimEvent e)
		{
			switch (e.getID()) {
				case AnimEvent.TRIGGERED:
					setVisible(false);
					break;
			}
		}
	}
}
