using System;

namespace CashBookExtensions
{
	/// <summary>Marks a member that is used without a call in the code (a handler a layout names).</summary>
	[AttributeUsage (AttributeTargets.All)]
	internal sealed class UsedImplicitlyAttribute : Attribute
	{
	}
}
