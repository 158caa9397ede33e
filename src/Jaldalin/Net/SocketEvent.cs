using System;

namespace Jaldalin.Net {

  /// <summary>
  /// SocketEvent - Event objects dispatched to a socket listener.
  /// @see Jaldalin.Net.SocketListener SocketListener
  /// @see Jaldalin.Net.AsyncSocket AsyncSocket
  /// </summary>
  /// @since Unity (jaldaLin) v1.0
  public class SocketEvent {
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int INVALID_PORT = 1;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int UNDEFINED_HOST = 2;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int CONNECT_FAILED = 3;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int LISTEN_FAILED = 4;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int ACCEPT_FAILED = 5;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int SEND_FAILED = 6;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int RECEIVE_FAILED = 7;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int CONNECTED = 8;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int DISCONNECTED = 9;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int DATA_SENT = 10;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int DATA_RECEIVED = 11;
    
    /// <summary>Some event id</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    public const int INVALID_PACKET = 12;

    /// <summary>Event identifiers.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @final
    private static readonly string[] EVENTS = {"UNDEFINED", "INVALID_PORT", "UNDEFINED_HOST", "CONNECT_FAILED", "LISTEN_FAILED",
      "ACCEPT_FAILED", "SEND_FAILED", "RECEIVE_FAILED", "CONNECTED", "DISCONNECTED", "DATA_SENT", "DATA_RECEIVED", "INVALID_PACKET"};

    /// <summary>Event identifier.</summary>
    /// @since Unity (jaldaLin) v1.0
    private int id;
    
    /// <summary>Source of the event.</summary>
    /// @since Unity (jaldaLin) v1.0
    private AsyncSocket src;
    
    /// <summary>The event message.</summary>
    /// @since Unity (jaldaLin) v1.0
    private string data;

    /// <summary>
    /// Constructor - Creates an event with a given identifier and message.
    /// </summary>
    /// @param id the event identifier
    /// @param src the source of the event
    /// @param data the event message
    public SocketEvent(int id, AsyncSocket src, String data) {
      this.id = id;
      this.src = src;
      this.data = data;
    }

    /// <summary>Returns a string representation of the socket event.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @return a string representation
    public override string ToString() {
      // The id indexes EVENTS directly, so only ids 0 to 12 can be printed; index 0 is
      // "UNDEFINED".
      if (this.data != null)
        return "SocketEvent (id=" + SocketEvent.EVENTS[this.id] + ", data=" + this.data + ", src=" + this.src + ")";
      return "SocketEvent (id=" + SocketEvent.EVENTS[this.id] + ", src=" + this.src + ")";
    }

    /// <summary>Returns the event identifier.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @return the event identifier
    public int getID() {
      return this.id;
    }

    /// <summary>Returns the source of the event.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @return the source of the event
    public AsyncSocket getSource() {
      return this.src;
    }

    /// <summary>Returns the event message.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @return the event message
    public string getData() {
      return this.data;
    }
  }
}
