/*
 * Fixed-capacity buffer that keeps the most recent objects. Once it is full, each add overwrites
 * the oldest slot and advances offset, the position of the oldest entry. getObject(0) is the
 * oldest entry and getLastObject(0) the newest.
 */
using System;
using System.Text;

namespace Jaldalin.Utils {

public class RingBuffer {

    private object[] objects;
    private int offset = 0;
    private int size = 0;


    public RingBuffer(int size) {
        objects = new object[size];
    }


    public int getSize() {
        return size;
    }


    public int getMaxSize() {
        return objects.Length;
    }


    public override string ToString() {
        StringBuilder str = new StringBuilder("RingBuffer:\n");
        for (int i = 0; i < size; i++) {
            str.Append("  "+getObject(i)+"\n");
        }
        return str.ToString();
    }


    public void addObject(System.Object obj) {
        // Example with capacity 3 after adding a, b, c, d: d replaces a in slot 0, offset becomes
        // 1, and getObject(0) reads slot 1, which holds b.
        if (size == objects.Length) {
            objects[offset % objects.Length] = obj;
            offset++;
        } else {
            objects[size] = obj;
            size++;
        }
    }


    public System.Object getObject(int index) {
        return index >= 0 && index < size ? objects[(index+offset)%size] : null;
    }


    public System.Object getLastObject(int index) {
        return index >= 0 && index < size ? objects[(size+offset-1-index)%size] : null;
    }


    /// <summary>
    /// Replaces the newest entry; size is the modulus, so at least one object must have been added
    /// first.
    /// </summary>
    public void setLastObject(System.Object obj) {
        objects[(size+offset-1)%size] = obj;
    }


    public void removeAll() {
        for (int i = 0; i < objects.Length; i++) {
            objects[i] = null;
        }
        offset = 0;
        size = 0;
    }

} //RingBuffer
} //Jaldalin.Utils
