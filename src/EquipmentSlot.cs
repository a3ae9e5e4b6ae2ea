/*
 * Pairs a fixed slot type with the item currently equipped in it; instances come only from Create.
 */
using System;

public class EquipmentSlot
{
    public readonly EquipmentSlotType Type;

    public InventoryItem EquippedItem;

    private EquipmentSlot(EquipmentSlotType Type)
    {
        this.Type = Type;
    }

    public static EquipmentSlot Create(EquipmentSlotType Type)
    {
        return new EquipmentSlot(Type);
    }
}
