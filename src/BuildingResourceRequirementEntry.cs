/// <summary>
/// Pairs an inventory item with a required amount; with the constructor private, outside code
/// builds instances only through Create.
/// </summary>
public class BuildingResourceRequirementEntry
{
  public InventoryItem RequiredItem;
  public int AmountRequired;
  private BuildingResourceRequirementEntry() { }
  public static BuildingResourceRequirementEntry Create(InventoryItem RequiredItem, int AmountRequired)
  {
    return new BuildingResourceRequirementEntry() { RequiredItem = RequiredItem, AmountRequired = AmountRequired };
  }
}
