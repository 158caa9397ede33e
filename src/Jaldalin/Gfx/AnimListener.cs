namespace Jaldalin.Gfx {

	//======================
	// Animation Listener
	//======================
	// Listens for changes to the state of an animObject

	public interface AnimListener {
		/// <summary>
		/// Called when an animated object's state changes.
		/// </summary>
		void handleAnimEvent(AnimEvent e);
	}
}
