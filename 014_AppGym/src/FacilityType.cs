namespace App.Gym
{
	/// <summary>What the member desk runs as: a gym, or a spa. In the desk's namespace, where its settings, settings page and set-up purpose all see it.</summary>
	public enum FacilityType
	{
		Gym = 0,
		Spa = 1
	}
}
