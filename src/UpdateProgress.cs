/// <summary>
/// Single shared window showing update download progress: a label with the package count and the
/// current package's percentage, and a Cancel button. Cancel clears Game's pending and finished
/// update lists, sets HasCanceledUpdate, disposes the download in progress and hides the window.
/// Each render rebuilds the text but resets the label only when the text changes, then centers the
/// window again.
/// </summary>
public class UpdateProgress : AbstractZenmevelWindow
{
  private ZenmevelLabel label;
  private ZenmevelButton btnCancel;
  private string lastLabelText;
  public static UpdateProgress Instance = new UpdateProgress();

  private UpdateProgress()
  {
    this.AllowsDragging = false;
    this.lastLabelText = "";
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
    this.label = this.AddLabel(450, 75, "");
    // Cannot be auto-closed, so the window stays until Cancel is pressed or the code hides it.
    this.CanBeAutoClosed = false;
    this.btnCancel = this.AddButton(200, 26, Language.Current.GetValue("Cancel"), () =>
    {
      Game.Instance.UpdatesToDownload.Clear();
      Game.Instance.DownloadedUpdates.Clear();
      Game.Instance.HasCanceledUpdate = true;
      if (Game.Instance.UpdateWWW != null)
      {
        Game.Instance.UpdateWWW.Dispose();
        Game.Instance.UpdateWWW = null;
      }
      this.ShouldBeDrawnNextGUIFrame = false;
    });
    this.SetFromControls();
    this.CenterWindow();
  }

  protected override void SubclassPreShow()
  {
    this.label.SetText("", BitmapFontType.SommetLight, 14f);
    // The button is placed 10 px below the label and the window is sized to fit; the button is
    // then centered in that width, which is why SetFromControls runs between the two steps.
    this.btnCancel.childBounds.y = this.label.childBounds.yMax + 10f;
    this.btnCancel.childBounds.x = this.label.childBounds.x;
    this.SetFromControls();
    this.btnCancel.childBounds.x = (this.Bounds.width - this.btnCancel.childBounds.width) / 2f;
  }

  protected override bool SubclassPreRender()
  {
    // Total = finished + waiting; the package being downloaded stays among the waiting until it
    // is written. E.g. 2 done, 1 downloading, 2 more queued shows "2 / 5".
    int totalUpdates = Game.Instance.DownloadedUpdates.Count + Game.Instance.UpdatesToDownload.Count;
    // The percentage uses "##0", so a progress of 0.456 shows "46%"; it stays blank while there is
    // no active download.
    string progressText = Language.Current.GetValue("UpdatePackages") + Game.Instance.DownloadedUpdates.Count + " / " + totalUpdates + "\n" + Language.Current.GetValue("UpdatePackageDownload") + (Game.Instance.UpdateWWW == null ? "" : (Game.Instance.UpdateWWW.progress * 100f).ToString("##0") + "%");
    // Compared with the previous text so that the label is reset only when the numbers change, not
    // on every frame.
    if (this.lastLabelText != progressText)
    {
      this.lastLabelText = progressText;
      this.label.SetText(progressText, BitmapFontType.SommetLight, 14f);
    }
    this.CenterWindow();
    return true;
  }
}
