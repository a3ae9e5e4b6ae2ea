/// <summary>
/// Names, tooltips and aiming behaviour of each ControlMode, for the control mode dropdowns.
/// </summary>
public static class ControlModeExtensionMethods
{
	public static readonly ControlMode[] AllControlModes = new ControlMode[] { ControlMode.KeyboardAndMouseAction, ControlMode.KeyboardAction, ControlMode.GamepadAction };

	public static string GetDisplayName( this ControlMode Mode )
	{
		return Language.Current.GetValue( "ControlMode_Name_" + Mode.ToString() );
	}

	public static string GetDescription( this ControlMode Mode )
	{
		return Language.Current.GetValue( "ControlMode_Description_" + Mode.ToString() );
	}

	/// <summary>
	/// Only with a mouse do keyboard-fired abilities go toward the cursor when nothing is directly targeted.
	/// </summary>
	public static bool GetShouldAimKeyboardAbilitiesAtMouseCursor( this ControlMode Mode )
	{
		return Mode == ControlMode.KeyboardAndMouseAction;
	}

	/// <summary>
	/// Without a mouse, abilities with no target or reticle go the way the player is moving.
	/// </summary>
	public static bool GetShouldUseMovementDirectedAiming( this ControlMode Mode )
	{
		return Mode != ControlMode.KeyboardAndMouseAction;
	}
}
