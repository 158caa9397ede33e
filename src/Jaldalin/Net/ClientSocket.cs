/*
 * Client side of a TCP connection. connect resolves the host, opens a non-blocking IPv4 socket and
 * starts an asynchronous connect; the connected callback marks the socket CONNECTED and starts a
 * thread running run. That loop drains the inherited message queue one message at a time, keeps
 * one receive pending, and sleeps between passes; the dataSent and dataReceived callbacks clear
 * the sendString and receiving flags so the loop can issue the next operation. Disconnecting takes
 * two steps: a connected socket is first closed and marked DISCONNECTING, and the loop finishes
 * the reset once it exits.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Jaldalin.Utils;

namespace Jaldalin.Net {

public class ClientSocket : AsyncSocket {

    private Socket socket;
    private Thread thread;

    /// <summary>
    /// Message handed to BeginSend and not yet confirmed; while it is non-null no further message
    /// is dequeued, so sends never overlap.
    /// </summary>
    private string sendString;
    /// <summary>
    /// True while a BeginReceive is outstanding; only one receive at a time is issued into the
    /// shared recvBuffer.
    /// </summary>
    private bool receiving;
    private byte[] recvBuffer;


    public ClientSocket(EventQueue dispatcher, SocketListener listener, int bufferSize=1048576) : base(dispatcher, listener, bufferSize) {
        // Each receive reads at most 8192 bytes.
        recvBuffer = new byte[8192];
    }


    /// <summary>
    /// Runs on its own thread only while status is CONNECTED; any failure inside ends in
    /// disconnect, which moves status out of CONNECTED and so ends the loop.
    /// </summary>
    public void run() {
        Debugger.debug("ClientSocket thread started.");
        while (status == CONNECTED) {
            try {
                if (sendString == null) {
                    sendString = msgQueue.dequeue();
                    //Send as ASCII instead of UTF-8 to increase speed and reduce data size
                    if (sendString != null) {
                        try {
                            // Encoding.ASCII replaces characters outside ASCII during GetBytes.
                            byte[] buffer = Encoding.ASCII.GetBytes(protocol.encode(sendString));
                            socket.BeginSend(buffer, 0, buffer.Length, 0, dataSent, socket);
                        } catch (Exception e) {
                            Debugger.error(e.ToString());
                            eventQueue.enqueue(new SocketEvent(SocketEvent.SEND_FAILED, this, null));
                            disconnect();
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
                    }
                }
                Thread.Sleep(protocol.getSleepTime());
            } catch (Exception e) {
                Debugger.error(e.ToString());
                disconnect();
            }
        }
        // A disconnect from CONNECTED only closed the socket and set DISCONNECTING; this second
        // call performs the reset and raises DISCONNECTED.
        if (status == DISCONNECTING) {
            disconnect();
        }
        Debugger.debug("ClientSocket thread stopped.");
    }


    public void connect(string host, int port) {
        if (status == DISCONNECTED) {
            if (host == null) {
                eventQueue.enqueue(new SocketEvent(SocketEvent.UNDEFINED_HOST, this, null));
                return;
            }
            if (port < 0 || port > 65535) {
                eventQueue.enqueue(new SocketEvent(SocketEvent.INVALID_PORT, this, null));
                return;
            }
            try {
                // host and port are stored before the attempt, so they stay readable even if it
                // fails.
                this.host = host;
                this.port = port;
                status = CONNECTING;

                // Only the first IPv4 address is used; with none, ipAddress stays null, the
                // IPEndPoint constructor throws, and the catch reports CONNECT_FAILED.
                IPHostEntry entry = Dns.GetHostEntry(host);
                IPAddress ipAddress = null;
                for (int i = 0; i < entry.AddressList.Length; i++) {
                    if (entry.AddressList[i].AddressFamily == AddressFamily.InterNetwork) {
                        ipAddress = entry.AddressList[i];
                        break;
                    }
                }
                IPEndPoint endpoint = new IPEndPoint(ipAddress, port);
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows) {
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, true);
                }
                //For Non-Blocking mode
                socket.Blocking = false;
                //For Disabling Nagle's algorithm
                socket.NoDelay = true;
                socket.BeginConnect(endpoint, connected, socket);
            } catch (Exception e) {
                Debugger.error(e.ToString());
                eventQueue.enqueue(new SocketEvent(SocketEvent.CONNECT_FAILED, this, null));
                disconnect();
            }
        }
    }


    /// <summary>
    /// Completion callback for BeginConnect; the send/receive thread is started only after
    /// EndConnect succeeds.
    /// </summary>
    private void connected(IAsyncResult ar) {
        try {
            ((Socket)ar.AsyncState).EndConnect(ar);
            status = CONNECTED;
            eventQueue.enqueue(new SocketEvent(SocketEvent.CONNECTED, this, null));
            this.thread = new Thread(new ThreadStart(run));
            this.thread.Start();
        } catch (Exception e) {
            Debugger.error(e.ToString());
            eventQueue.enqueue(new SocketEvent(SocketEvent.CONNECT_FAILED, this, null));
            disconnect();
        }
    }


    /// <summary>
    /// Confirms the send and releases sendString, which lets run dequeue the next message; the
    /// DATA_SENT event carries the text that was sent.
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


    /// <summary>
    /// receiving is checked too, so a completion arriving after disconnect cleared it is ignored.
    /// </summary>
    private void dataReceived(IAsyncResult ar) {
        if (status == CONNECTED && receiving) {
            try {
                int n = ((Socket)ar.AsyncState).EndReceive(ar);
                // A zero-byte read means the peer closed the connection.
                if (n == 0) {
                    disconnect();
                } else if (n > 0) {
                    byte[] data = new byte[n];
                    Buffer.BlockCopy(recvBuffer, 0, data, 0, n);
                    // decode may return null or several messages for one chunk; each message
                    // becomes its own DATA_RECEIVED event.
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
    /// From CONNECTED it only closes the socket and returns, leaving run to call again once its
    /// loop ends; from CONNECTING or DISCONNECTING it clears all state and raises DISCONNECTED.
    /// While DISCONNECTED it does nothing.
    /// </summary>
    public override void disconnect() {
        if (status != DISCONNECTED) {
            if (status == CONNECTED) {
                status = DISCONNECTING;
                receiving = false;
                socket.Close();
                socket = null;
                return;
            } else {
                // A fresh queue drops any unsent messages.
                msgQueue = new MsgQueue();
                status = DISCONNECTED;
                thread = null;
                socket = null;
                sendString = null;
                receiving = false;
                eventQueue.enqueue(new SocketEvent(SocketEvent.DISCONNECTED, this, null));
            }
        }
    }

} //ClientSocket
} //Jaldalin.Net
