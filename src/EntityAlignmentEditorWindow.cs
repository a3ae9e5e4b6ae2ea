/*
 * SubclassInit builds the window's controls once: a type dropdown, two offset textboxes and
 * save/close buttons. It then fills the dropdown from the local player's chunk. Picking a type
 * copies its offsets into the textboxes. Each valid integer typed is written straight into that
 * shared type data, so edits take effect in memory before any save.
 */
using System.Collections.Generic;

/// <summary>
/// Developer-mode window for lining up entity images with their collision boxes: pick one of the
/// entity types in the current chunk, edit its main image offset, and save the entity type
/// configuration file.
/// </summary>
public class EntityAlignmentEditorWindow : AbstractZenmevelWindow
{
  private const int LABEL_WIDTH = 130;
  private const int MINOR_TEXTBOX_WIDTH = 55;
  private const int FULL_WIDTH = 350;
  private const int HALF_WIDTH = 175;

  /// <summary>
  /// This is the single shared instance; the constructor is private, so no other instance can be
  /// made.
  /// </summary>
  public static EntityAlignmentEditorWindow Instance = new EntityAlignmentEditorWindow();

  private ZenmevelSingleSelectDropdown<GameEntityTypeData> entityTypeSelect = null;
  private ZenmevelTextbox offsetXTextbox = null;
  private ZenmevelTextbox offsetYTextbox = null;

  /// <summary>
  /// Only the dropdown callback sets this field, and both textbox handlers ignore input while it is
  /// null.
  /// </summary>
  public GameEntityTypeData CurrentEntityType;

  private EntityAlignmentEditorWindow() : base()
  {
    OverrideBackgroundStyle = Game.defPanelTextWhite;
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
    AddLabel(FULL_WIDTH, 20, "Entity Type");
    // The callback reads from the item without a null check; PopulateEntityTypes fires it only
    // when the list has entries.
    entityTypeSelect = AddSingleSelect<GameEntityTypeData>(FULL_WIDTH, 26, null, delegate (GameEntityTypeData NewlySelectedItem)
      {
        this.CurrentEntityType = NewlySelectedItem;
        this.offsetXTextbox.SetText(this.CurrentEntityType.MainImageOffset.X.ToString());
        this.offsetYTextbox.SetText(this.CurrentEntityType.MainImageOffset.Y.ToString());
      },
      delegate (GameEntityTypeData Item)
      {
        return Item.Type.ToString();
      });

    AddLabel(5, 5, "");
    BeginRow();
    AddLabel(LABEL_WIDTH, 26, "Image Offset X");
    offsetXTextbox = AddTextbox(MINOR_TEXTBOX_WIDTH, 26, "0");
    // Text that does not parse as an integer, such as an empty box or a lone minus sign, is
    // ignored and leaves the stored offset unchanged.
    offsetXTextbox.OnChangeDelegate = delegate (string OldValue, string NewValue)
    {
      int value;
      if (this.CurrentEntityType != null && int.TryParse(NewValue, out value))
        this.CurrentEntityType.MainImageOffset.X = value;
    }; EndRow();

    BeginRow();
    AddLabel(LABEL_WIDTH, 26, "Image Offset Y");
    offsetYTextbox = AddTextbox(MINOR_TEXTBOX_WIDTH, 26, "0");
    offsetYTextbox.OnChangeDelegate = delegate (string OldValue, string NewValue)
    {
      int value;
      if (this.CurrentEntityType != null && int.TryParse(NewValue, out value))
        this.CurrentEntityType.MainImageOffset.Y = value;
    }; EndRow();

    AddLabel(5, 5, "");
    BeginRow();
    AddButton(HALF_WIDTH, 26, Language.Current.GetValue("EditorGUI_saveChangesToDiskButton"), delegate ()
      {
        GameEntityTypeData.SaveAllExternalConfigurationDataToDisk();
      });
    // Closing only hides the window, so offsets already typed stay changed in memory without being
    // written to disk.
    AddButton(HALF_WIDTH, 26, "Close (does not save)", delegate ()
      {
        this.ShouldBeDrawnNextGUIFrame = false;
      });
    EndRow();

    PopulateEntityTypes();
    SetFromControls();

    SetX(7);
    SetY(7);
  }

  /// <summary>
  /// Lists each entity type present in the local player's chunk once, by name, keeping the current
  /// pick if that type is still there.
  /// </summary>
  public void PopulateEntityTypes()
  {
    // Does nothing until SubclassInit has created the dropdown.
    if (entityTypeSelect == null) return;

    List<GameEntityTypeData> items = new List<GameEntityTypeData>();
    // On the start screen, or when there is no local account, controlled entity or chunk, the list
    // stays empty.
    if (Game.Instance.RunStatus != RunStatus.GameStart &&
        Game.Instance.LocalPlayerAccount != null &&
        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
    {
      List<GameEntity> entities = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.GameEntities;
      for (int i = 0; i < entities.Count; i++)
      {
        // Many entities can share one type, so each type is added only once.
        if (!items.Contains(entities[i].TypeData))
          items.Add(entities[i].TypeData);
      }
    }
    // Sorts by the type name, which is the same text the dropdown shows for each item.
    items.Sort((t1, t2) => t1.Type.ToString().CompareTo(t2.Type.ToString()));

    // The previous pick is captured before the items are replaced so it can be reselected. When
    // nothing ends up selected, the first item is used, and firing the event reloads the textboxes
    // for it.
    GameEntityTypeData lastEntityType = CurrentEntityType;
    entityTypeSelect.SetItems(items);
    // With an empty list no event fires, so CurrentEntityType and the textboxes keep their old
    // values.
    if (items.Count > 0)
    {
      entityTypeSelect.SetSelectedItem(lastEntityType);
      entityTypeSelect.SetSelectionToFirstItemIfCurrentlyNull();
      entityTypeSelect.FireSelectionChangedEvent();
    }
  }
}
