/*
 * A singleton editor window that lists the structure types used by the settlement in the
 * controlled entity's current chunk and lets you edit a type's parallax distance, reload its
 * images, or save all structure configuration to disk. SubclassInit builds the controls row by
 * row, then fills the dropdown. Picking a type copies its parallax distance into the textbox, and
 * textbox edits write straight back into that type. Show rebuilds the list before making the
 * window visible, while Close only hides it, so unsaved edits stay in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// this is the window for in-game CityStructureType editing
public class CityStructureTypeDataConfigurationWindow : AbstractZenmevelWindow
{
  private const int LABEL_WIDTH = 130;
  private const int MINOR_TEXTBOX_WIDTH = 55;
  private const int FULL_WIDTH = 350;
  private const int HALF_WIDTH = 175;

  private ZenmevelSingleSelectDropdown<CityStructureTypeData> structureTypeSelect = null;

  public CityStructureTypeData LastStructureType;
  public CityStructureTypeData CurrentStructureType;

  private ZenmevelTextbox parallaxDistanceTextbox = null;

  /// <summary>
  /// The constructor is private, so the static Instance field holds the only window.
  /// </summary>
  private CityStructureTypeDataConfigurationWindow() : base()
  {
    OverrideBackgroundStyle = Game.defPanelTextWhite;
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
    AddLabel(FULL_WIDTH, 20, "Structure Type");
    structureTypeSelect = AddSingleSelect<CityStructureTypeData>(FULL_WIDTH, 26, null, delegate (CityStructureTypeData NewlySelectedItem)
        {
          this.CurrentStructureType = NewlySelectedItem;

          // Keeps the textbox in step with the chosen type, so later edits go to the right object.
          this.parallaxDistanceTextbox.SetText(this.CurrentStructureType.ParallaxDistance.ToString());
          },
        delegate (CityStructureTypeData Item)
        {
          return Item.Type.ToString();
        });

    // An empty 5x5 label acts as vertical spacing between rows.
    AddLabel(5, 5, "");

    BeginRow();
    AddLabel(LABEL_WIDTH, 26, "Parallax Distance");
    parallaxDistanceTextbox = AddTextbox(MINOR_TEXTBOX_WIDTH, 26, "0");
    parallaxDistanceTextbox.OnChangeDelegate = delegate (string OldValue, string NewValue)
    {
      // Edits apply at once; text that isn't an integer, such as "12a", makes TryParse set
      // ParallaxDistance to 0.
      if (this.CurrentStructureType != null)
        int.TryParse(NewValue, out this.CurrentStructureType.ParallaxDistance);
    }; EndRow();

    AddLabel(5, 5, "");
    BeginRow();
    ZenmevelButton temp = AddButton(HALF_WIDTH, 26, Language.Current.GetValue("EditorGUI_ReloadAllImages"),
      delegate ()
      {
        if (this.CurrentStructureType != null)
          this.CurrentStructureType.UnloadAllImages();
      });
    temp.SetFont(BitmapFontType.SommetBlackOutline, 12);

    temp = AddButton(HALF_WIDTH, 26, Language.Current.GetValue("EditorGUI_saveChangesToDiskButton"),
      delegate ()
      {
        CityStructureTypeData.SaveAllExternalConfigurationDataToDisk();
      });
    temp.SetFont(BitmapFontType.SommetBlackOutline, 12);
    EndRow();

    AddLabel(5, 5, "");
    BeginRow();
    AddButton(352, 26, "Close (does not save)", delegate ()
    {
      Close();
    }); EndRow();

    // This must run after structureTypeSelect is created above, because PopulateStructureTypes
    // returns early while it is null.
    PopulateStructureTypes();
    SetFromControls();

    SetX(7);
    SetY(7);
  }

  // == populating ==

  public void PopulateStructureTypes()
  {
    if (structureTypeSelect == null) return;
    // Remembers the current choice so it can be reselected after the list is rebuilt.
    LastStructureType = CurrentStructureType;

    // The dictionary works as a set, so a type shared by several structures is listed once; three
    // structures of two types give two entries.
    Dictionary<CityStructureTypeData, bool> cityStructureTypeDatas = new Dictionary<CityStructureTypeData, bool>();
    if (Game.Instance.RunStatus != RunStatus.GameStart &&
        Game.Instance.LocalPlayerAccount != null &&
        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
    {
      // build the dictionary from all of the structure types in the current chunk's settlement
      Chunk chunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;

      MacrogameLocation settlement = chunk.GetSettlement();

      if (settlement != null && settlement.CitySubData != null)
      {
        for (int i = 0; i < settlement.CitySubData.Structures.Count; i++)
        {
          cityStructureTypeDatas[settlement.CitySubData.Structures[i].TypeData] = true;
        }
      }
    }

    List<CityStructureTypeData> items = new List<CityStructureTypeData>();
    foreach (CityStructureTypeData a in cityStructureTypeDatas.Keys)
      items.Add(a);
    // Sorting is by Name only, and List.Sort is unstable, so the order of types with equal names
    // can vary.
    items.Sort((s1, s2) =>
    {
      int result = s1.Name.CompareTo(s2.Name);
      if (result != 0)
        return result;
      return result;
    });

    structureTypeSelect.SetItems(items);
    // On an empty list nothing is reselected and the textbox keeps its old text.
    if (items.Count > 0)
    {
      structureTypeSelect.SetSelectedItem(LastStructureType);
      structureTypeSelect.SetSelectionToFirstItemIfCurrentlyNull();
      structureTypeSelect.FireSelectionChangedEvent();
    }
  }

  public void Show()
  {
    Instance.PopulateStructureTypes();
    Instance.ShouldBeDrawnNextGUIFrame = true;
  }

  // Hides the window (without saving any changes)
  public void Close()
  {
    Instance.ShouldBeDrawnNextGUIFrame = false;
  }
  

  public static CityStructureTypeDataConfigurationWindow Instance = new CityStructureTypeDataConfigurationWindow();
}
