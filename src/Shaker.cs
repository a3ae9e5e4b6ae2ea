/// <summary>
/// Produces a back-and-forth integer offset for ShakeCount updates. Each Update moves the offset
/// one step toward plus or minus MaxShakeOffset, and an update that hits the limit only reverses
/// direction. Once the count runs out, the offset resets to zero.
/// </summary>
public class Shaker
{
  public int ShakeCount = 0;
  public int MaxShakeOffset = 0;
  public int ShakeOffset = 0;
  public bool ShakeLeft = false;

  public Shaker( int ShakeCount, int MaxShakeOffset )
  {
    this.ShakeCount = ShakeCount;
    this.MaxShakeOffset = MaxShakeOffset;
  }

  public void Update()
  {
    if ( this.ShakeCount > 0 )
    {
      this.ShakeCount--;

      if ( this.ShakeLeft )
      {
        if ( this.ShakeOffset <= -this.MaxShakeOffset )
          this.ShakeLeft = false;
        else
          this.ShakeOffset--;
      }
      else
      {
        if ( this.ShakeOffset >= this.MaxShakeOffset )
          this.ShakeLeft = true;
        else
          this.ShakeOffset++;
      }
    }
    else
      this.ShakeOffset = 0;
  }

}
