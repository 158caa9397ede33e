/*
 * Shows either the heritage or the challenge achievements in one window, using a fixed column of
 * twelve checkboxes whose labels and checked marks are refilled from Achievements whenever the
 * scroll bar's first line changes. show picks the mode by setting the title image index (6 for
 * heritage, 7 for challenge), and isChallengeWindow reads that index back, so the title image is
 * also the mode flag. Each mode keeps its own scroll offset, saved in hide and restored in show,
 * and its own last-focused checkbox. Opening drops the window in with a bounce through mover. hide
 * fades it out through blender, and handleAnimEvent makes it invisible once the fade ends at zero
 * opacity. Mouse, keyboard and gamepad input move focus among the checkboxes, and each focus
 * change rewrites the description to match the focused entry.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;


namespace Rogue.Gfx.Screens
{

public class AchievementWindow: WindowAnim, AnimListener, InputListener
{
    public AchievementWindow( int x, int y )
    :
    base( "AchievementWindow", null, x, y, 800, 732, Align.Center )
    {
        setFocusable( true );
        setZOffset( 0.7f ); // to see hover pop-up text over window contents

        windowTitle = new( "WindowTitle", ImageDefines.getScreenTitles(),
                           0, 40, 1, 10, Align.Top );
        // Index 6 is the heritage title, so a new window starts in heritage mode until show sets
        // the index again.
        windowTitle.setImageIndex( 6, 0, 0 );
        addChild( windowTitle );
        description = new( "Description", 50, 150, null, FontDefines.DEFAULT_FONT, 26, Align.TopLeft );
        description.setTintColor( ColorDefines.ORANGE );
        description.setText( Localization.getString(StrCat.Tooltips, "Hover mouse over the checkboxes to find out how to unlock them."),
                             WRAP_WIDTH );
        addChild( description );
        checkBoxes = new CheckBoxAnim[CHECK_BOXES];
        // Rows are stacked 45 pixels apart from y 150, so the last row, i = 11, sits at 150 +
        // 11*45 = 645.
        for( int i = 0; i < CHECK_BOXES; i++ )
        {
            checkBoxes[i] = new( "CheckBox"+i, null, 420, 150+i*45, 300, FontDefines.DEFAULT_FONT, 26, Align.TopLeft, true );
            checkBoxes[i].setTintColor( ColorDefines.SILVER );
            checkBoxes[i].setEnabled( true );
            // Clicks do not flip the box by themselves; the checked mark comes only from
            // updateAnims, which reads it from Achievements.
            checkBoxes[i].setTogglable( false );
            checkBoxes[i].addInputListener( this );
            addChild( checkBoxes[i] );
        }
        // Both remembered-focus fields start on the first row, so show and Tab have a target
        // before any FOCUS_GAINED has set them.
        heritage = checkBoxes[0];
        challenge = checkBoxes[0];
        scrollBar = new( "ScrollBar", null, 20, 150, 536, ScrollBarAnim.Axis.Vertical, Align.TopRight );
        // The view range equals the row count, so one scroll line is one achievement entry.
        scrollBar.setViewRange( CHECK_BOXES );
        scrollBar.setEnabled( true );
        scrollBar.addInputListener( this );
        addChild( scrollBar );

        mover = new( this );
        // Four linear segments with durations 300, 100, 50 and 50 (500 in all): a drop from above
        // the screen to 16 below the target, then up to 8 above, down to 4 below, and finally onto
        // the target.
        mover.addMutation( new( 300L, new(x,-screenHeight), new(x,y+16), Mutation.Movement.Linear ) );
        mover.addMutation( new( 100L, new(x,y+16), new(x,y-8), Mutation.Movement.Linear ) );
        mover.addMutation( new(  50L, new(x,y-8), new(x,y+4), Mutation.Movement.Linear ) );
        mover.addMutation( new(  50L, new(x,y+4), new(x,y), Mutation.Movement.Linear ) );
        blender = new( this );
        // Fades opacity from 1 to 0; hide starts it and handleAnimEvent reacts when it ends.
        blender.addMutation( new( 300L, 1f, 0f ) );
        addAnimListener( this );
    }

    public bool isChallengeWindow()
    {
        return windowTitle.getImageIndex() == 7;
    }

    /// <summary>
    /// Copies the opacity to every child listChildren(true) returns, so the fade and the reset in
    /// show also reach the title, text, checkboxes and scroll bar.
    /// </summary>
    public override void setOpacity( float opacity )
    {
        base.setOpacity( opacity );

        List<AnimObject> children = listChildren( true );
        for( int i = 0; i < children.Count; i++ )
        {
            children[i].setOpacity( opacity );
        }
    }

    public void show( bool challengeWindow )
    {
        // Closes the manual and highscore windows first, so only one of these windows is visible
        // at a time.
        if( Singletons.manualWindow.isVisible() )
            Singletons.manualWindow.hide();
        if( Singletons.highscoreWindow.isVisible() )
            Singletons.highscoreWindow.hide();

        // The title index has to be set before updateAnims runs, because updateAnims uses it
        // through isChallengeWindow to pick which enum and names to read.
        windowTitle.setImageIndex( challengeWindow ? 7 : 6, 0, 0 );
        // The line count for the chosen list is set before the saved first line, so the restored
        // offset is applied to the list now being shown.
        scrollBar.setLineCount( challengeWindow
                                ? Achievements.getChallengeEntries()
                                : Achievements.getHeritageEntries() );
        scrollBar.setFirstLine( challengeWindow ? challengeOffset : heritageOffset );
        updateAnims();

        // The entrance only replays when the window is hidden or still fading; if it is already
        // fully shown, calling show only switches the list. Stopping blender cancels a fade out
        // that is in progress.
        if( !isVisible() || getOpacity() < 1.0f )
        {
            mover.stop();
            mover.start();
            blender.stop();
            setOpacity( 1.0f );
            setVisible( true );
            SoundDefines.playSound( Sound.ShowWindow, null, null );
            gfx.requestFocus( challengeWindow ? challenge : heritage );
        }
    }

    /// <summary>
    /// Saves the current first line under the mode being left; visibility is only turned off later,
    /// in handleAnimEvent, and focus is moved by the callers before they call this.
    /// </summary>
    public void hide()
    {
        if( isChallengeWindow() )
            challengeOffset = scrollBar.getFirstLine();
        else
            heritageOffset = scrollBar.getFirstLine();

        blender.start();
        SoundDefines.playSound( Sound.HideWindow, null, null );
    }

    private void updateAnims()
    {
        int offset = scrollBar.getFirstLine();
        if( isChallengeWindow() )
        {
            for( int i = 0; i < CHECK_BOXES; i++ )
            {
                Challenge challenge = (Challenge)(offset+i);
                checkBoxes[i].setText( Localization.getString(StrCat.ChallengeNames, Achievements.getChallengeName(challenge,false)), 8 );
                checkBoxes[i].setChecked( Achievements.isCompleted(challenge) );
            }
        }
        else
        {
            for( int i = 0; i < CHECK_BOXES; i++ )
            {
                Heritage heritage = (Heritage)(offset+i);
                checkBoxes[i].setText( Localization.getString(StrCat.HeritageNames, Achievements.getHeritageName(heritage,false)), 8 );
                checkBoxes[i].setChecked( Achievements.isCompleted(heritage,false) );
            }
        }
    }

    public void handleAnimEvent( AnimEvent e )
    {
        // The zero-opacity check means that if show has set opacity back to 1, an ended event from
        // blender does not hide the window.
        if( (e.getID() == AnimEvent.ANIM_ENDED) && (e.getMutator() == blender) &&
            (getOpacity() == 0.0f) )
        {
            setVisible( false );
        }
    }

    /// <summary>
    /// Returns -1 when focus is on something other than a checkbox, such as the scroll bar;
    /// handleArrowKey depends on that value.
    /// </summary>
    private int getFocusedCheckBoxIndex()
    {
        for( int i = 0; i < CHECK_BOXES; i++ )
        {
            if( checkBoxes[i] == gfx.getFocusOwner() )
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Maps the clicked row to its entry by adding the scroll offset, then flips its completion
    /// state. If the box is not one of the rows, nothing changes, but the rows are still redrawn.
    /// </summary>
    private void toggleAchievement( CheckBoxAnim anim )
    {
        int idx = -1;
        for( int i = 0; i < checkBoxes.Length; i++ )
            if( checkBoxes[i] == anim )
            {
                idx = i;
                break;
            }

        if( idx >= 0 )
        {
            idx += scrollBar.getFirstLine();
            if( isChallengeWindow() )
                Achievements.setCompleted( (Challenge)idx,
                                           !Achievements.isCompleted((Challenge)idx), true );
            else
                Achievements.setCompleted( (Heritage)idx,
                                           !Achievements.isCompleted((Heritage)idx,false), true );
        }
        updateAnims();
    }

    public override void handleInputEvent( InputEvent e )
    {
        switch( e.getID() )
        {

        case InputEvent.ACTION_EVENT:
            // Action events from the checkboxes and the scroll bar play no sound in this window.
            e.setSoundMuted( true );
            break;

        case InputEvent.MOUSE_RELEASED:
            if( (e.getSource() is CheckBoxAnim) && (e.getButton() == InputEvent.LEFT_BUTTON) )
            {
                // Only in the Unity editor, or for a player with exactly that name, does a left
                // click change an achievement; otherwise a click on a checkbox does nothing.
                if( (Application.isEditor) || (Singletons.player.getName().CompareTo("[DungeonTester]") == 0) )
                    toggleAchievement( (CheckBoxAnim)e.getSource() );
            }
            // A release on anything other than a checkbox puts the general hint back into the
            // description.
            if( !(e.getSource() is CheckBoxAnim) )
                description.setText( Localization.getString(StrCat.Tooltips, "Hover mouse over the checkboxes to find out how to unlock them."), WRAP_WIDTH );

            // Wheel events reach this listener from the checkboxes as well, and passing them on
            // lets the wheel scroll the list while the pointer is over a row.
            if( (e.getButton() == InputEvent.WHEEL_UP) || (e.getButton() == InputEvent.WHEEL_DOWN) )
            {
                scrollBar.handleInputEvent( e );
            }
            break;

        // Hovering a row gives it focus, and the FOCUS_GAINED case below then shows that row's
        // description.
        case InputEvent.MOUSE_ENTERED:
            for( int i = 0; i < CHECK_BOXES; i++ )
            {
                if( e.getSource() == checkBoxes[i] )
                {
                    gfx.requestFocus( e.getSource() );
                    break;
                }
            }
            break;

        case InputEvent.FOCUS_GAINED:
            for( int i = 0; i < CHECK_BOXES; i++ )
            {
                if( e.getSource() == checkBoxes[i] )
                {
                    if( isChallengeWindow() )
                    {
                        // The entry is the scroll offset plus the row; this box also becomes the
                        // remembered focus for the current mode, which show and Tab use.
                        description.setText( Achievements.getChallengeDesc((Challenge)(scrollBar.getFirstLine()+i)), WRAP_WIDTH );
                        challenge = checkBoxes[i];
                    }
                    else
                    {
                        description.setText( Achievements.getHeritageDesc((Heritage)(scrollBar.getFirstLine()+i)), WRAP_WIDTH );
                        heritage = checkBoxes[i];
                    }
                    break;
                }
            }
            break;

        case InputEvent.BAR_SCROLLED:
            // After scrolling, the same focused row points to a different entry, so its
            // description is worked out again from the new first line.
            updateAnims();
            CheckBoxAnim anim;
            if( (anim = gfx.getFocusOwner() as CheckBoxAnim) != null )
            {
                for( int i = 0; i < CHECK_BOXES; i++ )
                {
                    if( anim == checkBoxes[i] )
                    {
                        if( isChallengeWindow() )
                            description.setText( Achievements.getChallengeDesc((Challenge)(scrollBar.getFirstLine()+i)), WRAP_WIDTH );
                        else
                            description.setText( Achievements.getHeritageDesc((Heritage)(scrollBar.getFirstLine()+i)), WRAP_WIDTH );
                        break;
                    }
                }
            }
            break;

        case InputEvent.KEY_PRESSED:
        case InputEvent.KEY_HELD_DOWN:
            KeyCode keyCode = e.getKey().keyCode;
            // Keypad 8 and 2 act like Up and Down. PageUp and PageDown are mapped to Left and
            // Right, which jump to the first or last row, or go to the scroll bar when focus is
            // already there.
            if( (keyCode == KeyCode.Keypad8) || (keyCode == KeyCode.UpArrow) )
                handleArrowKey( e, KeyCode.UpArrow );
            else if( (keyCode == KeyCode.Keypad2) || (keyCode == KeyCode.DownArrow) )
                handleArrowKey( e, KeyCode.DownArrow );
            else if( keyCode == KeyCode.PageUp )
                handleArrowKey( e, KeyCode.LeftArrow );
            else if( keyCode == KeyCode.PageDown )
                handleArrowKey( e, KeyCode.RightArrow );
            else if( keyCode == KeyCode.Escape )
            {
                // Focus goes back to the game screen before hide, because hide itself does not
                // move focus.
                gfx.requestFocus( Singletons.gameScreen.getFocusTarget(false) );
                hide();
            }
            else if( keyCode == KeyCode.Tab )
            {
                // Tab returns focus to the checkbox remembered for the current mode.
                gfx.requestFocus( isChallengeWindow() ? challenge : heritage );
            }
            else if( (gfx.getGamepadType() == GamepadType.Custom) && (keyCode == Gamepad.getKeyCode(Gamepad.B)) )
            {
                gfx.requestFocus( Singletons.gameScreen.getFocusTarget(false) );
                hide();
            }
            break;

        case InputEvent.GAMEPAD_INPUT:
            if( (e.getButton() == InputEvent.LEFT_STICK) || (e.getButton() == InputEvent.RIGHT_STICK) )
            {
                // dpad
                if( e.getStickForceY() <= -95 )
                    handleArrowKey( e, KeyCode.UpArrow );
                else if( e.getStickForceY() >= 95 )
                    handleArrowKey( e, KeyCode.DownArrow );
                else if( e.getStickForceX() <= -95 )
                    handleArrowKey( e, KeyCode.LeftArrow );
                else if( e.getStickForceX() >= 95 )
                    handleArrowKey( e, KeyCode.RightArrow );
            }
            break;

        case InputEvent.ARROW_PRESSED:
        case InputEvent.ARROW_HELD_DOWN:
            // plus
            if( e.getButton() == InputEvent.ARROW_UP )
                handleArrowKey( e, KeyCode.UpArrow );
            else if( e.getButton() == InputEvent.ARROW_DOWN )
                handleArrowKey( e, KeyCode.DownArrow );
            else if( e.getButton() == InputEvent.ARROW_LEFT )
                handleArrowKey( e, KeyCode.LeftArrow );
            else if( e.getButton() == InputEvent.ARROW_RIGHT )
                handleArrowKey( e, KeyCode.RightArrow );
            break;
        }
    }

    /// <summary>
    /// Moves focus within the rows, and passes the original event to the scroll bar at the edges.
    /// With no checkbox focused (index -1), Up and Left go to the scroll bar, Down focuses row 0,
    /// and Right focuses the last row.
    /// </summary>
    private void handleArrowKey( InputEvent e, KeyCode keyCode )
    {
        int focusedIndex = getFocusedCheckBoxIndex();
        switch( keyCode )
        {

        case KeyCode.UpArrow:
            // At row 0, Up is passed on instead, and the scroll bar handles it.
            if( focusedIndex > 0 )
                gfx.requestFocus( checkBoxes[focusedIndex-1] );
            else
                scrollBar.handleInputEvent( e );
            break;

        case KeyCode.DownArrow:
            // At the last row (11), Down is passed to the scroll bar.
            if( focusedIndex < CHECK_BOXES-1 )
                gfx.requestFocus( checkBoxes[focusedIndex+1] );
            else
                scrollBar.handleInputEvent( e );
            break;

        case KeyCode.LeftArrow:
            if( focusedIndex > 0 )
                gfx.requestFocus( checkBoxes[0] );
            else
                scrollBar.handleInputEvent( e );
            break;

        case KeyCode.RightArrow:
            if( focusedIndex < CHECK_BOXES-1 )
                gfx.requestFocus( checkBoxes[CHECK_BOXES-1] );
            else
                scrollBar.handleInputEvent( e );
            break;

        }
    }

    /// <summary>
    /// The row count is used for the layout, the scroll view range and every row loop.
    /// </summary>
    private const int CHECK_BOXES = 12;

    /// <summary>
    /// The description starts at x 50, so wrapped text ends by x 390, left of the checkbox column
    /// at 420.
    /// </summary>
    private const int WRAP_WIDTH = 340;

    private ImageAnim windowTitle;
    private TextAnim description;
    private CheckBoxAnim[] checkBoxes;
    private ScrollBarAnim scrollBar;
    /// <summary>
    /// The last-focused checkbox for heritage mode, set in the FOCUS_GAINED case.
    /// </summary>
    private AnimObject heritage;
    /// <summary>
    /// The heritage first line, saved by hide and restored by show; challengeOffset does the same
    /// for challenge mode.
    /// </summary>
    private int heritageOffset;
    private AnimObject challenge;
    private int challengeOffset;

    private Mutator mover;
    private Mutator blender;
} // AchievementWindow

} // Rogue.Gfx.Screens
