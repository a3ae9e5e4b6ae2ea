/// <summary>
/// Single shared window offering two update routes: downloading through the game via
/// StartUpdateProcess, or launching the external updater, plus Cancel, which asks for the main menu
/// to be drawn. Its content is rebuilt on each show.
/// </summary>
public class UpdaterLaunchWindow : AbstractZenmevelWindow
{
  public static UpdaterLaunchWindow Instance = new UpdaterLaunchWindow();

  private UpdaterLaunchWindow()
  {
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
    this.ToolbarText = Language.Current.GetValue("UpdateLaunchWindowH");
  }

  protected override void SubclassPreShow()
  {
    // Clearing first keeps repeated shows from stacking a second set of controls.
    this.ClearAndResetWindowContent();
    // Set before the buttons are built so the updater button's tooltip shows the current
    // UpdaterFile and UpdaterArguments; the click sets them again before the launch.
    Game.Instance.SetUpdaterVariables();
    this.AddLabel(450, 120, Language.Current.GetValue("UpdateLaunchWindowExplanation"));
    this.AddButton(450, 26, Language.Current.GetValue("UpdateLaunchDownload"), () => Game.Instance.StartUpdateProcess());
    this.AddButton(450, 26, Language.Current.GetValue("UpdateLaunchUpdater"), () =>
    {
      Game.Instance.SetUpdaterVariables();
      Game.Instance.RunExternalUpdater(true);
    }).SetMouseoverDelegate(() => ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("UpdatePackageMessage1") + Game.Instance.UpdaterFile + Game.Instance.UpdaterArguments + "\n\n" + Language.Current.GetValue("UpdatePackageMessage2"), TooltipLinePriorityType.Normal));
    this.AddButton(450, 26, Language.Current.GetValue("Cancel"), () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true);
    this.SetFromControls();
    this.CenterWindow();
  }
}
