/*
 * Base for a TCP connection that never writes to the network directly. send queues text into
 * msgQueue, and a subclass's loop drains it. Every outcome is reported as a SocketEvent pushed to
 * the shared eventQueue. status moves through the four state constants, and send only queues while
 * it is CONNECTED. sendMessage builds small XML-like msg elements and hands them to send.
 */
using System.Net.Sockets;
using System.Security;
using System.Text;

namespace Jaldalin.Net {
public abstract class AsyncSocket {

    /// <summary>
    /// Values for status: a client goes DISCONNECTED, CONNECTING, CONNECTED, DISCONNECTING and back
    /// to DISCONNECTED, while an accepted socket starts at CONNECTED.
    /// </summary>
    public const int DISCONNECTED = 0;
    public const int CONNECTING = 1;
    public const int CONNECTED = 2;
    public const int DISCONNECTING = 3;

    public static int BLOCK_SIZE = 1024;

    protected MsgQueue msgQueue;
    protected EventQueue eventQueue;
    protected SocketListener listener;
    protected Protocol protocol;

    protected int status;
    protected string host;
    protected int port;


    public abstract void disconnect();


    /// <summary>
    /// host stays null and port -1 until a subclass sets them, so ToString reports localhost:-1
    /// before that.
    /// </summary>
    public AsyncSocket(EventQueue eventQueue, SocketListener listener, int bufferSize=1048576) {
        this.msgQueue = new MsgQueue();
        this.eventQueue = eventQueue;
        this.listener = listener;
        this.protocol = new Protocol(bufferSize, 50);
        this.status = DISCONNECTED;
        this.host = null;
        this.port = -1;
    }


    public override string ToString() {
        return host != null ? host+":"+port : "localhost:"+port;
    }


    public bool isConnected() {
        return status == CONNECTED;
    }


    public EventQueue getEventQueue() {
        return eventQueue;
    }


    public SocketListener getListener() {
        return listener;
    }


    public int getBufferSize() {
        return protocol.getBufferSize();
    }


    public int getPort() {
        return port;
    }



    public string getHost() {
        return host;
    }


    /// <summary>
    /// Text sent while not connected is not kept; it goes back in a SEND_FAILED event so the caller
    /// still sees what was lost.
    /// </summary>
    public void send(string data) {
        if (status == CONNECTED) {
            msgQueue.enqueue(data);
        } else {
            eventQueue.enqueue(new SocketEvent(SocketEvent.SEND_FAILED, this, data));
        }
    }


    public void sendMessage(string msgid) {
        sendMessage(msgid, null, null);
    }


    public void sendMessage(string msgid, string[,] attributes) {
        sendMessage(msgid, attributes, null);
    }


    /// <summary>
    /// Builds &lt;msg id="..." k="v"/&gt; or wraps data in &lt;msg&gt;; attribute values are
    /// XML-escaped (an apostrophe stays as it is), data is inserted as markup. Attributes are rows
    /// of {name, value}.
    /// </summary>
    public void sendMessage(string msgid, string[,] attributes, string data) {
        // Example: id "chat" with the row {"to","a&b"} and no data gives <msg id="chat"
        // to="a&amp;b"/>. msgid and attribute names are inserted unescaped.
        StringBuilder sb = new StringBuilder("<msg id=\""+msgid+"\"");
        if (attributes != null) {
            for (int i = 0; i < attributes.GetLength(0); i++) {
                sb.Append(" "+attributes[i,0]+"=\""+SecurityElement.Escape(attributes[i,1])?.Replace("&apos;", "'")+"\"");
            }
        }
        if (data != null) {
            sb.Append(">"+data+"</msg>");
        } else {
            sb.Append("/>");
        }
        send(sb.ToString());
    }

} //AsyncSocket
} //Jaldalin.Net
