namespace Warehouse.Business.Reporting
{
	/// <summary>
	/// The caption a report filter is shown with (<see cref="FilterBase.Label"/>).
	/// </summary>
	public enum DataFilterLabel
	{
		Date,
		Type
	}
}
