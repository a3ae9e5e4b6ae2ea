public class EntranceDefinition
{
  public ZenmevelRectangle RelativeFootprint;
  private EntranceDefinition() { }
  public static EntranceDefinition Create(ZenmevelRectangle RelativeFootprint)
  {
    return new EntranceDefinition() { RelativeFootprint = RelativeFootprint };
  }
  //this assumes that the building is 1x1, which it is in all the current empire building cases 
  //(which are really all the cases this is used right now)
  public ZenmevelPoint GetAbsoluteCenterPoint(GameEntity BuildingEntity)
  {
    // Copying RelativeFootprint into a local and offsetting it leaves the stored footprint
    // unchanged only if ZenmevelRectangle is a value type; each call starts from the relative
    // offsets again.
    ZenmevelRectangle Rectangle = RelativeFootprint;
    Rectangle.X = Rectangle.X + BuildingEntity.CurrentLocation.X;
    Rectangle.Y = Rectangle.Y + BuildingEntity.CurrentLocation.Y;
    return Rectangle.CalculateCenterPoint();
  }
  //this assumes that the building is 1x1, which it is in all the current empire building cases 
  //(which are really all the cases this is used right now)
  public ZenmevelPoint GetSpawnPoint(GameEntity BuildingEntity)
  {
    // Same offset as GetAbsoluteCenterPoint, but the point returned is the bottom center with an
    // argument of -1 instead of the center.
    ZenmevelRectangle Rectangle = RelativeFootprint;
    Rectangle.X = Rectangle.X + BuildingEntity.CurrentLocation.X;
    Rectangle.Y = Rectangle.Y + BuildingEntity.CurrentLocation.Y;
    return Rectangle.CalculateBottomCenterPoint(-1);
  }
}
