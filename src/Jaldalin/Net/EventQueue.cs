/*
 * Lock-guarded FIFO through which socket code hands SocketEvents to whoever consumes them. enqueue
 * ignores null and waits for the lock. dequeue never blocks and returns null when the queue is
 * empty or the lock is busy, so a null does not prove the queue is empty.
 */
using System.Threading;
using System.Collections.Generic;

namespace Jaldalin.Net {

public class EventQueue {

    private Queue<SocketEvent> events;
    private object lockObj;

    public EventQueue() {
        events = new Queue<SocketEvent>();
        lockObj = new object();
    }
    
    public void enqueue(SocketEvent e) {
        if (e != null) {
            Monitor.Enter(lockObj);
            events.Enqueue(e);
            Monitor.Exit(lockObj);
        }
    }

    public SocketEvent dequeue() {
        if (events.Count > 0 && Monitor.TryEnter(lockObj)) { //Only 1 write
            SocketEvent e = events.Dequeue(); //1 or more reads
            Monitor.Exit(lockObj);
            return e;
        }
        return null;
    }

} //EventQueue
} //Jaldalin.Net
