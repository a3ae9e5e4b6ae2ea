/// <summary>
/// One row of the input bindings list: a label with the binding's name, a label with its current
/// keys, and an edit button. The constructor adds all three to the parent window at its current
/// layout position and hides them. InitializeFromKeyBind fills and shows them, and Hide blanks rows
/// past the end of the list. The edit button tells InputBindingsMenu to skip its full reset on the
/// next PreShow, then opens EditInputBindingWindow for the stored binding. Hovering the name label
/// adds the binding's description to the tooltip.
/// </summary>
public class InputBindingLineItemControlSet
{
  public InputBindings.InputKeyBinding Binding = null;

  public ZenmevelLabel BindingNameLabel = null;
  public ZenmevelLabel CurrentBindDescriptionLabel = null;
  public ZenmevelButton OpenBindEditorWindowButton = null;

  private KeyBindData bindData = null;

  public InputBindingLineItemControlSet(AbstractZenmevelWindow ParentWindow)
  {
    this.OpenBindEditorWindowButton = ParentWindow.AddButton(100, 26, Language.Current.GetValue("EditInputBinding"), delegate
    {
      InputBindingsMenu.Instance.SkipReinitializationOnNextPreShow = true;
      EditInputBindingWindow.Instance.Show(this.Binding);
    });

    BindingNameLabel = ParentWindow.AddLabel(300, 20, "");
    BindingNameLabel.SetMouseoverDelegate(delegate
    {
      ZenmevelGUIManager.Instance.AddLineToNextTooltip(bindData.Description, TooltipLinePriorityType.Normal);
    });
    this.CurrentBindDescriptionLabel = ParentWindow.AddLabel(300, 20, "");
    this.CurrentBindDescriptionLabel.AllowedOverflowWidthBuffer = 0f;

    this.Hide();
  }

  public void InitializeFromKeyBind(InputBindings.InputKeyBinding Binding)
  {
    this.Binding = Binding;
    this.bindData = KeyBindData.GetDataForBind(Binding.Bind);
    this.BindingNameLabel.SetText(this.bindData.Name);
    this.CurrentBindDescriptionLabel.SetText(Binding.GetHumanReadableDescription(false, false, BindingDisplayPurpose.None, false, ResponseType.Normal));

    this.Show();
  }

  public void Hide()
  {
    this.BindingNameLabel.IsVisible = false;
    this.CurrentBindDescriptionLabel.IsVisible = false;
    this.OpenBindEditorWindowButton.IsVisible = false;
  }

  private void Show()
  {
    this.BindingNameLabel.IsVisible = true;
    this.CurrentBindDescriptionLabel.IsVisible = true;
    this.OpenBindEditorWindowButton.IsVisible = true;
  }
}
