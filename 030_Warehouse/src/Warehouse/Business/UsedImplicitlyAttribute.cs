using System;

namespace Warehouse.Business
{
	/// <summary>Marks a member reached only by name (a layout's signal handler), so it is not taken as unused.</summary>
	[AttributeUsage (AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public sealed class UsedImplicitlyAttribute : Attribute
	{
	}
}
