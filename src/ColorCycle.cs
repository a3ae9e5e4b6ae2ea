/*
 * Fades a color through a list of colors, one target at a time. The constructor starts
 * CurrentColor on the first entry, and each Update moves every channel toward the current target
 * by a per-channel rate times Game.Instance.GameDeltaTime. Once CurrentColor exactly equals the
 * target, the index advances, wrapping to 0 after the last entry, and new rates are worked out
 * from the gap to the next color. The constructor needs at least one color, since it reads
 * ColorList[0].
 */
using UnityEngine;
using Zenmevel.Universal;

public class ColorCycle
{
    public Color CurrentColor;
    public Color[] ColorList;
    public int CurrentColorIndex = 0;
    //A larger number says to move more slowly from one color
    public float NumberOfStepsPerChange = 1;

    public ColorCycle( float NumberOfStepsPerChange, params Color[] ColorList )
    {
        this.NumberOfStepsPerChange = NumberOfStepsPerChange;
        this.ColorList = ColorList;
        CurrentColor = ColorList[0];
    }

    /// <summary>
    /// Per-channel rates from Mathf.Abs, so they are never negative; the direction is chosen on
    /// each Update by comparing the channel with the target.
    /// </summary>
    private float ChangeAmountForR = 0;
    private float ChangeAmountForG = 0;
    private float ChangeAmountForB = 0;
    private float ChangeAmountForA = 0;
    public void Update()
    {
        Color colorYouAreAt = ColorList[CurrentColorIndex];
        Color colorYoureOn = CurrentColor;
        // Exact float equality can be reached because the clamps below set a channel to the target
        // value itself when it would overshoot. The first call after construction always takes
        // this branch, because CurrentColor starts as ColorList[0].
        if ( colorYoureOn.r == colorYouAreAt.r &&
            colorYoureOn.g == colorYouAreAt.g &&
            colorYoureOn.b == colorYouAreAt.b &&
            colorYoureOn.a == colorYouAreAt.a )
        {
            CurrentColorIndex++;
            if ( CurrentColorIndex >= ColorList.Length )
                CurrentColorIndex = 0;
            colorYouAreAt = ColorList[CurrentColorIndex];
            // The rate is per unit of game time. Red going from 1 to 0 with NumberOfStepsPerChange
            // 4 gives 0.25, so with a GameDeltaTime of 0.5 it arrives after 8 calls.
            ChangeAmountForR = Mathf.Abs( colorYoureOn.r - colorYouAreAt.r ) / NumberOfStepsPerChange;
            ChangeAmountForG = Mathf.Abs( colorYoureOn.g - colorYouAreAt.g ) / NumberOfStepsPerChange;
            ChangeAmountForB = Mathf.Abs( colorYoureOn.b - colorYouAreAt.b ) / NumberOfStepsPerChange;
            ChangeAmountForA = Mathf.Abs( colorYoureOn.a - colorYouAreAt.a ) / NumberOfStepsPerChange;
        }
        float finalR = colorYoureOn.r;
        float finalG = colorYoureOn.g;
        float finalB = colorYoureOn.b;
        float finalA = colorYoureOn.a;
        float shift = 0;
        if ( finalR != colorYouAreAt.r )
        {
            shift = ChangeAmountForR * Game.Instance.GameDeltaTime;
            if ( finalR > colorYouAreAt.r )
            {
                finalR -= shift;
                // The clamp stops the channel from passing the target; green, blue and alpha
                // repeat the same pattern.
                if ( finalR < colorYouAreAt.r )
                    finalR = colorYouAreAt.r;
            }
            else
            {
                finalR += shift;
                if ( finalR > colorYouAreAt.r )
                    finalR = colorYouAreAt.r;
            }
        }
        if ( finalG != colorYouAreAt.g )
        {
            shift = ChangeAmountForG * Game.Instance.GameDeltaTime;
            if ( finalG > colorYouAreAt.g )
            {
                finalG -= shift;
                if ( finalG < colorYouAreAt.g )
                    finalG = colorYouAreAt.g;
            }
            else
            {
                finalG += shift;
                if ( finalG > colorYouAreAt.g )
                    finalG = colorYouAreAt.g;
            }
        }
        if ( finalB != colorYouAreAt.b )
        {
            shift = ChangeAmountForB * Game.Instance.GameDeltaTime;
            if ( finalB > colorYouAreAt.b )
            {
                finalB -= shift;
                if ( finalB < colorYouAreAt.b )
                    finalB = colorYouAreAt.b;
            }
            else
            {
                finalB += shift;
                if ( finalB > colorYouAreAt.b )
                    finalB = colorYouAreAt.b;
            }
        }
        if ( finalA != colorYouAreAt.a )
        {
            shift = ChangeAmountForA * Game.Instance.GameDeltaTime;
            if ( finalA > colorYouAreAt.a )
            {
                finalA -= shift;
                if ( finalA < colorYouAreAt.a )
                    finalA = colorYouAreAt.a;
            }
            else
            {
                finalA += shift;
                if ( finalA > colorYouAreAt.a )
                    finalA = colorYouAreAt.a;
            }
        }
        CurrentColor = new Color( finalR, finalG, finalB, finalA );
    }
}
