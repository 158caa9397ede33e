/*
 * Carries one animation notification: an integer kind taken from the constants below, the
 * AnimObject that raised it and a Mutator, all fixed at construction and read back through
 * getters.
 */
namespace Jaldalin.Gfx {

	public class AnimEvent {

		// ANIM EVENT CONSTANTS ---------------------------------------------------------------------

		public const int ANIM_STARTED = 1;
		public const int ANIM_STOPPED = 2;
		public const int ANIM_LOOPED = 3;
		public const int ANIM_ENDED = 4;

		public const int TRIGGERED = 5;

		// ANIM EVENT PROPERTIES --------------------------------------------------------------------

		private static readonly string[] EVENTS = { "UNDEFINED", "ANIM_STARTED", "ANIM_STOPPED", "ANIM_LOOPED", "ANIM_ENDED", "TRIGGERED" };

		private int id;
		private AnimObject src;
		private Mutator mutator;

		// ANIM EVENT CONSTRUCTORS ------------------------------------------------------------------

		public AnimEvent(int id, AnimObject src, Mutator mutator) {
			this.id = id;
			this.src = src;
			this.mutator = mutator;
		}

		// ANIM EVENT INTERFACE METHODS -------------------------------------------------------------

		public override string ToString() {
			// EVENTS is indexed directly by id, so its entries must stay in the same order as the
			// constants, with index 0 standing for an id that matches none of them.
			return "AnimEvent (id=" + EVENTS[id] + ", src=" + src + ", mutator=" + mutator + ")";
		}

		public int getID() {
			return id;
		}

		public AnimObject getSource() {
			return src;
		}

		public Mutator getMutator() {
			return mutator;
		}
	}

}
