/*
 * Carries one timer notification: an id from the three constants below and the Timer that raised
 * it, both fixed at construction.
 */
namespace Jaldalin.Gfx {

	public class TimerEvent {

		// TIMER EVENT CONSTANTS --------------------------------------------------------------------

		public const int TIMER_STARTED = 1;
		public const int TIMER_STOPPED = 2;
		public const int TIMER_TICKED = 3;

		// TIMER EVENT PROPERTIES -------------------------------------------------------------------

		private static readonly string[] EVENTS = { "UNDEFINED", "TIMER_STARTED", "TIMER_STOPPED", "TIMER_TICKED" };

		private int id;
		private Timer src;

		// TIMER EVENT CONSTRUCTORS -----------------------------------------------------------------

		public TimerEvent(int id, Timer src) {
			this.id = id;
			this.src = src;
		}

		// TIMER EVENT INTERFACE METHODS ------------------------------------------------------------

		public override string ToString() {
			// EVENTS is indexed directly by id, so it must keep the constants' order, with index 0
			// standing for an id that matches none of them.
			return "TimerEvent (id=" + EVENTS[id] + ", src=" + src + ")";
		}

		public int getID() {
			return id;
		}

		public Timer getSource() {
			return src;
		}
	}

}
