/// <summary>
/// Seven placement rules numbered 0 to 6; AbsolutelyAnywhere, at 0, is the default value.
/// </summary>
public enum EntitySeedingType
{
	AbsolutelyAnywhere,
	AnyEntitySurfaceOrUndergroundSeedSpot,
	AnyEntitySurfaceSeedSpot,
	AnyEntityUndergroundSeedSpot,
	InteractiveEntitySurfaceOrUndergroundSeedSpotOnly,
	InteractiveEntitySurfaceSeedSpotOnly,
	InteractiveEntityUndergroundSeedSpotOnly
}
