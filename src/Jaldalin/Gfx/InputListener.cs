using UnityEngine;

namespace Jaldalin.Gfx {
	//======================
	// Input Listener
	//======================
	// Listens to graphics events and handles them

	public interface InputListener {
		/// <summary>
		/// The layer registers itself through this interface to get mouse events.
		/// </summary>
		void handleInputEvent(InputEvent e);
	}
}
