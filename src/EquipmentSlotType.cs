/// <summary>
/// Slots are numbered 0 to 5 with None at 0; Length is 6.
/// </summary>
public enum EquipmentSlotType
{
	None,
	Legs,
	Torso,
	LeftArm,
	RightArm,
	Head,
	Length
}
