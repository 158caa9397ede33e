/*
 * Holds a creature's conversation reference: either a file name that is loaded on demand or a tree
 * given directly, plus the current entry id and an optional alias. getData loads the file the
 * first time it is needed, trying a Chinese folder first for the Chinese locale, and fills in the
 * entry from the tree's root when none is set. setFile drops any loaded tree so the next getData
 * reloads it. Only file, entry and alias are written to and read back from XML.
 */
using System;

using Jaldalin.Utils;
using Jaldalin.XML;

namespace Rogue.Logic.Creatures
{
	public class Dialogue : Extensible
	{
		//******************************************************************************
		private String file;
		private String entry;
		private XMLTree data;
		private String alias;

		//******************************************************************************
		public Dialogue( String file )
		{
			this.file = file;
		}

		//******************************************************************************
		public Dialogue( XMLTree data )
		{
			this.data = data;
		}

		//******************************************************************************
		public Dialogue( Dialogue dialogue )
		{
			if( dialogue.file != null )
			{
				file = String.Copy( dialogue.file );
			}
			else
			{
				// The tree is shared only when there is no file; a copy made from a file loads it
				// again on its own first getData.
				data = dialogue.data;
			}
			if( dialogue.entry != null )
			{
				entry = String.Copy( dialogue.entry );
			}
			if( dialogue.alias != null )
			{
				alias = String.Copy( dialogue.alias );
			}
		}

		//******************************************************************************
		public Dialogue( XMLNode node )
		{
			fromXMLNode( node );
		}

		//******************************************************************************
		public override String ToString()
		{
			return "Dialogue [file: " + file + ", entry: " + entry + "]";
		}

		//******************************************************************************
		public XMLTree toXMLTree()
		{
			return new XMLTree( "<dialogue" + XMLAttribute.toString( "file", file ) + XMLAttribute.toString( "entry", entry )+ XMLAttribute.toString( "alias", alias ) + "/>\n" );
		}

		//******************************************************************************
		public void fromXMLNode( XMLNode node )
		{
			if( node != null )
			{
				setFile( node.getAttribute( "file" ) );
				setEntry( node.getAttribute( "entry" ) );
				setAlias( node.getAttribute( "alias" ) );
			}
		}

		//******************************************************************************
		public new String getFile()
		{
			// The new modifier hides the Extensible member of the same name, so a call made
			// through an Extensible reference does not reach this method.
			return file;
		}

		//******************************************************************************
		public new String getEntry()
		{
			return entry;
		}

		//******************************************************************************
		public XMLTree getData()
		{
			if( data == null )
			{
				// A failed Chinese lookup, or any other locale, falls back to the plain dialogues
				// folder. If that also returns null, data stays null and the load is tried again
				// on the next call.
				if (Localization.isChinese())
				{
					data = Singletons.readModableData(file, "dialogues/Chinese");
				}
				if (data == null)
				{
					data = Singletons.readModableData(file, "dialogues");
				}
			}
			if( data != null && entry == null )
			{
				// An entry that is already set, for example one restored from XML, takes
				// precedence over the root's entry attribute.
				entry = data.getRoot().getAttribute("entry");
			}
			return data;
		}

		//******************************************************************************
		public String getAlias()
		{
			// Looks the alias up among localized creature names and returns the raw alias when no
			// translation is found.
			String text = Localization.getString( StrCat.CreatureNames, alias );
			if( text != null )
			{
				return text;
			}
			return alias;
		}

		//******************************************************************************
		public new void setFile( String file )
		{
			// The literal text "null" is treated as a missing value, as it is in setEntry and
			// setAlias. data is always cleared so that a changed file takes effect on the next
			// getData.
			if( file != null && file.CompareTo( "null" ) != 0 )
			{
				this.file = file;
			}
			else
			{
				this.file = null;
			}
			data = null;
		}

		//******************************************************************************
		public new void setEntry( String entry )
		{
			if( entry != null && entry.CompareTo( "null" ) != 0 )
			{
				this.entry = entry;
			}
			else
			{
				this.entry = null;
			}
		}

		//******************************************************************************
		public void setAlias( String alias )
		{
			if( alias != null && alias.CompareTo( "null" ) != 0 )
			{
				this.alias = alias;
			}
			else
			{
				this.alias = null;
			}
		}

		//******************************************************************************
		public bool contains( String entry )
		{
			// Checks only the tree already held, without loading it, so it returns false until
			// getData or a tree constructor has supplied data.
			if( data != null && data.findNodeByAttribute( "id", entry ) != null )
			{
				return true;
			}
			return false;
		}
	}
}
