namespace App.Gym
{
	/// <summary>
	/// Icon keys of the appointment desk (AppointmentService). Its values were written from its callers: each is a
	/// key of Icons' path table, which the button's glyph is drawn from.
	/// </summary>
	internal static class IconResources
	{
		// The "arrived" button's glyph: the circle-check icon of Icons.
		internal const string PERFIL = "circle-check";
	}
}
