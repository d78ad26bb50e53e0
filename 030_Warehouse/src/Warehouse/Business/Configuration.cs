using System;
using System.Collections;
using Warehouse.Business.Operations;

namespace Warehouse.Business
{
	/// <summary>The settings' names as pages compare them with a changed property's name.</summary>
	public static class Configuration
	{
		/// <summary>The palette the pages are drawn in; light with the classic theme setting.</summary>
		public static bool Theme => BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
	}

	public static class OperationDetailsExtensions
	{
		/// <summary>How many of an operation's details (its DetailsBase) meet the condition.</summary>
		public static int Count (this IList details, Func<OperationDetail, bool> predicate)
		{
			int count = 0;
			foreach (OperationDetail detail in details)
				if (predicate (detail))
					count++;
			return count;
		}
	}
}
