/// <summary>
/// Fades display types in. Initialize fills the static Lookup with one entry per type below Length
/// and must run before Fade or UpdateAllNonSim reads it. Fade stamps the type with
/// CurrentFrameDrawCycle and, until FadeInAmount reaches 1, hands that amount to
/// ColorMath.FromAlphaAndColor; Length returns the color untouched. Each UpdateNonSim resets a type
/// not stamped this or last cycle to 0, else adds FadeSpeed times GameDeltaTime, capped at 1. At
/// speed 3 that takes a third of a second, and the message and dialogue types, at 9, a ninth.
/// IncrementDrawCycle shifts both counters, wrapping to 0 past 200.
/// </summary>
public class NonWindowFadeDisplayTypeData
{
    public static int
        LastFrameDrawCycle = 0, CurrentFrameDrawCycle = 0;
    public static NonWindowFadeDisplayTypeData[] Lookup = new NonWindowFadeDisplayTypeData[(int)NonWindowFadeDisplayType.Length];

    public NonWindowFadeDisplayType Type;
    public int MostRecentDisplayedFrameDrawCycle = 0;
    public float FadeInAmount = 0, FadeSpeed = 3;

    public NonWindowFadeDisplayTypeData(NonWindowFadeDisplayType Type)
    {
        this.Type = Type;

        switch (this.Type)
        {
            case NonWindowFadeDisplayType.MessageNPC:
            case NonWindowFadeDisplayType.MessageDeadCharacter:
            case NonWindowFadeDisplayType.MessageFoundBag:
            case NonWindowFadeDisplayType.MessageEntrance:
            case NonWindowFadeDisplayType.DialogueNPC:
                FadeSpeed = 9;
                break;
        }
    }
    public static UnityEngine.Color Fade(NonWindowFadeDisplayType Type, UnityEngine.Color Color)
    {
        if (Type == NonWindowFadeDisplayType.Length)
            return Color;

        NonWindowFadeDisplayTypeData TypeData = Lookup[(int)Type];
        TypeData.MostRecentDisplayedFrameDrawCycle = CurrentFrameDrawCycle;
        if (TypeData.FadeInAmount < 1)
            return ColorMath.FromAlphaAndColor(Color, TypeData.FadeInAmount);
        else
            return Color;
    }
    public void UpdateNonSim()
    {
        if (MostRecentDisplayedFrameDrawCycle != LastFrameDrawCycle &&
            MostRecentDisplayedFrameDrawCycle != CurrentFrameDrawCycle)
        {
            MostRecentDisplayedFrameDrawCycle = -1;
            FadeInAmount = 0;
        }
        else
        {
            if (FadeInAmount < 1)
            {
                FadeInAmount += FadeSpeed * Game.Instance.GameDeltaTime;
                if (FadeInAmount > 1)
                    FadeInAmount = 1;
            }
        }
    }

    public static void Initialize()
    {
        NonWindowFadeDisplayTypeData Data;
        for (NonWindowFadeDisplayType TypeToInit = NonWindowFadeDisplayType.MessageNPC; TypeToInit < NonWindowFadeDisplayType.Length; TypeToInit++)
        {
            Data = new NonWindowFadeDisplayTypeData(TypeToInit);
            Lookup[(int)TypeToInit] = Data;
        }
    }
    public static void UpdateAllNonSim()
    {
        NonWindowFadeDisplayTypeData Data;
        for (NonWindowFadeDisplayType TypeToInit = NonWindowFadeDisplayType.MessageNPC; TypeToInit < NonWindowFadeDisplayType.Length; TypeToInit++)
        {
            Data = Lookup[(int)TypeToInit];
            Data.UpdateNonSim();
        }
    }

    public static void IncrementDrawCycle()
    {
        LastFrameDrawCycle = CurrentFrameDrawCycle;
        CurrentFrameDrawCycle++;
        if (CurrentFrameDrawCycle > 200)
            CurrentFrameDrawCycle = 0;
    }
}
