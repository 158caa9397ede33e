using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Jaldalin.Utils;
using UnityEngine;

namespace Jaldalin.Net {

  /// <summary>
  /// ServerSocket - Creates and manages a listen socket.
  /// Events are dispatched to a socket listener.
  /// </summary>
  /// @since Unity (jaldaLin) v1.0
  /// @version Unity (jaldaLin) v3.13
  public class ServerSocket : AsyncSocket {

    /// <summary>Socket</summary>
    /// @since Unity (jaldaLin) v1.0
    private Socket socket;

    /// <summary>Thread</summary>
    /// @since Unity (jaldaLin) v1.0
    private Thread thread;

    /// <summary>List of ListenSocket objects.</summary>
    /// @since Unity (jaldaLin) v1.0
    private List <ListenSocket> sockets;

    /// <summary>If true, the server socket is ready to accept new connections.</summary>
    /// @since Unity (jaldaLin) v1.0
    private bool accepting;

    /// <summary>Lock object.</summary>
    /// @since Unity (jaldaLin) v1.0
    private object lockObj;

    /// <summary>
    /// Constructor - Creates a new listen socket with the given permissible buffer size and dispatches events to
    /// the given socket listener.
    /// </summary>
    /// @param listener the socket listener
    /// @param bufferSize the permissible buffer size (bytes)
    /// @since Unity (jaldaLin) v1.0
    public ServerSocket(EventQueue eventQueue, SocketListener listener, int bufferSize = 1048576)
      : base(eventQueue, listener, bufferSize) {
      this.sockets = new List <ListenSocket>();
      this.lockObj = new object();
    }

    /// <summary>The thread's main method.</summary>
    /// @since Unity (jaldaLin) v1.0
    public void run() {
      Debugger.debug("ServerSocket thread started.");
      // CONNECTED means listening; any other status ends the loop, and DISCONNECTING is then
      // finished by a second disconnect call.
      while (this.status == CONNECTED) {
        try {
          // A dequeued message is sent to every connected client, so one queued message goes out
          // to all of them.
          string msg = this.msgQueue.dequeue();
          if (this.sockets.Count > 0) {
            lock (this.lockObj) {
              // The list is walked from the end so that removing a client does not shift the
              // indices still to be visited.
              for (int i = this.sockets.Count - 1; i >= 0; i--) {
                if (msg != null && this.sockets[i].isConnected()) this.sockets[i].send(msg);
                // A true result from sendAndReceive drops the client from the list.
                if (this.sockets[i].sendAndReceive()) {
                  this.sockets.RemoveAt(i);
                  continue;
                }
              }
            }
          }
          Thread.Sleep(this.protocol.getSleepTime());
        }
        catch (Exception e) {
          Debugger.error(e.ToString());
          // After the first disconnect the status becomes DISCONNECTING, so the loop ends and the
          // cleanup call at the bottom runs.
          this.disconnect();
        }
      }
      // The second disconnect takes the non-listening branch, resetting state and raising
      // DISCONNECTED.
      if (this.status == DISCONNECTING) this.disconnect();
      Debugger.debug("ServerSocket thread stopped.");
    }

    /// <summary>Determines if the listen socket is listening for new connections or not.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @return true if it's listening and false otherwise
    public bool isListening() {
      return this.status == CONNECTED;
    }

    /// <summary>Determines if the listen socket is ready to accept new connections or not.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @return true if it's ready to accept and false otherwise
    public bool isAccepting() {
      return this.accepting;
    }

    /// <summary>Starts listening with a given port.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @param port the port to listen with
    public void connect(int port) {
      // Only a fully idle socket (DISCONNECTED) can start listening; calls in any other state
      // are ignored.
      if (this.status == DISCONNECTED) {
        if (port < 0 || port > 65535) {
          this.eventQueue.enqueue(new SocketEvent(SocketEvent.INVALID_PORT, this, null));
          return;
        }
        try {
          this.port = port;
          this.status = CONNECTING;
          // The listener binds to the first IPv4 address that localhost resolves to, so it accepts
          // local clients only.
          IPHostEntry ipHostEntry = Dns.GetHostEntry("localhost");
          IPAddress ipAddress = null;
          for (int i = 0; i < ipHostEntry.AddressList.Length; i++)
            if (ipHostEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork) {
              ipAddress = ipHostEntry.AddressList[i];
              break;
            }
          // If localhost has no IPv4 address, ipAddress stays null and the exception path reports
          // LISTEN_FAILED.
          IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, port);
          this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
          if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows) {
            this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, true);
          }
          this.socket.Blocking = false;
          this.socket.NoDelay = true;
          this.socket.Bind(ipEndPoint);
          // A backlog of 1 queues at most one pending connection at a time.
          this.socket.Listen(1);
          if (this.socket.IsBound) {
            this.status = CONNECTED;
            this.eventQueue.enqueue(new SocketEvent(SocketEvent.CONNECTED, this, null));
            // The relay thread starts only after the status is set to CONNECTED, because run
            // exits at once otherwise.
            this.thread = new Thread(run);
            this.thread.Start();
          }
          else {
            this.eventQueue.enqueue(new SocketEvent(SocketEvent.LISTEN_FAILED, this, null));
            this.disconnect();
          }
        }
        catch (Exception e) {
          Debugger.error(e.ToString());
          this.eventQueue.enqueue(new SocketEvent(SocketEvent.LISTEN_FAILED, this, null));
          this.disconnect();
        }
      }
    }

    /// <summary>Opens a socket based on a connection request in the connection request queue.</summary>
    /// @since Unity (jaldaLin) v1.0
    public void accept() {
      // The accepting flag allows only one BeginAccept at a time; the callback clears it so the
      // caller can accept again.
      if (this.status == CONNECTED && !this.accepting) {
        try {
          this.accepting = true;
          this.socket.BeginAccept(new AsyncCallback(this.accepted), this.socket);
        }
        catch (Exception e) {
          Debugger.error(e.ToString());
          this.eventQueue.enqueue(new SocketEvent(SocketEvent.ACCEPT_FAILED, this, null));
          this.disconnect();
        }
      }
    }

    /// <summary>Accepted connection callback.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @param ar the result of a asynchronous request
    private void accepted(IAsyncResult ar) {
      // A callback that arrives after disconnect has changed the status or flag is ignored.
      if (this.status == CONNECTED && this.accepting) {
        try {
          Socket listeningSocket = (Socket)ar.AsyncState;
          Socket socket = listeningSocket.EndAccept(ar);
          if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows) {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, true);
          }
          socket.Blocking = false;
          socket.NoDelay = true;
          ListenSocket listenSocket = new ListenSocket(socket, this);
          // The relay thread walks this list under the same lock, so adding a client must hold it
          // too.
          lock (this.lockObj) {
            this.sockets.Add(listenSocket);
          }
          this.accepting = false;
          this.eventQueue.enqueue(new SocketEvent(SocketEvent.CONNECTED, listenSocket, null));
        }
        catch (Exception e) {
          this.accepting = false;
          Debugger.error(e.ToString());
          this.eventQueue.enqueue(new SocketEvent(SocketEvent.ACCEPT_FAILED, this, null));
        }
      }
    }

    /// <summary>Close connection.</summary>
    /// @since Unity (jaldaLin) v1.0
    public override void disconnect() {
      // Disconnecting runs in two stages: from listening it closes clients and the socket and
      // moves to DISCONNECTING; from any other state but DISCONNECTED it resets everything and
      // raises the DISCONNECTED event.
      if (this.status != DISCONNECTED) {
        if (this.status == CONNECTED) {
          // The relay thread may be dropping a client from the list at the same time
          lock (this.lockObj) {
            for (int i = this.sockets.Count - 1; i >= 0; i--) {
              this.sockets[i].disconnect();
              this.sockets.RemoveAt(i);
            }
          }
          this.status = DISCONNECTING;
          this.accepting = false;
          this.socket.Close();
          this.socket = null;
        }
        else {
          // The queue is replaced, so messages never sent are discarded.
          this.msgQueue = new MsgQueue();
          this.status = DISCONNECTED;
          this.thread = null;
          this.socket = null;
          this.accepting = false;
          this.sockets = new List <ListenSocket>();
          this.eventQueue.enqueue(new SocketEvent(SocketEvent.DISCONNECTED, this, null));
        }
      }
    }
  }
}
