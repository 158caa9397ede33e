namespace Jaldalin.Gfx {

	//======================
	// Gfx Timer Listener
	//======================
	// Listens for events from a GfxTimer

	public interface TimerListener {
		/// <summary>
		/// Implementers get the ticks of a GfxTimer.
		/// </summary>
		void handleTimerEvent(TimerEvent e);
	}
}
