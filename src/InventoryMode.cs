/// <summary>
/// Two inventory views; Usables is 0 and therefore the default.
/// </summary>
public enum InventoryMode
{
    Usables,
    Enchants
}
