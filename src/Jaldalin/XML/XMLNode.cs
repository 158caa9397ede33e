using System;
using System.Collections.Generic;
using System.Text;

namespace Jaldalin.XML
{
    public class XMLNode
    {
        private List<XMLAttribute> attributes;	// list of name-value pairs
        private XMLNode parent;					// parent node
        private XMLNode child;					// first child node
        private XMLNode next;					// next sibling node
        private XMLNode prev;					// prev sibling node
        private string name;					// node name
        private string data;					// node text

        //Constructors

        public XMLNode()
        {
            attributes = new List<XMLAttribute>();
            parent = child = null;
            next = prev = this;
            name = data = null;
        }

        public XMLNode(String name)
        {
            attributes = new List<XMLAttribute>();
            parent = child = null;
            next = prev = this;
            this.name = name;
            data = null;
        }

        public XMLNode(XMLNode node)
        {
            attributes = new List<XMLAttribute>();
            parent = child = null;
            next = prev = this;
            name = data = null;
            if (node != null)
            {
                int size = node.attributes.Count;
                for (int j = 0; j < size; j++)
                    attributes.Add(new XMLAttribute(node.attributes[j]));
                if (node.name != null)
                    name = String.Copy(node.name);
                if (node.data != null)
                    data = String.Copy(node.data);
                if (node.child != null)
                {
                    XMLNode c = node.child;
                    // Counts first and loops that many times, because the new node gets its own
                    // ring and has no head to stop at.
                    int count = node.countChildren();
                    for (int j = 0; j < count; j++)
                    {
                        addChild(new XMLNode(c));
                        c = c.next;
                    }
                }
            }
        }

        //Comparator methods

        public int CompareTo(XMLNode node)
        {
            // Order and equality come from the serialized opening tag with attributes, so two
            // nodes with the same tag but different children compare equal.
            return this.ToString().CompareTo(node.ToString());
        }

        public int CompareTo(String str)
        {
            return ToString().CompareTo(str);
        }

        public bool Equals(String name)
        {
            return CompareTo(name) == 0;
        }

        public bool Equals(XMLNode node)
        {
            return CompareTo(node.ToString()) == 0;
        }

        public override String ToString()
        {
            return ToString(0);
        }

        public String ToString(int depth)
        {
            StringBuilder buf = new StringBuilder();

            for (int j = 0; j < depth; j++)
                buf.Append("  ");
            buf.Append("<" + name);
            int size = attributes.Count;
            for (int j = 0; j < size; j++)
                buf.Append(attributes[j].ToString());

            // Text is written only for leaf nodes. A node with children gets just its opening tag,
            // and children and closing tags are left to the caller. An element with neither text
            // nor children self-closes.
            if (data != null && child == null)
            {
                buf.Append(">" + XMLTree.addEntities(data));
                buf.Append("</" + name + ">");
            }
            else
            {
                if (child != null)
                    buf.Append(">");
                else
                    buf.Append("/>");
            }
            return buf.ToString();
        }

        #region Getters

        /**
         * Returns parent node
         */

        public XMLNode getParent()
        {
            return parent;
        }

        /**
         * Returns first child node
         */

        public XMLNode getChild()
        {
            return child;
        }

        /**
         * Returns next sibling node
         */

        public XMLNode getNext()
        {
            return next;
        }

        /**
         * Returns previous sibling node
         */

        public XMLNode getPrev()
        {
            return prev;
        }

        /**
         * Returns node name
         */

        public String getName()
        {
            return name;
        }

        /**
         * Returns node text
         */

        public String getData()
        {
            return data;
        }

        /**
         * Returns number of attributes
         */

        public int getAttributeCount()
        {
            return attributes.Count;
        }

        /**
         * Returns list of node attributes
         */

        public String[,] getAttributes()
        {
            if (attributes.Count > 0)
            {
                String[,] result = new String[attributes.Count, 2];
                for (int j = 0; j < attributes.Count; j++)
                {
                    XMLAttribute attr = attributes[j];
                    result[j, 0] = attr.getName();
                    result[j, 1] = attr.getValue();
                }
                return result;
            }
            else
                return null;
        }

        /**
         * Returns value of attribute with given attrname
         * @return null if there is no an attribute with the given attrname
         */

        public String getAttribute(String attrname)
        {
            int size = attributes.Count;
            for (int j = 0; j < size; j++)
            {
                XMLAttribute attr = attributes[j];
                // Name matching is exact and case-sensitive. attrname must not be null, or
                // CompareTo throws.
                if (attrname.CompareTo(attr.getName()) == 0)
                    return attr.getValue();
            }
            return null;
        }

        /**
         * Returns int value of attribute with given attrname
         * @return int.MinValue if there is no an attribute with the 
         * given attrname, or the attributes value could not be converted
         * to an int value
         */

        public int getIntAttribute(String attrname)
        {
            String value = getAttribute(attrname);
            try
            {
                // Parse uses the current culture, and a missing attribute (null) throws. Both are
                // turned into the MinValue sentinel, so a stored MinValue cannot be told apart
                // from failure.
                return Int32.Parse(value);
            }
            catch
            {
                return int.MinValue;
            }
        }

        /**
         * Returns long value of attribute with given attrname
         * @return long.MinValue if there is no an attribute with the 
         * given attrname, or the attributes value could not be converted
         * to a long value
         */

        public long getLongAttribute(String attrname)
        {
            String value = getAttribute(attrname);
            try
            {
                return Int64.Parse(value);
            }
            catch
            {
                return long.MinValue;
            }
        }

        /**
         * Returns double value of attribute with given attrname
         * @return double.MinValue if there is no an attribute with the 
         * given attrname, or the attributes value could not be converted
         * to a double value
         */

        public double getDoubleAttribute(String attrname)
        {
            String value = getAttribute(attrname);
            try
            {
                return Double.Parse(value);
            }
            catch
            {
                return double.MinValue;
            }
        }

        /**
         * Returns boolean value of attribute with given attrname
         * @return false if there is no an attribute with the specified
         * attrname, or the attributes value is not "true"
         */

        public bool getBooleanAttribute(String attrname)
        {
            String value = getAttribute(attrname);
            if (value != null)
            {
                // Only the spellings "true" and "True" count as true. "TRUE" and "1" return false.
                if (value.CompareTo("true") == 0 || value.CompareTo("True") == 0)
                    return true;
            }
            return false;
        }

        /**
         * Returns user-defined child node
         */

        public XMLNode getChild(int index)
        {
            if (child != null)
            {
                // Any negative index returns the last child, which is head.prev in the circular
                // list.
                if (index < 0)
                    return child.prev;
                else if (index == 0)
                    return child;
                else
                {
                    XMLNode c = child;
                    for (int j = 0; j < index; j++)
                    {
                        c = c.next;
                        // Wrapping back to the head means index is greater than or equal to the
                        // child count, so the result is null instead of cycling.
                        if (c == child)
                            return null;
                    }
                    if (c != child)
                        return c;
                    else
                        return null;
                }
            }
            else
                return null;
        }

        /**
         * Returns last child node
         */

        public XMLNode getLastChild()
        {
            return getChild(-1);
        }

        #endregion

        #region Setters

        /**
         * Sets parent node of this node
         */

        public void setParent(XMLNode parent)
        {
            this.parent = parent;
        }

        /**
         * Sets child node of this node
         */

        public void setChild(XMLNode child)
        {
            this.child = child;
            if (child != null)
                child.parent = this;
        }

        /**
         * Sets name of this node
         */

        public void setName(String name)
        {
            this.name = name;
        }

        /**
         * Sets text of this node
         */

        public void setData(String data)
        {
            this.data = data;
        }

        /**
         * Sets attributes of this node
         * old attributes will be removed
         */

        public void setAttributes(String[][] attributes)
        {
            this.attributes.Clear();
            // Each inner array must hold at least two entries, name then value.
            for (int j = 0; j < attributes.Length; j++)
                addAttribute(attributes[j][0], attributes[j][1]);
        }

        /**
         * Sets an attribute value with given attrname
         */

        public void setAttribute(String attrname, String value)
        {
            int size = attributes.Count;
            for (int j = 0; j < size; j++)
            {
                XMLAttribute attr = attributes[j];
                if (attrname.CompareTo(attr.getName()) == 0)
                {
                    // Replaces only the first match with a new attribute object, and does nothing
                    // if none exists.
                    attributes[j] = new XMLAttribute(attrname, value);
                    return;
                }
            }
        }

        /**
         * Sets an attribute name with given attrname
         */

        public void setAttributeName(String attrname, String name)
        {
            int size = attributes.Count;
            for (int j = 0; j < size; j++)
            {
                XMLAttribute attr = attributes[j];
                if (attrname.CompareTo(attr.getName()) == 0)
                {
                    attr.setName(name);
                    return;
                }
            }
        }

        #endregion

        #region Attribute methods

        /**
         * Adds a new attribute
         * no check to make sure there is not already an attribute with this name
         */

        public void addAttribute(String attrname, String value)
        {
            attributes.Add(new XMLAttribute(attrname, value));
        }

        /**
         * Add a list of attributes
         * no check to make sure there is not already an attribute with this name
         */

        public void addAttributes(String[,] attributes)
        {
            if (attributes != null)
            {
                for (int j = 0; j < attributes.GetLength(0); j++)
                    this.attributes.Add(new XMLAttribute(attributes[j, 0], attributes[j, 1]));
            }
        }

        /**
         * Sets an attribute with given attribute name if it exists,
         * otherwith add it
         * before calling this, one should check whether attribute exists or not
         * by using getAttribute method. If the attribute is not existing, the method
         * will automatically add new one anyway.
         */

        public void setOrAddAttribute(String attrname, String value)
        {
            if (getAttribute(attrname) != null)
                setAttribute(attrname, value);
            else
                addAttribute(attrname, value);
        }

        /**
         * Removes an attribute with given attrname
         * @return attribute value if succeeded, null otherwise
         */

        public String removeAttribute(String attrname)
        {
            int size = attributes.Count;
            for (int j = 0; j < size; j++)
            {
                XMLAttribute attr = attributes[j];
                if (attrname.CompareTo(attr.getName()) == 0)
                {
                    attributes.Remove(attr);
                    return attr.getValue();
                }
            }
            return null;
        }

        #endregion

        #region Parent-Child methods

        /** 
         * Adds a new child node as the last child
         */

        public void addChild(XMLNode node)
        {
            addChild(node, -1);
        }

        /**
         * Adds a new child node at the specified position.
         * index = 0 for the first, -1 for the last 
         */

        public void addChild(XMLNode node, int index)
        {
            // The first child forms a ring of one. Any next/prev links the node held before are
            // overwritten, but it is not unlinked from a previous parent.
            if (child == null)
            {
                node.parent = this;
                node.next = node.prev = node;
                child = node;
            }
            else
            {
                // Negative indices and 0 both splice before the head, which in a ring is also
                // after the last node. Only index 0 then moves the head, so -1 appends and 0
                // prepends.
                if (index <= 0)
                {
                    node.parent = this;
                    node.next = child;
                    node.prev = child.prev;
                    child.prev.next = node;
                    child.prev = node;
                    if (index == 0)
                        child = node;
                }
                else
                {
                    XMLNode c = child;
                    for (int j = 0; j < index; j++)
                    {
                        c = c.next;
                        // An index at or past the child count wraps back to the head. The node is
                        // then appended as the last child.
                        if (c == child)
                        {
                            node.parent = this;
                            node.next = child;
                            node.prev = child.prev;
                            child.prev.next = node;
                            child.prev = node;
                            return;
                        }
                    }
                    // Inserts before the node reached after index steps, so the new node ends up
                    // at exactly that index.
                    node.parent = this;
                    node.next = c;
                    node.prev = c.prev;
                    c.prev.next = node;
                    c.prev = node;
                }
            }
        }

        /**
         * Removes specified child node
         */

        public void removeChild(XMLNode node)
        {
            if (node != null && node.next != null && node.prev != null)
            {
                // A node whose links point to itself is treated as the only child. The head is
                // cleared without checking that this node is it.
                if (node.next == node && node.prev == node) //only one child
                {
                    child = null;
                    return;
                }
                else
                {
                    // The head moves forward before unlinking, so the parent never keeps a pointer
                    // to the removed node. The removed node keeps its parent and its old
                    // next/prev.
                    if (child == node)
                        child = node.next;
                    node.prev.next = node.next;
                    node.next.prev = node.prev;
                }
            }
        }

        /**
         * Removes first user-defined child node
         */

        public XMLNode removeChild(String name)
        {
            XMLNode node = findChild(name);
            removeChild(node);
            return node;
        }

        /**
         * Removes a user-defined child node
         */

        public XMLNode removeChild(int index)
        {
            XMLNode node = getChild(index);
            removeChild(node);
            return node;
        }

        /**
         * Removes first child node
         */

        public XMLNode removeFirstChild()
        {
            return removeChild(0);
        }

        /**
         * Removes last child node
         */

        public XMLNode removeLastChild()
        {
            return removeChild(-1);
        }

        /**
         * Removes first child node with given attribute
         */

        public XMLNode removeChildByAttribute(String attrname, String value)
        {
            XMLNode node = findChildByAttribute(attrname, value);
            removeChild(node);
            return node;
        }

        /**
         * Returns an index of a child node starting with zero,
         * or -1 if not exist
         */

        public int indexOf(XMLNode node)
        {
            if (child != null)
            {
                XMLNode c = child;
                int index = 0;
                // Walks the ring at most once. The c.next != child check stops the walk at the
                // last node, so a node not in this list gives -1.
                while (c != node && c.next != child)
                {
                    c = c.next;
                    index++;
                }
                if (c == node)
                    return index;
            }
            return -1;
        }

        /**
         * Returns a child node with specified name,
         * or null if not exist
         */

        public XMLNode findChild(String name)
        {
            if (child != null && name != null)
            {
                XMLNode c = child;
                do
                {
                    if (c.name != null && c.name.CompareTo(name) == 0)
                        return c;
                    c = c.next;
                } while (c != child);
            }
            return null;
        }

        /**
         * Returns a child node with attribute
         */

        public XMLNode findChildByAttribute(String attrname, String value)
        {
            if (child != null && attrname != null && value != null)
            {
                XMLNode c = child;
                do
                {
                    String attrValue = c.getAttribute(attrname);
                    if (attrValue != null && attrValue.CompareTo(value) == 0)
                        return c;
                    c = c.next;
                } while (c != child);
            }
            return null;
        }

        /**
         * Returns a child node with attributes
         */

        public XMLNode findChildByAttributes(String[] attrnames, String[] values)
        {
            if (child != null && attrnames != null && values != null)
            {
                XMLNode c = child;
                do
                {
                    int count = 0;
                    for (int j = 0; j < attrnames.Length; j++)
                    {
                        String attrValue = c.getAttribute(attrnames[j]);
                        if (attrValue != null && attrValue.CompareTo(values[j]) == 0)
                            count++;
                    }
                    // An empty attrnames array matches the head child at once. values must be at
                    // least as long as attrnames.
                    if (count == attrnames.Length)
                        return c;
                    c = c.next;
                } while (c != child);
            }
            return null;
        }

        /** 
         * Returns first node in child list finding by given attribute
         */

        XMLNode findFirstChildByAttribute(String attrname)
        {
            return findFirstChildByAttribute(attrname, child);
        }

        /** 
         * Returns first node added after a node in child list finding by given attribute
         */

        XMLNode findFirstChildByAttribute(String attrname, XMLNode begin)
        {
            if (begin != null)
            {
                XMLNode first = null;
                // Scans from begin up to the list head. It keeps the earliest node with the
                // smallest attribute value by ordinal string comparison, and skips nodes without
                // it.
                XMLNode n = begin;
                do
                {
                    String value = n.getAttribute(attrname);
                    if (value != null)
                    {
                        if (first != null)
                        {
                            String firstValue = first.getAttribute(attrname);
                            if (value.CompareTo(firstValue) < 0)
                                first = n;
                        }
                        else
                            first = n;
                    }
                    n = n.next;
                } while (n != child);

                return first;
            }
            return null;
        }

        /** 
         * Returns first node in child list finding by given name and attribute
         */

        XMLNode findFirstChildByNameAndAttribute(String name, String attrname)
        {
            return findFirstChildByNameAndAttribute(name, attrname, child);
        }

        /** 
         * Returns first node added after a node in child list finding by given name and attribute
         */

        XMLNode findFirstChildByNameAndAttribute(String name, String attrname, XMLNode begin)
        {
            if (begin != null)
            {
                XMLNode first = null;
                XMLNode n = begin;
                do
                {
                    // The value of name is compared without a null check, so name must not be null
                    // here.
                    if (n.getName() != null && n.getName().CompareTo(name) == 0)
                    {
                        String value = n.getAttribute(attrname);
                        if (value != null)
                        {
                            if (first != null)
                            {
                                String firstValue = first.getAttribute(attrname);
                                if (value.CompareTo(firstValue) < 0)
                                    first = n;
                            }
                            else
                                first = n;
                        }
                    }
                    n = n.next;
                } while (n != child);

                return first;
            }
            return null;
        }

        /** 
         * Sorts children nodes alphabetical order(ascending order) found by given attribute name
         */

        public void sortChildrenByAttribute(String attrname)
        {
            sortChildrenByAttribute(attrname, false);
        }

        /** 
         * Sorts children nodes found by given attribute name
         */

        public void sortChildrenByAttribute(String attrname, bool reverse)
        {
            // Puts the child with the smallest value first by making it the head of the ring, not
            // by moving it. Children without the attribute still take part in the ring order.
            XMLNode first = findFirstChildByAttribute(attrname);
            if (first != null)
            {
                child = first;
                int size = countChildren();
                XMLNode current = first.next;
                // Runs size - 2 passes. Each pass picks the smallest remaining value from current
                // up to the end of the ring and swaps it into current's slot. After that, current
                // moves to the slot following the one just filled.
                for (int j = 0; j < size - 2; j++)
                {
                    // Searches from current only up to the original head, because the loop in
                    // findFirstChildByAttribute stops when it reaches child.
                    XMLNode next = findFirstChildByAttribute(attrname, current);
    	            if (next != null && current != next)
                    {
                        swapChildren(current, next);
                        current = next.next;
                    }
                    else
                    {
                        current = current.next;
                    }
                }
            }
            // Reverses even when no child has the attribute, so reverse=true always flips the
            // current order.
            if (reverse)
                reverseChildren();
        }

        /** 
         * Sorts children nodes alphabetical order(ascending order) found by given nodename, attribute pair
         */

        public void sortChildrenByNameAndAttribute(String attrname)
        {
            sortChildrenByNameAndAttribute(attrname, false);
        }

        /** 
         * Sorts children nodes found by given nodename, attribute pair
         */

        public void sortChildrenByNameAndAttribute(String attrname, bool reverse)
        {
            if (child != null)
            {
                int j;

                XMLNode c = child;
                int size = countChildren();

                //Sorting node name
                List<string> sortedNames = new List<string>();
                for (j = 0; j < size; j++)
                {
                    String name = c.getName();
                    if (name != null && c.getAttribute(attrname) != null)
                    {
                        int l = sortedNames.Count;
                        for (int k = 0; k < l; k++)
                        {
                            if (name.CompareTo(sortedNames[k]) < 0)
                            {
                                sortedNames.Insert(k, name);
                                break;
                            }
                        }
                        // If no insert happened, the count is unchanged, so the name sorts last
                        // and is appended. A duplicate name is inserted again before any larger
                        // entry, so repeats stay adjacent.
                        if (sortedNames.Count == l) //New comer!
                            sortedNames.Add(name);
                    }
                    c = c.next;
                }

                if (sortedNames.Count > 0)
                {
                    if (reverse)
                    	sortedNames.Reverse();

                    size = sortedNames.Count;
					// One slot is filled for each sorted name; children without the attribute end
					// up after them.
					String nodename = sortedNames[0];

                    XMLNode first = findFirstChildByNameAndAttribute(nodename, attrname);

                    if (first != null)
                    {
                        child = first;

                        XMLNode current = first.next;
                        for (j = 1; j < size; j++)
                        {
                            nodename = sortedNames[j];
                            c = findFirstChildByNameAndAttribute(nodename, attrname, current);

                            if (c != null && current != c)
                            {
                                swapChildren(current, c);
                                current = c.next;
                            }
                            else
                            {
                                current = current.next;
                            }
                        }
                    }
                }
            }
        }

        /** 
         * Reverses the order of children nodes
         */

        public void reverseChildren()
        {
            if (child != null)
            {
                // The old last child becomes the head. Pairs are then swapped outward from both
                // sides of it, (size-1)/2 times. Example: for 5 children A..E the head becomes E,
                // and two swaps give E D C B A.
                child = child.prev;
                XMLNode c1 = child.prev;
                XMLNode c2 = child.next;
                int size = countChildren();
                // With one child, (1-1)/2 is 0, so only the head pointer moves.
                for (int j = 0; j < (size - 1) / 2; j++)
                {
                    XMLNode tmp1 = c1.prev;
                    XMLNode tmp2 = c2.next;
                    swapChildren(c2, c1);
                    c1 = tmp1;
                    c2 = tmp2;
                }
            }
        }

        /**
         * Returns number of children of this node
         */

        public int countChildren()
        {
            if (child != null)
            {
                int count = 1;
                XMLNode current = child.next;
                while (current != child)
                {
                    current = current.next;
                    count++;
                }
                return count;
            }
            else
                return 0;
        }

        /**
         * Returns depth of this node from the root node
         */

        public int getDepth()
        {
            int depth = 0;
            XMLNode current = this;
            while (current.parent != null)
            {
                current = current.parent;
                depth++;
            }
            return depth;
        }

        #endregion

        /// <summary>
        /// Relinks two nodes of the same circular sibling list in place. Adjacent nodes need their
        /// own branches, because the general branch would make a node point to itself when c1 and
        /// c2 are neighbours. It does not touch the parent's first-child pointer.
        /// </summary>
        void swapChildren(XMLNode c1, XMLNode c2)
        {
            if (c1.next == c2)
            {
                c1.prev.next = c2;
                c2.next.prev = c1;
                c2.prev = c1.prev;
                c1.next = c2.next;
                c2.next = c1;
                c1.prev = c2;
            }
            else if (c1.prev == c2)
            {
                c1.next.prev = c2;
                c2.prev.next = c1;
                c2.next = c1.next;
                c1.prev = c2.prev;
                c2.prev = c1;
                c1.next = c2;
            }
            else
            {
                c1.prev.next = c2;
                c1.next.prev = c2;
                c2.prev.next = c1;
                c2.next.prev = c1;
                XMLNode next = c1.next;
                c1.next = c2.next;
                c2.next = next;
                XMLNode prev = c1.prev;
                c1.prev = c2.prev;
                c2.prev = prev;
            }
        }
    }
}
