/*
 * Parses a small XML subset into a tree of XMLNode objects with a character-by-character state
 * machine. It then walks that tree without recursion to print, search, list, sort and measure
 * depth. Every walk is the same depth-first preorder loop: it moves along a sibling layer with
 * getNext() and treats the layer as finished when getNext() returns the layer's first node
 * (hierlayer). Resume points are saved on a List<object> used as a stack by inserting and removing
 * at index 0. A failed parse leaves root null, and every query starts from root.
 */
using System.Collections.Generic;
using System.Text;
using Jaldalin.Utils;
namespace Jaldalin.XML
{
    public class XMLTree
    {

        /// <summary>
        /// Parser states. ELEM_DATA is the only state that breaks out of the switch into the
        /// text-handling code below it. END_OF_DATA and PARSE_ERROR land in the default case, which
        /// ignores every further character.
        /// </summary>
        private const int
            PRE_TAG = 0,
            TAG_OPEN = 1,
            TAG_NAME = 2,
            TAG_SPACE = 3,
            TAG_SLASH = 4,
            TAG_CLOSE = 5,
            ATTR_NAME = 6,
            ATTR_EQUAL = 7,
            ATTR_1ST_QUOTE = 8,
            ATTR_VALUE = 9,
            ATTR_2ND_QUOTE = 10,
            ELEM_DATA = 11,
            END_OF_DATA = 12,
            PARSE_ERROR = 13;

        /// <summary>
        /// Tree top. It stays null for null input, input with no tag, or a parse error.
        /// </summary>
        private XMLNode root;

        /// <summary>
        /// Traced example, `&lt;a x="1"&gt;hi&lt;/a&gt;`. '&lt;' leads to TAG_OPEN, and 'a' starts
        /// the name. The space creates root "a" and moves to TAG_SPACE. 'x' starts an attribute
        /// name, '=' and '"' lead into the value, and '1' fills it. The closing quote and '&gt;'
        /// add x=1 and enter ELEM_DATA. "hi" accumulates until '&lt;' followed by '/' stores it as
        /// data. The closing tag then ends parsing, because the root has no parent.
        /// </summary>
        public XMLTree(string data)
        {
            root = null;
            if(data != null)
            {
                int length = data.Length;
                XMLNode node = null;
                int parserstate = PRE_TAG;
                string nodename = null;
                string attrname = null;
                string attrvalue = null;
                string nodedata = null;
                for(int i = 0; i < length; i++)
                {
                    char c = data[i];
                    // A '\n' is dropped in every state except element data and attribute values.
                    // It therefore does not separate anything inside a tag: `<a\nb>` names the
                    // node "ab".
                    if(c != '\n' || parserstate == ELEM_DATA || parserstate == ATTR_VALUE)
                    {
                        switch(parserstate)
                        {
                            case PRE_TAG:
                                //scan for <
                                if(c != '<')
                                    continue;
                                parserstate = TAG_OPEN;
                                continue;
                            case TAG_OPEN:
                                // The closing tag's name is never read or compared. i jumps to the
                                // next '>', and the loop's i++ resumes after it. The current node
                                // moves up to its parent, and a node with no parent ends parsing,
                                // so anything after the root's closing tag is ignored.
                                if(c == '/')
                                {
                                    //data has </ so forward till >
                                    i = data.IndexOf('>', i);
                                    if(i < 0)
                                        i = length;
                                    if(node.getParent() != null)
                                    {
                                        node = node.getParent();
                                        parserstate = TAG_CLOSE;
                                        continue;
                                    }
                                    parserstate = END_OF_DATA;
                                    continue;
                                }
                                // Any other character starts a new tag name. The node is only
                                // created once the name ends.
                                nodename = "";
                                nodename = nodename + c.ToString();
                                parserstate = TAG_NAME;
                                continue;
                            case TAG_NAME:
                                switch(c)
                                {
                                    case ' ':
                                        parserstate = TAG_SPACE;
                                        break;
                                    case '/':
                                        parserstate = TAG_SLASH;
                                        break;
                                    case '>':
                                        nodedata = "";
                                        parserstate = ELEM_DATA;
                                        break;
                                    default:
                                        nodename = nodename + c.ToString();
                                        break;
                                }
                                // The name ended on ' ', '/' or '>'. The first element becomes
                                // root; later ones are appended to the current node and become
                                // current, so the attributes and text that follow attach to the
                                // new node.
                                if(parserstate != TAG_NAME)
                                {
                                    if(node == null)
                                    {
                                        root = new XMLNode(nodename.ToString());
                                        node = root;
                                        nodename = null;
                                        continue;
                                    }
                                    node.addChild(new XMLNode(nodename.ToString()));
                                    node = node.getLastChild();
                                    nodename = null;
                                    continue;
                                }
                                continue;
                            // Between attributes: spaces are skipped, '>' opens element data, '/'
                            // marks a self-closing tag, and any other character starts an
                            // attribute name.
                            case TAG_SPACE:
                                if(c == '>')
                                {
                                    nodedata = "";
                                    parserstate = ELEM_DATA;
                                    continue;
                                }
                                if(c == '/')
                                {
                                    parserstate = TAG_SLASH;
                                    continue;
                                }
                                if(c == ' ')
                                    continue;
                                attrname = "";
                                attrname = attrname + c.ToString();
                                parserstate = ATTR_NAME;
                                continue;
                            // Runs on the character after '/', which is consumed without being
                            // checked. The self-closed node is finished, so node moves up to its
                            // parent, or parsing ends if it has none.
                            case TAG_SLASH:
                                if(node.getParent() != null)
                                {
                                    node = node.getParent();
                                    parserstate = TAG_CLOSE;
                                    continue;
                                }
                                parserstate = END_OF_DATA;
                                continue;
                            // After a closing tag, everything up to the next '<' is skipped, so
                            // text that follows a child element is never stored.
                            case TAG_CLOSE:
                                if(c != '<')
                                    continue;
                                parserstate = TAG_OPEN;
                                continue;
                            // Every character up to '=' joins the name, spaces included, so `x
                            // ="1"` stores the name "x ".
                            case ATTR_NAME:
                                if(c == '=')
                                {
                                    parserstate = ATTR_EQUAL;
                                    continue;
                                }
                                attrname = attrname + c.ToString();
                                continue;
                            // Skips everything between '=' and a '"'. Only double quotes open a
                            // value.
                            case ATTR_EQUAL:
                                parserstate = (c != '"') ? ATTR_EQUAL : ATTR_1ST_QUOTE;
                                continue;
                            // Runs on the first character inside the quotes; an immediate '"'
                            // gives an empty value.
                            case ATTR_1ST_QUOTE:
                                attrvalue = "";
                                if(c == '"')
                                {
                                    parserstate = ATTR_2ND_QUOTE;
                                    continue;
                                }
                                attrvalue = attrvalue + c.ToString();
                                parserstate = ATTR_VALUE;
                                continue;
                            case ATTR_VALUE:
                                if(c == '"')
                                {
                                    parserstate = ATTR_2ND_QUOTE;
                                    continue;
                                }
                                attrvalue = attrvalue + c.ToString();
                                continue;
                            // The character after the closing quote must be ' ', '/' or '>'.
                            // Anything else sets PARSE_ERROR, but the attribute is still added
                            // below.
                            case ATTR_2ND_QUOTE:
                                switch(c)
                                {
                                    case ' ':
                                        parserstate = TAG_SPACE;
                                        break;
                                    case '/':
                                        parserstate = TAG_SLASH;
                                        break;
                                    case '>':
                                        nodedata = "";
                                        parserstate = ELEM_DATA;
                                        break;
                                    default:
                                        parserstate = PARSE_ERROR;
                                        break;
                                }
                                // Entities are decoded before storage, so "&lt;" in the markup is
                                // stored as '<'.
                                attrvalue = parseEntities(attrvalue);
                                node.addAttribute(attrname, attrvalue);
                                attrname = null;
                                attrvalue = null;
                                continue;
                            case ELEM_DATA:
                                break;
                            default:
                                continue;
                        }
                        // Text accumulates until '<'. It is stored only when that '<' begins a
                        // closing tag; otherwise nodedata is reset. Example: in `<a>x<b/>y</a>`,
                        // "x" is dropped at `<b`, and "y" is skipped in TAG_CLOSE, so a gets no
                        // data.
                        if(c == '<')
                        {
                            if(i + 1 < length && data[i + 1] == '/')
                            {
                                nodedata = parseEntities(nodedata);
                                node.setData(nodedata);
                            }
                            nodedata = null;
                            parserstate = TAG_OPEN;
                        }
                        else
                        {
                            nodedata = nodedata + c.ToString();
                        }
                    }
                }
                nodename = null;
                attrname = null;
                attrvalue = null;
                nodedata = null;
                // PARSE_ERROR is checked only here, after the whole input is read, so one
                // malformed attribute anywhere discards the tree instead of leaving part of it.
                if(parserstate == PARSE_ERROR)
                {
                    root = null;
                }
            }
        }

        /// <summary>
        /// A null tree leaves root null; otherwise root is built from the source root by XMLNode's
        /// copy constructor.
        /// </summary>
        public XMLTree(XMLTree tree)
        {
            if(tree != null)
            {
                root = new XMLNode(tree.root);
            }
            else
            {
                root = null;
            }
        }

        /// <summary>
        /// Same as the tree copy, starting from the given node.
        /// </summary>
        public XMLTree(XMLNode node)
        {
            if(node != null)
            {
                root = new XMLNode(node);
            }
            else
            {
                root = null;
            }
        }

        /// <summary>
        /// Rebuilds indented markup with the preorder walk and two stacks. tagint holds (level,
        /// name) pairs for nodes whose closing tag is still owed. hierint holds (level, layer head,
        /// next sibling) triples for layers to resume. Both stacks insert at index 0, so each group
        /// is pushed in reverse and popped level first.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            List<object> tagint = new List<object>();
            List<object> hierint = new List<object>();
            XMLNode next = root;
            XMLNode hierlayer = next;
            int hier = 0;
            while(next != null)
            {
                // Each node is printed by its own ToString at the current level. Closing tags come
                // only from tagint, and only for nodes that have children.
                builder.Append(next.ToString(hier) + "\n");
                // When more siblings follow, the resume point is pushed before descending. The
                // last sibling of a layer descends without pushing, since nothing in that layer
                // remains to come back to.
                if(next.getNext() != hierlayer)
                {
                    if(next.getChild() != null)
                    {
                        tagint.Insert(0, next.getName());
                        tagint.Insert(0, hier);
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, hierlayer);
                        hierint.Insert(0, hier);
                        next = next.getChild();
                        hierlayer = next;
                        hier++;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null)
                {
                    tagint.Insert(0, next.getName());
                    tagint.Insert(0, hier);
                    next = next.getChild();
                    hierlayer = next;
                    hier++;
                    continue;
                }
                // A leaf that ends its layer: restore the saved level, then close tags from the
                // top of tagint down to that level, indenting two spaces per level. Example: root
                // A with leaf children B and C prints A at level 0 and B and C at level 1. Once
                // C's getNext() returns B, level 0 is popped and "</A>" is written.
                if(hierint.Count > 0)
                {
                    hier = (int)hierint[0];
                    hierint.RemoveAt(0);
                }
                while(tagint.Count > 0)
                {
                    int outhier = (int)tagint[0];
                    tagint.RemoveAt(0);
                    string tag = (string) tagint[0];
                    tagint.RemoveAt(0);
                    for(int i = 0; i < outhier; i++)
                    {
                        builder.Append("  ");
                    }
                    builder.Append("</" + tag + ">\n");
                    if(outhier == hier)
                    {
                        break;
                    }
                }
                // With no saved point left, the close loop ran with the leaf's own level, which no
                // owed tag has, so every remaining tag was closed.
                if(hierint.Count <= 0)
                {
                    break;
                }
                hierlayer = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
            }
            return builder.ToString();
        }

        public XMLNode getRoot()
        {
            return root;
        }

        public void setRoot(XMLNode root)
        {
            this.root = root;
        }

        /// <summary>
        /// Escapes '"', '&amp;', '&lt;', '&gt;' and '=' as named entities, and every character
        /// above 0x7F as a decimal "&amp;#n;". "a&lt;b é" becomes "a&amp;lt;b &amp;#233;". data
        /// must not be null, since its Length is read first.
        /// </summary>
        public static string addEntities(string data)
        {
            StringBuilder builder = new StringBuilder();
            int length = data.Length;
            for(int i = 0; i < length; i++)
            {
                char c = data[i];
                if(c >= 0 && c <= '\u007f')
                {
                    if(c == '"')
                    {
                        builder.Append("&quot;");
                    }
                    else if(c == '&')
                    {
                        builder.Append("&amp;");
                    }
                    else if(c == '<')
                    {
                        builder.Append("&lt;");
                    }
                    else if(c == '>')
                    {
                        builder.Append("&gt;");
                    }
                    else if(c == '=')
                    {
                        builder.Append("&equal;");
                    }
                    else
                    {
                        builder.Append(c);
                    }
                }
                else
                {
                    builder.Append("&#" + ((int) c) + ";");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reverses addEntities: "&amp;#233;" becomes 'é', and "&amp;lt;" becomes '&lt;'. A
        /// recognised name between '&amp;' and ';' appends its character, and any other name
        /// appends nothing. An '&amp;' with no later ';' is reported through Debugger.error, and
        /// null is returned.
        /// </summary>
        public static string parseEntities(string data)
        {
            StringBuilder builder = new StringBuilder();
            int length = data.Length;
            for(int i = 0; i < length; i++)
            {
                char ch = data[i];
                if(ch == '&')
                {
                    int stop = data.IndexOf(';', i);
                    if(stop >= 0 && stop < data.Length)
                    {
                        if(data[i + 1] == '#')
                        {
                            string code = data.Substring(i + 2, stop - (i + 2));
                            // The code between "&#" and ';' is parsed as a decimal number and cast
                            // to a single char.
                            builder.Append((char) int.Parse(code));
                        }
                        else
                        {
                            string ent = data.Substring(i, (stop + 1) - i);
                            if(ent.CompareTo("&quot;") == 0)
                            {
                                builder.Append('"');
                            }
                            else if(ent.CompareTo("&amp;") == 0)
                            {
                                builder.Append('&');
                            }
                            else if(ent.CompareTo("&lt;") == 0)
                            {
                                builder.Append('<');
                            }
                            else if(ent.CompareTo("&gt;") == 0)
                            {
                                builder.Append('>');
                            }
                            else if(ent.CompareTo("&equal;") == 0)
                            {
                                builder.Append('=');
                            }
                        }
                        // Skips past the ';' so the entity's characters are not copied too.
                        i = stop;
                    }
                    else
                    {
                        Debugger.error("XMLTree.parseEntities failed to parse:\n" + data);
                        return null;
                    }
                }
                else
                {
                    builder.Append(ch);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the first node in preorder whose name equals name by CompareTo, which is a
        /// culture-sensitive comparison, or null. hierint holds (layer head, next sibling) pairs,
        /// pushed only when siblings remain. If the start node's getNext() is not itself, its
        /// following siblings are searched as well.
        /// </summary>
        public XMLNode findNode(string name)
        {
            List<object> hierint = new List<object>();
            XMLNode next = root;
            XMLNode hierlayer = next;
            while(next != null)
            {
                string cname = next.getName();
                if(cname != null && cname.CompareTo(name) == 0)
                {
                    return next;
                }
                if(next.getNext() != hierlayer)
                {
                    if(next.getChild() != null)
                    {
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, hierlayer);
                        next = next.getChild();
                        hierlayer = next;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null)
                {
                    next = next.getChild();
                    hierlayer = next;
                    continue;
                }
                if(hierint.Count <= 0)
                {
                    break;
                }
                hierlayer = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
            }
            return null;
        }

        public XMLNode findNodeByAttribute(string attrname, string value)
        {
            return findNodeByAttribute(root, attrname, value);
        }

        /// <summary>
        /// Same walk as the name search, matching getAttribute(attrname) against value. A node
        /// without the attribute yields null and never matches.
        /// </summary>
        public static XMLNode findNodeByAttribute(XMLNode root, string attrname, string value)
        {
            List<object> hierint = new List<object>();
            XMLNode next = root;
            XMLNode hierlayer = next;
            while(next != null)
            {
                string attr = next.getAttribute(attrname);
                if(attr != null && attr.CompareTo(value) == 0)
                {
                    return next;
                }
                if(next.getNext() != hierlayer)
                {
                    if(next.getChild() != null)
                    {
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, hierlayer);
                        next = next.getChild();
                        hierlayer = next;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null)
                {
                    next = next.getChild();
                    hierlayer = next;
                    continue;
                }
                if(hierint.Count <= 0)
                {
                    break;
                }
                hierlayer = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
            }
            return null;
        }

        public List<XMLNode> listNodesByName(string name, bool includeSiblings = false)
        {
            return listNodesByName(root, name, includeSiblings);
        }

        /// <summary>
        /// Collects every matching node in preorder instead of stopping at the first.
        /// </summary>
        public static List<XMLNode> listNodesByName(XMLNode root, string name, bool includeSiblings = false)
        {
            List<object> hierint = new List<object>();
            XMLNode next = root;
            XMLNode hierlayer = next;
            List<XMLNode> results = new List<XMLNode>();
            while(next != null)
            {
                if(next.getName() != null && next.getName().CompareTo(name) == 0)
                {
                    results.Add(next);
                }
                // `|` binds tighter than `&&`, so this reads (next != root || includeSiblings) &&
                // next.getNext() != hierlayer. At the start node with includeSiblings false, the
                // walk goes straight to its children or stops, so the start node's siblings are
                // left out.
                if(next != root | includeSiblings && next.getNext() != hierlayer)
                {
                    if(next.getChild() != null)
                    {
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, hierlayer);
                        next = next.getChild();
                        hierlayer = next;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null)
                {
                    next = next.getChild();
                    hierlayer = next;
                    continue;
                }
                if(hierint.Count <= 0)
                {
                    break;
                }
                hierlayer = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
            }
            return results;
        }

        public List<XMLNode> listNodesByAttribute(string attrname, string value, bool includeSiblings = false)
        {
            return listNodesByAttribute(root, attrname, value, includeSiblings);
        }

        /// <summary>
        /// Attribute counterpart of listNodesByName, with the same sibling guard; only an equal,
        /// non-null attribute value is collected.
        /// </summary>
        public static List<XMLNode> listNodesByAttribute(XMLNode root, string attrname, string value,
            bool includeSiblings = false)
        {
            List<object> hierint = new List<object>();
            XMLNode next = root;
            XMLNode hierlayer = next;
            List<XMLNode> results = new List<XMLNode>();
            while(next != null)
            {
                string attr = next.getAttribute(attrname);
                if(attr != null && attr.CompareTo(value) == 0)
                {
                    results.Add(next);
                }
                if(next != root | includeSiblings && next.getNext() != hierlayer)
                {
                    if(next.getChild() != null)
                    {
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, hierlayer);
                        next = next.getChild();
                        hierlayer = next;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null)
                {
                    next = next.getChild();
                    hierlayer = next;
                    continue;
                }
                if(hierint.Count <= 0)
                {
                    break;
                }
                hierlayer = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
            }
            return results;
        }

        public List<XMLNode> listNodesByMissingAttribute(string attrname, bool includeSiblings = false)
        {
            return listNodesByMissingAttribute(root, attrname, includeSiblings);
        }

        /// <summary>
        /// Collects nodes for which getAttribute returns null, the start node included.
        /// </summary>
        public static List<XMLNode> listNodesByMissingAttribute(XMLNode root, string attrname,
                            bool includeSiblings = false)
        {
            List<object> hierint = new List<object>();
            XMLNode next = root;
            XMLNode hierlayer = next;
            List<XMLNode> results = new List<XMLNode>();
            while(next != null)
            {
                if(next.getAttribute(attrname) == null)
                {
                    results.Add(next);
                }
                if(next != root | includeSiblings && next.getNext() != hierlayer)
                {
                    if(next.getChild() != null)
                    {
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, hierlayer);
                        next = next.getChild();
                        hierlayer = next;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null)
                {
                    next = next.getChild();
                    hierlayer = next;
                    continue;
                }
                if(hierint.Count <= 0)
                {
                    break;
                }
                hierlayer = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
            }
            return results;
        }

        /// <summary>
        /// Instance overloads start at root; without the flag they sort in non-reversed order.
        /// </summary>
        public void sortChildrenByAttribute(string attrname)
        {
            sortChildrenByAttribute(root, attrname);
        }

        public void sortChildrenByAttribute(string attrname, bool reverse)
        {
            sortChildrenByAttribute(root, attrname, reverse);
        }

        public static void sortChildrenByAttribute(XMLNode root, string attrname)
        {
            sortChildrenByAttribute(root, attrname, false);
        }

        /// <summary>
        /// Each node's children are sorted before getChild() is read, so the descent starts at the
        /// new first child and hierlayer names the reordered layer.
        /// </summary>
        public static void sortChildrenByAttribute(XMLNode root, string attrname, bool reverse)
        {
            List<object> hierint = new List<object>();
            XMLNode next = root;
            XMLNode hierlayer = next;

            while(next != null)
            {
                if(next.getChild() != null)
                {
                    next.sortChildrenByAttribute(attrname, reverse);
                }
                if(next.getNext() != hierlayer)
                {
                    if(next.getChild() != null)
                    {
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, hierlayer);
                        next = next.getChild();
                        hierlayer = next;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null)
                {
                    next = next.getChild();
                    hierlayer = next;
                    continue;
                }
                if(hierint.Count <= 0)
                {
                    break;
                }
                hierlayer = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
            }
        }

        public void sortChildrenByNameAndAttribute(string attrname)
        {
            sortChildrenByNameAndAttribute(root, attrname);
        }

        public void sortChildrenByNameAndAttribute(string attrname, bool reverse)
        {
            sortChildrenByNameAndAttribute(root, attrname, reverse);
        }

        public static void sortChildrenByNameAndAttribute(XMLNode root, string attrname)
        {
            sortChildrenByNameAndAttribute(root, attrname, false);
        }

        /// <summary>
        /// Same walk as the attribute sort; each parent's children are ordered by XMLNode's
        /// name-and-attribute sort before descending.
        /// </summary>
        public static void sortChildrenByNameAndAttribute(XMLNode root, string attrname, bool reverse)
        {
            List<object> hierint = new List<object>();
            XMLNode next = root;
            XMLNode hierlayer = next;

            while(next != null)
            {
                if(next.getChild() != null)
                {
                    next.sortChildrenByNameAndAttribute(attrname, reverse);
                }
                if(next.getNext() != hierlayer)
                {
                    if(next.getChild() != null)
                    {
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, hierlayer);
                        next = next.getChild();
                        hierlayer = next;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null)
                {
                    next = next.getChild();
                    hierlayer = next;
                    continue;
                }
                if(hierint.Count <= 0)
                {
                    break;
                }
                hierlayer = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
            }
        }

        /// <summary>
        /// Counts levels with the root as 1. Example: A containing B containing C gives 3. With a
        /// filter, only nodes whose boolean attribute named filter is true are descended into. If A
        /// passes and B fails, the depth is 2.
        /// </summary>
        public int getDepth(string filter = null)
        {
            XMLNode next = root;
            XMLNode node = next;
            List<object> hierint = new List<object>();
            // An empty tree has depth 0.
            int hier = (next != null) ? 1 : 0;
            int depth = hier;
            while(next != null)
            {
                if(next.getNext() != node)
                {
                    if(next.getChild() != null && (filter == null || next.getBooleanAttribute(filter)))
                    {
                        // Saves the level along with the layer, so returning from a deep subtree
                        // sets the level back correctly.
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, node);
                        hierint.Insert(0, hier);
                        next = next.getChild();
                        node = next;
                        hier++;
                        if(hier <= depth)
                        {
                            continue;
                        }
                        depth = hier;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null && (filter == null || next.getBooleanAttribute(filter)))
                {
                    next = next.getChild();
                    node = next;
                    hier++;
                    if(hier > depth)
                    {
                        depth = hier;
                        continue;
                    }
                    continue;
                }
                if(hierint.Count <= 0)
                {
                    break;
                }
                hier = (int) hierint[0];
                hierint.RemoveAt(0);
                node = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                // Climbing out of a finished layer restores the depth saved on entry, which keeps
                // hier equal to the depth of next.
            }
            return depth;
        }

        /// <summary>
        /// Returns all nodes in preorder, so each parent comes before its descendants. The filter
        /// prunes descent as in getDepth: a node that fails it is listed, but its subtree is not.
        /// </summary>
        public List<XMLNode> getNodeList(string filter = null)
        {
            XMLNode next = root;
            XMLNode node = next;
            List<object> hierint = new List<object>();
            List<XMLNode> results = new List<XMLNode>();
            while(next != null)
            {
                results.Add(next);
                if(next.getNext() != node)
                {
                    if(next.getChild() != null && (filter == null || next.getBooleanAttribute(filter)))
                    {
                        hierint.Insert(0, next.getNext());
                        hierint.Insert(0, node);
                        next = next.getChild();
                        node = next;
                        continue;
                    }
                    next = next.getNext();
                    continue;
                }
                if(next.getChild() != null && (filter == null || next.getBooleanAttribute(filter)))
                {
                    next = next.getChild();
                    node = next;
                    continue;
                }
                if(hierint.Count <= 0)
                {
                    break;
                }
                node = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
                next = (XMLNode) hierint[0];
                hierint.RemoveAt(0);
            }
            return results;
        }

    }

}
