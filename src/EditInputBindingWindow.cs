/*
 * Edits one input binding in a window that has a button for each slot (primary key, alternate key,
 * optional modifiers, mouse, joystick, axis) plus a slider for axis noise canceling. Show stores
 * the binding and requests drawing. SubclassPreShow then rebuilds every control for that binding
 * and takes a snapshot of its values, which lets Cancel restore them. Clicking a slot button
 * enters capture mode by pointing the shared Bindings.CurrentMapping at this binding and
 * CurrentMappingType at that slot. Clicking the same slot again leaves capture through
 * FinishMappingSelection, and a right-click also clears the slot first. SubclassPreRender redraws
 * the button texts from the binding on each render, and Save writes all settings to disk before
 * returning to InputBindingsMenu.
 */
using UnityEngine;
using System;

public class EditInputBindingWindow : AbstractZenmevelWindow {
    /// <summary>
    /// Shared instance; the private constructor keeps other code from creating more.
    /// </summary>
    public static EditInputBindingWindow Instance = new EditInputBindingWindow();

    private EditInputBindingWindow() {
        AllowsDragging = false;
        SuppressesGameHUD = true;
    }
    protected override void SubclassReinitializeForNewGame() {
    }

    /// <summary>
    /// Left empty because the layout depends on which binding is edited; SetUpControls builds the
    /// controls on each show instead.
    /// </summary>
    protected override void SubclassInit() {
    }

    private void SetUpControls() {
        // Earlier controls are cleared because the rows differ between bindings: modifier rows
        // appear for UtilityAnytime bindings and a mouse row for all others.
        ClearAndResetWindowContent();
        
        ToolbarText = Language.Current.GetValue( "WindowHeader_EditInputBinding" );

        // These labels start blank and get the binding's name and description in SubclassPreShow.
        bindingNameLabel = AddLabel( 500, 20, "", BitmapFontType.SommetBlackOutline, 14 );
        bindingNameLabel.InnerColor = ColorMath.LightYellow;
        bindingDescriptionLabel = AddLabel( 500, 180, "", BitmapFontType.SommetBlackOutline, 12 );
        AddLabel( 20, 30, "" );

        int buttonWidth = 200;

        BeginRow();
        AddLabel( buttonWidth, 20, Language.Current.GetValue( "EditInputBinding_PrimaryKey" ) );
        // The button text is left empty here because SubclassPreRender fills it. A click toggles
        // capture: if this exact slot is already capturing, capture ends, and a right-click also
        // sets the key to None; otherwise capture starts for Keyboard1. Clicking a different slot
        // while one is capturing just switches CurrentMappingType.
        primaryKeyboardChangeButton = AddButton( buttonWidth, 26, "", delegate() {
            if (Game.Instance.GameSettings.Bindings.CurrentMapping == bindingToEdit
                &&
                Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Keyboard1 ) {
                if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right) {
                    bindingToEdit.KeyboardKey1 = KeyCode.None;
                }
                FinishMappingSelection();
			} else {
                Game.Instance.GameSettings.Bindings.CurrentMapping = bindingToEdit;
                Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Keyboard1;
            }
        } );
        EndRow();

        BeginRow();
        AddLabel( buttonWidth, 20, Language.Current.GetValue( "EditInputBinding_AlternateKey" ) );
        alternateKeyboardChangeButton = AddButton( buttonWidth, 26, "", delegate() {
            if ( Game.Instance.GameSettings.Bindings.CurrentMapping == bindingToEdit
                 &&
                 Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Keyboard2 ) {
                if ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right ) {
                    bindingToEdit.KeyboardKey2 = KeyCode.None;
                }
                FinishMappingSelection();
            } else {
                Game.Instance.GameSettings.Bindings.CurrentMapping = bindingToEdit;
                Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Keyboard2;
            }
        } );
        EndRow();

        // Modifier buttons exist only for UtilityAnytime bindings. Otherwise their fields are set
        // to null so that the null checks in SubclassPreRender skip them.
        if ( bindingToEdit.InputContext == InputContext.UtilityAnytime ) {
            BeginRow();
            AddLabel( buttonWidth, 20, Language.Current.GetValue( "EditInputBinding_Modifier1" ) );
            keybordModifier1ChangeButton = AddButton( buttonWidth, 26, "", delegate() {
                if ( Game.Instance.GameSettings.Bindings.CurrentMapping == bindingToEdit
                     &&
                     Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.KeyboardModifier1 ) {
                    if ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right ) bindingToEdit.KeyboardModifierKey1 = KeyCode.None;
                    FinishMappingSelection();
                } else {
                    Game.Instance.GameSettings.Bindings.CurrentMapping = bindingToEdit;
                    Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.KeyboardModifier1;
                }
            } );
            EndRow();

            BeginRow();
            AddLabel( buttonWidth, 20, Language.Current.GetValue( "EditInputBinding_Modifier2" ) );
            keybordModifier2ChangeButton = AddButton( buttonWidth, 26, "", delegate() {
                if ( Game.Instance.GameSettings.Bindings.CurrentMapping == bindingToEdit
                     &&
                     Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.KeyboardModifier2 ) {
                    if ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right ) {
                        bindingToEdit.KeyboardModifierKey2 = KeyCode.None;
                    }
                    FinishMappingSelection();
                } else {
                    Game.Instance.GameSettings.Bindings.CurrentMapping = bindingToEdit;
                    Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.KeyboardModifier2;
                }
            } );
            EndRow();
        } else {
            keybordModifier1ChangeButton = null;
            keybordModifier2ChangeButton = null;
        }

        // The mouse row is the exact opposite of the modifier rows, so a binding gets one kind or
        // the other, never both.
        if ( bindingToEdit.InputContext != InputContext.UtilityAnytime ) {
            BeginRow();
            AddLabel( buttonWidth, 20, Language.Current.GetValue( "EditInputBinding_MouseKey" ) );
            mouseChangeButton = AddButton( buttonWidth, 26, "", delegate() {
                // This slot has no right-click clear, and bindings with PreventMouseBinding ignore
                // the click completely.
                if ( bindingToEdit == null || bindingToEdit.PreventMouseBinding ) return;
                if ( Game.Instance.GameSettings.Bindings.CurrentMapping == bindingToEdit
                     &&
                     Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Mouse ) {
                    FinishMappingSelection();
                } else if ( ( DateTime.Now - LastMappingEnded ).TotalMilliseconds > 500 ) {//ensures it doesnt cycle right back into the edit mode when you press esc
                    Game.Instance.GameSettings.Bindings.CurrentMapping = bindingToEdit;
                    Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Mouse;
                }
            } );
            EndRow();
        } else {
            mouseChangeButton = null;
        }

        BeginRow();
        AddLabel( buttonWidth, 20, Language.Current.GetValue( "EditInputBinding_JoystickKey" ) );
        joystickChangeButton = AddButton( buttonWidth, 26, "", delegate() {
            if ( Game.Instance.GameSettings.Bindings.CurrentMapping == bindingToEdit
                 &&
                 Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Joystick ) {
                if ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right ) {
                    bindingToEdit.JoystickKey = KeyCode.None;
                }
                FinishMappingSelection();
            } else {
                Game.Instance.GameSettings.Bindings.CurrentMapping = bindingToEdit;
                Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Joystick;
            }
        } );
        EndRow();

        BeginRow();
        AddLabel( buttonWidth, 20, Language.Current.GetValue( "EditInputBinding_Axis" ) );
        axisChangeButton = AddButton( buttonWidth, 26, "", delegate() {
            if ( Game.Instance.GameSettings.Bindings.CurrentMapping == bindingToEdit
                 &&
                 Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Axis ) {
                if ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right ) {
                    bindingToEdit.Axis = CustomAxis.None;
                }
                FinishMappingSelection();
            } else {
                Game.Instance.GameSettings.Bindings.CurrentMapping = bindingToEdit;
                Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Axis;
            }
        } );
        EndRow();

        BeginRow();
        AddLabel( buttonWidth, 20, Language.Current.GetValue( "EditInputBinding_AxisNoiseCanceling" ) );
        // The slider's values are the indices 0 to 15. The display delegate shows each as index
        // times 0.05, so index 10 reads as 0.5 and the largest, 15, as 0.75.
        int[] array = new int[16];
        for ( int i = 0; i < array.Length; i++ )
        array[i] = i;
        // The change handler writes directly into the binding, so moving the slider takes effect
        // at once; Cancel undoes it from the snapshot.
        axisNoiseCancelingIndexSlider = AddHorizontalSlider<int>(300, 20, 50, array,
            delegate(int value) {
                if ( bindingToEdit != null )
                bindingToEdit.AxisNoiseCancelingIndex = value;
            },
            delegate(int value) {
                return ( value * 0.05f ).ToString();
            } );
        axisNoiseCancelingIndexSlider.SetMouseoverDelegate(
            delegate() {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "EditInputBinding_AxisNoiseCanceling_Tooltip" ), TooltipLinePriorityType.Normal );
            }
        );
        EndRow();

        AddLabel( 20, 30, "" );

        // Its visibility and prompt text are set on every render in SubclassPreRender.
        changingMessageLabel = AddLabel( 350, 50, "" );

        AddLabel( 20, 30, "" );

        BeginRow();
        AddButton( 150, 26, Language.Current.GetValue( "Cancel" ), delegate() {
            // Capture ends first so that CurrentMapping no longer points at this binding. Then
            // every slot is put back from the snapshot taken in SubclassPreShow, except that the
            // mouse key is forced to None when mouse binding is prevented.
            FinishMappingSelection();
            bindingToEdit.KeyboardKey1 = temporaryPrimaryKey;
            bindingToEdit.KeyboardKey2 = temporaryAlternateKey;
            bindingToEdit.KeyboardModifierKey1 = temporaryKeyboardModifier1;
            bindingToEdit.KeyboardModifierKey2 = temporaryKeyboardModifier2;
            if ( bindingToEdit.PreventMouseBinding ) bindingToEdit.MouseKey = KeyCode.None;
            else bindingToEdit.MouseKey = temporaryMouseKey;
            bindingToEdit.JoystickKey = temporaryJoystickKey;
            bindingToEdit.Axis = temporaryAxis;
            bindingToEdit.AxisNoiseCancelingIndex = temporaryAxisNoiseCancelingIndex;
            ShouldBeDrawnNextGUIFrame = false;
            // Hides this window and brings back the bindings list.
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        AddLabel( 20, 20, "" );
        AddButton( 150, 26, Language.Current.GetValue( "Save" ), delegate() {
            FinishMappingSelection();
            // Compacts the modifiers: when only the second one is set, it moves into the first
            // slot, so (None, LeftShift) becomes (LeftShift, None).
            if ( bindingToEdit.KeyboardModifierKey1 == KeyCode.None && bindingToEdit.KeyboardModifierKey2 != KeyCode.None ) {
                bindingToEdit.KeyboardModifierKey1 = bindingToEdit.KeyboardModifierKey2;
                bindingToEdit.KeyboardModifierKey2 = KeyCode.None;
            }
            // This saves every game setting, not just this binding.
            Game.Instance.GameSettings.SaveToDisk();
            ShouldBeDrawnNextGUIFrame = false;
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );

        EndRow();

        SetFromControls();
    }

    protected override void SubclassPreShow() {
        // SetUpControls must run first because it creates the labels set below; it also reads
        // bindingToEdit, so Show must already have stored a binding.
        SetUpControls();
        KeyBindData data = KeyBindData.GetDataForBind( bindingToEdit.Bind );
        bindingNameLabel.SetText( data.Name );
        bindingDescriptionLabel.SetText( data.Description );
        // Snapshot taken each time the window opens; only the Cancel button reads it back.
        temporaryPrimaryKey = bindingToEdit.KeyboardKey1;
        temporaryAlternateKey = bindingToEdit.KeyboardKey2;
        temporaryKeyboardModifier1 = bindingToEdit.KeyboardModifierKey1;
        temporaryKeyboardModifier2 = bindingToEdit.KeyboardModifierKey2;
        temporaryMouseKey = bindingToEdit.MouseKey;
        temporaryJoystickKey = bindingToEdit.JoystickKey;
        temporaryAxis = bindingToEdit.Axis;
        temporaryAxisNoiseCancelingIndex = bindingToEdit.AxisNoiseCancelingIndex;
    }

    protected override bool SubclassPreRender() {
        CenterWindow();
        primaryKeyboardChangeButton.SetText( InputBindings.GetKeyCodeText( bindingToEdit.KeyboardKey1 ) );
        alternateKeyboardChangeButton.SetText( InputBindings.GetKeyCodeText( bindingToEdit.KeyboardKey2 ) );
        if ( keybordModifier1ChangeButton != null ) keybordModifier1ChangeButton.SetText( InputBindings.GetKeyCodeText( bindingToEdit.KeyboardModifierKey1 ) );
        if ( keybordModifier2ChangeButton != null ) keybordModifier2ChangeButton.SetText( InputBindings.GetKeyCodeText( bindingToEdit.KeyboardModifierKey2 ) );
        if ( mouseChangeButton != null ) mouseChangeButton.SetText( InputBindings.GetKeyCodeText( bindingToEdit.MouseKey ) );
        if ( joystickChangeButton != null ) joystickChangeButton.SetText( InputBindings.GetKeyCodeText( bindingToEdit.JoystickKey ) );
        // The axis name is looked up by casting the enum to int and using it as an index into
        // CustomAxisData.Lookup.
        if ( axisChangeButton != null ) axisChangeButton.SetText(CustomAxisData.Lookup[(int)bindingToEdit.Axis].GetName(ResponseType.Normal));
        if ( axisNoiseCancelingIndexSlider != null ) axisNoiseCancelingIndexSlider.SetSelectedItem( bindingToEdit.AxisNoiseCancelingIndex );
        // The prompt shows only while this binding is capturing. Joystick, axis and mouse each get
        // their own text, and every other mapping type, modifiers included, gets the keyboard
        // prompt.
        changingMessageLabel.IsVisible = Game.Instance.GameSettings.Bindings.CurrentMapping == bindingToEdit;
        if ( changingMessageLabel.IsVisible ) {
            if ( Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Joystick ) changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredJoystickKey"));
            else if (Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Axis) changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredAxis"));
            else if (Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Mouse) changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredMouseKey"));
            else changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredKeyboardKey"));
        }
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Only sets state; the controls are built later, when SubclassPreShow runs.
    /// </summary>
    public void Show(InputBindings.InputKeyBinding BindingToEdit) {
        ShouldBeDrawnNextGUIFrame = true;
        bindingToEdit = BindingToEdit;
    }

    /// <summary>
    /// Setting CurrentMapping to null ends capture whatever binding it was on. The timestamp feeds
    /// the 500 ms check on the mouse button.
    /// </summary>
    public void FinishMappingSelection() {
        LastMappingEnded = DateTime.Now;
        Game.Instance.GameSettings.Bindings.CurrentMapping = null;
        Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.None;
    }

    //Members
    public InputBindings.InputKeyBinding bindingToEdit = null;
    private ZenmevelLabel bindingNameLabel = null, bindingDescriptionLabel = null;
    private ZenmevelButton primaryKeyboardChangeButton = null, alternateKeyboardChangeButton = null, keybordModifier1ChangeButton = null, keybordModifier2ChangeButton = null, mouseChangeButton = null, joystickChangeButton = null, axisChangeButton = null;
    private ZenmevelHorizontalSlider<int> axisNoiseCancelingIndexSlider = null;
    private ZenmevelLabel changingMessageLabel = null;
    /// <summary>
    /// Values copied from the binding in SubclassPreShow and restored by Cancel.
    /// </summary>
    private KeyCode temporaryKeyboardModifier1 = KeyCode.None, temporaryKeyboardModifier2 = KeyCode.None, temporaryPrimaryKey = KeyCode.None, temporaryAlternateKey = KeyCode.None, temporaryMouseKey = KeyCode.None, temporaryJoystickKey = KeyCode.None;
    private CustomAxis temporaryAxis = CustomAxis.None;
    private int temporaryAxisNoiseCancelingIndex = 0;
    /// <summary>
    /// Starts at construction time and afterwards is changed only by FinishMappingSelection.
    /// </summary>
    private DateTime LastMappingEnded = DateTime.Now;
}
