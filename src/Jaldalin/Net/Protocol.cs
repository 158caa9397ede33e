using System.Collections.Generic;
using System.Text;
using Jaldalin.XML;

namespace Jaldalin.Net {
  
  /// <summary>This protocol encodes or decodes textual information.</summary>
  /// @since Unity (jaldaLin) v1.0
  /// @version Unity (jaldaLin) v3.13
  public class Protocol {
    
    /// <summary>Sets the buffer size in bytes.</summary>
    /// @since Unity (jaldaLin) v1.0
    private int bufferSize;
    
    /// <summary>Sets the thread's sleep time in milliseconds.</summary>
    /// @since Unity (jaldaLin) v1.0
    private int sleepTime;
    
    /// <summary>The received message.</summary>
    /// @since Unity (jaldaLin) v1.0
    private StringBuilder message;
    
    /// <summary>If true, expected is the number of bytes that are left to pass until the last packet has been found.</summary>
    /// @since Unity (jaldaLin) v1.0
    private bool lastPacket;
    
    /// <summary>The number of expected bytes.</summary>
    /// @since Unity (jaldaLin) v1.0
    private int expected;

    /// <summary>
    /// Constructor - Creates a new protocol with the given permissible buffer size
    /// and the given thread sleep time.
    /// </summary>
    /// @param bufferSize the permissible buffer size
    /// @param sleepTime the thread's sleep time
    /// @since Unity (jaldaLin) v1.0
    public Protocol(int bufferSize = 1048576, int sleepTime = 50) {
      // Values below 1024 bytes fall back to the 1 MiB default rather than being clamped, so a
      // tiny buffer is never used.
      if (bufferSize >= 1024) this.bufferSize = bufferSize;
      else this.bufferSize = 1048576;
      // A sleep time of zero or less falls back to 50 ms, which keeps the server loop from
      // spinning without pause.
      if (sleepTime >= 1) this.sleepTime = sleepTime;
      else this.sleepTime = 50;
    }

    /// <summary>Encodes to transmit.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @param data the data to transmit
    /// @return encoded string
    public string encode(string data) {
      if (data != null) {
        StringBuilder builder = new StringBuilder();
        // Chunking works on the text after entity escaping, so lengths count escaped characters,
        // not the caller's raw characters.
        string entitledData = XMLTree.addEntities(data);
        int length = entitledData.Length;
        // For example, 300 characters gives count 3 and size 48: two full chunks of 126 and a last
        // chunk of 48.
        int count = length / 126 + 1;
        int size = length % 126;
        // When the length is an exact multiple of 126, the last chunk is full, so it carries 126
        // and one fewer chunk is counted.
        if (size == 0) {
          size = 126;
          count--;
        }
        for (int i = 0; i < length; i++) {
          if (i % 126 == 0) {
            // Every chunk header except the last is 127, meaning "126 bytes follow, more chunks
            // come"; the last header holds its real length from 1 to 126.
            if (--count > 0) builder.Append((char)127);
            else builder.Append((char)size);
          }
          builder.Append(entitledData[i]);
        }
        // Empty input yields an empty string with no header at all, so the receiver gets nothing
        // to decode.
        return builder.ToString();
      }
      return null;
    }

    /// <summary>Decodes to receive.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @param data the data to receive
    /// @return list of decoded strings if some exist and null otherwise
    public List<string> decode(byte[] data) {
      List<string> decodedData = new List<string>();
      int size = data.Length;
      int i = 0;
      // A message left over from the previous call is completed first, using the remaining
      // expected count.
      if (message != null) {
        int j;
        for (j = 0; j < expected && j < size;) {
          message.Append((char)data[i++]);
          j++;
          if (message.Length > bufferSize) {
            decodedData.Add(XMLTree.parseEntities("<msg id=\"invalid\" error=\"1\"/>"));
            lastPacket = false;
            message = null;
            return decodedData;
          }
        }
        // Expected can reach zero here even when the last packet is incomplete; the loop below
        // then reads the next header from the following byte.
        if (size < expected) expected -= size;
        else expected = 0;
        if (lastPacket && expected == 0) {
          string decodedMessage = XMLTree.parseEntities(message.ToString());
          // Only reassembled text that starts with "<msg " is passed on; anything else becomes
          // error 2 and the partial state is dropped.
          if (decodedMessage != null && decodedMessage.StartsWith("<msg ")) {
            decodedData.Add(decodedMessage);
            lastPacket = false;
            message = null;
          }
          else {
            decodedData.Add(XMLTree.parseEntities("<msg id=\"invalid\" error=\"2\"/>"));
            lastPacket = false;
            message = null;
            return decodedData;
          }
        }
      }
      // Each byte is a header when expected is 0 and payload otherwise, so state carries across
      // calls when a packet straddles two reads.
      for (; i < size;) {
        if (message == null) message = new StringBuilder();
        if (expected == 0) {
          expected = data[i];
          // Header 127 marks a full continuation chunk of 126 bytes; 1 to 126 marks the final
          // chunk; 0 is rejected as error 3.
          if (expected == 127) {
            lastPacket = false;
            expected = 126;
          }
          else if (expected > 0) lastPacket = true;
          else {
            decodedData.Add(XMLTree.parseEntities("<msg id=\"invalid\" error=\"3\"/>"));
            lastPacket = false;
            message = null;
            return decodedData;
          }
        }
        else if (expected == 1 && lastPacket == true) {
          message.Append((char)data[i]);
          string decodedMessage = XMLTree.parseEntities(message.ToString());
          if (decodedMessage != null && decodedMessage.StartsWith("<msg ")) {
            decodedData.Add(decodedMessage);
            lastPacket = false;
            message = null;
            expected--;
          }
          else {
            decodedData.Add(XMLTree.parseEntities("<msg id=\"invalid\" error=\"2\"/>"));
            lastPacket = false;
            message = null;
            return decodedData;
          }
        }
        else {
          message.Append((char)data[i]);
          expected--;
        }
        // The size limit applies to the message being assembled, so one oversized message discards
        // everything after it in this read.
        if (message != null && message.Length > bufferSize) {
          decodedData.Add(XMLTree.parseEntities("<msg id=\"invalid\" error=\"1\"/>"));
          lastPacket = false;
          message = null;
          return decodedData;
        }
        i++;
      }
      // Returning null instead of an empty list tells the caller that no complete message was
      // found.
      if (decodedData.Count > 0) return decodedData;
      return null;
    }

    /// <summary>Gets the buffer size.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @return the buffer size
    public int getBufferSize() {
      return this.bufferSize;
    }

    /// <summary>Gets the sleep time.</summary>
    /// @since Unity (jaldaLin) v1.0
    /// @return the sleep time
    public int getSleepTime() {
      return this.sleepTime;
    }
  }
}
