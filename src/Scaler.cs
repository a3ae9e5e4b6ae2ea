/// <summary>
/// Moves Scale from MinScale toward MaxScale by Increment times Game.Instance.GameDeltaTime on each
/// Update. In one-way mode, reaching the maximum snaps Scale back to the minimum and sets
/// HasFinished, and later updates keep cycling upward. In up-and-down mode it clamps at the
/// maximum, counts down, then clamps at the minimum, sets HasFinished and counts up again.
/// HasFinished stays true until Reset.
/// </summary>
public class Scaler
{
    public float Increment = 0;
    public float MinScale = 0;
    public float MaxScale = 0;
    public float Scale = 0;

    public bool CountsUpAndDown = false;
    public bool IsCountingUp = true;

    public bool HasFinished = false;

    public Scaler( float Increment, float MinScale, float MaxScale, bool CountsUpAndDown )
    {
        this.Increment = Increment;
        this.MinScale = MinScale;
        this.MaxScale = MaxScale;
        this.CountsUpAndDown = CountsUpAndDown;
        Reset();
    }

    public void Reset()
    {
        IsCountingUp = true;
        Scale = MinScale;
        HasFinished = false;
    }

    public void Update()
    {
        if ( IsCountingUp )
        {
            Scale += this.Increment * Game.Instance.GameDeltaTime;
            if ( Scale >= MaxScale )
            {
                if ( CountsUpAndDown )
                {
                    Scale = MaxScale;
                    IsCountingUp = false;
                }
                else
                {
                    Scale = MinScale;
                    HasFinished = true;
                }
            }
        }
        else
        {
            Scale -= this.Increment * Game.Instance.GameDeltaTime;
            if ( Scale <= MinScale )
            {
                Scale = MinScale;
                IsCountingUp = true;
                HasFinished = true;
            }
        }
    }
}
