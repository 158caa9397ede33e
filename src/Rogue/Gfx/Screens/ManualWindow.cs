/*
 * Shows the game manual as a pager of 43 page images. The vertical scroll bar's first line is the
 * current page number, and each scroll swaps manualImage's texture for the matching page from the
 * Chinese or the default folder. Opening uses the same drop-and-bounce mover and fade-out blender
 * as the achievement window, and closes the highscore and achievement windows first. Focus is kept
 * on the scroll bar, so its keys turn the pages, while Escape or a custom gamepad's B button
 * returns focus to the game screen and fades the window out.
 */
using UnityEngine;

using System.Collections.Generic;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;


namespace Rogue.Gfx.Screens
{

public class ManualWindow: WindowAnim, AnimListener, InputListener
{
    private ImageAnim windowTitle;
    private ImageAnim manualImage;
    private ScrollBarAnim scrollBar;

    private Mutator mover;
    private Mutator blender;

    public ManualWindow( int x, int y )
    :
    base( "ManualWindow", null, x, y, 1672, 752, Align.Center )
    {
        setFocusable( true );
        setZOffset( 0.7f ); // to see hover pop-up text over window contents

        windowTitle = new( "WindowTitle", ImageDefines.getScreenTitles(),
                           -10, -50, 1, 10, Align.TopLeft );
        windowTitle.setImageIndex( 4, 0, 0 );
        addChild( windowTitle );
        // Starts on page 0; later pages are loaded by name in the BAR_SCROLLED case.
        manualImage = new( "ManualImage", (Localization.isChinese() ? "rogue/manual/Chinese/page0" : "rogue/manual/page0"),
                            -20, 0, 1, 1, Align.Center );
        addChild( manualImage );
        scrollBar = new( "ScrollBar", null, 20, 0, 720, ScrollBarAnim.Axis.Vertical, Align.Right );
        // PAGES lines with a view range of 1 make each scroll position one page.
        scrollBar.setLineCount( PAGES );
        scrollBar.setViewRange( 1 );
        scrollBar.setFirstLine( 0 );
        scrollBar.setEnabled( true );
        scrollBar.addInputListener( this );
        addChild( scrollBar );

        mover = new( this );
        // The same drop and three settling segments as the achievement window, 500 in total.
        mover.addMutation( new( 300L, new(x,-screenHeight), new(x,y+16), Mutation.Movement.Linear ) );
        mover.addMutation( new( 100L, new(x,y+16), new(x,y-8), Mutation.Movement.Linear ) );
        mover.addMutation( new(  50L, new(x,y-8), new(x,y+4), Mutation.Movement.Linear ) );
        mover.addMutation( new(  50L, new(x,y+4), new(x,y), Mutation.Movement.Linear ) );
        blender = new( this );
        blender.addMutation( new( 300L, 1f, 0f ) );
        addAnimListener( this );
    }

    public override void setOpacity( float opacity )
    {
        base.setOpacity( opacity );

        // Passes the opacity down to the title, page image and scroll bar, so fades and resets
        // reach them too.
        List<AnimObject> children = listChildren( true );
        for( int i = 0; i < children.Count; i++ )
        {
            children[i].setOpacity( opacity );
        }
    }

    public void show()
    {
        if( Singletons.highscoreWindow.isVisible() )
            Singletons.highscoreWindow.hide();
        if( Singletons.achievementWindow.isVisible() )
            Singletons.achievementWindow.hide();

        // The entrance only replays when the window is hidden or mid-fade; stopping blender
        // cancels a fade out that is in progress.
        if( !isVisible() || getOpacity() < 1.0f )
        {
            mover.stop();
            mover.start();
            blender.stop();
            setOpacity( 1.0f );
            setVisible( true );
            SoundDefines.playSound( Sound.ShowWindow, null, null );
            // The scroll bar takes focus so that its input changes pages.
            gfx.requestFocus( scrollBar );
        }
    }

    public void hide()
    {
        // Only starts the fade; handleAnimEvent turns visibility off when it ends at zero opacity.
        blender.start();
        SoundDefines.playSound( Sound.HideWindow, null, null );
    }

    public void handleAnimEvent( AnimEvent e )
    {
        if( (e.getID() == AnimEvent.ANIM_ENDED) && (e.getMutator() == blender) &&
            (getOpacity() == 0.0f) )
        {
            setVisible( false );
        }
    }

    public override void handleInputEvent( InputEvent e )
    {
        switch( e.getID() )
        {

        case InputEvent.KEY_PRESSED:
        case InputEvent.KEY_HELD_DOWN:
            {
                KeyCode keyCode = e.getKey().keyCode;
                if( keyCode == KeyCode.Escape )
                {
                    gfx.requestFocus( Singletons.gameScreen.getFocusTarget(false) );
                    hide();
                }
                else if( (gfx.getGamepadType() == GamepadType.Custom) && (keyCode == Gamepad.getKeyCode(Gamepad.B)) )
                {
                    gfx.requestFocus( Singletons.gameScreen.getFocusTarget(false) );
                    hide();
                }
            }
            break;

        case InputEvent.FOCUS_GAINED:
            // When the window itself receives focus, focus is passed on to the scroll bar so that
            // paging input keeps working.
            if( e.getSource() == this )
            {
                gfx.requestFocus( scrollBar );
            }
            break;

        case InputEvent.BAR_SCROLLED:
            {
                string PAGE = (Localization.isChinese() ? "rogue/manual/Chinese/page" : "rogue/manual/page");
                manualImage.setTexture( PAGE+scrollBar.getFirstLine(), true );
            }
            break;
        }
    }

    private const int PAGES = 43;

} // ManualWindow

} // Rogue.Gfx.Screens
