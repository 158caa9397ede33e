/*
 * Runs a full-screen editor for the translation files kept under the locales folder, using one
 * TreeAnim to show three lists in turn. With no locale open (strings is null), the tree lists the
 * files, and popup menus create, rename, copy, delete, update, verify or activate them. Opening a
 * file swaps the tree for that locale's categories, then for one category's entries; choosing an
 * entry hides the tree and shows text fields for the entry's local text and its option children.
 * The mode field, together with strings and file, records which view is shown, and
 * handleInputEvent routes action, key, tree, menu and focus events by it. Scroll positions and the
 * chosen category are stored on the way in, so going back restores the earlier list.
 */
using System;
using System.Text;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Jaldalin.XML;

namespace Rogue.Gfx.Screens
{
  public class LocaleEditor: LayerAnim, InputListener
  {
    /// <summary>
    /// Number of text fields built. An entry uses one field for itself plus one per child, so an
    /// entry with more than five children shows fields only for its first five.
    /// </summary>
    private const int MAX_LINES = 6;

    /// <summary>
    /// Folder name passed to every Singletons asset call in this class, so listing, reading,
    /// writing, renaming, copying, deleting and verifying all act on the same location.
    /// </summary>
    private static string MOD_PATH = "locales";

    /// <summary>
    /// Create, Rename and Copy apply while the file-name input is open. SelectCategory, SelectEntry
    /// and EditEntry apply while a locale is open. Undefined is both the starting value and the
    /// value set when the file-name input loses focus.
    /// </summary>
    private enum EditorMode
    {
      Undefined = 0,
      Create = 1,
      Rename = 2,
      Copy = 3,
      SelectCategory = 4,
      SelectEntry = 5,
      EditEntry = 6
    };

    /// <summary>
    /// Name of the open locale file. It is set only after a read or update succeeds, and it is
    /// cleared together with strings when the editor goes back to the file list.
    /// </summary>
    private string file;
    /// <summary>
    /// Parsed tree of the open locale: root, then category nodes, then entry nodes with id, value
    /// and local attributes, then option children. handleInputEvent treats a non-null value as
    /// meaning that a locale is open.
    /// </summary>
    private XMLTree strings;
    private EditorMode mode;

    private TreeAnim treeAnim;
    private InputAnim inputAnim;
    private TextAnim inputLabel;
    private InputAnim[] textInputAnims;
    private TextAnim[] textInputLabels;
    private MenuAnim fileTreeCabinetMenu;
    private MenuAnim fileTreeDocumentMenu;
    private MenuAnim editorCabinetMenu;
    private MenuAnim editorDocumentMenu;
    private ButtonAnim returnButton;

    /// <summary>
    /// Name of the category whose entries are listed. showCategories uses it to reselect that
    /// category on return and then clears it.
    /// </summary>
    private string selectedCategory;
    /// <summary>
    /// Scroll position of the category list. showEntries saves it on the way in and showCategories
    /// restores it.
    /// </summary>
    private int categoryListFirstLine;
    /// <summary>
    /// Scroll position of the entry list. Reset on load and on return to categories, so it survives
    /// only repeated edits within one category.
    /// </summary>
    private int entryListFirstLine;

    public LocaleEditor(): base("LocaleEditor", 0, 0, AnimObject.screenWidth, AnimObject.screenHeight, AnimObject.Align.TopLeft)
    {
      setClickable(true);
      setVisible(false);

      // The single tree reused for the file list, the category list and the entry list; each view
      // rebuilds it through setTree.
      treeAnim = new TreeAnim("TreeAnim", null, 0, 0, 960, 4, 16, AnimObject.Align.Center);
      treeAnim.addInputListener(this);
      treeAnim.setEnabled(true);
      addChild(treeAnim);

      // One-line input for file names in Create, Rename and Copy mode, shown above the centre and
      // hidden until showFileInput opens it.
      inputAnim = new InputAnim("InputAnim", null, 0, -300, 640, null, 26, AnimObject.Align.Center);
      inputAnim.setClipboardEnabled(true);
      inputAnim.addInputListener(this);
      inputAnim.setEnabled(true);
      inputAnim.setVisible(false);
      addChild(inputAnim);

      // Child of inputAnim, so it moves and hides with it; showFileInput sets its prompt text.
      inputLabel = new TextAnim("InputLabel", 0, -30, null, null, 24, AnimObject.Align.Top);
      inputLabel.setTintColor(ColorDefines.ORANGE);
      inputAnim.addChild(inputLabel);

      textInputAnims = new InputAnim[MAX_LINES];
      textInputLabels = new TextAnim[MAX_LINES];

      // Builds the edit fields and their labels as parallel arrays. Index 0 is the entry itself,
      // and index i is option child i-1. The labels are children, so hiding a field also hides its
      // label.
      for ( int i = 0; i < textInputAnims.Length; ++i )
      {
        textInputAnims[i] = new InputAnim("TextInputAnim" + i, null, 0, 0, 1280, null, 26, AnimObject.Align.Center);
        textInputAnims[i].setClipboardEnabled(true);
        textInputAnims[i].addInputListener(this);
        textInputAnims[i].setEnabled(true);
        textInputAnims[i].setVisible(false);
        addChild(textInputAnims[i]);

        // Sits above the field's top-left corner and shows the untranslated value for the text
        // being edited.
        textInputLabels[i] = new TextAnim("TextInputLabel" + i, 16, -32, null, null, 26, AnimObject.Align.TopLeft);
        textInputLabels[i].setTintColor(ColorDefines.ORANGE);
        textInputAnims[i].addChild(textInputLabels[i]);
      }

      returnButton = new ButtonAnim("ReturnButton", null, 0, 340, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Center);
      returnButton.addInputListener(this);
      // Fetches the button caption from the active localization once, at construction.
      returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
      returnButton.setEnabled(true);
      addChild(returnButton);

      {
        // Menu for the file-list root. Each MenuItem's second argument is the command string that
        // handleInputEvent compares against.
        var items = new System.Collections.Generic.List<MenuItem>();
        items.Add(new MenuItem("Create new", "FileTreeCreateNew"));
        items.Add(new MenuItem());
        items.Add(new MenuItem("Refresh", "FileTreeRefresh"));
        items.Add(new MenuItem());
        items.Add(new MenuItem("Reset locale", "FileTreeResetLocale"));
        fileTreeCabinetMenu = new MenuAnim(items, null, AnimObject.Align.TopLeft);
        fileTreeCabinetMenu.setPosition(0, 0);
        fileTreeCabinetMenu.setZOffset(4);
        fileTreeCabinetMenu.addInputListener(this);
        fileTreeCabinetMenu.setVisible(false);
        addChild(fileTreeCabinetMenu);
      }

      {
        // Menu for a single file in the file list. Every command acts on the tree's currently
        // selected node.
        var items = new System.Collections.Generic.List<MenuItem>();
        items.Add(new MenuItem("Edit", "FileTreeEdit"));
        items.Add(new MenuItem());
        items.Add(new MenuItem("Update", "FileTreeUpdate"));
        items.Add(new MenuItem());
        items.Add(new MenuItem("Rename", "FileTreeRename"));
        items.Add(new MenuItem());
        items.Add(new MenuItem("Copy as", "FileTreeCopyAs"));
        items.Add(new MenuItem());
        items.Add(new MenuItem("Delete", "FileTreeDelete"));
        items.Add(new MenuItem());
        items.Add(new MenuItem("Set locale", "FileTreeSetLocale"));
        // Verify is offered only when running inside the Unity editor.
        if ( UnityEngine.Application.isEditor )
        {
          items.Add(new MenuItem());
          items.Add(new MenuItem("Verify", "FileTreeVerify"));
        }
        fileTreeDocumentMenu = new MenuAnim(items, null, AnimObject.Align.TopLeft);
        fileTreeDocumentMenu.setPosition(0, 0);
        fileTreeDocumentMenu.setZOffset(4);
        fileTreeDocumentMenu.addInputListener(this);
        fileTreeDocumentMenu.setVisible(false);
        addChild(fileTreeDocumentMenu);
      }

      {
        // Menu for the root of an open locale's list; its only command saves the open tree.
        var items = new System.Collections.Generic.List<MenuItem>();
        items.Add(new MenuItem("Save (Ctrl+S)", "EditorCabinetSave"));
        editorCabinetMenu = new MenuAnim(items, null, AnimObject.Align.TopLeft);
        editorCabinetMenu.setPosition(0, 0);
        editorCabinetMenu.setZOffset(4);
        editorCabinetMenu.addInputListener(this);
        editorCabinetMenu.setVisible(false);
        addChild(editorCabinetMenu);
      }

      {
        // Menu for a category or entry row; Select does the same as accessing the row in the tree.
        var items = new System.Collections.Generic.List<MenuItem>();
        items.Add(new MenuItem("Select", "EditorDocumentSelect"));
        editorDocumentMenu = new MenuAnim(items, null, AnimObject.Align.TopLeft);
        editorDocumentMenu.setPosition(0, 0);
        editorDocumentMenu.setZOffset(4);
        editorDocumentMenu.addInputListener(this);
        editorDocumentMenu.setVisible(false);
        addChild(editorDocumentMenu);
      }
    }


    // Methods

    public override void setVisible(bool visible)
    {
      // The base state is set first. The file list is then rebuilt on every show, so files added
      // or removed outside the editor appear; strings and file are left as they are.
      base.setVisible(visible);

      if ( visible )
      {
        updateFileTree();
      }
    }

    private void updateFileTree()
    {
      // Wraps the asset listing, indented by two spaces, in a single expanded cabinet root named
      // Locales. The listing is therefore expected to produce document elements whose name
      // attribute is the file name.
      String xmlString = "<cabinet name=\"Locales\" expanded=\"true\" selected=\"false\">\n" + Singletons.listCustomAssets(MOD_PATH, "  ") + "</cabinet>\n";
      treeAnim.setTree(new XMLTree(xmlString));
      gfx.requestFocus(treeAnim);
    }

    /// <summary>
    /// Opens a locale for editing. Both scroll positions are reset before the read. If the read
    /// yields null, strings becomes null while file keeps its earlier value, and the category list
    /// is not shown.
    /// </summary>
    private void loadLocale(String file)
    {
      if ( file != null )
      {
        categoryListFirstLine = 0;
        entryListFirstLine = 0;
        strings = Singletons.readModableData(file, MOD_PATH);
        if ( strings != null )
        {
          this.file = file;
          showCategories();
        }
      }
    }

    /// <summary>
    /// Merges a file's translations into the strings currently loaded by Localization, saves the
    /// result under that file's name and opens it. It does nothing while a custom locale is active.
    /// The structure comes from the loaded strings: categories, entries and options found only in
    /// the file are dropped, and entries missing from the file keep whatever local attribute the
    /// loaded strings hold.
    /// </summary>
    private void updateLocale(String file)
    {
      if ( file != null && !Localization.isCustomLocale() )
      {
        XMLTree oldStrings = Localization.getStrings();
        XMLTree newStrings = Singletons.readModableData(file, MOD_PATH);
        if ( oldStrings != null && newStrings != null )
        {
          // Walks the three levels in parallel. Categories are matched by element name, and
          // entries and options by their id attribute. The loops use countChildren together with
          // getNext, so each level is assumed to be a plain sibling chain.
          XMLNode oldCategoryNode = oldStrings.getRoot().getChild();
          int oldCategoriesCount = oldStrings.getRoot().countChildren();
          for ( int i = 0; i < oldCategoriesCount; ++i )
          {
            XMLNode newCategoryNode = newStrings.getRoot().findChild(oldCategoryNode.getName());
            if ( newCategoryNode != null )
            {
              XMLNode oldStringNode = oldCategoryNode.getChild();
              int oldStringsCount = oldCategoryNode.countChildren();
              for ( int j = 0; j < oldStringsCount; ++j )
              {
                XMLNode newStringNode = newCategoryNode.findChildByAttribute("id", oldStringNode.getAttribute("id"));
                if ( newStringNode != null )
                {
                  // A local attribute is copied only when the file has one, so a local value
                  // already on the loaded entry is not cleared by a file entry that lacks one.
                  if ( newStringNode.getAttribute("local") != null )
                  {
                    oldStringNode.addAttribute("local", newStringNode.getAttribute("local"));
                  }
                  XMLNode oldStringOptNode = oldStringNode.getChild();
                  int oldStringOptsCount = oldStringNode.countChildren();
                  for ( int k = 0; k < oldStringOptsCount; ++k )
                  {
                    XMLNode newStringOptNode = newStringNode.findChildByAttribute("id", oldStringOptNode.getAttribute("id"));
                    if ( newStringOptNode != null && newStringOptNode.getAttribute("local") != null )
                    {
                      oldStringOptNode.addAttribute("local", newStringOptNode.getAttribute("local"));
                    }
                    oldStringOptNode = oldStringOptNode.getNext();
                  }
                }
                oldStringNode = oldStringNode.getNext();
              }
            }
            oldCategoryNode = oldCategoryNode.getNext();
          }
          // Editor state switches to the merged tree only after the write succeeds. Verification
          // only logs, and a failed check does not stop the locale from opening.
          if ( Singletons.createCustomAsset(file, MOD_PATH, oldStrings, true) )
          {
            Debugger.debug(file + " saved.");
            if ( Singletons.verifyCustomAsset(file, MOD_PATH) )
            {
              Debugger.debug("File " + file + " verified.");
            }
            categoryListFirstLine = 0;
            entryListFirstLine = 0;
            strings = oldStrings;
            this.file = file;
            showCategories();
          }
        }
      }
      // Runs whether or not the merge happened, so the tree has focus again after the menu action.
      gfx.requestFocus(treeAnim);
    }

    /// <summary>
    /// Writes the open tree back to its own file. It does nothing unless both strings and file are
    /// set, but it still gives focus back to the tree.
    /// </summary>
    private void saveLocale()
    {
      if ( strings != null && file != null )
      {
        if ( Singletons.createCustomAsset(file, MOD_PATH, strings, true) )
        {
          Debugger.debug(file + " saved.");
        }
      }
      gfx.requestFocus(treeAnim);
    }

    /// <summary>
    /// Rebuilds the tree as a cabinet named after the file, with one document per category that has
    /// at least one child. The icon depends on how many of the category's descendants lack a local
    /// attribute.
    /// </summary>
    private void showCategories()
    {
      if ( strings != null && file != null )
      {
        StringBuilder xmlString = new StringBuilder();
        xmlString.Append("<cabinet name=\"" + file + "\" expanded=\"true\" selected=\"false\">\n");
        XMLNode categoryNode = strings.getRoot().getChild();
        int categoriesCount = strings.getRoot().countChildren();
        for ( int i = 0; i < categoriesCount; ++i )
        {
          // Empty categories get no row. The rows therefore need not line up with child indices,
          // which is why later lookups use the category name.
          if ( categoryNode.getChild() != null )
          {
            var invalidStringNodes = XMLTree.listNodesByMissingAttribute(categoryNode, "local", false);
            String icon = invalidStringNodes != null && invalidStringNodes.Count > 1? " icon=\"16\"": " icon=\"17\"";
            xmlString.Append("  <document name=\"" + categoryNode.getName() + "\"" + icon + " selected=\"false\"/>\n");
          }
          categoryNode = categoryNode.getNext();
        }
        xmlString.Append("</cabinet>\n");
        treeAnim.setTree(new XMLTree(xmlString.ToString()));
        // Coming back from an entry list reselects the category that was open, matching the
        // document's name attribute against selectedCategory, and resets the entry scroll for the
        // next category.
        if ( mode == EditorMode.SelectEntry )
        {
          entryListFirstLine = 0;
          if ( selectedCategory != null )
          {
            XMLNode selectedEntryNode = treeAnim.getTree().getRoot().findChildByAttribute("name", selectedCategory);
            if ( selectedEntryNode != null )
            {
              selectedEntryNode.setAttribute("selected", "true");
            }
            selectedCategory = null;
          }
        }
        // Restores the category scroll position saved by showEntries, then marks the category view
        // as active.
        treeAnim.setFirstLine(categoryListFirstLine);
        mode = EditorMode.SelectCategory;
      }
      gfx.requestFocus(treeAnim);
    }

    /// <summary>
    /// Lists one category's entries as documents in child order. A row's position in the tree is
    /// its index in categoryNode, and selectEntry and handleTextInput depend on that index.
    /// </summary>
    private void showEntries(String category)
    {
      if ( strings != null && category != null )
      {
        XMLNode categoryNode = strings.getRoot().findChild(category);
        if ( categoryNode != null )
        {
          StringBuilder xmlString = new StringBuilder();
          xmlString.Append("<cabinet name=\"" + category + "\" expanded=\"true\" selected=\"false\">\n");
          XMLNode stringNode = categoryNode.getChild();
          int stringsCount = categoryNode.countChildren();
          for ( int j = 0; j < stringsCount; ++j )
          {
            // The icon depends on whether any option of this entry lacks a local attribute.
            var invalidStringOptNodes = XMLTree.listNodesByMissingAttribute(stringNode, "local", false);
            String icon = invalidStringOptNodes != null && invalidStringOptNodes.Count > 0? " icon=\"16\"": " icon=\"17\"";
            String name = stringNode.getAttribute("value");
            // Rows are labelled with the untranslated value, cut at the first newline or at 64
            // characters. For example, "Yes\nNo" becomes "Yes...", and a single line of 70
            // characters becomes its first 64 characters, trimmed, followed by "...".
            if ( name.IndexOf("\n") >= 0 )
            {
              name = name.Substring(0, name.IndexOf("\n")) + "...";
            }
            else if ( name.Length > 64 )
            {
              name = name.Substring(0, 64).Trim() + "...";
            }
            // The value is free text, so it is entity-encoded before being placed inside the
            // generated XML attribute.
            xmlString.Append("  <document name=\"" + XMLTree.addEntities(name) + "\"" + icon + " selected=\"false\"/>\n");
            stringNode = stringNode.getNext();
          }
          xmlString.Append("</cabinet>\n");
          // The category selection and scroll are saved only when arriving from the category list.
          // Rebuilding after an edit (mode is SelectEntry by then) keeps the saved values and
          // restores entryListFirstLine.
          if ( mode == EditorMode.SelectCategory )
          {
            selectedCategory = category;
            categoryListFirstLine = treeAnim.getFirstLine();
          }
          treeAnim.setTree(new XMLTree(xmlString.ToString()));
          treeAnim.setFirstLine(entryListFirstLine);
          mode = EditorMode.SelectEntry;
          gfx.requestFocus(treeAnim);
        }
      }
    }

    /// <summary>
    /// Maps the selected row back to data: the row's parent is the cabinet named after the
    /// category, and its index under that cabinet is the entry's child index.
    /// </summary>
    private void selectEntry()
    {
      XMLNode stringNode = treeAnim.getSelectedNode();
      if ( stringNode != null )
      {
        XMLNode categoryNode = strings.getRoot().findChild(stringNode.getParent().getAttribute("name"));
        if ( categoryNode != null )
        {
          XMLNode entryNode = categoryNode.getChild(stringNode.getParent().indexOf(stringNode));
          if ( entryNode != null )
          {
            showTextInputs(entryNode);
          }
        }
      }
    }

    private void showTextInputs(XMLNode entry)
    {
      if ( entry != null )
      {
        int count = entry.countChildren() + 1;
        // Centres the visible fields 96 apart around zero. With count 3, y starts at (2/2)*-96 =
        // -96, giving -96, 0 and 96. With count 2, y is 0 - 48, giving -48 and 48. With count 4, y
        // is -96 - 48, giving -144, -48, 48 and 144.
        int y = (count - 1) / 2 * -96;
        y += (count % 2) == 0? -48: 0;
        for ( int i = 0; i < count && i < textInputAnims.Length; ++i )
        {
          String value = i == 0? entry.getAttribute("value"): entry.getChild(i - 1).getAttribute("value");
          String local = i == 0? entry.getAttribute("local"): entry.getChild(i - 1).getAttribute("local");
          textInputLabels[i].setText(value.Replace("\n", "\\n"));
          // A missing local attribute leaves the field empty (a null text).
          textInputAnims[i].setText(local?.Replace("\n", "\\n"));
          textInputAnims[i].setY(y + i * 96);
          textInputAnims[i].setVisible(true);
        }
        // Hides fields left over from an earlier, longer entry. setLocalizedValues stops at the
        // first hidden field, so this decides how many lines are saved.
        for ( int i = count; i < textInputAnims.Length; ++i )
        {
          textInputAnims[i].setVisible(false);
        }
        // The tree is only hidden, not rebuilt. Its selected row still identifies the entry when
        // handleTextInput saves.
        treeAnim.setVisible(false);
        gfx.requestFocus(textInputAnims[0]);

        mode = EditorMode.EditEntry;
      }
    }

    /// <summary>
    /// Leaves edit mode without saving anything. The tree keeps the entry list it had, and focus
    /// returns to it.
    /// </summary>
    private void hideTextInputs()
    {
      for ( int i = 0; i < textInputAnims.Length; ++i )
      {
        textInputAnims[i].setVisible(false);
      }
      treeAnim.setVisible(true);

      gfx.requestFocus(treeAnim);

      mode = EditorMode.SelectEntry;
    }

    /// <summary>
    /// Opens the file-name input for the given mode. It needs a selected tree node, even for
    /// Create. Rename and Copy prefill the selected file's name.
    /// </summary>
    private void showFileInput(EditorMode mode)
    {
      if ( mode != EditorMode.Undefined )
      {
        XMLNode node = treeAnim.getSelectedNode();
        if ( node != null )
        {
          this.mode = mode;
          if ( mode == EditorMode.Create )
          {
            // When the active locale is Chinese, Create is worded as an export and prefilled with
            // that locale's name.
            if ( Localization.isChinese() )
            {
              inputLabel.setText("Export current locale:");
              inputAnim.setText("Chinese");
            }
            else
            {
              inputLabel.setText("Create new locale:");
              inputAnim.setText("Newlandish");
            }
            inputAnim.setLimited(true);
          }
          else if ( mode == EditorMode.Rename )
          {
            inputLabel.setText("Rename locale as:");
            inputAnim.setText(node.getAttribute("name"));
            inputAnim.setLimited(true);
          }
          else if ( mode == EditorMode.Copy )
          {
            inputLabel.setText("Copy locale as:");
            inputAnim.setText(node.getAttribute("name"));
            inputAnim.setLimited(true);
          }
          // Places the caret after the prefilled text so that typing appends to it.
          if ( inputAnim.getText() != null )
          {
            inputAnim.setCaretIndex(inputAnim.getText().Length);
          }
          inputAnim.setVisible(true);
          gfx.requestFocus(inputAnim);
        }
      }
    }

    /// <summary>
    /// Converts a field back to stored form. The exact text "null" returns null, which removes the
    /// attribute. A null text becomes "" and is stored as an empty translation. The two characters
    /// \n become a newline, reversing showTextInputs.
    /// </summary>
    private String getLocalizedValue(InputAnim anim)
    {
      String local = anim.getText();
      if ( local != null )
      {
        if ( local.CompareTo("null") == 0 )
        {
          return null;
        }
        local = local.Replace("\\n", "\n");
      }
      else
      {
        local = "";
      }
      return local;
    }

    /// <summary>
    /// Writes every visible field into the entry at index entry of the given category, then closes
    /// the fields and rebuilds the entry list so the icons reflect the new values. Nothing is
    /// written to disk here; saving is a separate command.
    /// </summary>
    private void setLocalizedValues(String category, int entry)
    {
      if ( strings != null && category != null )
      {
        XMLNode categoryNode = strings.getRoot().findChild(category);
        if ( categoryNode != null )
        {
          XMLNode stringNode = categoryNode.getChild(entry);
          if ( stringNode != null )
          {
            String local = getLocalizedValue(textInputAnims[0]);
            if ( local != null )
            {
              stringNode.setOrAddAttribute("local", local);
            }
            else
            {
              stringNode.removeAttribute("local");
            }
            // Stops at the first hidden field. showTextInputs leaves exactly the entry's lines
            // visible, so index i maps to option child i-1.
            for ( int i = 1; i < textInputAnims.Length; ++i )
            {
              if ( !textInputAnims[i].isVisible() )
              {
                break;
              }
              local = getLocalizedValue(textInputAnims[i]);
              if ( local != null )
              {
                stringNode.getChild(i - 1).setOrAddAttribute("local", local);
              }
              else
              {
                stringNode.getChild(i - 1).removeAttribute("local");
              }
            }
            hideTextInputs();
            // hideTextInputs has just set mode to SelectEntry, so showEntries keeps the saved
            // category selection and scroll.
            showEntries(category);
          }
        }
      }
    }

    /// <summary>
    /// Handles Enter from any input. In EditEntry mode the hidden tree's selected row names the
    /// category (its parent) and the entry index. In the file modes, the selected file and the
    /// typed name drive a create, rename or copy.
    /// </summary>
    private void handleTextInput()
    {
      if ( mode == EditorMode.EditEntry )
      {
        XMLNode stringNode = treeAnim.getSelectedNode();
        if ( stringNode != null && stringNode.getAttribute("name") != null )
        {
          setLocalizedValues(stringNode.getParent().getAttribute("name"), stringNode.getParent().indexOf(stringNode));
        }
      }
      else if ( mode != EditorMode.Undefined )
      {
        XMLNode node = treeAnim.getSelectedNode();
        if ( node != null && node.getAttribute("name") != null )
        {
          String name = node.getAttribute("name");
          String text = inputAnim.getText();
          if ( text != null && text.Length > 0 )
          {
            if ( mode == EditorMode.Create )
            {
              // A new locale file starts as a copy of whatever strings Localization currently has
              // loaded, saved under the typed name.
              XMLTree strings = Localization.getStrings();
              if ( Singletons.createCustomAsset(text, MOD_PATH, strings, false) )
              {
                updateFileTree();
              }
            }
            else if ( mode == EditorMode.Rename )
            {
              if ( name != null && name.Length > 0 && Singletons.renameCustomAsset(name, text, MOD_PATH) )
              {
                updateFileTree();
              }
            }
            else if ( mode == EditorMode.Copy )
            {
              if ( name != null && name.Length > 0 && Singletons.copyCustomAsset(name, text, MOD_PATH) )
              {
                updateFileTree();
              }
            }
          }
        }
      }
    }

    private void showPopupMenu(MenuAnim menuAnim, int x, int y)
    {
      // Places the menu 4 units up and left of the event point, then gives focus to the target the
      // menu chooses.
      menuAnim.setPosition(x - 4, y - 4);
      menuAnim.setVisible(true);
      gfx.requestFocus(menuAnim.getFocusTarget());
    }

    /// <summary>
    /// Entry point for every input listener registered in the constructor. Each handled case
    /// returns early. Cases that do not match fall through to the end, where nothing happens.
    /// </summary>
    public void handleInputEvent(InputEvent e)
    {
      if ( e.getID() == InputEvent.ACTION_EVENT )
      {
        String actionCommand = e.getText();
        // An action with no command text means Enter on an input or a press of the return button.
        if ( actionCommand == null )
        {
          if ( e.getSource() is InputAnim )
          {
            handleTextInput();
            return;
          }
          else if ( e.getSource() == returnButton )
          {
            // Return steps back one level: from editing to the entry list, from entries to
            // categories, from categories to the file list. With no locale open, it leaves the
            // screen through the client.
            if ( strings != null )
            {
              if ( mode == EditorMode.EditEntry )
              {
                hideTextInputs();
               }
              else if ( mode == EditorMode.SelectEntry )
              {
                showCategories();
              }
              else
              {
                file = null;
                strings = null;
                updateFileTree();
              }
            }
            else
            {
              Singletons.client.handleGUIEvent(GUIEvent.Return);
            }
            return;
          }
        }
        else if ( actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0 )
        {
          // Forward focus cycles from the tree, or from the last visible edit field, to the return
          // button. From the return button it goes to the first field when fields are shown,
          // otherwise to the tree.
          if ( e.getSource() == treeAnim )
          {
            gfx.requestFocus(returnButton);
            return;
          }
          else if ( e.getSource() == textInputAnims[0] )
          {
            if ( textInputAnims[1].isVisible() )
            {
              gfx.requestFocus(textInputAnims[1]);
            }
            else
            {
              gfx.requestFocus(returnButton);
            }
            return;
          }
          else if ( e.getSource() == textInputAnims[1] )
          {
            if ( textInputAnims[2].isVisible() )
            {
              gfx.requestFocus(textInputAnims[2]);
            }
            else
            {
              gfx.requestFocus(returnButton);
            }
            return;
          }
          else if ( e.getSource() == textInputAnims[2] )
          {
            if ( textInputAnims[3].isVisible() )
            {
              gfx.requestFocus(textInputAnims[3]);
            }
            else
            {
              gfx.requestFocus(returnButton);
            }
            return;
          }
          else if ( e.getSource() == textInputAnims[3] )
          {
            if ( textInputAnims[4].isVisible() )
            {
              gfx.requestFocus(textInputAnims[4]);
            }
            else
            {
              gfx.requestFocus(returnButton);
            }
            return;
          }
          else if ( e.getSource() == textInputAnims[4] )
          {
            gfx.requestFocus(returnButton);
            return;
          }
          else if ( e.getSource() == returnButton )
          {
            if ( textInputAnims[0].isVisible() )
            {
              gfx.requestFocus(textInputAnims[0]);
            }
            else
            {
              gfx.requestFocus(treeAnim);
            }
            return;
          }
        }
        else if ( actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0 )
        {
          // Backward focus from the return button goes to the highest visible field among the
          // first five, otherwise to the tree.
          if ( e.getSource() == treeAnim )
          {
            gfx.requestFocus(returnButton);
            return;
          }
          else if ( e.getSource() == textInputAnims[0] )
          {
            gfx.requestFocus(returnButton);
            return;
          }
          else if ( e.getSource() == textInputAnims[1] )
          {
            if ( textInputAnims[0].isVisible() )
            {
              gfx.requestFocus(textInputAnims[0]);
            }
            else
            {
              gfx.requestFocus(returnButton);
            }
            return;
          }
          else if ( e.getSource() == textInputAnims[2] )
          {
            if ( textInputAnims[1].isVisible() )
            {
              gfx.requestFocus(textInputAnims[1]);
            }
            else
            {
              gfx.requestFocus(returnButton);
            }
            return;
          }
          else if ( e.getSource() == textInputAnims[3] )
          {
            if ( textInputAnims[2].isVisible() )
            {
              gfx.requestFocus(textInputAnims[2]);
            }
            else
            {
              gfx.requestFocus(returnButton);
            }
            return;
          }
          else if ( e.getSource() == textInputAnims[4] )
          {
            if ( textInputAnims[3].isVisible() )
            {
              gfx.requestFocus(textInputAnims[3]);
            }
            else
            {
              gfx.requestFocus(returnButton);
            }
            return;
          }
          else if ( e.getSource() == returnButton )
          {
            if ( textInputAnims[4].isVisible() )
            {
              gfx.requestFocus(textInputAnims[4]);
            }
            else if ( textInputAnims[3].isVisible() )
            {
              gfx.requestFocus(textInputAnims[3]);
            }
            else if ( textInputAnims[2].isVisible() )
            {
              gfx.requestFocus(textInputAnims[2]);
            }
            else if ( textInputAnims[1].isVisible() )
            {
              gfx.requestFocus(textInputAnims[1]);
            }
            else if ( textInputAnims[0].isVisible() )
            {
              gfx.requestFocus(textInputAnims[0]);
            }
            else
            {
              gfx.requestFocus(treeAnim);
            }
            return;
          }
        }
        else if ( actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0 )
        {
          // Escape first closes an open file-name input without acting on it. Otherwise it steps
          // back one level, exactly as the return button does.
          if ( inputAnim.isVisible() )
          {
            inputAnim.setText(null);
            inputAnim.setVisible(false);
            gfx.requestFocus(treeAnim);
          }
          else if ( strings != null )
          {
            if ( mode == EditorMode.EditEntry )
            {
              hideTextInputs();
            }
            else if ( mode == EditorMode.SelectEntry )
            {
              showCategories();
            }
            else
            {
              file = null;
              strings = null;
              updateFileTree();
            }
          }
          else
          {
            Singletons.client.handleGUIEvent(GUIEvent.Return);
          }
          return;
        }
        else if ( actionCommand.CompareTo("FileTreeCreateNew") == 0 )
        {
          showFileInput(EditorMode.Create);
          return;
        }
        else if ( actionCommand.CompareTo("FileTreeRefresh") == 0 )
        {
          updateFileTree();
          return;
        }
        else if ( actionCommand.CompareTo("FileTreeResetLocale") == 0 )
        {
          // Hides the editor before clearing the custom locale.
          setVisible(false);
          Localization.setLocale(null);
          return;
        }
        else if ( actionCommand.CompareTo("FileTreeEdit") == 0 )
        {
          // Edit, Update, Delete and Set locale act on the selected file's name attribute. When no
          // node or name is selected they fall through and do nothing.
          XMLNode node = treeAnim.getSelectedNode();
          if ( node != null && node.getAttribute("name") != null )
          {
            loadLocale(node.getAttribute("name"));
            return;
          }
        }
        else if ( actionCommand.CompareTo("FileTreeUpdate") == 0 )
        {
          XMLNode node = treeAnim.getSelectedNode();
          if ( node != null && node.getAttribute("name") != null )
          {
            updateLocale(node.getAttribute("name"));
            return;
          }
        }
        else if ( actionCommand.CompareTo("FileTreeRename") == 0 )
        {
          showFileInput(EditorMode.Rename);
          return;
        }
        else if ( actionCommand.CompareTo("FileTreeCopyAs") == 0 )
        {
          showFileInput(EditorMode.Copy);
          return;
        }
        else if ( actionCommand.CompareTo("FileTreeDelete") == 0 )
        {
          XMLNode node = treeAnim.getSelectedNode();
          if ( node != null && node.getAttribute("name") != null )
          {
            if ( Singletons.deleteCustomAsset(node.getAttribute("name"), MOD_PATH) )
            {
              updateFileTree();
              return;
            }
          }
        }
        else if ( actionCommand.CompareTo("FileTreeSetLocale") == 0 )
        {
          XMLNode node = treeAnim.getSelectedNode();
          if ( node != null && node.getAttribute("name") != null )
          {
            setVisible(false);
            Localization.setLocale(node.getAttribute("name"));
            return;
          }
        }
        else if ( actionCommand.CompareTo("FileTreeVerify") == 0 )
        {
          XMLNode node = treeAnim.getSelectedNode();
          if ( node != null && node.getAttribute("name") != null )
          {
            if ( Singletons.verifyCustomAsset(node.getAttribute("name"), MOD_PATH) )
            {
              Debugger.debug("File " + node.getAttribute("name") + " verified.");
            }
          }
          gfx.requestFocus(treeAnim);
          return;
        }
        else if ( actionCommand.CompareTo("EditorCabinetSave") == 0 )
        {
          saveLocale();
          return;
        }
        else if ( actionCommand.CompareTo("EditorDocumentSelect") == 0 )
        {
          XMLNode node = treeAnim.getSelectedNode();
          if ( node != null && node.getAttribute("name") != null )
          {
            // Select behaves like accessing the row in the tree: a category opens its entries, and
            // an entry opens its fields.
            if ( mode == EditorMode.SelectCategory )
            {
              showEntries(node.getAttribute("name"));
              return;
            }
            else if ( mode == EditorMode.SelectEntry )
            {
              selectEntry();
              return;
            }
          }
        }
      }
      else if ( e.getID() == InputEvent.KEY_PRESSED )
      {
        // Saving needs Ctrl+S with a locale open. Inside the Unity editor, Shift+S also works,
        // even with no locale open, in which case saveLocale only refocuses the tree.
        if ( ((strings != null && gfx.ctrlPressed()) || (UnityEngine.Application.isEditor && gfx.shiftPressed())) && e.getKey().keyCode == UnityEngine.KeyCode.S )
        {
          saveLocale();
          return;
        }
      }
      else if ( e.getID() == InputEvent.TREE_ACCESSED )
      {
        // Accessing a document row: in the file list it opens that file, in the category list it
        // opens the category, and in the entry list it opens the entry's fields.
        XMLNode innerNode = treeAnim.getEventNode();
        if ( innerNode != null && innerNode.getName() != null && innerNode.getName().CompareTo("document") == 0 )
        {
          if ( strings == null )
          {
            loadLocale(innerNode.getAttribute("name"));
            return;
          }
          else if ( mode == EditorMode.SelectCategory )
          {
            showEntries(innerNode.getAttribute("name"));
            return;
          }
          else if ( mode == EditorMode.SelectEntry )
          {
            selectEntry();
            return;
          }
        }
      }
      else if ( e.getID() == InputEvent.MENU_TRIGGERED )
      {
        // The menu depends on the kind of row and on whether a locale is open. Apart from the
        // file-list root, a menu appears only when exactly one node is selected.
        XMLNode innerNode = treeAnim.getEventNode();
        if ( innerNode != null && innerNode.getName() != null )
        {
          if ( innerNode.getName().CompareTo("cabinet") == 0 )
          {
            if ( strings != null )
            {
              if ( treeAnim.getSelectedNodes(false).Count == 1 )
              {
                showPopupMenu(editorCabinetMenu, e.getX(), e.getY());
              }
            }
            else
            {
              showPopupMenu(fileTreeCabinetMenu, e.getX(), e.getY());
            }
          }
          else if ( innerNode.getName().CompareTo("document") == 0 )
          {
            if ( strings != null )
            {
              if ( treeAnim.getSelectedNodes(false).Count == 1 )
              {
                showPopupMenu(editorDocumentMenu, e.getX(), e.getY());
              }
            }
            else if ( treeAnim.getSelectedNodes(false).Count == 1 )
            {
              showPopupMenu(fileTreeDocumentMenu, e.getX(), e.getY());
            }
          }
          return;
        }
      }
      else if ( e.getID() == InputEvent.FOCUS_LOST )
      {
        // When the file-name input loses focus, the pending create, rename or copy is dropped by
        // hiding the input and setting mode to Undefined.
        if ( e.getSource() == inputAnim )
        {
          mode = EditorMode.Undefined;
          inputAnim.setVisible(false);
        }
        else if ( gfx.getFocusRequester() == null )
        {
          gfx.cancelFocusRequest();
        }
        return;
      }
    }
  }
}
