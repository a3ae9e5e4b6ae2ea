/*
 * Shows a palette window where the player either picks an existing ID/username pair from a
 * dropdown or types a new username, then passes the chosen pair to a caller-supplied delegate.
 * Show stores the list, the delegate and the multiplayer flag, and marks the window to be drawn.
 * SubclassPreShow stacks the rows vertically and hides the dropdown row when the list is empty.
 * Either button closes the window only when the delegate returns true, or at once when no delegate
 * is set.
 */
using System;
using System.Collections.Generic;

public class ChangeUsernamePopup : AbstractZenmevelWindow
{
    //should only be one instance
    public static ChangeUsernamePopup Instance = new ChangeUsernamePopup();

    private ChangeUsernamePopup() : base()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.EligibleIDUsernamePairs = null;
        this.InputSubmittedDelegate = null;
        this.IsForMultiplayer = false;
    }

    protected override void SubclassInit()
    {
        // Starts empty; SubclassPreShow picks the header text and sizes the label to it.
        label = this.AddLabel( 500, 60, "" );
        this.CanBeAutoClosed = false;
        this.BeginRow();

        // Formats each dropdown entry: the local customer's own entry shows the bare name, and any
        // other shows its ID too. For example, with local ID 7, the pair (42, "Bob") displays as
        // "Bob(ID 42)".
        existingUsernameSelect = this.AddSingleSelect<Pair<int, string>>( 300, 26, null, null, delegate( Pair<int, string> Item )
            {
                string usernameToShow = Item.RightItem;
                if( Item.LeftItem != Game.Instance.LocalCustomerID )
                    usernameToShow += "(ID " + Item.LeftItem + ")";

                return usernameToShow;
            } );
        selectExistingButton = this.AddButton( 130, 26, Language.Current.GetValue( "ChangeUsernamePopup_PlaySelected" ), ChangeUsernamePopup_SelectExisting );

        this.EndRow();
        this.BeginRow();
        newUsernameTextbox = this.AddTextbox( 300, 26, "" );
        newUsernameTextbox.ShouldAlwaysBecomeActiveTextboxWhenVisible = true;
        // Caps typed usernames at 20 characters.
        newUsernameTextbox.MaxTextLength = 20;
        createNewButton = this.AddButton( 130, 26, Language.Current.GetValue( "ChangeUsernamePopup_CreateNew" ), ChangeUsernamePopup_CreateNew );

        this.EndRow();
        this.SetFromControls();
        this.CenterWindow();
    }

    public void ChangeUsernamePopup_SelectExisting()
    {
        if( this.InputSubmittedDelegate != null )
        {
            //always ensure it at least is a non-empty string
            Pair<int,string> selectedAlias = existingUsernameSelect.GetSelectedItem();
            // Pair is assigned field by field in CreateNew, so it is a value type and only its
            // string needs the null check.
            if( selectedAlias.RightItem != null && selectedAlias.RightItem.Length > 0 )
            {
                //only close the window if the result was true
                bool result = this.InputSubmittedDelegate( selectedAlias );
                // A false result leaves the window open, so the player can pick another entry.
                if( result )
                    this.ShouldBeDrawnNextGUIFrame = false;
                    
            }
        }
        else
            this.ShouldBeDrawnNextGUIFrame = false; // just in case
        
    }

    public void ChangeUsernamePopup_CreateNew()
    {
        if( this.InputSubmittedDelegate != null )
        {
            //always ensure it at least is a non-empty string
            Pair<int,string> newAlias;
            // A new alias always pairs the local customer ID with whatever text was typed.
            newAlias.LeftItem = Game.Instance.LocalCustomerID;
            newAlias.RightItem = newUsernameTextbox.GetText();

            if( newAlias.RightItem != null && newAlias.RightItem.Length > 0 )
            {
                //only close the window if the result was true
                bool result = this.InputSubmittedDelegate( newAlias );
                if( result )
                    this.ShouldBeDrawnNextGUIFrame = false;
            }
        }
        else
            this.ShouldBeDrawnNextGUIFrame = false; // just in case
        
    }

    protected override void SubclassPreShow()
    {
        //Show up the label as well as the items if there are items to be shown
        bool itemsExist = this.EligibleIDUsernamePairs.Count > 0;
        String headerStr = itemsExist ? "ChangeUsernamePopup_Header_canSelectExisting" : "ChangeUsernamePopup_Header_cannotSelectExisting";
        String id = Language.Current.GetValue( headerStr );
        // Wraps the header to 450 pixels wide; id is passed by ref, so the wrapped text is what
        // SetText receives.
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref id, 450, BitmapFontType.SommetLight, 14 );
        label.childBounds.width = size.Width;
        label.childBounds.height = size.Height;
        label.SetText( id, BitmapFontType.SommetLight, 14 );

        existingUsernameSelect.SetItems( this.EligibleIDUsernamePairs );
        existingUsernameSelect.SetSelectionToFirstItemIfCurrentlyNull();

        // Each row is placed 10 pixels below the bottom of the one above it.
        float currentYPosition = label.childBounds.yMax + 10f;

        // The dropdown is shown and enabled only when items exist, and the select button mirrors
        // it.
        this.existingUsernameSelect.IsVisible = this.existingUsernameSelect.IsEnabled = itemsExist;
        this.selectExistingButton.IsVisible = this.selectExistingButton.IsEnabled = this.existingUsernameSelect.IsVisible ;

        // When the dropdown row is hidden, the textbox row moves up to sit directly under the
        // label.
        if( this.existingUsernameSelect.IsEnabled )
        {
            this.existingUsernameSelect.childBounds.y = currentYPosition;
            this.selectExistingButton.childBounds.y = currentYPosition;

            //this is basically BeginRow and EndRow stuff
            currentYPosition = this.existingUsernameSelect.childBounds.yMax + 10f;
        }

        this.newUsernameTextbox.childBounds.y = currentYPosition;
        this.createNewButton.childBounds.y = currentYPosition;

        //basically the same as EndRow
        currentYPosition = this.newUsernameTextbox.childBounds.yMax + 10f;
        this.SetFromControls( 0, 0, true );
    }

    protected override bool SubclassPreRender()
    {
        // Recentres on every render, so any size change from the relayout stays centred.
        this.CenterWindow();
        return base.SubclassPreRender();
    }

    public void Show( List<Pair<int, string>> EligibleIDUsernamePairs, ChangeUsernamePopupInputDelegate InputSubmittedDelegate, bool IsForMultiplayer )
    {
        //Multiple things call it in a certain frame and it'll just cause unnecessary processing
        if( this.ShouldBeDrawnNextGUIFrame )
            return;

        if( EligibleIDUsernamePairs == null )
            EligibleIDUsernamePairs = new List<Pair<int, string>>();

        this.EligibleIDUsernamePairs = EligibleIDUsernamePairs;
        this.IsForMultiplayer = IsForMultiplayer;
        if( !this.HasInitialized )
            this.PreShow();

        this.ShouldBeDrawnNextGUIFrame = true;

        // Prefills the textbox with the username currently in use, so Create New can resubmit it
        // unchanged.
        newUsernameTextbox.SetText( Game.Instance.GameSettings.UsernameCurrentlyInUse );

        this.InputSubmittedDelegate = InputSubmittedDelegate;

        this.SetFocus();

        // For multiplayer, an open connection status window is closed when this popup appears.
        if( this.IsForMultiplayer )
        {
            if( ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame )
                ConnectionStatusWindow.Instance.Close( false );
        }

    }
    
    private ZenmevelLabel label;
    private ZenmevelTextbox newUsernameTextbox;
    private ZenmevelButton createNewButton;
    private ZenmevelSingleSelectDropdown<Pair<int,string>> existingUsernameSelect;
    private ZenmevelButton selectExistingButton;

    /// <summary>
    /// These three fields are cleared in SubclassReinitializeForNewGame and set again by each Show.
    /// </summary>
    private List<Pair<int,string>> EligibleIDUsernamePairs = null;
    private ChangeUsernamePopupInputDelegate InputSubmittedDelegate = null;
    private bool IsForMultiplayer = false;
}
