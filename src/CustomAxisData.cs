/*
 * Describes each virtual gamepad or scroll direction as one side of a raw Unity axis, meaning the
 * positive or negative half of a shared CustomAxisInternalData entry. Initialize builds one
 * instance per CustomAxis into Lookup. Each constructor picks its raw axis and direction and
 * fetches localized names. On each poll, CheckStatusForKeyBind compares the raw axis's current and
 * prior readings against a dead zone and raises a first-press event and a held-key event for a key
 * bind. GetIsCurrentlyActivated answers the same threshold test without raising events.
 */
using System;
using UnityEngine;

public class CustomAxisData
{
    public CustomAxis Type;

    private string Name = "";
    private string VeryShortName = "";

    public CustomAxisInternalData InternalAxisData = null;

    /// <summary>
    /// True for directions triggered by positive readings: Right, Down, every Positive axis and
    /// ScrollwheelUp. False means the negative side.
    /// </summary>
    public bool AxisGreaterThan0 = false;
    /// <summary>
    /// Set only for the two scroll wheel directions. These report nothing while the cursor is
    /// outside the game window.
    /// </summary>
    private bool ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow = false;

    /// <summary>
    /// Indexed by CustomAxis and sized to Length, so that value and anything
    /// past it have no slot here.
    /// </summary>
    public static CustomAxisData[] Lookup = new CustomAxisData[(int)CustomAxis.Length];

    public CustomAxisData(CustomAxis Type)
    {
        this.Type = Type;
        
        // This stays None for CustomAxis.None and for any type without a case. Those types map to
        // the None raw entry, whose name is empty and whose values are never read, so its values
        // stay 0 and never cross a threshold.
        CustomAxisInternal InternalType = CustomAxisInternal.None;
        switch (Type)
        {
            case CustomAxis.Left:
                InternalType = CustomAxisInternal.Horizontal;
                break;
            case CustomAxis.Right:
                InternalType = CustomAxisInternal.Horizontal;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Up:
                InternalType = CustomAxisInternal.Vertical;
                break;
            case CustomAxis.Down:
                InternalType = CustomAxisInternal.Vertical;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Positive3rd:
                InternalType = CustomAxisInternal.a3rd;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative3rd:
                InternalType = CustomAxisInternal.a3rd;
                break;
            case CustomAxis.Positive4th:
                InternalType = CustomAxisInternal.a4th;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative4th:
                InternalType = CustomAxisInternal.a4th;
                break;
            case CustomAxis.Positive5th:
                InternalType = CustomAxisInternal.a5th;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative5th:
                InternalType = CustomAxisInternal.a5th;
                break;
            case CustomAxis.Positive6th:
                InternalType = CustomAxisInternal.a6th;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative6th:
                InternalType = CustomAxisInternal.a6th;
                break;
            case CustomAxis.Positive7th:
                InternalType = CustomAxisInternal.a7th;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative7th:
                InternalType = CustomAxisInternal.a7th;
                break;
            case CustomAxis.Positive8th:
                InternalType = CustomAxisInternal.a8th;
                AxisGreaterThan0 = true;
                break;
            case CustomAxis.Negative8th:
                InternalType = CustomAxisInternal.a8th;
                break;
            case CustomAxis.ScrollwheelUp:
                InternalType = CustomAxisInternal.Scrollwheel;
                AxisGreaterThan0 = true;
                ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow = true;
                break;
            case CustomAxis.ScrollwheelDown:
                InternalType = CustomAxisInternal.Scrollwheel;
                ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow = true;
                break;
            case CustomAxis.None:
                break;
            default:
                // The unhandled type still gets an object, bound to the None raw entry.
                ZenmevelDebugging.TellTheDeveloper("Missing CustomAxisData initialization for " + Type);
                break;
        }
        // If CustomAxisInternalData has not been initialized, this reads null. The null checks
        // below then leave the axis inactive without any error.
        InternalAxisData = CustomAxisInternalData.Lookup[(int)InternalType];

        // The keys are built from the enum name, for example CustomAxis_Name_Left and
        // CustomAxis_VeryShortName_Left.
        Name = Language.Current.GetValue("CustomAxis_Name_" + this.Type);
        VeryShortName = Language.Current.GetValue("CustomAxis_VeryShortName_" + this.Type);
    }
    public string GetName(ResponseType ResponseType)
    {
        // In Xbox label mode, fixed English captions replace the localized ones for the axes
        // listed below. Other axes, and every axis outside this mode, fall through to Name or
        // VeryShortName. Any ResponseType other than Normal picks the short form.
        if (InputBindings.IsCurrentlyXBox360LabelMode)
        {
            switch (this.Type)
            {
                case CustomAxis.Left:
                    return (ResponseType == ResponseType.Normal ? "Analog 1 Left" : "A1 Left");
                case CustomAxis.Right:
                    return (ResponseType == ResponseType.Normal ? "Analog 1 Right" : "A1 Right");
                case CustomAxis.Up:
                    return (ResponseType == ResponseType.Normal ? "Analog 1 Up" : "A1 Up");
                case CustomAxis.Down:
                    return (ResponseType == ResponseType.Normal ? "Analog 1 Down" : "A1 Down");
                case CustomAxis.Positive3rd:
                    return (ResponseType == ResponseType.Normal ? "XBOX LT" : "LT");
                case CustomAxis.Negative3rd:
                    return (ResponseType == ResponseType.Normal ? "XBOX RT" : "RT");
                case CustomAxis.Positive4th:
                    return (ResponseType == ResponseType.Normal ? "Analog 2 Right" : "A2 Right");
                case CustomAxis.Negative4th:
                    return (ResponseType == ResponseType.Normal ? "Analog 2 Left" : "A2 Left");
                case CustomAxis.Positive5th:
                    return (ResponseType == ResponseType.Normal ? "Analog 2 Down" : "A2 Down");
                case CustomAxis.Negative5th:
                    return (ResponseType == ResponseType.Normal ? "Analog 2 Up" : "A2 Up");
                // These four axes have one caption regardless of ResponseType.
                case CustomAxis.Positive6th:
                    return "Right";
                case CustomAxis.Negative6th:
                    return "Left";
                case CustomAxis.Positive7th:
                    return "Up";
                case CustomAxis.Negative7th:
                    return "Down";
            }
        }
        return (ResponseType == ResponseType.Normal ? Name : VeryShortName ) ;
    }

    public static void CheckStatusForKeyBind(CustomAxis Type, KeyBind Bind, int AxisNoiseCancelingIndex)
    {
        // None, Length and anything outside that range are ignored. Any other value needs
        // Initialize to have filled Lookup first, or reading the empty slot throws a
        // NullReferenceException.
        if (Type <= CustomAxis.None
            || Type >= CustomAxis.Length)
            return;

        Lookup[(int)Type].CheckStatusForKeyBind(Bind, AxisNoiseCancelingIndex);
    }
    public void CheckStatusForKeyBind(KeyBind Bind, int AxisNoiseCancelingIndex)
    {
        if (this.InternalAxisData == null)
            return;//none

        if (ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow
            && !Game.Instance.GetIsMouseCursorInsideGameWindow())
            return;

        // Each step of the index adds 0.05, so index 4 gives a dead zone of 0.2.
        float AxisNoiseCanceling = AxisNoiseCancelingIndex * 0.05f;

        // Example with a dead zone of 0.2 on a positive direction: a reading of 0.5 logs the bind
        // as held with strength 0.5. It counts as a fresh press only if the prior reading was at
        // most 0.1, so a stick creeping up through 0.15 logs holds without a first-press event.
        if (this.InternalAxisData.CurrentValue > AxisNoiseCanceling
            && this.AxisGreaterThan0)
        {
            if (this.InternalAxisData.PriorValue <= AxisNoiseCanceling - 0.1f)
                Game.Instance.OnKeyDownFirst(Bind, InputSource.Gamepad);
            Game.Instance.LogKeyDown(Bind, InputSource.Gamepad, this.InternalAxisData.CurrentValue);
        }
        else if (this.InternalAxisData.CurrentValue < -AxisNoiseCanceling
            && !this.AxisGreaterThan0)
        {
            // The negative side mirrors the test. With a dead zone of 0.2 it needs a reading below
            // -0.2, and a prior reading of at least -0.1 for a fresh press. It logs the negated
            // value, so the strength is positive.
            if (this.InternalAxisData.PriorValue >= -(AxisNoiseCanceling - 0.1f))
                Game.Instance.OnKeyDownFirst(Bind, InputSource.Gamepad);
            Game.Instance.LogKeyDown(Bind, InputSource.Gamepad, -this.InternalAxisData.CurrentValue);
         }
    }

    /// <summary>
    /// Applies the same direction and cursor rules as CheckStatusForKeyBind. It takes the dead zone
    /// as a value rather than an index and raises no events.
    /// </summary>
    public bool GetIsCurrentlyActivated(float AxisNoiseCanceling)
    {
        if (this.InternalAxisData == null)
            return false;//none

        if (ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow
            && !Game.Instance.GetIsMouseCursorInsideGameWindow())
            return false;

        if (this.InternalAxisData.CurrentValue > AxisNoiseCanceling
            && this.AxisGreaterThan0)
        {
            return true;
        }
        if (this.InternalAxisData.CurrentValue < -AxisNoiseCanceling
            && !this.AxisGreaterThan0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds every entry from None up to the one before Length, filling Lookup
    /// completely. It must run after CustomAxisInternalData.Initialize.
    /// </summary>
    public static void Initialize()
    {
        CustomAxisData Target;

        //make all the data objects up front
        for (CustomAxis Type = CustomAxis.None; Type < CustomAxis.Length; Type++)
        {
            Target = new CustomAxisData(Type);
            // None is included in the loop, so Lookup has no null slots once the loop ends.
            Lookup[(int)Type] = Target;
        }
    }
}
