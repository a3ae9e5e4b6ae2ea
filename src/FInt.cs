/// <summary>
/// Fixed-point number: RawValue holds the value times OneRaw, so sums and products stay exact
/// across machines.
/// </summary>
public struct FInt
{
	public const int SHIFT_AMOUNT = 12;
	public const long OneRaw = 1L << SHIFT_AMOUNT;

	public long RawValue;

	/// <summary>
	/// Float conversion is not identical on every machine, so it is only for display and
	/// other non-simulation uses.
	/// </summary>
	public float ToFloatNonSim()
	{
		return (float)this.RawValue / OneRaw;
	}
}
