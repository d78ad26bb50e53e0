using System;
using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Business.Reporting
{
	/// <summary>
	/// A node of the reports tree: a report (its type and constructor arguments) or a group of them.
	/// </summary>
	public class ReportEntryNode
	{
		public ReportEntryNode (string name, params ReportEntryNode [] children)
		{
			Name = name;
			Children.AddRange (children);
		}

		public ReportEntryNode (string name, object [] args, Type type)
		{
			Name = name;
			Args = args;
			Value = type;
		}

		public string Name { get; }

		/// <summary>The report's type, a <see cref="ReportQueryBase"/>; null for a group.</summary>
		public Type Value { get; }

		public object Args { get; }

		public List<ReportEntryNode> Children { get; } = new List<ReportEntryNode> ();

		public ReportEntryNode FindNode (string name)
		{
			return Name == name ? this : Children.Select (c => c.FindNode (name)).FirstOrDefault (n => n != null);
		}

		public void RemoveNode (string name)
		{
			Children.RemoveAll (c => c.Name == name);
		}

		public ReportQueryBase CreateReport ()
		{
			return (ReportQueryBase) Activator.CreateInstance (Value, Args as object [] ?? new object [0]);
		}
	}
}
