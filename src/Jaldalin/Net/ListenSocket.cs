/*
 * Server-side end of an accepted TCP connection. It is built from an already connected socket and
 * from the ServerSocket whose event queue, listener and buffer size it shares. It has no thread of
 * its own: a caller polls sendAndReceive, which starts at most one send and one receive at a time.
 * The dataSent and dataReceived callbacks clear those pending flags and turn results into
 * SocketEvents. disconnect closes the socket and resets everything in one step.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using Jaldalin.Utils;

namespace Jaldalin.Net {

public class ListenSocket : AsyncSocket {

    private Socket socket;
    private ServerSocket serverSocket;

    private string sendString;
    private bool receiving;
    private byte[] recvBuffer;


    /// <summary>
    /// The socket counts as CONNECTED from construction, with host and port taken from the remote
    /// endpoint, so send works at once.
    /// </summary>
    public ListenSocket(Socket socket, ServerSocket serverSocket) : base(serverSocket.getEventQueue(), serverSocket.getListener(), serverSocket.getBufferSize()) {
        this.socket = socket;
        this.serverSocket = serverSocket;
        status = CONNECTED;
        IPEndPoint ipep = (IPEndPoint)socket.RemoteEndPoint;
        host = ipep.Address.ToString();
        port = ipep.Port;
        recvBuffer = new byte[8192];
        Debugger.debug("ListenSocket thread started.");
    }


    /// <summary>
    /// Returns false while the connection is healthy and true once it is not CONNECTED or a begin
    /// call has just failed, which tells the poller it can drop this socket.
    /// </summary>
    public bool sendAndReceive() {
        if (status == CONNECTED) {
            if (sendString == null) {
                sendString = msgQueue.dequeue();
                //Send as ASCII instead of UTF-8 to increase speed and reduce data size
                if (sendString != null) {
                    try {
                        // Characters outside ASCII are replaced during encoding.
                        byte[] buffer = Encoding.ASCII.GetBytes(protocol.encode(sendString));
                        socket.BeginSend(buffer, 0, buffer.Length, 0, dataSent, socket);
                    } catch (Exception e) {
                        Debugger.error(e.ToString());
                        eventQueue.enqueue(new SocketEvent(SocketEvent.SEND_FAILED, this, null));
                        disconnect();
                        return true;
                    }
                }
            }
            if (!receiving) {
                try {
                    receiving = true;
                    socket.BeginReceive(recvBuffer, 0, recvBuffer.Length, 0, dataReceived, socket);
                } catch (Exception e) {
                    Debugger.error(e.ToString());
                    eventQueue.enqueue(new SocketEvent(SocketEvent.RECEIVE_FAILED, this, null));
                    disconnect();
                    return true;
                }
            }
            return false;
        }
        return true;
    }


    public Socket getSocket() {
        return socket;
    }


    public ServerSocket getServerSocket() {
        return serverSocket;
    }


    /// <summary>
    /// Clearing sendString here is what lets the next sendAndReceive dequeue another message.
    /// </summary>
    private void dataSent(IAsyncResult ar) {
        if (status == CONNECTED) {
            try {
                ((Socket)ar.AsyncState).EndSend(ar);
                eventQueue.enqueue(new SocketEvent(SocketEvent.DATA_SENT, this, sendString));
                sendString = null;
            } catch (Exception e) {
                Debugger.error(e.ToString());
                disconnect();
            }
        }
    }


    private void dataReceived(IAsyncResult ar) {
        // A completion arriving after disconnect finds receiving false or status changed and is
        // ignored.
        if (status == CONNECTED && receiving) {
            try {
                int n = ((Socket)ar.AsyncState).EndReceive(ar);
                // Zero bytes means the peer closed the connection.
                if (n == 0) {
                    disconnect();
                } else if (n > 0) {
                    byte[] data = new byte[n];
                    Buffer.BlockCopy(recvBuffer, 0, data, 0, n);
                    List<string> rdata = protocol.decode(data);
                    if (rdata != null) {
                        for (int i = 0; i < rdata.Count; i++) {
                            eventQueue.enqueue(new SocketEvent(SocketEvent.DATA_RECEIVED, this, rdata[i]));
                        }
                    }
                }
                receiving = false;
            } catch (Exception e) {
                Debugger.error(e.ToString());
                disconnect();
            }
        }
    }


    /// <summary>
    /// The whole reset happens in this call, since no loop thread has to finish first; unsent
    /// messages are dropped and one DISCONNECTED event is raised.
    /// </summary>
    public override void disconnect() {
        if (status != DISCONNECTED) {
            if (status == CONNECTED) {
                status = DISCONNECTING;
                receiving = false;
                socket.Close();
            }
            msgQueue = new MsgQueue();
            status = DISCONNECTED;
            socket = null;
            sendString = null;
            receiving = false;
            eventQueue.enqueue(new SocketEvent(SocketEvent.DISCONNECTED, this, null));
            Debugger.debug("ListenSocket thread stopped.");
        }
    }

} //ListenSocket
} //Jaldalin.Net
