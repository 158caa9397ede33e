/*
 * Full-screen layer that shows a fixed terms-of-use text in a scrollable text area, with a Return
 * button below it. It starts hidden; showing it focuses the button and sets the client background
 * to the login screen. While the button has focus, scroll keys and mouse wheel events are passed
 * to the text area so the text can still be scrolled. Focus traversal swaps between the two
 * controls, and pressing Return or an escape traversal sends GUIEvent.Return to the client.
 */
using UnityEngine;


using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;


namespace Rogue.Gfx.Screens
{
public class TermsScreen: LayerAnim, InputListener
{
    private TextAreaAnim textArea;
    private ButtonAnim   returnButton;
    /// <summary>
    /// Shown exactly as written, without going through Localization the way the button label does;
    /// blank lines separate the paragraphs.
    /// </summary>
    private string TERMS_OF_USE = "All your pixels are belong to us!"
            + "\n\nBy \"us\" we mean Jane Doe (jane.doe@studio.example), contributors and some other folks, whom will be referred to as Jaldalin.org from now on."
            + "\n\nYou acknowledge that this software is owned by Jaldalin.org and you are only granted a license to use this software through the built-in user interface. You may also publish, stream and monetize videos and screenshots captured from the game but any other form of use is prohibited."
            + "\n\nThis software can be used to play online on a remote server and when done so the owner of the server may delete or modify your account and character data that is stored on the server for whatever reason."
            + "\n\nThis software is provided 'as is' and any express or implied warranties, including, but not limited to, the implied warranties of merchantability and fitness for a particular purpose are disclaimed. In no event shall Jaldalin.org be liable for any direct, indirect, incidental, special, exemplary, or consequential damages (including, but not limited to, procurement of substitute goods or services; loss of use, data, or profits; or business interruption) however caused and on any theory of liability, whether in contract, strict liability, or tort (including negligence or otherwise) arising in any way out of the use of this software, even if advised of the possibility of such damage.";

public TermsScreen()
:
base( "TermsScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft )
{
    // Hidden until the client shows it; the setVisible override below then handles focus and
    // background.
    setVisible( false );

    ImageAnim titleImage = new( "TitleImage", ImageDefines.getScreenTitles(),
                                0, -360, 1, 10, Align.Center );
    titleImage.setImageIndex( 3, 0, 0 );
    addChild( titleImage );
    textArea = new TextAreaAnim
               ( "TextArea", null, 0, 0, 800, 20,
                 FontDefines.DEFAULT_FONT, 26, Align.Center );
    textArea.addInputListener( this );
    textArea.setTintColor( ColorDefines.CREDITS );
    textArea.setText( TERMS_OF_USE );
    textArea.setEnabled( true );
    addChild( textArea );
    returnButton = new ButtonAnim
                   ( "ReturnButton", null, 0, 340, 300, FontDefines.DEFAULT_FONT, 26, Align.Center );
    returnButton.addInputListener( this );
    returnButton.setText(Localization.getString(StrCat.Buttons, "Return") );
    returnButton.setEnabled( true );
    addChild( returnButton );
}

/// <summary>
/// Only showing has side effects; hiding only changes visibility.
/// </summary>
public override void setVisible( bool visible )
{
    base.setVisible( visible );
    if( visible )
    {
        gfx.requestFocus( returnButton );
        Singletons.client.setBackground( Background.LoginScreen );
    }
}

public void handleInputEvent( InputEvent e )
{
    switch( e.getID() )
    {

    case InputEvent.KEY_PRESSED:
    case InputEvent.KEY_HELD_DOWN:
        // The only ButtonAnim here is the return button, so this forwarding happens only while the
        // button has focus; the text area handles its own keys when it is focused.
        if( (gfx.getFocusOwner() is ButtonAnim) &&
            ScrollBarAnim.isScrollKey(e.getKey().keyCode) )
        {
            textArea.handleInputEvent( e ); // for scroll bar
        }
        break;

    case InputEvent.MOUSE_RELEASED:
        // Wheel scrolling is forwarded under the same condition as the keys above.
        if( ((e.getButton() == InputEvent.WHEEL_UP) || (e.getButton() == InputEvent.WHEEL_DOWN)) &&
            (gfx.getFocusOwner() is ButtonAnim) )
        {
            textArea.handleInputEvent( e ); // for scroll bar
        }
        break;

    case InputEvent.FOCUS_LOST:
        // The focus request is cancelled only when no requester is pending.
        if( gfx.getFocusRequester() == null )
            gfx.cancelFocusRequest();
        break;

    case InputEvent.ACTION_EVENT:
        string action = e.getText();
        // A null text means the control was plainly activated; non-null texts are focus traversal
        // commands.
        if( action == null )
        {
            if( e.getSource() == returnButton )
                Singletons.client.handleGUIEvent( GUIEvent.Return );
        }
        else if( action.CompareTo( AnimObject.FOCUS_TRAVERSE_FORWARD ) == 0 )
        {
            // With only two controls, forward traversal just switches to the other one.
            if( e.getSource() == textArea )
                gfx.requestFocus( returnButton );
            else if( e.getSource() == returnButton )
                gfx.requestFocus( textArea );
        }
        else if( action.CompareTo( AnimObject.FOCUS_TRAVERSE_BACKWARD ) == 0 )
        {
            // Backward traversal does the same as forward, because with two controls the order
            // makes no difference.
            if( e.getSource() == textArea )
                gfx.requestFocus( returnButton );
            else if( e.getSource() == returnButton )
                gfx.requestFocus( textArea );
        }
        else if( action.CompareTo( AnimObject.FOCUS_TRAVERSE_ESCAPE ) == 0 )
        {
            // An escape traversal from either control acts like pressing the Return button.
            Singletons.client.handleGUIEvent( GUIEvent.Return );
        }
        break;

    }
}

} // TermsScreen

} // Rogue.Gfx.Screens
