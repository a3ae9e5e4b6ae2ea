/*
 * Singleton interrupt window that shows one centered loading label. Every frame,
 * PerformPreGUILogic decides from game state whether the window is wanted, then suppresses it when
 * one of three other popups is about to draw. SubclassPreRender then picks the label text by
 * priority: multi-stage process progress first, then the count of items left to load, then a
 * chunk-generation wait message, and finally a generic loading message. The first two cases call
 * SetText only when their tracked values change.
 */
using System;

public class LoadingWindow : AbstractZenmevelWindow
{
  public static LoadingWindow Instance = new LoadingWindow();
  private ZenmevelLabel label;

  /// <summary>
  /// Holds the show decision from before the check for blocking popups, so it can stay true while
  /// ShouldBeDrawnNextGUIFrame is false.
  /// </summary>
  public bool WouldBeShownIfNotBlocked = false;

  private LoadingWindow( )
  {
    this.IsInterruptWindow = true;
    this.IsCenteredDarkness = true;
    this.IsPaletteStyleWindow = true;
  }
  protected override void SubclassReinitializeForNewGame()
  {
  }
  protected override void SubclassInit()
  {
    // The label starts empty at 450 by 75. SetFromControls must run before CenterWindow so that
    // centering uses the sized window.
    this.label = this.AddLabel( 450, 75, "" );
    this.label.CenterHorizontally = true;
    this.label.CenterVertically = true;
    this.CanBeAutoClosed = false;
    this.SetFromControls();
    this.CenterWindow();
  }

  protected override void SubclassPreShow()
  {
    this.label.SetText( "", BitmapFontType.SommetBlackOutline, 15 );
    this.SetFromControls();
  }

  /// <summary>
  /// These caches from the last render let SubclassPreRender skip SetText and the log call when
  /// nothing has changed.
  /// </summary>
  MultiStageProcessType lastMultiStageProcess = MultiStageProcessType.None;
  int lastMultiStageProcessStep = -1;
  string lastLabelText = "";
  int lastRemainingItems = 0;
  public override void PerformPreGUILogic( )
  {
    int remainingItems = Game.Instance.RemainingItems;
    
    // Shown while a multi-stage process runs, when more than 100 items remain, or when any items
    // remain while waiting for assets or at game start; 50 items left during normal play does not
    // show it.
    this.WouldBeShownIfNotBlocked =
      Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None
      || remainingItems > 100
      || ( remainingItems > 0
           && ( Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw
                || Game.Instance.RunStatus == RunStatus.GameStart ) );
    
    // Order matters: this exit check can clear the flag, but the fading-out check below runs
    // afterwards and can set it true again.
    if ( Game.Instance.IsCrossChunkEffectExit )
      this.WouldBeShownIfNotBlocked = false; //never show this while a crosschunkeffect is finishing, as it would obscure things!

    // More than 1 since the last effect finished, with that effect fading out, forces the window
    // on.
    if ( CrossChunkEffect.TimeSinceWasLastFinished > 1
         && CrossChunkEffect.LastWasFadingOut )
      this.WouldBeShownIfNotBlocked = true;

    //any time where we're in a different window, we should hide; because ultimately this is run back via the base window
    //that we want to cover up
    if ( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame
         || LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame
         || ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame )
      this.ShouldBeDrawnNextGUIFrame = false;
    else
      this.ShouldBeDrawnNextGUIFrame = this.WouldBeShownIfNotBlocked;
  }
  protected override bool SubclassPreRender()
  {
    if ( Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None )
    {
      // Any change to the message, the process or the step rebuilds the text.
      if ( lastLabelText != Game.Instance.CurrentMultiStageProcessMessage
           || lastMultiStageProcess
              != Game.Instance.CurrentMultiStageProcess
           || lastMultiStageProcessStep
              != Game.Instance.CurrentMultiStageProcessStep )
      {
        lastLabelText = Game.Instance.CurrentMultiStageProcessMessage;
        lastMultiStageProcess = Game.Instance.CurrentMultiStageProcess;
        lastMultiStageProcessStep =
          Game.Instance.CurrentMultiStageProcessStep;
        
        // Builds an optional message line, then the process name, step and current time in
        // brackets; outside the editor it is also written to the log.
        string mine = ( lastLabelText
                          != "" ? lastLabelText + "\n" : "" ) + lastMultiStageProcess + " (" + lastMultiStageProcessStep + " - " + DateTime.Now + ")";
        if ( !UnityEngine.Application.isEditor )
          UnityEngine.Debug.Log( mine );
        this.label.SetText( mine, BitmapFontType.SommetBlackOutline, 15 );
      }
    }
    else if ( Game.Instance.RemainingItems > 0 )
    {
      // The count text is rebuilt only when the remaining-item count differs from the last one
      // shown.
      if ( lastRemainingItems != Game.Instance.RemainingItems )
      {
        lastRemainingItems = Game.Instance.RemainingItems;
        this.label.SetText( Language.Current.GetValue( "Start_LoadingItemFromDisk" ) + Game.Instance.RemainingItems, BitmapFontType.SommetBlackOutline, 15 );
      }
    }
    else if ( CrossChunkEffect.TimeSinceWasLastFinished > 1
              && CrossChunkEffect.LastWasFadingOut )
    {
      this.label.SetText( Language.Current.GetValue( "Start_WaitingOnChunkGen" ), BitmapFontType.SommetBlackOutline, 15 );
    }
    else
    {
      this.label.SetText( Language.Current.GetValue( "Start_LoadingGeneric" ), BitmapFontType.SommetBlackOutline, 15 );
    }
    // The window is recentered on every render call, after whichever text was set.
    this.CenterWindow();
    return true;
  }
}
