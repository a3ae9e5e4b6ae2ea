/*
 * Keeps one binding record per KeyBind (two keyboard keys, two shared modifiers, a mouse button, a
 * joystick button and an analog axis), builds the default set, and each step turns Unity's Input
 * state into Game.OnKeyDownFirst and Game.LogKeyDown calls. CreateDefaultInputBindings fills
 * Bindings and BindingsByVisibleContext. CheckKeys reads Bindings and the static
 * ActiveInputContexts flags, and settles keyboard clashes through GetInputContextRelationship and
 * modifier specificity. While CurrentMapping is set, CheckKeys instead writes the next pressed key
 * or moved axis into that binding and calls EditInputBindingWindow.FinishMappingSelection.
 * GetKeyCodeText and GetHumanReadableDescription render bindings as localized text, and the static
 * constructor builds the key code lists once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instances come only from CreateDefaultInputBindings, since the constructor is private and that
/// factory is its sole caller here. GetIsThisEqualToTheBindingFor treats
/// Game.Instance.GameSettings.Bindings as the live set.
/// </summary>
public class InputBindings {
    /// <summary>
    /// Keyed by KeyBind. CheckKeys walks it in the dictionary's enumeration order each step, and
    /// that order decides which binding is already in the fire list when a later clashing one is
    /// compared. ReassignBinding adds an entry for a missing key, but that entry is not added to
    /// BindingsByVisibleContext.
    /// </summary>
    public Dictionary<KeyBind, InputKeyBinding> Bindings = new Dictionary<KeyBind, InputKeyBinding>();
    /// <summary>
    /// Filled only by CreateDefaultInputBindings. Each binding goes into the list for the visible
    /// context it has after defaults and auto-fill. Changing a binding's InputVisibleContext later
    /// does not move it between lists.
    /// </summary>
    public readonly Dictionary<InputVisibleContext, List<InputKeyBinding>> BindingsByVisibleContext =
        new Dictionary<InputVisibleContext, List<InputKeyBinding>>();

    /// <summary>
    /// Shared by all instances. ReassignBinding appends a newline, the bind name and
    /// "Field=&gt;value" text for every joystick key, axis or noise-canceling index that differs
    /// from the stored one. Nothing in this class reads or clears it.
    /// </summary>
    public static ZenmevelCharacterBuffer tempReassignBindingBuffer = new ZenmevelCharacterBuffer();

    /// <summary>
    /// CheckKeys sets this to true once any connected joystick name contains "XBOX 360", matched
    /// case-sensitively by IndexOf. Nothing in this class sets it back to false. GetKeyCodeText
    /// reads it to label buttons 0-9 with controller names instead of numbers.
    /// </summary>
    public static bool IsCurrentlyXBox360LabelMode = false;
    /// <summary>
    /// While non-null, CheckKeys is in capture mode: it fires no binds and writes the next suitable
    /// input into this binding, choosing the field by CurrentMappingType. The object is changed in
    /// place, so if it is an entry of Bindings the change takes effect at once.
    /// </summary>
    public InputKeyBinding CurrentMapping = null;
    /// <summary>
    /// Picks which field of CurrentMapping capture mode fills. Axis is polled on every call; the
    /// other types are checked only on a step with Input.anyKeyDown.
    /// </summary>
    public KeyBindMappingType CurrentMappingType = KeyBindMappingType.None;

    /// <summary>
    /// Scratch list of keyboard bindings accepted during this call, in acceptance order. It is
    /// static and reused so CheckKeys allocates nothing per step, and it is cleared at the start of
    /// each keyboard pass.
    /// </summary>
    private static readonly List<KeyValuePair<KeyBind, InputKeyBinding>> CheckKeys_keyboardBindingsToFire = new List<KeyValuePair<KeyBind, InputKeyBinding>>();
    /// <summary>
    /// Records the bind of each entry removed from the fire list because a clashing binding's
    /// context overrides it. CheckKeys fills and clears it, but nothing in this class reads it.
    /// </summary>
    private static readonly List<KeyBind> CheckKeys_keyBindsSuppressedByOverridingContextBindingThisCall = new List<KeyBind>();

    /// <summary>
    /// Keyboard keys followed by mouse buttons, built by the static constructor. Joystick codes are
    /// left out.
    /// </summary>
    public static readonly List<KeyCode> AllKeyCodes = new List<KeyCode>();
    /// <summary>
    /// Each of these four lists starts with KeyCode.None at index 0, followed by the codes in the
    /// order the static constructor adds them. In this class KeyboardModifierKeys gets only that
    /// None entry.
    /// </summary>
    public static readonly List<KeyCode> KeyboardKeys = new List<KeyCode>();
    public static readonly List<KeyCode> KeyboardModifierKeys = new List<KeyCode>();
    public static readonly List<KeyCode> MouseKeys = new List<KeyCode>();
    public static readonly List<KeyCode> JoystickKeys = new List<KeyCode>();

    /// <summary>
    /// One flag per InputContext, indexed by its int value and sized by InputContext.Length; all
    /// start false. CheckKeys skips any binding, axis and key alike, whose context flag is false.
    /// This class never sets the flags itself.
    /// </summary>
    public static bool[] ActiveInputContexts = new bool[(int)InputContext.Length];
    /// <summary>
    /// The triggers for one action. KeyboardKey1 and KeyboardKey2 are alternatives, and each
    /// modifier key that is set must be held along with either of them. The joystick button, mouse
    /// button and axis are each checked on their own, without modifiers.
    /// </summary>
    public class InputKeyBinding {
        /// <summary>
        /// Set only by the constructor. CheckKeys passes it to CustomAxisData.CheckStatusForKeyBind
        /// and records it when the binding is suppressed; firing uses the dictionary key instead.
        /// </summary>
        public readonly KeyBind Bind = KeyBind.None;
        public KeyCode KeyboardKey1 = KeyCode.None;
        public KeyCode KeyboardKey2 = KeyCode.None;
        public KeyCode KeyboardModifierKey1 = KeyCode.None;
        public KeyCode KeyboardModifierKey2 = KeyCode.None;
        public KeyCode JoystickKey = KeyCode.None;
        public KeyCode MouseKey = KeyCode.None;
        public CustomAxis Axis = CustomAxis.None;
        /// <summary>
        /// Passed with Axis to CustomAxisData.CheckStatusForKeyBind. New bindings start at 10, the
        /// default aim axes use 5, and GetCustomAxisNoiseCancelingIndexForBinding reports 5 for a
        /// bind that has no entry.
        /// </summary>
        public int AxisNoiseCancelingIndex = 10;
        public InputContext InputContext = InputContext.InGame;
        /// <summary>
        /// InputVisibleContext.Length marks "not set yet". CreateDefaultInputBindings replaces it
        /// based on InputContext where it can; a binding whose context has no mapping keeps Length
        /// and is grouped under that key.
        /// </summary>
        public InputVisibleContext InputVisibleContext = InputVisibleContext.Length;
        /// <summary>
        /// In this class it is only compared, by GetIsThisEqualToTheBindingFor; no default sets it.
        /// </summary>
        public bool TriesToAutoCloseContextMenu = false;
        /// <summary>
        /// When ZenmevelGUIManager reports an open textbox window, CheckKeys skips every binding
        /// without this flag, for keyboard, mouse and joystick alike. Feeding the axes is not
        /// affected.
        /// </summary>
        public bool HappensEvenWhenTextboxVisible = false;
        /// <summary>
        /// When set, ReassignBinding forces MouseKey to None and mouse capture in CheckKeys returns
        /// without assigning. Either way, such a binding cannot gain a mouse button.
        /// </summary>
        public bool PreventMouseBinding = false;

        public InputKeyBinding(KeyBind Bind) {
            this.Bind = Bind;
        }
        /// <summary>
        /// Builds display text by letting four helpers append to one string through ref: first
        /// keyboard key with modifiers, second keyboard key with modifiers, mouse button, then
        /// joystick button and axis. Alternatives are joined with " / " and modifier chains with "
        /// + ". With GetFirstOnly it returns right after the first helper that leaves any text. For
        /// Ingame_Up's defaults in keyboard order, with ResponseType.Normal and an ordinary
        /// purpose, the full text is "W / Up / " plus the axis name, and GetFirstOnly yields just
        /// "W". The helpers' return values are ignored; result carries the text.
        /// </summary>
        public string GetHumanReadableDescription( bool GetFirstOnly, bool GetMouseAndGamepadOnly, BindingDisplayPurpose BindingDisplayPurpose, bool ShouldObeyControlMode, ResponseType ResponseType ) {
            string result = "";
            // The keyboard-first order applies unless the caller asks to obey the control mode and
            // that mode is GamepadAction; in that case the gamepad part leads.
            if ( !ShouldObeyControlMode || Game.Instance.GameSettings.CurrentControlMode != ControlMode.GamepadAction ) {
                //priority #1 : the first keyboard key and modifiers
                GetHumanReadableDescriptionInner_Keyboard1( GetFirstOnly, GetMouseAndGamepadOnly, BindingDisplayPurpose, ResponseType, ref result );
                if ( result != "" && GetFirstOnly )
                    return result;


                //priority #2 : the second keyboard key and modifiers
                GetHumanReadableDescriptionInner_Keyboard2( GetFirstOnly, GetMouseAndGamepadOnly, BindingDisplayPurpose, ResponseType, ref result );
                if ( result != "" && GetFirstOnly )
                    return result;

                //priority #3 : the mouse key
                GetHumanReadableDescriptionInner_Mouse( GetFirstOnly, BindingDisplayPurpose, ResponseType, ref result );
                if ( result != "" && GetFirstOnly )
                    return result;

                //priority #4 : the joystick key and the axis
                GetHumanReadableDescriptionInner_Gamepad( GetFirstOnly, BindingDisplayPurpose, ResponseType, ref result );
                if ( result != "" && GetFirstOnly )
                    return result;
            } else {
                // Gamepad-first order makes the joystick button or axis text the leading entry.
                // With GetFirstOnly, an action bound to the pad shows its pad input even when
                // keyboard keys exist.
                GetHumanReadableDescriptionInner_Gamepad( GetFirstOnly, BindingDisplayPurpose, ResponseType, ref result );
                if ( result != "" && GetFirstOnly )
                    return result;

                GetHumanReadableDescriptionInner_Keyboard1( GetFirstOnly, GetMouseAndGamepadOnly, BindingDisplayPurpose, ResponseType, ref result );
                if ( result != "" && GetFirstOnly )
                    return result;

                GetHumanReadableDescriptionInner_Keyboard2( GetFirstOnly, GetMouseAndGamepadOnly, BindingDisplayPurpose, ResponseType, ref result );
                if ( result != "" && GetFirstOnly )
                    return result;

                GetHumanReadableDescriptionInner_Mouse( GetFirstOnly, BindingDisplayPurpose, ResponseType, ref result );
                if ( result != "" && GetFirstOnly )
                    return result;
            }

            return result;
        }

        /// <summary>
        /// Adds nothing for the AbilityBarMouseBind purpose. Otherwise it appends the joystick
        /// button and then the axis name, each preceded by " / " when text already exists. With
        /// GetFirstOnly it stops after the joystick button, so the axis is left out.
        /// </summary>
        private string GetHumanReadableDescriptionInner_Gamepad( bool GetFirstOnly, BindingDisplayPurpose BindingDisplayPurpose, ResponseType ResponseType, ref string result ) {
            if ( BindingDisplayPurpose != BindingDisplayPurpose.AbilityBarMouseBind ) {
                if ( JoystickKey != KeyCode.None ) {
                    if ( result.Length > 0 )
                        result += " / ";
                    result += GetKeyCodeText( JoystickKey, ResponseType, BindingDisplayPurpose );
                    if ( GetFirstOnly )
                        return result;
                }

                if ( Axis != CustomAxis.None ) {
                    if ( result.Length > 0 )
                        result += " / ";
                    // CustomAxisData.Lookup is indexed by the axis enum's int value, and the name
                    // is chosen by ResponseType.
                    result += CustomAxisData.Lookup[(int)Axis].GetName( ResponseType );
                    if ( GetFirstOnly )
                        return result;
                }
            }
            return result;
        }
        /// <summary>
        /// For AbilityBarMouseBind only the left and right buttons (Mouse0, Mouse1) are shown, and
        /// GetKeyCodeText renders them in its short click form. For any other purpose every bound
        /// mouse button is shown.
        /// </summary>
        private string GetHumanReadableDescriptionInner_Mouse( bool GetFirstOnly, BindingDisplayPurpose BindingDisplayPurpose, ResponseType ResponseType, ref string result ) {
            if ( MouseKey != KeyCode.None ) {
                if ( BindingDisplayPurpose != BindingDisplayPurpose.AbilityBarMouseBind 
                  || MouseKey == KeyCode.Mouse0 || MouseKey == KeyCode.Mouse1 ) {
                    if ( result.Length > 0 )
                        result += " / ";
                    result += GetKeyCodeText( MouseKey, ResponseType, BindingDisplayPurpose );
                    if ( GetFirstOnly )
                        return result;
                }

            }
            return result;
        }
        /// <summary>
        /// The modifiers apply to both keys, so they are repeated in front of the second key. The
        /// first piece written here is set off from earlier text with " / ". Example: KeyboardKey1
        /// A, KeyboardKey2 B and KeyboardModifierKey1 LeftControl give "LeftControl + A" from the
        /// first helper, then " / LeftControl + B" from this one. Unlike the first helper, this one
        /// still runs for SecondaryKeyboardDisplay.
        /// </summary>
        private string GetHumanReadableDescriptionInner_Keyboard2( bool GetFirstOnly, bool GetMouseAndGamepadOnly, BindingDisplayPurpose BindingDisplayPurpose, ResponseType ResponseType, ref string result ) {
            if ( KeyboardKey2 != KeyCode.None && !GetMouseAndGamepadOnly ) {
                bool gotKeyboardModifiers = false;
                if ( KeyboardModifierKey1 != KeyCode.None ) {
                        if( result.Length > 0 )
                            result += " / ";
                        result += GetKeyCodeText( KeyboardModifierKey1, ResponseType, BindingDisplayPurpose );
                        gotKeyboardModifiers = true;
                }
                if ( KeyboardModifierKey2 != KeyCode.None ) {
                        if ( result.Length > 0 )
                            result += gotKeyboardModifiers ? " + " : " / ";
                        result += GetKeyCodeText( KeyboardModifierKey2, ResponseType, BindingDisplayPurpose );
                        gotKeyboardModifiers = true;
                }

                // The key joins its modifiers with " + ", or starts a new " / " alternative when
                // no modifier was written.
                if ( result.Length > 0 )
                    result += gotKeyboardModifiers ? " + " : " / ";
                result += GetKeyCodeText( KeyboardKey2, ResponseType, BindingDisplayPurpose );
                if ( GetFirstOnly )
                    return result;
            }
            return result;
        }
        /// <summary>
        /// Skipped for SecondaryKeyboardDisplay and when only mouse and gamepad text is wanted. It
        /// writes no leading " / " because it runs first in keyboard-first order. The first
        /// modifier goes in bare, and each later piece is joined with " + " once text exists. For
        /// DebugShowAllRegions' defaults this gives "LeftControl + F3".
        /// </summary>
        private string GetHumanReadableDescriptionInner_Keyboard1( bool GetFirstOnly, bool GetMouseAndGamepadOnly, BindingDisplayPurpose BindingDisplayPurpose, ResponseType ResponseType, ref string result ) {
            if ( KeyboardKey1 != KeyCode.None && !GetMouseAndGamepadOnly && BindingDisplayPurpose != BindingDisplayPurpose.SecondaryKeyboardDisplay ) {

                if ( KeyboardModifierKey1 != KeyCode.None ) {
                        result += GetKeyCodeText( KeyboardModifierKey1, ResponseType, BindingDisplayPurpose );
                }
                if ( KeyboardModifierKey2 != KeyCode.None ) {
                        if ( result.Length > 0 )
                            result += " + ";
                        result += GetKeyCodeText( KeyboardModifierKey2, ResponseType, BindingDisplayPurpose );
                }

                if ( result.Length > 0 )
                    result += " + ";
                result += GetKeyCodeText( KeyboardKey1, ResponseType, BindingDisplayPurpose );
                if ( GetFirstOnly )
                    return result;
            }
            return result;
        }
    }

    private InputBindings() {
    }
    /// <summary>
    /// Creates one binding for each KeyBind from TakeScreenshot up to, but not including, Length,
    /// and sets its defaults in the if chain. It then fills an unset visible context from the input
    /// context and files the binding under that context. A bind not named in the chain keeps every
    /// key None, the InGame context and, through auto-fill, InGameGeneral visibility. The defaults
    /// depend on Application.platform and Game.Instance.IsDeveloperMode at the time of the call.
    /// </summary>
    public static InputBindings CreateDefaultInputBindings() {
        InputBindings result = new InputBindings();
        InputKeyBinding binding;


        //here we create the bindings manually and fill in the defaults that we desire
        for ( KeyBind i = KeyBind.TakeScreenshot; i < KeyBind.Length; i++ ) {
            // The if chain changes this same object after it is stored, so every default set below
            // shows through result.Bindings.
            binding = new InputKeyBinding( i );
            result.Bindings[i] = binding;

            // Movement takes keyboard keys and an analog axis at once. The Menu_Cursor binds use
            // the same axis directions and differ in context.
            if ( i == KeyBind.Ingame_Up ) {
                binding.KeyboardKey1 = KeyCode.W;
                binding.KeyboardKey2 = KeyCode.UpArrow;
                binding.Axis = CustomAxis.Positive7th;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_Down ) {
                binding.KeyboardKey1 = KeyCode.S;
                binding.KeyboardKey2 = KeyCode.DownArrow;
                binding.Axis = CustomAxis.Negative7th;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_Right ) {
                binding.KeyboardKey1 = KeyCode.D;
                binding.KeyboardKey2 = KeyCode.RightArrow;
                binding.Axis = CustomAxis.Positive6th;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_Left ) {
                binding.KeyboardKey1 = KeyCode.A;
                binding.KeyboardKey2 = KeyCode.LeftArrow;
                binding.Axis = CustomAxis.Negative6th;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_AimUp ) {
                // The aim binds are axis-only and use noise-canceling index 5 rather than the
                // default 10; they are the only defaults here that change it.
                binding.Axis = CustomAxis.Negative5th;
                binding.AxisNoiseCancelingIndex = 5;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_AimDown ) {
                binding.Axis = CustomAxis.Positive5th;
                binding.AxisNoiseCancelingIndex = 5;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_AimRight ) {
                binding.Axis = CustomAxis.Positive4th;
                binding.AxisNoiseCancelingIndex = 5;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_AimLeft ) {
                binding.Axis = CustomAxis.Negative4th;
                binding.AxisNoiseCancelingIndex = 5;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_Jump ) {
                // Space on the keyboard and JoystickButton0 on a pad both trigger the jump.
                binding.KeyboardKey1 = KeyCode.Space;
                binding.JoystickKey = KeyCode.JoystickButton0;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_DoLookAhead_UKB1 ) {
                binding.KeyboardKey1 = KeyCode.G;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_ShowAllRegionLevels ) {
                binding.KeyboardKey1 = KeyCode.H;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_Walk ) {
                // LeftControl alone is both Walk and ForceDropQuantityToAll, and it is the
                // modifier for several Ctrl combinations below. CheckInputForKeyboardKey also
                // accepts RightControl, so holding either control key satisfies these.
                binding.KeyboardKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Ingame_UseAbility1 ) {
                binding.KeyboardKey1 = KeyCode.Alpha1;
                binding.KeyboardKey2 = KeyCode.Keypad1;
                binding.JoystickKey = KeyCode.None;
                binding.Axis = CustomAxis.Positive3rd;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility2 ) {
                binding.KeyboardKey1 = KeyCode.Alpha2;
                binding.KeyboardKey2 = KeyCode.Keypad2;
                binding.JoystickKey = KeyCode.None;
                binding.Axis = CustomAxis.Negative3rd;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility3 ) {
                binding.KeyboardKey1 = KeyCode.Alpha3;
                binding.KeyboardKey2 = KeyCode.Keypad3;
                // Abilities 3 to 6 take pad buttons 4, 5, 1 and 3, in that order.
                binding.JoystickKey = KeyCode.JoystickButton4;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility4 ) {
                binding.KeyboardKey1 = KeyCode.Alpha4;
                binding.KeyboardKey2 = KeyCode.Keypad4;
                binding.JoystickKey = KeyCode.JoystickButton5;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility5 ) {
                binding.KeyboardKey1 = KeyCode.Alpha5;
                binding.KeyboardKey2 = KeyCode.Keypad5;
                binding.JoystickKey = KeyCode.JoystickButton1;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility6 ) {
                binding.KeyboardKey1 = KeyCode.Alpha6;
                binding.KeyboardKey2 = KeyCode.Keypad6;
                binding.JoystickKey = KeyCode.JoystickButton3;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility7 ) {
                binding.KeyboardKey1 = KeyCode.Alpha7;
                binding.KeyboardKey2 = KeyCode.Keypad7;
                binding.JoystickKey = KeyCode.None;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility8 ) {
                binding.KeyboardKey1 = KeyCode.Alpha8;
                binding.KeyboardKey2 = KeyCode.Keypad8;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility9 ) {
                binding.KeyboardKey1 = KeyCode.Alpha9;
                binding.KeyboardKey2 = KeyCode.Keypad9;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility0 ) {
                binding.KeyboardKey1 = KeyCode.Alpha0;
                binding.KeyboardKey2 = KeyCode.Keypad0;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseAbility11 ||
                    i == KeyBind.Ingame_UseAbility12 ||
                    i == KeyBind.Ingame_UseAbility13 ||
                    i == KeyBind.Ingame_UseAbility14 ||
                    i == KeyBind.Ingame_UseAbility15 ||
                    i == KeyBind.Ingame_UseAbility16 ||
                    i == KeyBind.Ingame_UseAbility17 ||
                    i == KeyBind.Ingame_UseAbility18 ||
                    i == KeyBind.Ingame_UseAbility19 ||
                    i == KeyBind.Ingame_UseAbility20 ||
                    i == KeyBind.Ingame_UseAbility21 ||
                    i == KeyBind.Ingame_UseAbility22 ||
                    i == KeyBind.Ingame_UseAbility23 ||
                    i == KeyBind.Ingame_UseAbility24 ||
                    i == KeyBind.Ingame_UseAbility25 ||
                    i == KeyBind.Ingame_UseAbility26 ||
                    i == KeyBind.Ingame_UseAbility27 ||
                    i == KeyBind.Ingame_UseAbility28 ||
                    i == KeyBind.Ingame_UseAbility29 ||
                    i == KeyBind.Ingame_UseAbility30 ) { //just disable the rest... due to earlier hardcoded changes, this is no longer valid by default
                // These start with no keys but, like the other ability binds, are filed under
                // InGameAbilities and refuse mouse buttons.
                binding.KeyboardKey1 = KeyCode.None;
                binding.KeyboardKey2 = KeyCode.None;
                binding.PreventMouseBinding = true;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;                
            } else if ( i == KeyBind.Ingame_UseCrate ) {
                binding.KeyboardKey1 = KeyCode.U;
                binding.KeyboardKey2 = KeyCode.None;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UsePlatform ) {
                binding.KeyboardKey1 = KeyCode.Y;
                binding.KeyboardKey2 = KeyCode.None;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_UseShield ||
                    i == KeyBind.Ingame_UseBallOfLight ||
                    i == KeyBind.Ingame_UseFlare ||
                    i == KeyBind.Ingame_UseLightSnake ||
                    i == KeyBind.Ingame_UseFlashOfLight ) { //just disable the rest... due to earlier hardcoded changes, this is no longer valid by default
                // These named abilities also start with no keys in the InGameAbilities group.
                // Unlike abilities 11-30, they do not set PreventMouseBinding.
                binding.KeyboardKey1 = KeyCode.None;
                binding.KeyboardKey2 = KeyCode.None;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.Ingame_MouseAbility1_UKB1 ) {
                // Each mouse ability bind takes one mouse button and is filed under
                // CurrentlyHidden rather than any visible group.
                binding.MouseKey = KeyCode.Mouse0;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.Ingame_MouseAbility2_UKB1 ) {
                binding.MouseKey = KeyCode.Mouse1;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.Ingame_MouseAbility3_UKB1 ) {
                binding.MouseKey = KeyCode.Mouse2;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.Ingame_MouseAbility4_UKB1 ) {
                binding.MouseKey = KeyCode.Mouse3;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.Ingame_MouseAbility5_UKB1 ) {
                binding.MouseKey = KeyCode.Mouse4;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.Ingame_MouseAbility6_UKB1 ) {
                binding.MouseKey = KeyCode.Mouse5;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.Ingame_MouseAbility7_UKB1 ) {
                binding.MouseKey = KeyCode.Mouse6;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.OpenChunkMap ) {
                binding.KeyboardKey1 = KeyCode.M;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.OpenDungeonMap ) {
                binding.KeyboardKey1 = KeyCode.None;
                // The map binds use a context separate from InGame; whether they are live depends
                // on that context's own ActiveInputContexts flag.
                binding.InputContext = InputContext.InGameEvenWhileOnKeyboardNavigableMenu;
            } else if ( i == KeyBind.OpenRegionMap ) {
                binding.KeyboardKey1 = KeyCode.Period;
                binding.InputContext = InputContext.InGameEvenWhileOnKeyboardNavigableMenu;
            } else if ( i == KeyBind.SwitchDirectlyTargetedEntity ) {
                // Tab and JoystickButton7 are also the defaults of Menu_SwitchToNextMainTab in the
                // menu context. The joystick path has no clash handling, so a pad press fires
                // whichever of the two has its context flag set, possibly both.
                binding.KeyboardKey1 = KeyCode.Tab;
                binding.InputContext = InputContext.InGame;
                binding.JoystickKey = KeyCode.JoystickButton7;
            } else if ( i == KeyBind.SwitchActiveAbilityBar ) {
                binding.KeyboardKey1 = KeyCode.R;
                binding.JoystickKey = KeyCode.None;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.SwitchActiveAbilityBarReverse ) {
                binding.KeyboardKey1 = KeyCode.None;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.SwitchFirstMouseAbilitySlot_UKB2 ) {
                binding.KeyboardKey1 = KeyCode.None;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.SwitchFirstMouseAbilitySlotReverse_UKB2 ) {
                binding.KeyboardKey1 = KeyCode.None;
                binding.InputContext = InputContext.InGame;
                binding.InputVisibleContext = InputVisibleContext.InGameAbilities;
            } else if ( i == KeyBind.ResetAimingReticle ) {
                binding.KeyboardKey1 = KeyCode.Q;
                // Uses the same pad button as Menu_Cancel.
                binding.JoystickKey = KeyCode.JoystickButton6;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.OpenMenu_System ) {
                // Escape here is an InGame bind, while Menu_Cancel also uses Escape in
                // UtilityAnytime. When both contexts are live, GetInputContextRelationship in
                // CheckKeys decides which one fires.
                binding.KeyboardKey1 = KeyCode.Escape;
                binding.InputContext = InputContext.InGame;
                binding.JoystickKey = KeyCode.None;
            } else if ( i == KeyBind.OpenInventory_Usable2 ) {
                binding.KeyboardKey1 = KeyCode.Z;
                binding.KeyboardKey2 = KeyCode.I;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.OpenInventory_Enchants2 ) {
                binding.KeyboardKey1 = KeyCode.X;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.OpenInventory_Commodities ) {
                binding.KeyboardKey1 = KeyCode.C;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.OpenReference_Planning ) {
                binding.KeyboardKey1 = KeyCode.V;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Visualizer_ShiftWest_UKB1 ) {
                // Ctrl+arrow shifts exist only in InVisualizerMode. If one of these and a bind
                // with the same arrow in the same key slot and no modifier, such as
                // Menu_CursorLeft, both reach the fire list, the modifier pass in CheckKeys drops
                // the plain one.
                binding.KeyboardKey1 = KeyCode.LeftArrow;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.InVisualizerMode;
            } else if ( i == KeyBind.Visualizer_ShiftEast_UKB1 ) {
                binding.KeyboardKey1 = KeyCode.RightArrow;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.InVisualizerMode;
            } else if ( i == KeyBind.Visualizer_ShiftUp_UKB1 ) {
                binding.KeyboardKey1 = KeyCode.UpArrow;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.InVisualizerMode;
            } else if ( i == KeyBind.Visualizer_ShiftDown_UKB1 ) {
                binding.KeyboardKey1 = KeyCode.DownArrow;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.InVisualizerMode;
            } else if ( i == KeyBind.Menu_CursorDown) {
                binding.KeyboardKey1 = KeyCode.DownArrow;
                binding.Axis = CustomAxis.Negative7th;
                binding.InputContext = InputContext.OnKeyboardNavigableMenu;
            } else if ( i == KeyBind.Menu_CursorUp) {
                binding.KeyboardKey1 = KeyCode.UpArrow;
                binding.Axis = CustomAxis.Positive7th;
                binding.InputContext = InputContext.OnKeyboardNavigableMenu;
            } else if ( i == KeyBind.Menu_CursorLeft) {
                binding.KeyboardKey1 = KeyCode.LeftArrow;
                binding.Axis = CustomAxis.Negative6th;
                binding.InputContext = InputContext.OnKeyboardNavigableMenu;
            } else if ( i == KeyBind.Menu_CursorRight) {
                binding.KeyboardKey1 = KeyCode.RightArrow;
                binding.Axis = CustomAxis.Positive6th;
                binding.InputContext = InputContext.OnKeyboardNavigableMenu;
            } else if ( i == KeyBind.Ingame_ConfirmOrAction2 ) {
                // The in-game and menu confirm binds share E, Return and pad button 2, and differ
                // only in context.
                binding.KeyboardKey1 = KeyCode.E;
                binding.KeyboardKey2 = KeyCode.Return;
                binding.JoystickKey = KeyCode.JoystickButton2;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Menu_ConfirmOrAction2 ) {
                binding.KeyboardKey1 = KeyCode.E;
                binding.KeyboardKey2 = KeyCode.Return;
                binding.JoystickKey = KeyCode.JoystickButton2;
                binding.InputContext = InputContext.OnKeyboardNavigableMenu;
            } else if ( i == KeyBind.Menu_Cancel ) {
                // Works in UtilityAnytime, even over an open textbox. Because its visible context
                // is set explicitly, it is grouped for display with the menu binds.
                binding.KeyboardKey1 = KeyCode.Escape;
                binding.JoystickKey = KeyCode.JoystickButton6;
                binding.InputContext = InputContext.UtilityAnytime;
                binding.HappensEvenWhenTextboxVisible = true;
                binding.InputVisibleContext = InputVisibleContext.OnKeyboardNavigableMenu;
            } else if ( i == KeyBind.Menu_SwitchToNextMainTab ) {
                binding.KeyboardKey1 = KeyCode.Tab;
                binding.JoystickKey = KeyCode.JoystickButton7;
                binding.InputContext = InputContext.OnKeyboardNavigableMenu;
            } else if ( i == KeyBind.SwapLeftAndRightMouseButtons ) {
                binding.InputContext = InputContext.UtilityAnytime;
                // In the macOS editor or player this bind gets Left Command by default; on other
                // platforms it starts unbound.
                if ( Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer ) {
                    binding.KeyboardKey1 = KeyCode.LeftCommand;
                } else {
                    binding.KeyboardKey1 = KeyCode.None;
                }
            } else if ( i == KeyBind.ForceDropQuantityToAll ) {
                binding.KeyboardKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.InGame;
            } else if ( i == KeyBind.Debug ) {
                binding.KeyboardKey1 = KeyCode.F3;
                binding.InputContext = InputContext.UtilityAnytime;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugNetwork ) {
                binding.KeyboardKey1 = KeyCode.F2;
                binding.InputContext = InputContext.UtilityAnytime;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugShowAllRegions ) {
                // Shares F3 with Debug in the same context. With LeftControl and F3 down, the
                // context check keeps both, then the modifier pass in CheckKeys drops Debug, so
                // only this bind fires. F3 alone fails this bind's modifier test and fires Debug.
                binding.KeyboardKey1 = KeyCode.F3;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.UtilityAnytime;
                // Debug binds are filed under CurrentlyHidden unless developer mode is on; in
                // developer mode, auto-fill puts them in the UtilityAnytime group.
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugCollision ) {
                binding.KeyboardKey1 = KeyCode.F4;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugGhostInvisible ) {
                binding.KeyboardKey1 = KeyCode.F5;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugBaseTileLayerInfo ) {
                binding.KeyboardKey1 = KeyCode.F6;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugCTLTileLayerInfo ) {
                // Same pairing as F3: with the control key held, this bind outranks
                // DebugBaseTileLayerInfo on F6.
                binding.KeyboardKey1 = KeyCode.F6;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugEntityAlignmentMode ) {
                binding.KeyboardKey1 = KeyCode.F7;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugDoMemoryProfilingSample ) {
                binding.KeyboardKey1 = KeyCode.F9;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.MarkAllLocalMessagesAsNew ) {
                binding.KeyboardKey1 = KeyCode.BackQuote;
                binding.InputContext = InputContext.UtilityAnytime;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.TakeScreenshot ) {
                binding.KeyboardKey1 = KeyCode.F12;
                binding.InputContext = InputContext.UtilityAnytime;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.PauseLocalChunk ) {
                binding.KeyboardKey1 = KeyCode.P;
                binding.KeyboardKey2 = KeyCode.Pause;
                binding.InputContext = InputContext.UtilityAnytime;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.OpenChatPopup_UKB2 ) {
                // Chat is the only default here that uses InGameOrOnMultiplayerServer, which
                // auto-fill maps to InGameGeneral.
                binding.KeyboardKey1 = KeyCode.T;
                binding.InputContext = InputContext.InGameOrOnMultiplayerServer;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugRecreateTestChunk ) {
                binding.KeyboardKey1 = KeyCode.K;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugReloadParticlePatterns ) {
                // These two reload binds are not hidden outside developer mode, so they always
                // stay in the UtilityAnytime group. Each also outranks the plain F4 or F5 debug
                // bind when the control key is held.
                binding.KeyboardKey1 = KeyCode.F4;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.UtilityAnytime;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.DebugReloadLanguageFiles ) {
                binding.KeyboardKey1 = KeyCode.F5;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.UtilityAnytime;
                binding.HappensEvenWhenTextboxVisible = true;
            } else if ( i == KeyBind.TriggerAllPointsOfInterest ) {
                // Unlike most UtilityAnytime binds it lacks HappensEvenWhenTextboxVisible, so an
                // open textbox blocks it.
                binding.KeyboardKey1 = KeyCode.O;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.SwitchToGhostMode_UKB1 ) {
                binding.KeyboardKey1 = KeyCode.G;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.SwitchToNonGhostMode_UKB1 ) {
                binding.KeyboardKey1 = KeyCode.H;
                binding.KeyboardModifierKey1 = KeyCode.LeftControl;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            } else if ( i == KeyBind.OpenDebugMenu ) {
                binding.KeyboardKey1 = KeyCode.L;
                binding.InputContext = InputContext.UtilityAnytime;
                if ( !Game.Instance.IsDeveloperMode )
                    binding.InputVisibleContext = InputVisibleContext.CurrentlyHidden;
            }

            //auto-fill, if possible, the visible context from the input context, as the above will probably cover the vast majority of keys
            if ( binding.InputVisibleContext == InputVisibleContext.Length )
                switch ( binding.InputContext ) {
                    // Context values not listed here leave InputVisibleContext at Length, so such
                    // a binding is grouped under the Length key.
                    case InputContext.InGame:
                    case InputContext.InGameEvenWhileOnKeyboardNavigableMenu:
                    case InputContext.InGameOrOnMultiplayerServer:
                        binding.InputVisibleContext = InputVisibleContext.InGameGeneral; break;
                    case InputContext.InVisualizerMode:
                        binding.InputVisibleContext = InputVisibleContext.InVisualizerMode; break;
                    case InputContext.OnKeyboardNavigableMenu:
                        binding.InputVisibleContext = InputVisibleContext.OnKeyboardNavigableMenu; break;
                    case InputContext.UtilityAnytime:
                        binding.InputVisibleContext = InputVisibleContext.UtilityAnytime; break;
                }


            //add it to the input context lookup
            if ( !result.BindingsByVisibleContext.ContainsKey( binding.InputVisibleContext ) )
                result.BindingsByVisibleContext.Add( binding.InputVisibleContext, new List<InputKeyBinding>() );
            // The list for a context is created with its first binding, so only contexts that
            // occur get a key.
            result.BindingsByVisibleContext[binding.InputVisibleContext].Add( binding );
        }

        return result;
    }

    /// <summary>
    /// Returns CustomAxis.None when the bind has no entry, the same value an unbound axis holds.
    /// </summary>
    public CustomAxis GetCustomAxisForBinding( KeyBind Bind ) {
        if ( !Bindings.ContainsKey( Bind ) )
            return CustomAxis.None;
        return Bindings[Bind].Axis;
    }
    /// <summary>
    /// A missing bind reports 5, the value the aim-axis defaults use, not the 10 a new
    /// InputKeyBinding starts with.
    /// </summary>
    public int GetCustomAxisNoiseCancelingIndexForBinding( KeyBind Bind ) {
        if ( !Bindings.ContainsKey( Bind ) )
            return 5;
        return Bindings[Bind].AxisNoiseCancelingIndex;
    }
    /// <summary>
    /// Overwrites every key and axis field of the bind's entry, creating the entry first if it is
    /// missing. Context, visibility and flags are left alone; a created entry keeps the
    /// InputKeyBinding defaults and is not added to BindingsByVisibleContext. Changes to the
    /// joystick key, axis and noise-canceling index are noted in tempReassignBindingBuffer.
    /// Example: Ingame_Jump holds JoystickButton0, and reassigning it with JoystickButton1 appends
    /// "\nIngame_Jump:JoystickKey=&gt;JoystickButton1".
    /// </summary>
    public void ReassignBinding(KeyBind BindToReassign, KeyCode KeyboardKey1, KeyCode KeyboardKey2, KeyCode KeyboardModifierKey1, KeyCode KeyboardModifierKey2, KeyCode MouseKey, KeyCode JoystickKey, CustomAxis Axis, int AxisNoiseCancelingIndex) {
        InputKeyBinding binding = null;
        if ( !Bindings.ContainsKey( BindToReassign ) ) {
            binding = new InputKeyBinding(BindToReassign);
            Bindings[BindToReassign] = binding;
        }
        // Fetching after the optional insert gives one path for both existing and new entries.
        binding = Bindings[BindToReassign];
        binding.KeyboardKey1 = KeyboardKey1;
        binding.KeyboardKey2 = KeyboardKey2;
        binding.KeyboardModifierKey1 = KeyboardModifierKey1;
        binding.KeyboardModifierKey2 = KeyboardModifierKey2;
        // For a mouse-locked bind the MouseKey argument is dropped without notice and the field
        // becomes None.
        if ( binding.PreventMouseBinding )
            binding.MouseKey = KeyCode.None;
        else
            binding.MouseKey = MouseKey;
        // Because this is true, each changed field starts its own line headed by the bind name.
        bool gotWarn = true;
        // Each comparison has to run before the assignment that follows it, since it compares the
        // stored value with the new one.
        if ( binding.JoystickKey != JoystickKey ) {
            if ( gotWarn )
                tempReassignBindingBuffer.Add( '\n' ).Add( BindToReassign.ToString() );
            tempReassignBindingBuffer.Add( ":JoystickKey=>" ).Add( JoystickKey.ToString() );
        }
        binding.JoystickKey = JoystickKey;
        if ( binding.Axis != Axis ) {
            if ( gotWarn )
                tempReassignBindingBuffer.Add( '\n' ).Add( BindToReassign.ToString() );
            tempReassignBindingBuffer.Add( ":Axis=>" ).Add( Axis.ToString() );
        }
        binding.Axis = Axis;
        if ( binding.AxisNoiseCancelingIndex != AxisNoiseCancelingIndex ) {
            if ( gotWarn )
                tempReassignBindingBuffer.Add( '\n' ).Add( BindToReassign.ToString() );
            tempReassignBindingBuffer.Add( ":AxisNoiseCancelingIndex=>" ).Add( AxisNoiseCancelingIndex.ToString() );
        }
        binding.AxisNoiseCancelingIndex = AxisNoiseCancelingIndex;
    }

    /// <summary>
    /// Runs the input pass for one step. It first clears Game's key-down state, and may return
    /// early to wake the GUI or to let an open popup take Enter or Escape. It then either feeds
    /// axes and fires bindings or, while CurrentMapping is set, captures input for remapping.
    /// Keyboard binds go through three loops over a shared fire list: accept with context
    /// overrides, drop bindings that a modifier-qualified twin outranks, then fire on key-down.
    /// Joystick and mouse buttons fire directly, without clash checks.
    /// </summary>
    public void CheckKeys() {
        // Done before any early return, so even a call that handles nothing leaves the step with
        // fresh key-down state.
        Game.Instance.ClearKeyDownsForBeginningOfNewStep();

        //do some very quick handling of the GUI display if there aren't any GUI's open, to avoid render churn
        //this also prevents the user from having to hit a key twice to get the GUI to render
        if ( !ZenmevelGUIManager.Instance.ShouldRenderAnyGUI && Input.anyKeyDown ) {
            ZenmevelGUIManager.Instance.ShouldRenderAnyGUI = true;
            // This return also skips popup handling, axis polling and every bind for this call, so
            // the key that woke the GUI reaches no binding here.
            return;//so the above will now catch this and do things
        }


        // The names are scanned on every call. A match anywhere switches labels to Xbox style, and
        // nothing here switches them back.
        foreach ( string s in Input.GetJoystickNames() ) {
            if ( s.IndexOf( "XBOX 360" ) >= 0 ) {
                IsCurrentlyXBox360LabelMode = true;
                break;
            }
        }

        // While a chat, textbox or new-world popup is due to be drawn, Enter confirms and Escape
        // cancels the first of them in that order. The key is marked in ActiveKeyboardKeyCodes,
        // and the return keeps it from reaching any binding. Other keys fall through to normal
        // processing.
        if ( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame || TextboxInputPopup.Instance.ShouldBeDrawnNextGUIFrame || StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame ) {
            if ( Input.GetKeyDown( KeyCode.Return ) ) {
                Game.Instance.ActiveKeyboardKeyCodes[(int)KeyCode.Return] = true;
                if ( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame )
                    ChatPopup.Instance.ChatPopup_Send();
                else if ( TextboxInputPopup.Instance.ShouldBeDrawnNextGUIFrame )
                    TextboxInputPopup.Instance.TextboxInputPopup_OK();
                else if ( StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame )
                    StartNewWorldPopup.Instance.StartNewWorldPopup_OK();
                return;
            } else if ( Input.GetKeyDown( KeyCode.Escape ) ) {
                Game.Instance.ActiveKeyboardKeyCodes[(int)KeyCode.Escape] = true;
                if ( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame )
                    ChatPopup.Instance.ChatPopup_Cancel();
                else if ( TextboxInputPopup.Instance.ShouldBeDrawnNextGUIFrame )
                    TextboxInputPopup.Instance.TextboxInputPopup_Cancel();
                else if ( StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame )
                    StartNewWorldPopup.Instance.StartNewWorldPopup_Cancel();
                return;
            }
        }

        if ( CurrentMapping == null ) {//not doing an reassignment

            // Fires once for any key-down, before the bindings are examined.
            if ( Input.anyKeyDown )
                Game.Instance.OnAnyKeyDown();

            // Refreshes the raw axis state once, before the loop below asks each axis binding for
            // its status.
            CustomAxisInternalData.CheckAllAxes();

            // This loop runs on every call, unlike the key loop below, so axes are fed even on a
            // call where Input.anyKey is false. It respects the context flags but not the textbox
            // check.
            foreach ( KeyValuePair<KeyBind, InputKeyBinding> entry in this.Bindings ) {
                InputKeyBinding binding = entry.Value;
                if ( !ActiveInputContexts[(int)binding.InputContext] ) {
                    //if this input context is not active... do not allow it to be triggered
                    continue;
                }

                //first handle feeding custom axes into the system
                if ( binding.Axis != CustomAxis.None ) {
                    // Axis bindings report through CustomAxisData rather than the logging calls
                    // used for buttons, and each call carries its noise-canceling index.
                    CustomAxisData.CheckStatusForKeyBind( binding.Axis, binding.Bind, binding.AxisNoiseCancelingIndex );
                }
            }

            //now run through things normally
            if ( Input.anyKey || Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Count > 0 ) {
                // The key pass runs only while some key is held or GUI-aliased binds are queued.
                // Both scratch lists start empty each time.
                CheckKeys_keyboardBindingsToFire.Clear();
                CheckKeys_keyBindsSuppressedByOverridingContextBindingThisCall.Clear();
                foreach ( KeyValuePair<KeyBind, InputKeyBinding> entry in this.Bindings ) {
                    KeyBind bind = entry.Key;
                    InputKeyBinding binding = entry.Value;

                    // With a textbox window open, only HappensEvenWhenTextboxVisible binds get
                    // through, for every input source.
                    if ( ZenmevelGUIManager.Instance.GetHasOpenTextboxWindow() && !binding.HappensEvenWhenTextboxVisible ) {
                        continue;
                    }
                    if ( !ActiveInputContexts[(int)binding.InputContext] ) {
                        //if this input context is not active... do not allow it to be triggered
                        continue;
                    }

                    //now check things

                    //joystick key
                    if ( binding.JoystickKey != KeyCode.None && CheckInputForJoystickKey( binding.JoystickKey ) ) {
                        //don't need to check for alias here, because joysticks have no alias... they are not key codes at all
                        if ( CheckInputForJoystickKeyDown( binding.JoystickKey ) )
                            Game.Instance.OnKeyDownFirst( bind, InputSource.Gamepad );
                        // A pad button logs on every step it is held and calls OnKeyDownFirst only
                        // on the step it went down. Pad buttons skip the clash handling the
                        // keyboard path uses.
                        Game.Instance.LogKeyDown( bind, InputSource.Gamepad, 1 );
                    }

                    //mouse key
                    if ( binding.MouseKey != KeyCode.None && Input.GetKey( binding.MouseKey ) ) {
                        // Mouse buttons follow the same held and pressed split using the exact
                        // button, with no alias and no clash handling.
                        if ( Input.GetKeyDown( binding.MouseKey ) )
                            Game.Instance.OnKeyDownFirst( bind, InputSource.Mouse );
                        Game.Instance.LogKeyDown( bind, InputSource.Mouse, 1 );
                    }

                    //keyboard keys and modifiers
                    if ( ( binding.KeyboardKey1 != KeyCode.None && CheckInputForKeyboardKey( binding.KeyboardKey1 ) ) ||
                            ( binding.KeyboardKey2 != KeyCode.None && CheckInputForKeyboardKey( binding.KeyboardKey2 ) ) ) {

                        // Modifiers go through CheckInputForKeyboardKey, so the key on the other
                        // side counts: a bind with LeftControl as modifier also fires with
                        // RightControl held. A missing modifier drops the binding from the
                        // keyboard path only; its pad and mouse results above still stand.
                        if ( binding.KeyboardModifierKey1 != KeyCode.None && !CheckInputForKeyboardKey( binding.KeyboardModifierKey1 ) ) {
                            continue;//required modifier isn't down... noop
                        }
                        if ( binding.KeyboardModifierKey2 != KeyCode.None && !CheckInputForKeyboardKey( binding.KeyboardModifierKey2 ) ) {
                            continue;//required modifier isn't down... noop
                        }

                        // The new binding is compared with every binding already accepted, from
                        // the end of the list backward, so RemoveAt(i) never shifts an entry not
                        // yet visited. Two bindings clash when, in the first slot or in the
                        // second, one binding's key matches the other's key or one of its
                        // modifiers.
                        bool gotDuplicateBinding = false;
                        bool gotHigherPriorityBinding = false;
                        for ( int i = CheckKeys_keyboardBindingsToFire.Count - 1; i >= 0; i-- ) {
                            InputKeyBinding otherBinding = CheckKeys_keyboardBindingsToFire[i].Value;
                            if ( otherBinding == null ) continue;

                            gotDuplicateBinding =
                                !( binding.KeyboardKey1 != otherBinding.KeyboardKey1 &&
                                    binding.KeyboardKey1 != otherBinding.KeyboardModifierKey1 &&
                                        binding.KeyboardKey1 != otherBinding.KeyboardModifierKey2 &&
                                  otherBinding.KeyboardKey1 != binding.KeyboardKey1 &&
                                    otherBinding.KeyboardKey1 != binding.KeyboardModifierKey1 &&
                                        otherBinding.KeyboardKey1 != binding.KeyboardModifierKey2 ) ||
                                !( binding.KeyboardKey2 != otherBinding.KeyboardKey2 &&
                                    binding.KeyboardKey2 != otherBinding.KeyboardModifierKey1 &&
                                        binding.KeyboardKey2 != otherBinding.KeyboardModifierKey2 &&
                                  otherBinding.KeyboardKey2 != binding.KeyboardKey2 &&
                                    otherBinding.KeyboardKey2 != binding.KeyboardModifierKey1 &&
                                      otherBinding.KeyboardKey2 != binding.KeyboardModifierKey2 );
                            if ( gotDuplicateBinding ) {
                                // The relationship between the two contexts decides the clash.
                                // None keeps both and moves on to the next accepted entry.
                                // OverridedBy drops the new binding. Overrides removes the
                                // accepted one, records its bind as suppressed, and keeps
                                // scanning.
                                switch ( GetInputContextRelationship( binding.InputContext, otherBinding.InputContext ) ) {
                                    case InputContextRelationship.None:
                                        continue;
                                    case InputContextRelationship.OverridedBy:
                                        //this input context is overridden by another... so don't do anything!
                                        gotHigherPriorityBinding = true;
                                        break;
                                    case InputContextRelationship.Overrides:
                                        //this input context takes priority, so unregister the other key binding
                                        CheckKeys_keyboardBindingsToFire.RemoveAt( i );
                                        CheckKeys_keyBindsSuppressedByOverridingContextBindingThisCall.Add( otherBinding.Bind );
                                        break;
                                }
                                if ( gotHigherPriorityBinding )
                                    break;//this part is supposed to break out of the inner for, allowing the outer code to then do a 
                                          //continue from the outer for appropriately because the binding that we're checking is overridde
                            }
                        }
                        if ( gotHigherPriorityBinding )
                            continue;//this input context is overridden by another... so don't do anything!


                        // The whole dictionary entry is stored so the later loops have both the
                        // bind and its binding.
                        CheckKeys_keyboardBindingsToFire.Add( entry );
                    }
                }
                //now remove any duplicate input keycodes where appropriate
                for ( int i = 0; i < CheckKeys_keyboardBindingsToFire.Count; i++ ) {
                    // A second pass runs over the bindings that survived context resolution. A
                    // binding is dropped if another accepted binding shares its first key, or its
                    // second key (not None), and has a modifier slot filled where this one's is
                    // empty. Example: with a G binding and a LeftControl+G binding both accepted,
                    // the G binding has no first modifier, so it is removed and only LeftControl+G
                    // logs.
                    KeyValuePair<KeyBind, InputKeyBinding> entry = CheckKeys_keyboardBindingsToFire[i];
                    KeyBind bind = entry.Key;
                    InputKeyBinding binding = entry.Value;

                    if ( binding == null ) continue;

                    // The inner scan also meets the binding itself, which never causes removal
                    // because its own modifier slots match.
                    bool gotDuplicateWithoutModifier = false;
                    foreach ( KeyValuePair<KeyBind, InputKeyBinding> otherEntry in CheckKeys_keyboardBindingsToFire ) {

                        InputKeyBinding otherBinding = otherEntry.Value;
                        if ( otherBinding == null || binding == null ) continue;

                        if ( ( otherBinding.KeyboardKey1 == binding.KeyboardKey1 && otherBinding.KeyboardKey1 != KeyCode.None )
                             ||
                             ( otherBinding.KeyboardKey2 == binding.KeyboardKey2 && otherBinding.KeyboardKey2 != KeyCode.None ) ) {

                            if ( otherBinding.KeyboardModifierKey1 != KeyCode.None && binding.KeyboardModifierKey1 == KeyCode.None ) {
                                //it is a duplicate, but we met na exact compliment of the modifier, so get rid of this one
                                gotDuplicateWithoutModifier = true;
                                break;
                            }
                            if ( otherBinding.KeyboardModifierKey2 != KeyCode.None && binding.KeyboardModifierKey2 == KeyCode.None ) {
                                //it is a duplicate, but we met na exact compliment of the modifier, so get rid of this one
                                gotDuplicateWithoutModifier = true;
                                break;
                            }
                        }
                    }
                    // RemoveAt shifts the next entry into slot i, so i is stepped back to visit
                    // it.
                    if ( gotDuplicateWithoutModifier ) {
                        CheckKeys_keyboardBindingsToFire.RemoveAt( i );
                        i--;
                        continue;
                    }

                    //otherwise... we're good to go, we already determined that the modifier keys are down, and we've 
                    //culled the list such that we've got the highest level of specificity
                    Game.Instance.LogKeyDown( bind, InputSource.Keyboard, 1 );
                }

                //with the duplicate keys culled...ur approved to actually run the binding, and not just log the logging
                for ( int i = 0; i < CheckKeys_keyboardBindingsToFire.Count; i++ ) {
                    // The third pass fires OnKeyDownFirst only on the step a key went down, using
                    // the exact key code. A key from the other side, accepted through
                    // CheckInputForKeyboardKey, counts as held for logging but does not fire here.
                    // Pressing the modifier after the key does not fire either, since the key
                    // itself did not go down on this step.
                    KeyValuePair<KeyBind, InputKeyBinding> entry = CheckKeys_keyboardBindingsToFire[i];
                    KeyBind bind = entry.Key;
                    InputKeyBinding binding = entry.Value;

                    if ( binding == null ) continue;

                    if ( binding.KeyboardKey1 != KeyCode.None && Input.GetKeyDown( binding.KeyboardKey1 ) ) {
                        Game.Instance.ActiveKeyboardKeyCodes[(int)binding.KeyboardKey1] = true;
                        Game.Instance.OnKeyDownFirst( bind, InputSource.Keyboard );
                    }
                    // Skipping a second key that equals the first keeps one press from firing the
                    // bind twice.
                    if ( binding.KeyboardKey2 != KeyCode.None && ( binding.KeyboardKey2 != binding.KeyboardKey1 ) && Input.GetKeyDown( binding.KeyboardKey2 ) ) {
                        Game.Instance.ActiveKeyboardKeyCodes[(int)binding.KeyboardKey2] = true;
                        Game.Instance.OnKeyDownFirst( bind, InputSource.Keyboard );
                    }
                }



                // Binds queued by GUI aliases last frame fire here as keyboard presses, after the
                // real keys. The queue is then emptied, so each fires once.
                foreach ( KeyBind bind in Game.Instance.KeyBindsActivatedByGUIAliasLastFrame ) {
                    Game.Instance.OnKeyDownFirst( bind, InputSource.Keyboard );
                }
                Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Clear();
            }
        } else {
            // Capture mode: on a key-down step, the first matching input in the range for
            // CurrentMappingType is written into CurrentMapping and FinishMappingSelection is
            // called.
            if ( Input.anyKeyDown ) {
                switch ( CurrentMappingType ) {
                    case KeyBindMappingType.Keyboard1:
                    case KeyBindMappingType.Keyboard2:
                    case KeyBindMappingType.KeyboardModifier1:
                    case KeyBindMappingType.KeyboardModifier2:
                        // Every code below Mouse0 counts as a keyboard key and is scanned upward
                        // from KeyCode.None, so with several keys down the lowest code wins.
                        // Escape lies in this range, so it is captured like any other key.
                        for ( KeyCode k = KeyCode.None; k < KeyCode.Mouse0; k++ ) {
                            if ( Input.GetKeyDown( k ) ) {
                                Game.Instance.ActiveKeyboardKeyCodes[(int)k] = true;
                                switch ( CurrentMappingType ) {
                                    case KeyBindMappingType.Keyboard1: CurrentMapping.KeyboardKey1 = k; EditInputBindingWindow.Instance.FinishMappingSelection(); break;
                                    case KeyBindMappingType.Keyboard2: CurrentMapping.KeyboardKey2 = k; EditInputBindingWindow.Instance.FinishMappingSelection(); break;
                                    case KeyBindMappingType.KeyboardModifier1: CurrentMapping.KeyboardModifierKey1 = k; EditInputBindingWindow.Instance.FinishMappingSelection(); break;
                                    case KeyBindMappingType.KeyboardModifier2: CurrentMapping.KeyboardModifierKey2 = k; EditInputBindingWindow.Instance.FinishMappingSelection(); break;
                                }
                                return;
                            }
                        }
                        break;
                    case KeyBindMappingType.Mouse:
                        // Returns without assigning or calling FinishMappingSelection, so capture
                        // stays open.
                        if ( CurrentMapping.PreventMouseBinding )
                            return;

                        // Mouse buttons are the codes from Mouse0 up to JoystickButton0. If none
                        // went down, Escape clears the mouse button and ends the selection.
                        for ( KeyCode k = KeyCode.Mouse0; k < KeyCode.JoystickButton0; k++ ) {
                            if ( Input.GetKeyDown( k ) ) {
                                CurrentMapping.MouseKey = k;
                                EditInputBindingWindow.Instance.FinishMappingSelection();
                                return;
                            }
                        }
                        if ( Input.GetKeyDown( KeyCode.Escape ) ) {
                            CurrentMapping.MouseKey = KeyCode.None;
                            EditInputBindingWindow.Instance.FinishMappingSelection();
                            return;
                        }
                        break;
                    case KeyBindMappingType.Joystick:
                        // The loop covers the any-pad codes and the per-pad codes for pads 1 to 3,
                        // up to and including Joystick3Button19.
                        for ( KeyCode k = KeyCode.JoystickButton0; k <= KeyCode.Joystick3Button19; k++ ) {
                            if ( Input.GetKeyDown( k ) ) {
                                // The per-pad code is stored in its any-pad form, so the binding
                                // answers to that button on any of the four codes
                                // CheckInputForJoystickKey tries.
                                CurrentMapping.JoystickKey = GetEffectiveJoystickKeyCode( k );
                                EditInputBindingWindow.Instance.FinishMappingSelection();
                                return;
                            }
                        }
                        break;
                    case KeyBindMappingType.Axis:
                        //do nothing here
                        break;
                }
            }
            // Axis capture runs on every call, not only on key-down steps. It takes the first axis
            // from Left to Down that GetIsCurrentlyActivated reports when given 0.5f.
            switch ( CurrentMappingType ) {
                case KeyBindMappingType.Axis:
                    CustomAxisInternalData.CheckAllAxes();
                    for ( CustomAxis i = CustomAxis.Left; i <= CustomAxis.Down; i++ ) {
                        if ( CustomAxisData.Lookup[(int)i].GetIsCurrentlyActivated( 0.5f ) ) {
                            CurrentMapping.Axis = i;
                            EditInputBindingWindow.Instance.FinishMappingSelection();
                            break;
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Lists built on demand, one per button number 0-19, so repeated lookups reuse the same
    /// four-element array instead of allocating.
    /// </summary>
    private KeyCode[][] keyCodeListByIndex = new KeyCode[20][];
    /// <summary>
    /// For any of the four codes of one button number (any pad, pads 1 to 3), returns the array of
    /// those four codes; returns null for codes outside the joystick button set. Callers get the
    /// cached array itself.
    /// </summary>
    private KeyCode[] GetEffectiveJoystickKeyCodeList(KeyCode keyToCheck) {
        switch ( keyToCheck ) {
            case KeyCode.JoystickButton0:
            case KeyCode.Joystick1Button0:
            case KeyCode.Joystick2Button0:
            case KeyCode.Joystick3Button0:
                if ( this.keyCodeListByIndex[0] == null ) this.keyCodeListByIndex[0] = new KeyCode[] { KeyCode.JoystickButton0, KeyCode.Joystick1Button0, KeyCode.Joystick2Button0, KeyCode.Joystick3Button0 };
                return this.keyCodeListByIndex[0];
            case KeyCode.JoystickButton1:
            case KeyCode.Joystick1Button1:
            case KeyCode.Joystick2Button1:
            case KeyCode.Joystick3Button1:
                if ( this.keyCodeListByIndex[1] == null ) this.keyCodeListByIndex[1] = new KeyCode[] { KeyCode.JoystickButton1, KeyCode.Joystick1Button1, KeyCode.Joystick2Button1, KeyCode.Joystick3Button1 };
                return this.keyCodeListByIndex[1];
            case KeyCode.JoystickButton2:
            case KeyCode.Joystick1Button2:
            case KeyCode.Joystick2Button2:
            case KeyCode.Joystick3Button2:
                if ( this.keyCodeListByIndex[2] == null ) this.keyCodeListByIndex[2] = new KeyCode[] { KeyCode.JoystickButton2, KeyCode.Joystick1Button2, KeyCode.Joystick2Button2, KeyCode.Joystick3Button2 };
                return this.keyCodeListByIndex[2];
            case KeyCode.JoystickButton3:
            case KeyCode.Joystick1Button3:
            case KeyCode.Joystick2Button3:
            case KeyCode.Joystick3Button3:
                if ( this.keyCodeListByIndex[3] == null ) this.keyCodeListByIndex[3] = new KeyCode[] { KeyCode.JoystickButton3, KeyCode.Joystick1Button3, KeyCode.Joystick2Button3, KeyCode.Joystick3Button3 };
                return this.keyCodeListByIndex[3];
            case KeyCode.JoystickButton4:
            case KeyCode.Joystick1Button4:
            case KeyCode.Joystick2Button4:
            case KeyCode.Joystick3Button4:
                if ( this.keyCodeListByIndex[4] == null ) this.keyCodeListByIndex[4] = new KeyCode[] { KeyCode.JoystickButton4, KeyCode.Joystick1Button4, KeyCode.Joystick2Button4, KeyCode.Joystick3Button4 };
                return this.keyCodeListByIndex[4];
            case KeyCode.JoystickButton5:
            case KeyCode.Joystick1Button5:
            case KeyCode.Joystick2Button5:
            case KeyCode.Joystick3Button5:
                if ( this.keyCodeListByIndex[5] == null ) this.keyCodeListByIndex[5] = new KeyCode[] { KeyCode.JoystickButton5, KeyCode.Joystick1Button5, KeyCode.Joystick2Button5, KeyCode.Joystick3Button5 };
                return this.keyCodeListByIndex[5];
            case KeyCode.JoystickButton6:
            case KeyCode.Joystick1Button6:
            case KeyCode.Joystick2Button6:
            case KeyCode.Joystick3Button6:
                if ( this.keyCodeListByIndex[6] == null ) this.keyCodeListByIndex[6] = new KeyCode[] { KeyCode.JoystickButton6, KeyCode.Joystick1Button6, KeyCode.Joystick2Button6, KeyCode.Joystick3Button6 };
                return this.keyCodeListByIndex[6];
            case KeyCode.JoystickButton7:
            case KeyCode.Joystick1Button7:
            case KeyCode.Joystick2Button7:
            case KeyCode.Joystick3Button7:
                if ( this.keyCodeListByIndex[7] == null ) this.keyCodeListByIndex[7] = new KeyCode[] { KeyCode.JoystickButton7, KeyCode.Joystick1Button7, KeyCode.Joystick2Button7, KeyCode.Joystick3Button7 };
                return this.keyCodeListByIndex[7];
            case KeyCode.JoystickButton8:
            case KeyCode.Joystick1Button8:
            case KeyCode.Joystick2Button8:
            case KeyCode.Joystick3Button8:
                if ( this.keyCodeListByIndex[8] == null ) this.keyCodeListByIndex[8] = new KeyCode[] { KeyCode.JoystickButton8, KeyCode.Joystick1Button8, KeyCode.Joystick2Button8, KeyCode.Joystick3Button8 };
                return this.keyCodeListByIndex[8];
            case KeyCode.JoystickButton9:
            case KeyCode.Joystick1Button9:
            case KeyCode.Joystick2Button9:
            case KeyCode.Joystick3Button9:
                if ( this.keyCodeListByIndex[9] == null ) this.keyCodeListByIndex[9] = new KeyCode[] { KeyCode.JoystickButton9, KeyCode.Joystick1Button9, KeyCode.Joystick2Button9, KeyCode.Joystick3Button9 };
                return this.keyCodeListByIndex[9];
            case KeyCode.JoystickButton10:
            case KeyCode.Joystick1Button10:
            case KeyCode.Joystick2Button10:
            case KeyCode.Joystick3Button10:
                if ( this.keyCodeListByIndex[10] == null ) this.keyCodeListByIndex[10] = new KeyCode[] { KeyCode.JoystickButton10, KeyCode.Joystick1Button10, KeyCode.Joystick2Button10, KeyCode.Joystick3Button10 };
                return this.keyCodeListByIndex[10];
            case KeyCode.JoystickButton11:
            case KeyCode.Joystick1Button11:
            case KeyCode.Joystick2Button11:
            case KeyCode.Joystick3Button11:
                if ( this.keyCodeListByIndex[11] == null ) this.keyCodeListByIndex[11] = new KeyCode[] { KeyCode.JoystickButton11, KeyCode.Joystick1Button11, KeyCode.Joystick2Button11, KeyCode.Joystick3Button11 };
                return this.keyCodeListByIndex[11];
            case KeyCode.JoystickButton12:
            case KeyCode.Joystick1Button12:
            case KeyCode.Joystick2Button12:
            case KeyCode.Joystick3Button12:
                if ( this.keyCodeListByIndex[12] == null ) this.keyCodeListByIndex[12] = new KeyCode[] { KeyCode.JoystickButton12, KeyCode.Joystick1Button12, KeyCode.Joystick2Button12, KeyCode.Joystick3Button12 };
                return this.keyCodeListByIndex[12];
            case KeyCode.JoystickButton13:
            case KeyCode.Joystick1Button13:
            case KeyCode.Joystick2Button13:
            case KeyCode.Joystick3Button13:
                if ( this.keyCodeListByIndex[13] == null ) this.keyCodeListByIndex[13] = new KeyCode[] { KeyCode.JoystickButton13, KeyCode.Joystick1Button13, KeyCode.Joystick2Button13, KeyCode.Joystick3Button13 };
                return this.keyCodeListByIndex[13];
            case KeyCode.JoystickButton14:
            case KeyCode.Joystick1Button14:
            case KeyCode.Joystick2Button14:
            case KeyCode.Joystick3Button14:
                if ( this.keyCodeListByIndex[14] == null ) this.keyCodeListByIndex[14] = new KeyCode[] { KeyCode.JoystickButton14, KeyCode.Joystick1Button14, KeyCode.Joystick2Button14, KeyCode.Joystick3Button14 };
                return this.keyCodeListByIndex[14];
            case KeyCode.JoystickButton15:
            case KeyCode.Joystick1Button15:
            case KeyCode.Joystick2Button15:
            case KeyCode.Joystick3Button15:
                if ( this.keyCodeListByIndex[15] == null ) this.keyCodeListByIndex[15] = new KeyCode[] { KeyCode.JoystickButton15, KeyCode.Joystick1Button15, KeyCode.Joystick2Button15, KeyCode.Joystick3Button15 };
                return this.keyCodeListByIndex[15];
            case KeyCode.JoystickButton16:
            case KeyCode.Joystick1Button16:
            case KeyCode.Joystick2Button16:
            case KeyCode.Joystick3Button16:
                if ( this.keyCodeListByIndex[16] == null ) this.keyCodeListByIndex[16] = new KeyCode[] { KeyCode.JoystickButton16, KeyCode.Joystick1Button16, KeyCode.Joystick2Button16, KeyCode.Joystick3Button16 };
                return this.keyCodeListByIndex[16];
            case KeyCode.JoystickButton17:
            case KeyCode.Joystick1Button17:
            case KeyCode.Joystick2Button17:
            case KeyCode.Joystick3Button17:
                if ( this.keyCodeListByIndex[17] == null ) this.keyCodeListByIndex[17] = new KeyCode[] { KeyCode.JoystickButton17, KeyCode.Joystick1Button17, KeyCode.Joystick2Button17, KeyCode.Joystick3Button17 };
                return this.keyCodeListByIndex[17];
            case KeyCode.JoystickButton18:
            case KeyCode.Joystick1Button18:
            case KeyCode.Joystick2Button18:
            case KeyCode.Joystick3Button18:
                if ( this.keyCodeListByIndex[18] == null ) this.keyCodeListByIndex[18] = new KeyCode[] { KeyCode.JoystickButton18, KeyCode.Joystick1Button18, KeyCode.Joystick2Button18, KeyCode.Joystick3Button18 };
                return this.keyCodeListByIndex[18];
            case KeyCode.JoystickButton19:
            case KeyCode.Joystick1Button19:
            case KeyCode.Joystick2Button19:
            case KeyCode.Joystick3Button19:
                if ( this.keyCodeListByIndex[19] == null ) this.keyCodeListByIndex[19] = new KeyCode[] { KeyCode.JoystickButton19, KeyCode.Joystick1Button19, KeyCode.Joystick2Button19, KeyCode.Joystick3Button19 };
                return this.keyCodeListByIndex[19];

            default:
                return null;
        }
    }
    //this method takes an input keyCode, and switches the per-joystick variants to the canonical one for internal use
    private KeyCode GetEffectiveJoystickKeyCode( KeyCode keyToCheck ) {
        switch ( keyToCheck ) {
            case KeyCode.Joystick1Button0:
            case KeyCode.Joystick2Button0:
            case KeyCode.Joystick3Button0:
                keyToCheck = KeyCode.JoystickButton0; break;
            case KeyCode.Joystick1Button1:
            case KeyCode.Joystick2Button1:
            case KeyCode.Joystick3Button1:
                keyToCheck = KeyCode.JoystickButton1; break;
            case KeyCode.Joystick1Button2:
            case KeyCode.Joystick2Button2:
            case KeyCode.Joystick3Button2:
                keyToCheck = KeyCode.JoystickButton2; break;
            case KeyCode.Joystick1Button3:
            case KeyCode.Joystick2Button3:
            case KeyCode.Joystick3Button3:
                keyToCheck = KeyCode.JoystickButton3; break;
            case KeyCode.Joystick1Button4:
            case KeyCode.Joystick2Button4:
            case KeyCode.Joystick3Button4:
                keyToCheck = KeyCode.JoystickButton4; break;
            case KeyCode.Joystick1Button5:
            case KeyCode.Joystick2Button5:
            case KeyCode.Joystick3Button5:
                keyToCheck = KeyCode.JoystickButton5; break;
            case KeyCode.Joystick1Button6:
            case KeyCode.Joystick2Button6:
            case KeyCode.Joystick3Button6:
                keyToCheck = KeyCode.JoystickButton6; break;
            case KeyCode.Joystick1Button7:
            case KeyCode.Joystick2Button7:
            case KeyCode.Joystick3Button7:
                keyToCheck = KeyCode.JoystickButton7; break;
            case KeyCode.Joystick1Button8:
            case KeyCode.Joystick2Button8:
            case KeyCode.Joystick3Button8:
                keyToCheck = KeyCode.JoystickButton8; break;
            case KeyCode.Joystick1Button9:
            case KeyCode.Joystick2Button9:
            case KeyCode.Joystick3Button9:
                keyToCheck = KeyCode.JoystickButton9; break;
            case KeyCode.Joystick1Button10:
            case KeyCode.Joystick2Button10:
            case KeyCode.Joystick3Button10:
                keyToCheck = KeyCode.JoystickButton10; break;
            case KeyCode.Joystick1Button11:
            case KeyCode.Joystick2Button11:
            case KeyCode.Joystick3Button11:
                keyToCheck = KeyCode.JoystickButton11; break;
            case KeyCode.Joystick1Button12:
            case KeyCode.Joystick2Button12:
            case KeyCode.Joystick3Button12:
                keyToCheck = KeyCode.JoystickButton12; break;
            case KeyCode.Joystick1Button13:
            case KeyCode.Joystick2Button13:
            case KeyCode.Joystick3Button13:
                keyToCheck = KeyCode.JoystickButton13; break;
            case KeyCode.Joystick1Button14:
            case KeyCode.Joystick2Button14:
            case KeyCode.Joystick3Button14:
                keyToCheck = KeyCode.JoystickButton14; break;
            case KeyCode.Joystick1Button15:
            case KeyCode.Joystick2Button15:
            case KeyCode.Joystick3Button15:
                keyToCheck = KeyCode.JoystickButton15; break;
            case KeyCode.Joystick1Button16:
            case KeyCode.Joystick2Button16:
            case KeyCode.Joystick3Button16:
                keyToCheck = KeyCode.JoystickButton16; break;
            case KeyCode.Joystick1Button17:
            case KeyCode.Joystick2Button17:
            case KeyCode.Joystick3Button17:
                keyToCheck = KeyCode.JoystickButton17; break;
            case KeyCode.Joystick1Button18:
            case KeyCode.Joystick2Button18:
            case KeyCode.Joystick3Button18:
                keyToCheck = KeyCode.JoystickButton18; break;
            case KeyCode.Joystick1Button19:
            case KeyCode.Joystick2Button19:
            case KeyCode.Joystick3Button19:
                keyToCheck = KeyCode.JoystickButton19; break;
        }

        return keyToCheck;
    }
    /// <summary>
    /// The code is first reduced to its any-pad form, so a binding stored with a per-pad code still
    /// matches every pad. On a hit it marks ActiveKeyboardKeyCodes at the any-pad code, whichever
    /// pad pressed. The key must be a joystick button code, because the list lookup returns null
    /// for anything else.
    /// </summary>
    private bool CheckInputForJoystickKey( KeyCode KeyCode ) {
        KeyCode = GetEffectiveJoystickKeyCode( KeyCode );

        KeyCode[] keyList = GetEffectiveJoystickKeyCodeList( KeyCode );
        for ( int i = 0; i < keyList.Length; i++ ) {
            if ( Input.GetKey( keyList[i] ) ) {
                Game.Instance.ActiveKeyboardKeyCodes[(int)KeyCode] = true;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// The same pad-agnostic test, for the step the button went down; it marks nothing.
    /// </summary>
    private bool CheckInputForJoystickKeyDown( KeyCode KeyCode ) {
        KeyCode = GetEffectiveJoystickKeyCode( KeyCode );

        KeyCode[] keyList = GetEffectiveJoystickKeyCodeList( KeyCode );
        for ( int i = 0; i < keyList.Length; i++ ) {
            if ( Input.GetKeyDown( keyList[i] ) )
                return true;
        }
        return false;
    }
    /// <summary>
    /// Tests the key, then, for shift, alt, control and command, the matching key on the other
    /// side, so either side satisfies a bind. The key actually held is the one marked in
    /// ActiveKeyboardKeyCodes: asking for LeftControl while RightControl is down marks RightControl
    /// and returns true. Keys without a left/right pair return false at once.
    /// </summary>
    private bool CheckInputForKeyboardKey( KeyCode KeyCode ) {

        bool pressed = Input.GetKey( KeyCode );
        if ( pressed ) {
            Game.Instance.ActiveKeyboardKeyCodes[(int)KeyCode] = true;
            return true;
        }
        KeyCode aliasKey = KeyCode.None;
        switch ( KeyCode ) {
            case KeyCode.LeftShift: aliasKey = KeyCode.RightShift; break;
            case KeyCode.RightShift: aliasKey = KeyCode.LeftShift; break;
            case KeyCode.LeftAlt: aliasKey = KeyCode.RightAlt; break;
            case KeyCode.RightAlt: aliasKey = KeyCode.LeftAlt; break;
            case KeyCode.LeftControl: aliasKey = KeyCode.RightControl; break;
            case KeyCode.RightControl: aliasKey = KeyCode.LeftControl; break;
            case KeyCode.LeftCommand: aliasKey = KeyCode.RightCommand; break;
            case KeyCode.RightCommand: aliasKey = KeyCode.LeftCommand; break;
        }

        if ( aliasKey == KeyCode.None ) {
            return false;//no alias key
        } else {
            bool pressedAlias = Input.GetKey( aliasKey );
            if( pressedAlias )
                Game.Instance.ActiveKeyboardKeyCodes[(int)aliasKey] = true;
            return pressedAlias;
        }
    }


    /// <summary>
    /// Builds the key code lists, returning early if AllKeyCodes is already filled. AllKeyCodes is
    /// copied last from the finished keyboard and mouse lists, so any code added to those lists
    /// must be added before the copy loops.
    /// </summary>
    static InputBindings() {

        if ( AllKeyCodes.Count > 0 )
            return;//don't do this twice

        // Each list gets KeyCode.None as its first entry, so index 0 is None in every list.
        KeyboardKeys.Add( KeyCode.None );
        KeyboardModifierKeys.Add( KeyCode.None );
        MouseKeys.Add( KeyCode.None );
        JoystickKeys.Add( KeyCode.None );
#region KeyboardKeys
        KeyboardKeys.Add(KeyCode.Backspace);//8
        KeyboardKeys.Add(KeyCode.Tab);//9
        KeyboardKeys.Add(KeyCode.Clear);//12
        KeyboardKeys.Add(KeyCode.Return);//13
        KeyboardKeys.Add(KeyCode.Pause);//19
        KeyboardKeys.Add(KeyCode.Escape);//27
        KeyboardKeys.Add(KeyCode.Space);//32
        KeyboardKeys.Add(KeyCode.Exclaim);//33
        KeyboardKeys.Add(KeyCode.DoubleQuote);//34
        KeyboardKeys.Add(KeyCode.Hash);//35
        KeyboardKeys.Add(KeyCode.Dollar);//36
        KeyboardKeys.Add(KeyCode.Ampersand);//38
        KeyboardKeys.Add(KeyCode.Quote);//39
        KeyboardKeys.Add(KeyCode.LeftParen);//40
        KeyboardKeys.Add(KeyCode.RightParen);//41
        KeyboardKeys.Add(KeyCode.Asterisk);//42
        KeyboardKeys.Add(KeyCode.Plus);//43
        KeyboardKeys.Add(KeyCode.Comma);//44
        KeyboardKeys.Add(KeyCode.Minus);//45
        KeyboardKeys.Add(KeyCode.Period);//46
        KeyboardKeys.Add(KeyCode.Slash);//47
        KeyboardKeys.Add(KeyCode.Alpha0);//48
        KeyboardKeys.Add(KeyCode.Alpha1);//49
        KeyboardKeys.Add(KeyCode.Alpha2);//50
        KeyboardKeys.Add(KeyCode.Alpha3);//51
        KeyboardKeys.Add(KeyCode.Alpha4);//52
        KeyboardKeys.Add(KeyCode.Alpha5);//53
        KeyboardKeys.Add(KeyCode.Alpha6);//54
        KeyboardKeys.Add(KeyCode.Alpha7);//55
        KeyboardKeys.Add(KeyCode.Alpha8);//56
        KeyboardKeys.Add(KeyCode.Alpha9);//57
        KeyboardKeys.Add(KeyCode.Colon);//58
        KeyboardKeys.Add(KeyCode.Semicolon);//59
        KeyboardKeys.Add(KeyCode.Less);//60
        KeyboardKeys.Add(KeyCode.Equals);//61
        KeyboardKeys.Add(KeyCode.Greater);//62
        KeyboardKeys.Add(KeyCode.Question);//63
        KeyboardKeys.Add(KeyCode.At);//64
        KeyboardKeys.Add(KeyCode.LeftBracket);//91
        KeyboardKeys.Add(KeyCode.Backslash);//92
        KeyboardKeys.Add(KeyCode.RightBracket);//93
        KeyboardKeys.Add(KeyCode.Caret);//94
        KeyboardKeys.Add(KeyCode.Underscore);//95
        KeyboardKeys.Add(KeyCode.BackQuote);//96
        KeyboardKeys.Add(KeyCode.A);//97
        KeyboardKeys.Add(KeyCode.B);//98
        KeyboardKeys.Add(KeyCode.C);//99
        KeyboardKeys.Add(KeyCode.D);//100
        KeyboardKeys.Add(KeyCode.E);//101
        KeyboardKeys.Add(KeyCode.F);//102
        KeyboardKeys.Add(KeyCode.G);//103
        KeyboardKeys.Add(KeyCode.H);//104
        KeyboardKeys.Add(KeyCode.I);//105
        KeyboardKeys.Add(KeyCode.J);//106
        KeyboardKeys.Add(KeyCode.K);//107
        KeyboardKeys.Add(KeyCode.L);//108
        KeyboardKeys.Add(KeyCode.M);//109
        KeyboardKeys.Add(KeyCode.N);//110
        KeyboardKeys.Add(KeyCode.O);//111
        KeyboardKeys.Add(KeyCode.P);//112
        KeyboardKeys.Add(KeyCode.Q);//113
        KeyboardKeys.Add(KeyCode.R);//114
        KeyboardKeys.Add(KeyCode.S);//115
        KeyboardKeys.Add(KeyCode.T);//116
        KeyboardKeys.Add(KeyCode.U);//117
        KeyboardKeys.Add(KeyCode.V);//118
        KeyboardKeys.Add(KeyCode.W);//119
        KeyboardKeys.Add(KeyCode.X);//120
        KeyboardKeys.Add(KeyCode.Y);//121
        KeyboardKeys.Add(KeyCode.Z);//122
        KeyboardKeys.Add(KeyCode.Delete);//127
        KeyboardKeys.Add(KeyCode.Keypad0);//256
        KeyboardKeys.Add(KeyCode.Keypad1);//257
        KeyboardKeys.Add(KeyCode.Keypad2);//258
        KeyboardKeys.Add(KeyCode.Keypad3);//259
        KeyboardKeys.Add(KeyCode.Keypad4);//260
        KeyboardKeys.Add(KeyCode.Keypad5);//261
        KeyboardKeys.Add(KeyCode.Keypad6);//262
        KeyboardKeys.Add(KeyCode.Keypad7);//263
        KeyboardKeys.Add(KeyCode.Keypad8);//264
        KeyboardKeys.Add(KeyCode.Keypad9);//265
        KeyboardKeys.Add(KeyCode.KeypadPeriod);//266
        KeyboardKeys.Add(KeyCode.KeypadDivide);//267
        KeyboardKeys.Add(KeyCode.KeypadMultiply);//268
        KeyboardKeys.Add(KeyCode.KeypadMinus);//269
        KeyboardKeys.Add(KeyCode.KeypadPlus);//270
        KeyboardKeys.Add(KeyCode.KeypadEnter);//271
        KeyboardKeys.Add(KeyCode.KeypadEquals);//272
        KeyboardKeys.Add(KeyCode.UpArrow);//273
        KeyboardKeys.Add(KeyCode.DownArrow);//274
        KeyboardKeys.Add(KeyCode.RightArrow);//275
        KeyboardKeys.Add(KeyCode.LeftArrow);//276
        KeyboardKeys.Add(KeyCode.Insert);//277
        KeyboardKeys.Add(KeyCode.Home);//278
        KeyboardKeys.Add(KeyCode.End);//279
        KeyboardKeys.Add(KeyCode.PageUp);//280
        KeyboardKeys.Add(KeyCode.PageDown);//281
        KeyboardKeys.Add(KeyCode.F1);//282
        KeyboardKeys.Add(KeyCode.F2);//283
        KeyboardKeys.Add(KeyCode.F3);//284
        KeyboardKeys.Add(KeyCode.F4);//285
        KeyboardKeys.Add(KeyCode.F5);//286
        KeyboardKeys.Add(KeyCode.F6);//287
        KeyboardKeys.Add(KeyCode.F7);//288
        KeyboardKeys.Add(KeyCode.F8);//289
        KeyboardKeys.Add(KeyCode.F9);//290
        KeyboardKeys.Add(KeyCode.F10);//291
        KeyboardKeys.Add(KeyCode.F11);//292
        KeyboardKeys.Add(KeyCode.F12);//293
        KeyboardKeys.Add(KeyCode.F13);//294
        KeyboardKeys.Add(KeyCode.F14);//295
        KeyboardKeys.Add(KeyCode.F15);//296
        KeyboardKeys.Add(KeyCode.LeftShift);//304
        KeyboardKeys.Add(KeyCode.RightShift);//303
        KeyboardKeys.Add(KeyCode.LeftControl);//306
        KeyboardKeys.Add(KeyCode.RightControl);//305
        KeyboardKeys.Add(KeyCode.LeftAlt);//308
        KeyboardKeys.Add(KeyCode.RightAlt);//307
        KeyboardKeys.Add(KeyCode.Print);//316
#endregion

#region MouseKeys
        MouseKeys.Add(KeyCode.Mouse0);//323
        MouseKeys.Add(KeyCode.Mouse1);//324
        MouseKeys.Add(KeyCode.Mouse2);//325
        MouseKeys.Add(KeyCode.Mouse3);//326
        MouseKeys.Add(KeyCode.Mouse4);//327
        MouseKeys.Add(KeyCode.Mouse5);//328
        MouseKeys.Add(KeyCode.Mouse6);//329
#endregion

#region JoystickKeys
        JoystickKeys.Add(KeyCode.JoystickButton0);//330
        JoystickKeys.Add(KeyCode.JoystickButton1);//331
        JoystickKeys.Add(KeyCode.JoystickButton2);//332
        JoystickKeys.Add(KeyCode.JoystickButton3);//333
        JoystickKeys.Add(KeyCode.JoystickButton4);//334
        JoystickKeys.Add(KeyCode.JoystickButton5);//335
        JoystickKeys.Add(KeyCode.JoystickButton6);//336
        JoystickKeys.Add(KeyCode.JoystickButton7);//337
        JoystickKeys.Add(KeyCode.JoystickButton8);//338
        JoystickKeys.Add(KeyCode.JoystickButton9);//339
        JoystickKeys.Add(KeyCode.JoystickButton10);//340
        JoystickKeys.Add(KeyCode.JoystickButton11);//341
        JoystickKeys.Add(KeyCode.JoystickButton12);//342
        JoystickKeys.Add(KeyCode.JoystickButton13);//343
        JoystickKeys.Add(KeyCode.JoystickButton14);//344
        JoystickKeys.Add(KeyCode.JoystickButton15);//345
        JoystickKeys.Add(KeyCode.JoystickButton16);//346
        JoystickKeys.Add(KeyCode.JoystickButton17);//347
        JoystickKeys.Add(KeyCode.JoystickButton18);//348
        JoystickKeys.Add(KeyCode.JoystickButton19);//349

        JoystickKeys.Add(KeyCode.Joystick1Button0);//350
        JoystickKeys.Add(KeyCode.Joystick1Button1);//351
        JoystickKeys.Add(KeyCode.Joystick1Button2);//352
        JoystickKeys.Add(KeyCode.Joystick1Button3);//353
        JoystickKeys.Add(KeyCode.Joystick1Button4);//354
        JoystickKeys.Add(KeyCode.Joystick1Button5);//355
        JoystickKeys.Add(KeyCode.Joystick1Button6);//356
        JoystickKeys.Add(KeyCode.Joystick1Button7);//357
        JoystickKeys.Add(KeyCode.Joystick1Button8);//358
        JoystickKeys.Add(KeyCode.Joystick1Button9);//359
        JoystickKeys.Add(KeyCode.Joystick1Button10);//360
        JoystickKeys.Add(KeyCode.Joystick1Button11);//361
        JoystickKeys.Add(KeyCode.Joystick1Button12);//362
        JoystickKeys.Add(KeyCode.Joystick1Button13);//363
        JoystickKeys.Add(KeyCode.Joystick1Button14);//364
        JoystickKeys.Add(KeyCode.Joystick1Button15);//365
        JoystickKeys.Add(KeyCode.Joystick1Button16);//366
        JoystickKeys.Add(KeyCode.Joystick1Button17);//367
        JoystickKeys.Add(KeyCode.Joystick1Button18);//368
        JoystickKeys.Add(KeyCode.Joystick1Button19);//369

        JoystickKeys.Add(KeyCode.Joystick2Button0);//370
        JoystickKeys.Add(KeyCode.Joystick2Button1);//371
        JoystickKeys.Add(KeyCode.Joystick2Button2);//372
        JoystickKeys.Add(KeyCode.Joystick2Button3);//373
        JoystickKeys.Add(KeyCode.Joystick2Button4);//374
        JoystickKeys.Add(KeyCode.Joystick2Button5);//375
        JoystickKeys.Add(KeyCode.Joystick2Button6);//376
        JoystickKeys.Add(KeyCode.Joystick2Button7);//377
        JoystickKeys.Add(KeyCode.Joystick2Button8);//378
        JoystickKeys.Add(KeyCode.Joystick2Button9);//379
        JoystickKeys.Add(KeyCode.Joystick2Button10);//380
        JoystickKeys.Add(KeyCode.Joystick2Button11);//381
        JoystickKeys.Add(KeyCode.Joystick2Button12);//382
        JoystickKeys.Add(KeyCode.Joystick2Button13);//383
        JoystickKeys.Add(KeyCode.Joystick2Button14);//384
        JoystickKeys.Add(KeyCode.Joystick2Button15);//385
        JoystickKeys.Add(KeyCode.Joystick2Button16);//386
        JoystickKeys.Add(KeyCode.Joystick2Button17);//387
        JoystickKeys.Add(KeyCode.Joystick2Button18);//388
        JoystickKeys.Add(KeyCode.Joystick2Button19);//389

        JoystickKeys.Add(KeyCode.Joystick3Button0);//390
        JoystickKeys.Add(KeyCode.Joystick3Button1);//391
        JoystickKeys.Add(KeyCode.Joystick3Button2);//392
        JoystickKeys.Add(KeyCode.Joystick3Button3);//393
        JoystickKeys.Add(KeyCode.Joystick3Button4);//394
        JoystickKeys.Add(KeyCode.Joystick3Button5);//395
        JoystickKeys.Add(KeyCode.Joystick3Button6);//396
        JoystickKeys.Add(KeyCode.Joystick3Button7);//397
        JoystickKeys.Add(KeyCode.Joystick3Button8);//398
        JoystickKeys.Add(KeyCode.Joystick3Button9);//399
        JoystickKeys.Add(KeyCode.Joystick3Button10);//400
        JoystickKeys.Add(KeyCode.Joystick3Button11);//401
        JoystickKeys.Add(KeyCode.Joystick3Button12);//402
        JoystickKeys.Add(KeyCode.Joystick3Button13);//403
        JoystickKeys.Add(KeyCode.Joystick3Button14);//404
        JoystickKeys.Add(KeyCode.Joystick3Button15);//405
        JoystickKeys.Add(KeyCode.Joystick3Button16);//406
        JoystickKeys.Add(KeyCode.Joystick3Button17);//407
        JoystickKeys.Add(KeyCode.Joystick3Button18);//408
        JoystickKeys.Add(KeyCode.Joystick3Button19);//409

        // Both KeyboardKeys and MouseKeys start with None, so AllKeyCodes holds None twice: at
        // index 0 and at the start of the mouse part.
        foreach ( KeyCode keyCode in KeyboardKeys ) {
            KeyCode key = keyCode;
            AllKeyCodes.Add( key );
        }
        foreach ( KeyCode keyCode in MouseKeys ) {
            KeyCode key = keyCode;
            AllKeyCodes.Add( key );
        }
        //intentionally need to exclude joystick keycodes from AllKeyCodes
#endregion
    }


    /// <summary>
    /// Shortcut for plain text, using ResponseType.Normal and no display purpose.
    /// </summary>
    public static string GetKeyCodeText( KeyCode keyCode ) {
        return GetKeyCodeText( keyCode, ResponseType.Normal, BindingDisplayPurpose.None );
    }


    /// <summary>
    /// Gives localized names for mouse buttons and the back quote, bare digits for number-row keys,
    /// and keypad digits bare at Normal or above but localized below it. Arrow keys get short names
    /// at Normal or above. Everything else falls back to the enum name, with JoystickButtonN codes
    /// rewritten as gamepad labels. Most branches test ResponseType &gt;= Normal, while the
    /// joystick labels test for Normal and Short exactly.
    /// </summary>
    public static string GetKeyCodeText(KeyCode keyCode, ResponseType ResponseType, BindingDisplayPurpose BindingDisplayPurpose) {

        switch(keyCode) {
            case KeyCode.Mouse0:
                // For the two main buttons the ability-bar purpose takes precedence over
                // ResponseType, giving the "LClick" and "RClick" keys.
                if ( BindingDisplayPurpose == BindingDisplayPurpose.AbilityBarMouseBind )
                    return Language.Current.GetValue("LClick");
                else if ( ResponseType >= ResponseType.Normal )
                    return Language.Current.GetValue( "LeftClick" );
                else
                    return Language.Current.GetValue( "LeftMouseButton" );
            case KeyCode.Mouse1:
                if ( BindingDisplayPurpose == BindingDisplayPurpose.AbilityBarMouseBind )
                    return Language.Current.GetValue( "RClick" );
                else if ( ResponseType >= ResponseType.Normal )
                    return Language.Current.GetValue( "RightClick" );
                else
                    return Language.Current.GetValue( "RightMouseButton" );
            case KeyCode.Mouse2:
                if ( ResponseType >= ResponseType.Normal )
                    return Language.Current.GetValue( "MiddleClick" );
                else
                    return Language.Current.GetValue( "MiddleMouseButton" );
            case KeyCode.Mouse3:
                // Extra buttons are numbered from one in the text: Mouse3 fills the format with 4,
                // up to Mouse6 with 7.
                if ( ResponseType >= ResponseType.Normal )
                    return string.Format( Language.Current.GetValue( "MouseClick" ), 4 );
                else
                    return string.Format( Language.Current.GetValue( "MouseButton" ), 4 );
            case KeyCode.Mouse4:
                if ( ResponseType >= ResponseType.Normal )
                    return string.Format( Language.Current.GetValue( "MouseClick" ), 5 );
                else
                    return string.Format( Language.Current.GetValue( "MouseButton" ), 5 );
            case KeyCode.Mouse5:
                if ( ResponseType >= ResponseType.Normal )
                    return string.Format( Language.Current.GetValue( "MouseClick" ), 6 );
                else
                    return string.Format( Language.Current.GetValue( "MouseButton" ), 6 );
            case KeyCode.Mouse6:
                if ( ResponseType >= ResponseType.Normal )
                    return string.Format( Language.Current.GetValue( "MouseClick" ), 7 );
                else
                    return string.Format( Language.Current.GetValue( "MouseButton" ), 7 );
            case KeyCode.BackQuote:
                return Language.Current.GetValue("TildeLocalization");

            case KeyCode.Alpha0: return "0";
            case KeyCode.Alpha1: return "1";
            case KeyCode.Alpha2: return "2";
            case KeyCode.Alpha3: return "3";
            case KeyCode.Alpha4: return "4";
            case KeyCode.Alpha5: return "5";
            case KeyCode.Alpha6: return "6";
            case KeyCode.Alpha7: return "7";
            case KeyCode.Alpha8: return "8";
            case KeyCode.Alpha9: return "9";
            // Below Normal the keypad digit goes through the "KeypadNumber" format; at Normal or
            // above it reads the same as the number-row digit.
            case KeyCode.Keypad0: if ( ResponseType >= ResponseType.Normal ) return "0"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 0 );
            case KeyCode.Keypad1: if ( ResponseType >= ResponseType.Normal ) return "1"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 1 );
            case KeyCode.Keypad2: if ( ResponseType >= ResponseType.Normal ) return "2"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 2 );
            case KeyCode.Keypad3: if ( ResponseType >= ResponseType.Normal ) return "3"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 3 );
            case KeyCode.Keypad4: if ( ResponseType >= ResponseType.Normal ) return "4"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 4 );
            case KeyCode.Keypad5: if ( ResponseType >= ResponseType.Normal ) return "5"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 5 );
            case KeyCode.Keypad6: if ( ResponseType >= ResponseType.Normal ) return "6"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 6 );
            case KeyCode.Keypad7: if ( ResponseType >= ResponseType.Normal ) return "7"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 7 );
            case KeyCode.Keypad8: if ( ResponseType >= ResponseType.Normal ) return "8"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 8 );
            case KeyCode.Keypad9: if ( ResponseType >= ResponseType.Normal ) return "9"; else return string.Format( Language.Current.GetValue( "KeypadNumber" ), 9 );

            // Below Normal the arrow keys break out of the switch and end up as their enum names,
            // such as "UpArrow".
            case KeyCode.UpArrow: if ( ResponseType >= ResponseType.Normal ) return "Up"; break;
            case KeyCode.DownArrow: if ( ResponseType >= ResponseType.Normal ) return "Down"; break;
            case KeyCode.RightArrow: if ( ResponseType >= ResponseType.Normal ) return "Right"; break;
            case KeyCode.LeftArrow: if ( ResponseType >= ResponseType.Normal ) return "Left"; break;
        }

        //if no more-readable conversion was found, take the ToString representation and deal with the stuffs in that
        string shortReturnString = keyCode.ToString();
        // Only any-pad codes reach this branch; per-pad names such as Joystick1Button3 do not
        // start with "JoystickButton" and are returned as their enum names. Example without Xbox
        // mode: JoystickButton0 leaves "0", which becomes "1", returning "Gamepad 1" for Normal,
        // "GP1" for Short and "1" for any other type. In Xbox mode buttons 0-9 return names
        // instead, such as "XBOX A" for Normal and "A" otherwise; buttons 10-19 fall through to
        // numbering.
        if ( shortReturnString.StartsWith( "JoystickButton" ) ) {
            shortReturnString = shortReturnString.Replace( "JoystickButton", "" );
            // If the remainder were not a number, the empty catch leaves it as it is and labeling
            // goes on with that text.
            try {
                int buttonNumber = Convert.ToInt32( shortReturnString );

                if ( IsCurrentlyXBox360LabelMode ) {
                    switch ( buttonNumber ) {
                        case 0: if ( ResponseType == ResponseType.Normal ) return "XBOX A"; else return "A";
                        case 1: if ( ResponseType == ResponseType.Normal ) return "XBOX B"; else return "B";
                        case 2: if ( ResponseType == ResponseType.Normal ) return "XBOX X"; else return "X";
                        case 3: if ( ResponseType == ResponseType.Normal ) return "XBOX Y"; else return "Y";
                        case 4: if ( ResponseType == ResponseType.Normal ) return "XBOX LB"; else return "LB";
                        case 5: if ( ResponseType == ResponseType.Normal ) return "XBOX RB"; else return "RB";
                        case 6: if ( ResponseType == ResponseType.Normal ) return "XBOX Back"; else return "Back";
                        case 7: if ( ResponseType == ResponseType.Normal ) return "XBOX Start"; else return "Start";
                        case 8: if ( ResponseType == ResponseType.Normal ) return "Analog 1 Click"; else return "A1 Click";
                        case 9: if ( ResponseType == ResponseType.Normal ) return "Analog 2 Click"; else return "A2 Click";
                    }
                }

                //it'll always be one higher, since the internal index is 0-based
                shortReturnString = ( buttonNumber + 1 ).ToString();
            } catch {
            }
            if ( ResponseType == ResponseType.Normal )
                return "Gamepad " + shortReturnString;
            else if ( ResponseType == ResponseType.Short )
                return "GP" + shortReturnString;
        }
        return shortReturnString;
    }

    /// <summary>
    /// Relationship table for every ordered pair of contexts, built on the first
    /// GetInputContextRelationship call and reused afterward.
    /// </summary>
    private static InputContextRelationship[,] inputContextRelationships = null;
    /// <summary>
    /// Tells how Subject's binding stands against Object's when both are bound to the same key:
    /// OverridedBy means Subject yields, Overrides means Subject wins, None means both fire.
    /// CheckKeys passes the new binding's context as Subject.
    /// </summary>
    public static InputContextRelationship GetInputContextRelationship( InputContext Subject, InputContext Object ) {

        if ( inputContextRelationships == null ) {
            // Sized from InputContext.Length, so every context below Length gets a row and a
            // column.
            inputContextRelationships = new InputContextRelationship[(int)InputContext.Length, (int)InputContext.Length];
            for ( int i = 0; i < (int)InputContext.Length; i++ ) {
                for ( int j = 0; j < (int)InputContext.Length; j++ ) {
                    inputContextRelationships[i, j] = GetInputContextRelationshipInner( (InputContext)i, (InputContext)j );
                }
            }
        }

        return inputContextRelationships[(int)Subject, (int)Object];
    }
    /// <summary>
    /// Equal contexts never override each other. UtilityAnytime against InGame,
    /// InGameEvenWhileOnKeyboardNavigableMenu, OnKeyboardNavigableMenu or InVisualizerMode gives
    /// None. Otherwise, when the lower-valued context is one handled below, it is overridden by the
    /// higher-valued one, so later enum entries win those clashes.
    /// </summary>
    private static InputContextRelationship GetInputContextRelationshipInner( InputContext Subject, InputContext Object ) {
        if ( Subject == Object )
            return InputContextRelationship.None;

        // This compares enum values. The recursive call has the lower value as Subject and goes
        // straight to the switch below, so recursion is one level deep, and its answer is inverted
        // for the original order.
        if ( Subject > Object ) {
            //always do it in one order, to make the below simpler
            switch ( GetInputContextRelationshipInner( Object, Subject ) ) {
                case InputContextRelationship.None:
                    return InputContextRelationship.None;
                case InputContextRelationship.OverridedBy:
                    return InputContextRelationship.Overrides;
                case InputContextRelationship.Overrides:
                    return InputContextRelationship.OverridedBy;
            }
        }

        switch ( Subject ) {
            case InputContext.UtilityAnytime:
                switch ( Object ) { //subject is UtilityAnytime, so only need to check against contexts beyond that
                    case InputContext.InGame:
                    case InputContext.InGameEvenWhileOnKeyboardNavigableMenu:
                    case InputContext.OnKeyboardNavigableMenu:
                    case InputContext.InVisualizerMode:
                        return InputContextRelationship.None;
                    default:
                        return InputContextRelationship.OverridedBy;
                }
            // InGame and its variant that stays live over menus yield to every higher-valued
            // context, OnKeyboardNavigableMenu included.
            case InputContext.InGame:
            case InputContext.InGameEvenWhileOnKeyboardNavigableMenu:
                switch ( Object ) {
                    case InputContext.OnKeyboardNavigableMenu:
                        return InputContextRelationship.OverridedBy;
                    default:
                        return InputContextRelationship.OverridedBy;
                }
            case InputContext.OnKeyboardNavigableMenu:
                return InputContextRelationship.OverridedBy;
            case InputContext.InVisualizerMode:
                return InputContextRelationship.OverridedBy;
        }
        // Reached when the lower-valued context of a pair matches none of the cases above.
        // GetInputContextRelationship fills its whole table on its first call, so such a pair
        // throws from that first lookup, whichever contexts were asked about.
        throw new Exception( "Undefined result for GetInputContextRelationshipInner(" + Subject.ToString() + "," + Object.ToString() + ")" );
    }


    /// <summary>
    /// Compares a binding field by field with the live binding for Bind in
    /// Game.Instance.GameSettings.Bindings; Bind, AxisNoiseCancelingIndex and PreventMouseBinding
    /// are not compared. Two nulls count as equal, and one null as different. A bind missing from
    /// the live dictionary makes the indexer throw KeyNotFoundException.
    /// </summary>
    public static bool GetIsThisEqualToTheBindingFor(InputKeyBinding Binding, KeyBind Bind) {
        InputKeyBinding otherBinding = Game.Instance.GameSettings.Bindings.Bindings[Bind];
        if ( ( Binding == null ) != ( otherBinding == null ) )
            return false;
        if ( Binding == null )
            return true;

        if ( Binding.HappensEvenWhenTextboxVisible != otherBinding.HappensEvenWhenTextboxVisible )
            return false;
        if ( Binding.InputContext != otherBinding.InputContext )
            return false;
        if ( Binding.InputVisibleContext != otherBinding.InputVisibleContext )
            return false;
        if ( Binding.JoystickKey != otherBinding.JoystickKey )
            return false;
        if ( Binding.Axis != otherBinding.Axis )
            return false;
        if ( Binding.KeyboardKey1 != otherBinding.KeyboardKey1 )
            return false;
        if ( Binding.KeyboardKey2 != otherBinding.KeyboardKey2 )
            return false;
        if ( Binding.KeyboardModifierKey1 != otherBinding.KeyboardModifierKey1 )
            return false;
        if ( Binding.KeyboardModifierKey2 != otherBinding.KeyboardModifierKey2 )
            return false;
        if ( Binding.MouseKey != otherBinding.MouseKey )
            return false;
        if ( Binding.TriesToAutoCloseContextMenu != otherBinding.TriesToAutoCloseContextMenu )
            return false;

        return true;
    }
}
