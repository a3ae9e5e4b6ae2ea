/// <summary>
/// Input device kinds, using a short as the underlying type, so each value takes two bytes.
/// </summary>
public enum InputSource : short
{
    None = 0,
    Mouse = 1,
    Keyboard = 2,
    Gamepad = 3,
}
