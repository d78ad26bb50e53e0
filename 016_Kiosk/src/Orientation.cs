namespace Kiosk
{
	/// <summary>The kiosk window's orientation, in the order of the settings tab's choices (its index is stored).</summary>
	public enum Orientation
	{
		Automatic = 0,
		Horizontal = 1,
		Vertical = 2
	}
}
