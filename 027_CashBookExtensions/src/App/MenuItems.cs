/*
 * Holds the string keys that identify menu items and restriction nodes, and sets up cash book
 * permissions. EnsureCashBookMenu makes sure a cash book restriction node with new, edit and
 * delete children exists. When it adds those children and no stored restriction name starts with
 * the cash book key, it grants the node and its children to every user returned by LoadActiveUsers
 * through GrantRestriction, then saves the tree. Every key is a property that reads the string
 * table on each access.
 */
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Data.Model;
using System;
using Warehouse.Presentation;
using App.Localization;

namespace App
{
    public static class MenuItems
    {
        /// <summary>
        /// This is the cash book key. Its string table entry is also the prefix matched against
        /// stored restriction names in EnsureCashBookMenu.
        /// </summary>
        public static string MnuCashBook => StringTable.GetString353();
        public static string CashBookNewEntry => StringTable.GetString354();
        public static string CashBookEditEntry => StringTable.GetString355(); 
        public static string CashBookDeleteEntry => StringTable.GetString356(); 
        public static string MnuRepCashBook => StringTable.GetString18();
        public static string MnuRepCashBookIncomeCurrency => StringTable.GetString19();
        public static string MnuRepCashBookBalance => StringTable.GetString357();

        /// <summary>
        /// The consignment parent keys act as anchors: ManagementMenuLauncher inserts its
        /// management groups right after them.
        /// </summary>
        public static string MnuConsignmentParent => StringTable.GetString358();

        public static string MnuConsignment => StringTable.GetString359();
        public static string MnuConsignmentSale => StringTable.GetString360();
        public static string MnuConsignmentReturn => StringTable.GetString361();

        public static string MnuEditConsignmentParent => StringTable.GetString362();

        public static string MnuEditConsignment => StringTable.GetString363();
        public static string MnuEditConsignmentSale => StringTable.GetString364();
        public static string MnuEditConsignmentReturn => StringTable.GetString365();
        public static string MnuReprintConsignmentParent => StringTable.GetString366();

        public static string MnuReprintConsignment => StringTable.GetString367();
        public static string MnuReprintConsignmentSale => StringTable.GetString368();
        public static string MnuReprintConsignmentReturn => StringTable.GetString369();
        public static string MnuRepConsignmentParent => StringTable.GetString370();

        public static string MnuRepConsignments => StringTable.GetString371();
        public static string MnuRepConsignmentsFlow => StringTable.GetString372();
        public static string MnuRepConsigneesDebt => StringTable.GetString373();




        public static string MnuSaleReturn => StringTable.GetString313();
        public static string MnuEditSaleReturn => StringTable.GetString314();
        public static string MnuReprintSaleReturn => StringTable.GetString315();
        public static string MnuRepSaleReturns => StringTable.GetString374();

        public static string MnuWriteOff => StringTable.GetString375();
        public static string MnuEditWriteOff => StringTable.GetString376();
        public static string MnuReprintWriteOff => StringTable.GetString377();
        public static string MnuRepWriteOff => StringTable.GetString378();



        /// <summary>
        /// Keys of the parent items that ManagementMenuLauncher creates to group the purchase order
        /// entries.
        /// </summary>
        public static string MnuOperManagement => StringTable.GetString379();
        public static string MnuEditManagement => StringTable.GetString380();
        public static string MnuReprintManagement => StringTable.GetString381();
        public static string MnuReportManagement => StringTable.GetString382();

        public static string MnuOffer => StringTable.GetString383();
        public static string MnuEditOffer => StringTable.GetString384();
        public static string MnuReprintOffer => StringTable.GetString385();
        public static string MnuRepOffer => StringTable.GetString386();


        public static string MnuPurchaseOrder => StringTable.GetString387();
        public static string MnuEditPurchaseOrder => StringTable.GetString388();
        public static string MnuReprintPurchaseOrder => StringTable.GetString389();
        public static string MnuRepPurchaseOrder => StringTable.GetString390();


        public static string MnuTransferOrder => StringTable.GetString391();
        public static string MnuEditTransferOrder => StringTable.GetString392();
        public static string MnuReprintTransferOrder => StringTable.GetString393();
        public static string MnuRepTransferOrder => StringTable.GetString394();

		public static string MnuSalesOrder => StringTable.GetString395();
		public static string MnuEditSalesOrder => StringTable.GetString396();
		public static string MnuReprintSalesOrder => StringTable.GetString397();
		public static string MnuRepSalesOrder => StringTable.GetString398();

		public static string MnuPurchaseReturn => StringTable.GetString399();
		public static string MnuEditPurchaseReturn => StringTable.GetString400();
		public static string MnuReprintPurchaseReturn => StringTable.GetString401();
		public static string MnuRepPurchaseReturns => StringTable.GetString402();


        /// <summary>
        /// Predicate that selects restrictions whose name starts with the cash book key, ignoring
        /// case. It is built on first need and kept for later calls.
        /// </summary>
        private static Func<UserRestriction, bool> CashBookRestrictions;

		public static void EnsureCashBookMenu()
		{
			// The node is looked up first so that repeated calls reuse it instead of inserting a
			// second one.
			var node1 = BusinessDomain.RestrictionTree.FindNode(MnuCashBook);
			if (node1 == null)
			{
				node1 = new RestrictionNode(MnuCashBook, () => Translator.GetString(StringTable.GetString20()));
				BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString15(), node1);
			}
			
			// Children are added only when the node has none. A node that already has children
			// skips the grant and save steps and goes straight to the refresh.
			if (node1.Children.Count.Equals(0))
			{
				var newRn1 = new RestrictionNode(CashBookNewEntry, () => Translator.GetString(StringTable.GetString105()));
				var newRn2 = new RestrictionNode(CashBookEditEntry, () => Translator.GetString(StringTable.GetString107()));
				var newRn3 = new RestrictionNode(CashBookDeleteEntry, () => Translator.GetString(StringTable.GetString108()));
				var rn = new[] { newRn1, newRn2, newRn3 };

				if (CashBookRestrictions == null)
					CashBookRestrictions = x => x.Name.StartsWith(StringTable.GetString353(), StringComparison.InvariantCultureIgnoreCase);
				// The count runs before any grant is made. A nonzero count means cash book
				// permissions were already stored, so no blanket grant happens. For example, one
				// stored restriction whose name begins with the cash book key gives a count of 1
				// and skips the user loop.
				int count = UserRestriction.GetAll().Count(CashBookRestrictions);

				// The children are added before the grant loop so that the loop over
				// node1.Children covers all three new entries.
				node1.Children.AddRange(rn);
				if (count.Equals(0))
				{
					var users = LoadActiveUsers();
					foreach (var user in users)
					{
						GrantRestriction(user, node1);
						foreach (var nodeChild in node1.Children)
						{
							GrantRestriction(user, nodeChild);
						}
					}
					// The lazy list is disposed once the loop has finished with it.
					users.Dispose();
				}
				// Both saves run whether or not any grants were made, which persists the newly
				// added children.
				BusinessDomain.RestrictionTree.SaveAccessLevelRestrictions();
				BusinessDomain.RestrictionTree.SaveRestrictions();
			}
			
			// Without a main form, only the restriction tree is updated.
			if (PresentationDomain.MainForm != null)
			{
				PresentationDomain.MainForm.RefreshRestrictions();
			}
		}

		public static LazyListModel<User> LoadActiveUsers()
		{
			// The query text comes from a string table template, with the aliases for user name
			// and access inserted at its placeholder. One parameter is bound to 0.
			string aliases = BusinessDomain.DataAccessProvider.GetAliasesString(DataField.UserName, DataField.UserAccess);
			string sql = string.Format(StringTable.GetString403(), aliases);

			return BusinessDomain.DataAccessProvider.ExecuteLazyModel<User>(sql,
				new DbParam(StringTable.GetString404(), 0));
		}

		/// <summary>
		/// Adds one restriction under the user's level key and one under the user's id, each with
		/// the given state. A key that is already present is left untouched, so repeated calls add
		/// nothing. If restriction is null, the null-conditional operators skip both Add calls.
		/// </summary>
		public static void GrantRestriction(User user, RestrictionNode restriction, UserRestrictionState state = UserRestrictionState.Default)
		{
			// The level key is the level's integer value minus 10, so a level whose value is 2 is
			// stored under key -8.
			if (restriction?.Restrictions.ContainsKey((int)user.UserLevel - 10) != true)
			{
				restriction?.Restrictions.Add((int)user.UserLevel - 10, new UserRestriction(
					user.Id, restriction.Name, state));
			}
			if (restriction?.Restrictions.ContainsKey(user.Id) != true)
			{
				restriction?.Restrictions.Add(user.Id, new UserRestriction(
					user.Id, restriction.Name, state));
			}
		}
	}
}
