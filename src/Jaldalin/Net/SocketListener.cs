namespace Jaldalin.Net {

	//=======
	// Socket
	//=======
	// Listens to and handles events from a network socket

	public interface SocketListener {
		/// <summary>
		/// Implementers get events raised by a network socket.
		/// </summary>
		void handleSocketEvent(SocketEvent e);
	}
}
