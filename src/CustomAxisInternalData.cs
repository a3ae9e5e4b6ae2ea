/*
 * Holds one raw Unity input axis by name, together with its previous and current reading, so
 * callers can tell when a value has just crossed a threshold. Initialize creates one entry per
 * CustomAxisInternal value in the static Lookup. CheckAllAxes, called once per poll, moves each
 * reading into PriorValue and reads a new one.
 */
using System;
using UnityEngine;

public class CustomAxisInternalData
{
    public CustomAxisInternal Type;
    public string InternalAxisName = "";
    /// <summary>
    /// Both start at 0, so after the first read PriorValue is still 0.
    /// </summary>
    public float PriorValue = 0f, CurrentValue = 0f;

    /// <summary>
    /// Fixed at 19 slots; Initialize writes up to CustomAxisInternal.Length, so Max must never go
    /// above 19.
    /// </summary>
    public static CustomAxisInternalData[] Lookup = new CustomAxisInternalData[19];

    public CustomAxisInternalData(CustomAxisInternal Type)
    {
        this.Type = Type;
        switch (this.Type)
        {
            case CustomAxisInternal.Horizontal:
                InternalAxisName = "Horizontal";
                break;
            case CustomAxisInternal.Vertical:
                InternalAxisName = "Vertical";
                break;
            case CustomAxisInternal.a3rd:
                InternalAxisName = "3rd Gamepad Axis";
                break;
            case CustomAxisInternal.a4th:
                InternalAxisName = "4th Gamepad Axis";
                break;
            case CustomAxisInternal.a5th:
                InternalAxisName = "5th Gamepad Axis";
                break;
            case CustomAxisInternal.a6th:
                InternalAxisName = "6th Gamepad Axis";
                break;
            case CustomAxisInternal.a7th:
                InternalAxisName = "7th Gamepad Axis";
                break;
            case CustomAxisInternal.a8th:
                InternalAxisName = "8th Gamepad Axis";
                break;
            case CustomAxisInternal.Scrollwheel:
                InternalAxisName = "Scrollwheel";
                break;
            case CustomAxisInternal.None:
                InternalAxisName = "";
                break;
            // Unhandled types keep an empty name, which makes CheckAxis skip reading them.
            default:
                ZenmevelDebugging.TellTheDeveloper("Missing CustomAxisInternalData initialization for " + Type);
                break;
        }
    }

    public void CheckAxis()
    {
        // None and unhandled types have no axis name and are never read, so their values stay 0.
        if (this.InternalAxisName == "")
            return;
        // The old reading is saved first. Reversing these two lines would leave both fields equal.
        this.PriorValue = this.CurrentValue;
        this.CurrentValue = UnityEngine.Input.GetAxis(this.InternalAxisName);
    }

    public static void Initialize()
    {
        CustomAxisInternalData Target;

        //make all the data objects up front
        for (CustomAxisInternal Type = CustomAxisInternal.None; Type < CustomAxisInternal.Length; Type++)
        {
            Target = new CustomAxisInternalData(Type);
            Lookup[(int)Type] = Target;
        }
    }

    public static void CheckAllAxes()
    {
        CustomAxisInternalData Data;
        // The loop starts after None and skips null slots.
        for (CustomAxisInternal Type = CustomAxisInternal.Horizontal; Type < CustomAxisInternal.Length; Type++)
        {
            Data = Lookup[(int)Type];
            if (Data != null)
                Data.CheckAxis();
        }
    }
}
