/*
 * Exercises the shared library without the engine: how the XML tree handles entities, odd input
 * and sorting of children, the network Protocol's chunked encode and decode, and the salted hash.
 * Each test builds its objects from literal strings and checks the values read back, so no game
 * state is shared between tests.
 */
using System.Collections.Generic;
using System.Text;
using Jaldalin.Net;
using Jaldalin.Utils;
using Jaldalin.XML;
using Xunit;

namespace Jaldalin.Tests {

  public class LibraryTests {

    [Fact]
    public void XmlTreeParsesAndWritesEntitiesBackTheSame() {
      // Reading decodes the named &equal;, the standard escapes and the numeric reference alike;
      // the written text must use &equal; and &#233; again, and reparsing it must give the same
      // values.
      XMLTree tree = new XMLTree("<msg id=\"x\" text=\"1 &equal; 2 &amp; &lt;b&gt; &quot;q&quot; caf&#233;\"><line key=\"k &equal; v\">a &equal; b</line></msg>");
      Assert.Equal("1 = 2 & <b> \"q\" caf\u00e9", tree.getRoot().getAttribute("text"));
      Assert.Equal("a = b", tree.getRoot().getChild().getData());
      string written = tree.ToString();
      Assert.Contains("&equal;", written);
      Assert.Contains("&#233;", written);
      XMLTree again = new XMLTree(written);
      Assert.Equal(tree.getRoot().getAttribute("text"), again.getRoot().getAttribute("text"));
      Assert.Equal("k = v", again.getRoot().getChild().getAttribute("key"));
      Assert.Equal("a = b", again.getRoot().getChild().getData());
    }

    [Fact]
    public void XmlTreeKeepsWhatItReadOfATruncatedTextAndASpaceBeforeATagsEnd() {
      // The unclosed text is parsed on a task with a five-second wait, so a parser that never
      // returns fails the test instead of hanging the run.
      System.Threading.Tasks.Task<XMLTree> truncated = System.Threading.Tasks.Task.Run(() => new XMLTree("<a><b></b"));
      Assert.True(truncated.Wait(5000));
      Assert.Equal("b", truncated.Result.getRoot().getChild().getName());
      XMLTree spaced = new XMLTree("<a x=\"1\" ><b/></a>");
      Assert.Equal("1", spaced.getRoot().getAttribute("x"));
      Assert.Equal("b", spaced.getRoot().getChild().getName());
    }

    [Fact]
    public void SortingByNameAndAttributePlacesEveryNamedChildBeforeTheOthers() {
      XMLTree tree = new XMLTree("<r><c/><b x=\"1\"/><a x=\"1\"/></r>");
      // Only b and a carry x; the expected order a b c puts them first by name, then c.
      tree.getRoot().sortChildrenByNameAndAttribute("x");
      XMLNode node = tree.getRoot().getChild();
      Assert.Equal("a b c", node.getName() + " " + node.getNext().getName() + " " + node.getNext().getNext().getName());
    }

    [Fact]
    public void ProtocolSendsALongMessageInChunksAndReassemblesIt() {
      string message = "<msg id=\"chat\" text=\"" + new string('x', 200) + "\"/>";
      string encoded = new Protocol().encode(message);
      // For this message the encoded form is expected to begin with the character 127.
      Assert.Equal((char) 127, encoded[0]);
      List<string> decoded = new Protocol().decode(Encoding.ASCII.GetBytes(encoded));
      Assert.Equal(new List<string> { message }, decoded);
    }

    [Fact]
    public void ProtocolKeepsAPartMessageUntilTheNextRead() {
      string message = "<msg id=\"chat\" text=\"" + new string('y', 300) + "\"/>";
      // The message is ASCII only, so each character is one byte, and the cut at 200 bytes falls
      // inside the single encoded message.
      byte[] bytes = Encoding.ASCII.GetBytes(new Protocol().encode(message));
      Protocol protocol = new Protocol();
      // Both reads must go to the same Protocol: the first holds the unfinished bytes and returns
      // null, and the second completes them and returns the message.
      Assert.Null(protocol.decode(bytes[..200]));
      Assert.Equal(new List<string> { message }, protocol.decode(bytes[200..]));
    }

    [Fact]
    public void SecureHashInterleavesTheSaltAndKeepsTheLongerTail() {
      // SHA-1 of "p1a2s3s4word".
      Assert.Equal("670f2203b8fea7979c292ed9e027b6e0b756bae6", SecureHash.createHash("password", "1234"));
    }
  }
}
