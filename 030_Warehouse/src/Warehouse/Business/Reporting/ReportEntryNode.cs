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
			Children.AddRange (children.Where (c => c != null));
		}

		public ReportEntryNode (string name, object [] args, Type type)
		{
			Name = name;
			Args = args;
			Value = type;
		}

		public ReportEntryNode (string name, Type type) : this (name, null, type)
		{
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

		/// <summary>Puts the node after the named one (at any depth); at the end of this node's children when it is missing.</summary>
		public void InsertAfter (string name, ReportEntryNode node)
		{
			Insert (name, 1, node);
		}

		public void InsertBefore (string name, ReportEntryNode node)
		{
			Insert (name, 0, node);
		}

		private void Insert (string name, int offset, ReportEntryNode node)
		{
			ReportEntryNode parent = FindParent (name);
			if (parent == null)
				Children.Add (node);
			else
				parent.Children.Insert (parent.Children.FindIndex (c => c.Name == name) + offset, node);
		}

		private ReportEntryNode FindParent (string name)
		{
			return Children.Any (c => c.Name == name) ? this : Children.Select (c => c.FindParent (name)).FirstOrDefault (n => n != null);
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
