/// <summary>
/// None is 0, so an unassigned mapping defaults to None.
/// </summary>
public enum KeyBindMappingType
{
    None,
    Keyboard1,
    Keyboard2,
    KeyboardModifier1, //can be pressed at the same time as the base one
    KeyboardModifier2, //can be pressed at the sime time as the base one
    Mouse,
    Joystick,
    Axis,
}
