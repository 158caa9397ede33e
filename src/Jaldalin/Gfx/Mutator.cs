using System;
using System.Collections.Generic;

namespace Jaldalin.Gfx {

	/// <summary>
	/// Plays a chain of mutations on one anim, one after the other, driven by the Sequencer's
	/// clock. The anim's AnimListeners hear ANIM_STARTED, ANIM_LOOPED, ANIM_STOPPED and ANIM_ENDED
	/// with this mutator attached.
	/// </summary>
	public class Mutator {

		// MUTATOR PROPERTIES -----------------------------------------------------------------------

		private AnimObject anim;
		private List<Mutation> mutations;
		private bool running;
		private long startTime;
		/// <summary>
		/// Runs still to come after the current one; -1 repeats for ever.
		/// </summary>
		private int loops;

		// MUTATOR CONSTRUCTORS ---------------------------------------------------------------------

		/// <summary>
		/// Registers itself with the anim, so the Sequencer updates it while the anim is visible.
		/// </summary>
		public Mutator(AnimObject anim) {
			this.anim = anim;
			mutations = new List<Mutation>();
			anim.addMutator(this);
		}

		// MUTATOR INTERFACE METHODS ----------------------------------------------------------------

		public override string ToString() {
			return "Mutator (anim=" + anim.getName() + ", mutations=" + mutations.Count + ", running=" + running + ")";
		}

		public bool isRunning() {
			return running;
		}

		/// <summary>
		/// Sum of all step times in ms, i.e. how long one run takes.
		/// </summary>
		public long getLength() {
			long length = 0;
			for (int i = 0; i < mutations.Count; i++) {
				length += mutations[i].getTime();
			}
			return length;
		}

		public void addMutation(Mutation mutation) {
			if (mutation != null) {
				mutations.Add(mutation);
			}
		}

		public void clearMutations() {
			mutations.Clear();
		}

		public void start() {
			start(0);
		}

		/// <summary>
		/// Starts from the first step at the current time and sets the anim to its start value at
		/// once. loops is the number of runs after the first; -1 repeats until stopped. Without any
		/// mutation nothing starts.
		/// </summary>
		public void start(int loops) {
			if (mutations.Count > 0) {
				this.loops = loops;
				startTime = Sequencer.getCurrentTime();
				running = true;
				mutations[0].mutate(anim, 0);
				anim.processAnimEvent(AnimEvent.ANIM_STARTED, this);
			}
		}

		/// <summary>
		/// Leaves the anim where it is. ANIM_STOPPED goes out only if it was running.
		/// </summary>
		public void stop() {
			if (running) {
				running = false;
				anim.processAnimEvent(AnimEvent.ANIM_STOPPED, this);
			}
		}

		/// <summary>
		/// Called by the Sequencer each frame while running. Applies the step that time falls in;
		/// at the end of a run the last step's end value is set, then the chain loops (the new run
		/// starts where the old one should have ended) or ends with ANIM_ENDED.
		/// </summary>
		public void update(long time) {
			if (!running || mutations.Count == 0) {
				return;
			}
			long length = getLength();
			long elapsed = time - startTime;
			if (elapsed >= length) {
				Mutation last = mutations[mutations.Count - 1];
				last.mutate(anim, last.getTime());
				if (loops != 0) {
					if (loops > 0) {
						loops--;
					}
					startTime += length;
					if (time - startTime >= length) {
						// A frame longer than a whole run restarts from now.
						startTime = time;
					}
					anim.processAnimEvent(AnimEvent.ANIM_LOOPED, this);
				} else {
					running = false;
					anim.processAnimEvent(AnimEvent.ANIM_ENDED, this);
				}
				return;
			}
			for (int i = 0; i < mutations.Count; i++) {
				Mutation mutation = mutations[i];
				if (elapsed < mutation.getTime()) {
					mutation.mutate(anim, elapsed);
					return;
				}
				elapsed -= mutation.getTime();
			}
		}

		/// <summary>
		/// Direction from point 1 to point 2 in screen coordinates (y down), in whole degrees: 0 is
		/// straight up, growing clockwise, so right is 90 and down is 180. Always 0..359.
		/// </summary>
		public static int getAngle(int x1, int y1, int x2, int y2) {
			double angle = Math.Atan2(x2 - x1, y1 - y2) * 180d / Math.PI;
			int degrees = (int) Math.Round(angle);
			if (degrees < 0) {
				degrees += 360;
			}
			return degrees % 360;
		}
	}

}
