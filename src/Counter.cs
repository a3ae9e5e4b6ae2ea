/*
 * Moves a value by Increment per unit of game time and returns it as a whole number from
 * MinIntCount up to MaxIntCount - 1. At the top it either wraps back to the minimum or bounces
 * between the two ends. HasHitEnd stays true from the first time the top is reached until Reset.
 * The two Update overloads are the same, except that one scales each step by SpeedPercent.
 */
using UnityEngine;

public class Counter
{
    public float Increment = 0;
    public int MinIntCount = 0;
    public int MaxIntCount = 0;
    public float Count = 0;
    public int IntCount = 0;
    public bool CountsUpAndDown = false;
    public bool IsCountingUp = true;
    public bool HasHitEnd = false;
    public Counter(float Increment, int MinIntCount, int MaxIntCount, bool CountsUpAndDown)
    {
        this.Increment = Increment;
        this.MinIntCount = MinIntCount;
        this.MaxIntCount = MaxIntCount;
        this.CountsUpAndDown = CountsUpAndDown;
        Reset();
    }
    public void Reset()
    {
        IsCountingUp = true;
        Count = MinIntCount;
        IntCount = MinIntCount;
        HasHitEnd = false;
    }
    public int Update()
    {
        if (IsCountingUp)
        {
            Count += Increment * Game.Instance.GameDeltaTime;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount < MinIntCount) IntCount = MinIntCount;
            // Reaching MaxIntCount counts as the end: with Min 0, Max 4 and bouncing on, a rounded
            // 4 becomes 3 and the next updates count down, so 4 is never returned.
            if (IntCount >= MaxIntCount)
            {
                HasHitEnd = true;
                if (CountsUpAndDown)
                {
                    IntCount = MaxIntCount - 1;
                    Count = IntCount;
                    IsCountingUp = false;
                }
                else
                {
                    IntCount = MinIntCount;
                    Count = IntCount;
                }
            }
        }
        else
        {
            Count -= Increment * Game.Instance.GameDeltaTime;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount > MaxIntCount - 1) IntCount = MaxIntCount - 1;
            // Falling below the minimum clamps the value to it and turns the counter upward again;
            // HasHitEnd is left as it is.
            if (IntCount < MinIntCount)
            {
                IntCount = MinIntCount;
                Count = IntCount;
                IsCountingUp = true;
            }
        }
        return IntCount;
    }

    public int Update(float SpeedPercent)
    {
        if (IsCountingUp)
        {
            // SpeedPercent multiplies the step: 0.5 halves it and 0 holds the count still.
            Count += Increment * Game.Instance.GameDeltaTime * SpeedPercent;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount < MinIntCount) IntCount = MinIntCount;
            if (IntCount >= MaxIntCount)
            {
                HasHitEnd = true;
                if (CountsUpAndDown)
                {
                    IntCount = MaxIntCount - 1;
                    Count = IntCount;
                    IsCountingUp = false;
                }
                else
                {
                    IntCount = MinIntCount;
                    Count = IntCount;
                }
            }
        }
        else
        {
            Count -= Increment * Game.Instance.GameDeltaTime * SpeedPercent;
            IntCount = Mathf.RoundToInt(Count);
            if (IntCount > MaxIntCount - 1) IntCount = MaxIntCount - 1;
            if (IntCount < MinIntCount)
            {
                IntCount = MinIntCount;
                Count = IntCount;
                IsCountingUp = true;
            }
        }
        return IntCount;
    }
}
