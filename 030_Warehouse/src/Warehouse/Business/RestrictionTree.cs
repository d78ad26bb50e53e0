using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business
{
	/// <summary>
	/// The tree of restricted features, with the settings stored in the database (table
	/// restrictions).
	/// </summary>
	public class RestrictionTree
	{
		public RestrictionNode Root { get; } = new RestrictionNode (string.Empty, null);

		public RestrictionNode FindNode (string name)
		{
			return Root.GetAllNodes ().Skip (1).FirstOrDefault (n => n.Name == name);
		}

		/// <summary>Puts the nodes after the named one; at the end of the tree when it is missing.</summary>
		public void InsertAfter (string name, params RestrictionNode [] nodes)
		{
			Insert (name, 1, nodes);
		}

		public void InsertBefore (string name, params RestrictionNode [] nodes)
		{
			Insert (name, 0, nodes);
		}

		private void Insert (string name, int after, RestrictionNode [] nodes)
		{
			RestrictionNode anchor = FindNode (name);
			RestrictionNode parent = anchor?.Parent ?? Root;
			int index = anchor == null ? parent.Children.Count : parent.Children.IndexOf (anchor) + after;
			foreach (RestrictionNode node in nodes)
				parent.Insert (index++, node);
		}

		/// <summary>The state of the named feature for the logged user; allowed without a user or node.</summary>
		public UserRestrictionState GetRestriction (string name)
		{
			RestrictionNode node = FindNode (name);
			User user = BusinessDomain.LoggedUser;
			return node == null || user == null ? UserRestrictionState.Allowed : node.GetState (user);
		}

		/// <summary>The state of the named feature for the user of that id; allowed without such a user or node.</summary>
		public UserRestrictionState GetRestriction (string name, long userId)
		{
			RestrictionNode node = FindNode (name);
			User user = userId > 0 ? User.GetById (userId) : null;
			return node == null || user == null ? UserRestrictionState.Allowed : node.GetState (user);
		}

		/// <summary>Stores the settings of the users.</summary>
		public void SaveRestrictions ()
		{
			Save ("UserID > 0", r => r.UserId > 0);
		}

		/// <summary>Stores the settings of the access levels.</summary>
		public void SaveAccessLevelRestrictions ()
		{
			Save ("UserID < 0", r => r.UserId < 0);
		}

		/// <summary>Puts the stored settings on the nodes of the tree.</summary>
		public void ReloadRestrictions ()
		{
			List<UserRestriction> stored = UserRestriction.GetAll ();
			foreach (RestrictionNode node in Root.GetAllNodes ()) {
				node.ResetRestrictions ();
				foreach (UserRestriction restriction in stored.Where (r => r.Name == node.Name))
					node.Restrictions [restriction.UserId] = restriction;
			}
		}

		private void Save (string which, System.Func<UserRestriction, bool> select)
		{
			DataProvider provider = BusinessDomain.DataAccessProvider;
			using DbTransaction transaction = new DbTransaction (provider);
			provider.ExecuteNonQuery ("DELETE FROM restrictions WHERE " + which);
			foreach (RestrictionNode node in Root.GetAllNodes ())
				foreach (var pair in node.Restrictions.Where (r => select (r.Value) && r.Value.State != UserRestrictionState.Default))
					provider.ExecuteNonQuery ("INSERT INTO restrictions (UserID, Name, State) VALUES (@user, @name, @state)",
						new DbParam ("user", pair.Key), new DbParam ("name", node.Name), new DbParam ("state", pair.Value.State));
			transaction.Complete ();
		}
	}
}
