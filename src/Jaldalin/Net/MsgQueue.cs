/*
 * Lock-guarded FIFO of outgoing strings, filled by AsyncSocket.send and drained by the socket
 * loops. enqueue ignores null and waits for the lock. dequeue gives up at once and returns null if
 * the queue is empty or another thread holds the lock, so callers retry on their next pass.
 */
using System.Threading;
using System.Collections.Generic;

namespace Jaldalin.Net {

public class MsgQueue {

    private Queue<string> msgs;
    private object lockObj;
    
    public MsgQueue() {
        msgs = new Queue<string>();
        lockObj = new object();
    }
    
    public void enqueue(string e) {
        if (e != null) {
            Monitor.Enter(lockObj);
            msgs.Enqueue(e);
            Monitor.Exit(lockObj);
        }
    }

    public string dequeue() {
        if (msgs.Count > 0 && Monitor.TryEnter(lockObj)) { //Only 1 write
            string e = msgs.Dequeue(); //1 or more reads
            Monitor.Exit(lockObj);
            return e;
        }
        return null;
    }

} //MsgQueue
} //Jaldalin.Net
