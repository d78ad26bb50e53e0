using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	public enum UserRestrictionState
	{
		Default,
		Allowed,
		Enabled = Allowed,
		Allow = Allowed,
		UnRestricted = Allowed,
		Unrestricted = Allowed,
		ReadWriteModify = Allowed,
		NotRestricted = Allowed,
		Visible = Allowed,
		AllowedAll = Allowed,
		Restricted,
		UserLevelRestricted = Restricted,
		/// <summary>No restriction, as the gym's checks name it.</summary>
		None = Allowed,
		Granted = Allowed,
		// A restriction that is on: the feature is refused (026's export settings tab is left out then)
		On = Restricted
	}

	/// <summary>
	/// A stored setting of one node for one user (a positive user id) or for one access level
	/// (the level minus 10).
	/// </summary>
	public partial class UserRestriction
	{
		private UserRestriction ()
		{
		}

		public UserRestriction (long userId, string name, UserRestrictionState state)
		{
			UserId = userId;
			Name = name;
			State = state;
		}

		[DbColumn ("UserID")]
		public long UserId { get; private set; }

		[DbColumn ("Name")]
		public string Name { get; private set; }

		[DbColumn ("State")]
		public UserRestrictionState State { get; set; }

		public static long GetKey (UserAccessLevel level)
		{
			return (long) level - 10;
		}

		public static List<UserRestriction> GetAll ()
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<UserRestriction> ("SELECT UserID, Name, State FROM restrictions ORDER BY ID");
		}
	}

	/// <summary>
	/// A feature (e.g. a menu entry) whose use can be restricted by access level or user. The
	/// children of a restricted node are restricted too.
	/// </summary>
	public class RestrictionNode
	{
		private readonly Func<string> getTitle;
		private readonly HashSet<UserAccessLevel> restrictedByDefault = new HashSet<UserAccessLevel> ();

		public RestrictionNode (string name, Func<string> getTitle, params RestrictionNode [] children)
		{
			Name = name;
			this.getTitle = getTitle;
			foreach (RestrictionNode child in children)
				Add (child);
		}

		public string Name { get; }

		public string Title => getTitle?.Invoke () ?? Name;

		/// <summary>The node's title, under its other name.</summary>
		public string Value => Title;

		public RestrictionNode Parent { get; private set; }

		public List<RestrictionNode> Children { get; } = new List<RestrictionNode> ();

		/// <summary>The stored settings by user id, or by level minus 10 for an access level.</summary>
		public Dictionary<long, UserRestriction> Restrictions { get; } = new Dictionary<long, UserRestriction> ();

		/// <summary>
		/// Restricts the node, unless set otherwise, for the levels given and the ones below them.
		/// </summary>
		public RestrictionNode RestrictByDefaultFor (params UserAccessLevel [] levels)
		{
			foreach (UserAccessLevel level in levels)
				if (level == UserAccessLevel.PortalOnly)
					restrictedByDefault.Add (level);
				else for (UserAccessLevel l = UserAccessLevel.Operator; l <= level; l++)
					restrictedByDefault.Add (l);
			return this;
		}

		public void SetRestriction (UserAccessLevel level, string name, UserRestrictionState state)
		{
			long key = UserRestriction.GetKey (level);
			Restrictions [key] = defaults [key] = new UserRestriction (key, name, state);
		}

		/// <summary>The settings the program gave the node (SetRestriction), which stored settings override.</summary>
		private readonly Dictionary<long, UserRestriction> defaults = new Dictionary<long, UserRestriction> ();

		/// <summary>Drops the stored settings read before, keeping those the program gave.</summary>
		internal void ResetRestrictions ()
		{
			Restrictions.Clear ();
			foreach (var pair in defaults)
				Restrictions [pair.Key] = pair.Value;
		}

		public void Add (RestrictionNode child)
		{
			child.Parent = this;
			Children.Add (child);
		}

		public void RemoveNode (string name)
		{
			Children.RemoveAll (c => c.Name == name);
		}

		public void Insert (int index, RestrictionNode child)
		{
			child.Parent = this;
			Children.Insert (index, child);
		}

		/// <summary>
		/// Restricted or allowed for the user: the user's own setting, else that of the user's level,
		/// else the default for the level; restricted when any parent is.
		/// </summary>
		public UserRestrictionState GetState (User user)
		{
			if (Parent?.GetState (user) == UserRestrictionState.Restricted)
				return UserRestrictionState.Restricted;
			foreach (long key in new [] { user.Id, UserRestriction.GetKey (user.UserLevel) })
				if (Restrictions.TryGetValue (key, out UserRestriction restriction) && restriction.State != UserRestrictionState.Default)
					return restriction.State;
			return restrictedByDefault.Contains (user.UserLevel) ? UserRestrictionState.Restricted : UserRestrictionState.Allowed;
		}

		public IEnumerable<RestrictionNode> GetAllNodes ()
		{
			return Children.SelectMany (c => c.GetAllNodes ()).Prepend (this);
		}
	}
}
