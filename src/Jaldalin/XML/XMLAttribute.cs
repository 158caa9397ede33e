/*
 * Holds one name-value pair for an XML element and renders it as attribute text with a leading
 * space. The instance ToString escapes the value through XMLTree.addEntities. The static toString
 * overloads write the value unescaped and return an empty string when the name, or a string value,
 * is null. Two helpers join and split comma-separated lists.
 */
using System;
using System.Collections.Generic;

namespace Jaldalin.XML
{
    public class XMLAttribute
    {
        private string name;
        private string value;

        public XMLAttribute(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// A null source gives an attribute whose name and value are both null.
        /// </summary>
        public XMLAttribute(XMLAttribute attribute)
        {
            if (attribute != null)
            {
                if (attribute.name != null)
                    this.name = String.Copy(attribute.name);
                else
                    this.name = null;

                if (attribute.value != null)
                    this.value = String.Copy(attribute.value);
                else
                    this.value = null;
            }
            else
            {
                this.name = null;
                this.value = null;
            }
        }

        public override String ToString()
        {
			// For name "id" and value "a" this yields ` id="a"`. The leading space lets callers
			// append it directly after the tag name.
			return " " + name + "=\"" + XMLTree.addEntities(value) + "\"";
        }

        //Getters

        public string getName()
        {
            return name;
        }

        public string getValue()
        {
            return value;
        }

        //Setters

        public void setName(string name)
        {
            this.name = name;
        }

        public void setValue(string value)
        {
            this.value = value;
        }

        public static String toString(String name, String value)
        {
            if (name != null && value != null)
                return " " + name + "=\"" + value + "\"";
            else
                return "";
        }

        /// <summary>
        /// bool.ToString writes "True" or "False" with a capital letter, which
        /// XMLNode.getBooleanAttribute accepts as true.
        /// </summary>
        public static String toString(String name, bool value)
        {
            if (name != null)
                return " " + name + "=\"" + value.ToString() + "\"";
            else
                return "";
        }

        public static String toString(String name, int value)
        {
            if (name != null)
                return " " + name + "=\"" + value + "\"";
            else
                return "";
        }

        public static String toString(String name, long value)
        {
            if (name != null)
                return " " + name + "=\"" + value + "\"";
            else
                return "";
        }

        /// <summary>
        /// Concatenation formats the double with the current culture, so the decimal separator can
        /// differ between machines.
        /// </summary>
        public static String toString(String name, double value)
        {
            if (name != null)
                return " " + name + "=\"" + value + "\"";
            else
                return "";
        }

        public static String listTostring(List<string> list)
        {
            String str = "";
            if (list != null)
            {
                int size = list.Count;
                for (int j = 0; j < size; j++)
                {
                    // Only the last item gets no trailing comma, so ["a","b","c"] becomes "a,b,c".
                    // A null or empty list gives "".
                    if (j == size - 1)
                    	str += list[j];
            		else
                    	str = str + list[j] + ",";
                }
            }
            return str;
        }

        public static List<string> stringToList(String str)
        {
            List<string> list = new List<string>();
            // A null or empty input returns an empty list rather than one holding a single empty
            // string.
            if (str != null && str.Length > 0)
            {
				// Empty fields are kept, so "a,,b" gives three entries. Items that contain commas
				// do not survive a round trip through listTostring.
				String[] strarray = str.Split(new Char[] {','});
                if (strarray != null)
                {
                    int size = strarray.Length;
                    for (int j = 0; j < size; j++)
                        list.Add(strarray[j]);
                }
            }
            return list;
        }
	}
}
