/*
 * Defines a fixed catalog of custom query data sources and the captions and field lists the query
 * editor and report draw on. Each source pairs an id and a lazily translated caption with a FROM
 * clause of nested LEFT JOINs, built by Join over the table-specific joins produced by For, and
 * with the ordered list of tables whose fields it offers. Fields walks the data access provider's
 * fields table, keeps the fields of those tables that pass the name, caption, hidden and duplicate
 * checks, adds the source's extra fields, and sorts the result by table position and then by
 * caption. FieldCaption, FieldTable and TableCaption turn a field into a label of the form "Table:
 * Field".
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Warehouse.Business;
using Warehouse.Data;

namespace Warehouse.Reports
{
	/// <summary>
	/// A predefined datasource of a custom query - a FROM clause with the
	/// referenced tables. The field list of the source is made by the tables;
	/// anything else is filtered out as a technical or a duplicated field.
	/// </summary>
	public class CustomQuerySource
	{
		// joins shared by several sources, {0} is the root table
		static readonly string[] partnerJoins = {
			"LEFT JOIN partners ON {0}.PartnerID = partners.ID",
			"LEFT JOIN partnersgroups ON ABS(partners.GroupID) = partnersgroups.ID",
		};
		/// <summary>
		/// Like partnerJoins, these joins are templates: For replaces {0} with the root table. The
		/// lots source passes "store" as that root, so its locations are joined through the stock
		/// rows rather than through lots.
		/// </summary>
		static readonly string[] locationJoins = {
			"LEFT JOIN objects ON {0}.ObjectID = objects.ID",
			"LEFT JOIN objectsgroups ON ABS(objects.GroupID) = objectsgroups.ID",
		};

		/// <summary>
		/// The Tables arrays hold the table names and join aliases (users1, usersgroups2 and so on)
		/// that Fields compares with the table the fields table reports for each field. Their order
		/// is the primary sort order of the field list, and a table left out of the array drops its
		/// fields even though its join is still present in From.
		/// </summary>
		public static readonly IList<CustomQuerySource> All = new List<CustomQuerySource> {
			new CustomQuerySource ("operations", () => Translator.GetString ("Operations (detail lines)"),
				Join ("operations", For ("operations",
					new[] { "LEFT JOIN goods ON operations.GoodID = goods.ID",
							"LEFT JOIN goodsgroups ON ABS(goods.GroupID) = goodsgroups.ID",
							"LEFT JOIN vatgroups ON goods.TaxGroup = vatgroups.ID" },
					partnerJoins,
					locationJoins,
					new[] { "LEFT JOIN users AS users1 ON operations.OperatorID = users1.ID",
							"LEFT JOIN usersgroups AS usersgroups1 ON ABS(users1.GroupID) = usersgroups1.ID",
							"LEFT JOIN users AS users2 ON operations.UserID = users2.ID",
							"LEFT JOIN usersgroups AS usersgroups2 ON ABS(users2.GroupID) = usersgroups2.ID",
							"LEFT JOIN currencies ON operations.CurrencyID = currencies.ID",
							"LEFT JOIN lots ON operations.LotID = lots.ID" })),
				string.Empty,
				new[] { "operations", "goods", "goodsgroups", "vatgroups", "partners",
					"partnersgroups", "objects", "objectsgroups", "users1", "usersgroups1",
					"users2", "usersgroups2", "currencies", "lots" },
				new[] { DataField.OperationType, DataField.OperationGroup, DataField.TotalLiability, DataField.TotalProfit }.Concat (CustomQueryCalculated.OperationFields).ToArray (),
				hasOperationType: true),
			new CustomQuerySource ("items", () => Translator.GetString ("Items"),
				Join ("goods", new[] { "LEFT JOIN goodsgroups ON ABS(goods.GroupID) = goodsgroups.ID",
					"LEFT JOIN vatgroups ON goods.TaxGroup = vatgroups.ID" }),
				string.Empty,
				new[] { "goods", "goodsgroups", "vatgroups" }),
			new CustomQuerySource ("store", () => Translator.GetString ("Items in stock (per location)"),
				Join ("store", For ("store",
					new[] { "LEFT JOIN goods ON store.GoodID = goods.ID",
						"LEFT JOIN goodsgroups ON ABS(goods.GroupID) = goodsgroups.ID",
						"LEFT JOIN vatgroups ON goods.TaxGroup = vatgroups.ID",
						"LEFT JOIN lots ON store.LotID = lots.ID" },
					locationJoins)),
				string.Empty,
				new[] { "store", "goods", "goodsgroups", "vatgroups", "objects",
					"objectsgroups", "lots" }),
			new CustomQuerySource ("lots", () => Translator.GetString ("Lots (in stock)"),
				Join ("lots", For ("store",
					new[] { "LEFT JOIN store ON store.LotID = lots.ID",
						"LEFT JOIN goods ON store.GoodID = goods.ID",
						"LEFT JOIN goodsgroups ON ABS(goods.GroupID) = goodsgroups.ID" },
					locationJoins)),
				string.Empty,
				new[] { "lots", "store", "goods", "goodsgroups", "objects",
					"objectsgroups" },
				includeUntranslated: true),
			new CustomQuerySource ("shifts", () => Translator.GetString ("Shifts"),
				Join ("shift", For ("shift", locationJoins,
					new[] { "LEFT JOIN users ON shift.UserID = users.ID" })),
				string.Empty,
				new[] { "shift", "objects", "objectsgroups", "users" },
				includeUntranslated: true),
			new CustomQuerySource ("partners", () => Translator.GetString ("Partners"),
				Join ("partners", new[] {
					"LEFT JOIN partnersgroups ON ABS(partners.GroupID) = partnersgroups.ID" }),
				string.Empty,
				new[] { "partners", "partnersgroups" }),
			new CustomQuerySource ("payments", () => Translator.GetString ("Payments (by payment type)"),
				Join ("payments", For ("payments", partnerJoins, locationJoins,
					new[] { "LEFT JOIN users ON payments.UserID = users.ID",
							"LEFT JOIN paymenttypes ON payments.Type = paymenttypes.ID",
							"LEFT JOIN currencies ON payments.CurrencyID = currencies.ID" })),
				string.Empty,
				new[] { "payments", "partners", "partnersgroups", "objects",
					"objectsgroups", "users", "paymenttypes", "currencies" },
				CustomQueryCalculated.PaymentFields,
				false,
				false) {
				// The private setter is reachable here because this object initializer runs inside
				// the class. The payments source also passes PaymentFields as its extra fields and
				// leaves both flags false.
				HiddenFields = new[] { DataField.PaymentCurrencyAmount, DataField.PaymentPaidBase,
						DataField.PaymentPaidCurrency, DataField.PaymentPaymentBase,
						DataField.PaymentPaymentCurrency, DataField.PaymentPaymentPaidBase,
						DataField.PaymentPaymentPaidCurrency }
			},
			new CustomQuerySource ("cashbook", () => Translator.GetString ("Cash book"),
				Join ("cashbook", For ("cashbook", locationJoins,
					new[] { "LEFT JOIN users ON cashbook.UserID = users.ID",
							"LEFT JOIN partners ON cashbook.PartnerId = partners.ID" })),
				string.Empty,
				new[] { "cashbook", "objects", "objectsgroups", "users", "partners" }),
			new CustomQuerySource ("documents", () => Translator.GetString ("Documents (invoices)"),
				"documents",
				string.Empty,
				new[] { "documents" }),
			new CustomQuerySource ("ecrreceipts", () => Translator.GetString ("Fiscal receipts"),
				"ecrreceipts",
				string.Empty,
				new[] { "ecrreceipts" },
				includeUntranslated: true),
		};

		/// <summary>
		/// The captions are delegates so the text is translated in the current language each time
		/// TableCaption is called. Any table missing from this map is shown by its raw name.
		/// </summary>
		static readonly Dictionary<string, System.Func<string>> tableCaptions = new Dictionary<string, System.Func<string>> {
			{ "operations", () => Translator.GetString ("Operation") },
			{ "goods", () => Translator.GetString ("Item") },
			{ "goodsgroups", () => Translator.GetString ("Items group") },
			{ "vatgroups", () => Translator.GetString ("VAT group") },
			{ "partners", () => Translator.GetString ("Partner") },
			{ "partnersgroups", () => Translator.GetString ("Partners group") },
			{ "objects", () => Translator.GetString ("Location") },
			{ "objectsgroups", () => Translator.GetString ("Locations group") },
			{ "users", () => Translator.GetString ("User") },
			{ "usersgroups", () => Translator.GetString ("Users group") },
			{ "users1", () => Translator.GetString ("Operator") },
			{ "usersgroups1", () => Translator.GetString ("Operators group") },
			{ "users2", () => Translator.GetString ("User") },
			{ "usersgroups2", () => Translator.GetString ("Users group") },
			{ "currencies", () => Translator.GetString ("Currency") },
			{ "store", () => Translator.GetString ("Stock") },
			{ "payments", () => Translator.GetString ("Payment") },
			{ "paymenttypes", () => Translator.GetString ("Payment type") },
			{ "cashbook", () => Translator.GetString ("Cash book") },
			{ "documents", () => Translator.GetString ("Document") },
			{ "ecrreceipts", () => Translator.GetString ("Fiscal receipt") },
			{ "lots", () => Translator.GetString ("Lot") },
			{ "shift", () => Translator.GetString ("Shift") },
		};

		public string Id { get; }

		/// <summary>
		/// A delegate rather than a string, so the caption is translated when it is read, not once
		/// while the static list is built.
		/// </summary>
		public System.Func<string> Caption { get; }

		public string From { get; }

		/// <summary>
		/// Every source in All passes string.Empty here, so none of them adds a WHERE clause to the
		/// statement built from From.
		/// </summary>
		public string Where { get; }

		public string[] Tables { get; }

		/// <summary>
		/// Fields that do not come from the source tables but are still offered. Fields gives them
		/// sort key 0, which places them among the fields of the first table.
		/// </summary>
		public DataField[] ExtraFields { get; }

		/// <summary>
		/// Data fields left out of the field list, although they belong
		/// to the source tables.
		/// </summary>
		public DataField[] HiddenFields { get; private set; } = new DataField[0];

		/// <summary>
		/// A multi-type source (operations) - the report adds a filter by
		/// the operation type itself.
		/// </summary>
		public bool HasOperationType { get; }

		/// <summary>
		/// When true, Fields also keeps fields that have no translated caption. FieldCaption then
		/// builds their label with Humanize.
		/// </summary>
		public bool IncludeUntranslated { get; }

		CustomQuerySource (string id, System.Func<string> caption, string from, string where,
			string[] tables, DataField[] extraFields = null, bool hasOperationType = false,
			bool includeUntranslated = false)
		{
			IncludeUntranslated = includeUntranslated;
			Id = id;
			Caption = caption;
			From = from;
			Where = where;
			Tables = tables;
			// A null list becomes an empty array so that Fields can loop over ExtraFields without
			// a null check.
			ExtraFields = extraFields ?? new DataField[0];
			HasOperationType = hasOperationType;
		}

		/// <summary>
		/// Wraps the root in one opening parenthesis per join and closes one after each join,
		/// giving left-nested joins. Join("goods", "A", "B") yields "((goods A) B)", and with no
		/// joins only the root is returned.
		/// </summary>
		static string Join (string root, params string[] joins)
		{
			var sql = new string ('(', joins.Length) + root;
			foreach (var join in joins) {
				sql += " " + join + ")";
			}
			return sql;
		}

		// the dependent tables of a root table, flattened
		static string[] For (string table, params string[][] groups)
		{
			// Flattens the join groups in order and fills {0} with the given table. For("store",
			// locationJoins) gives "LEFT JOIN objects ON store.ObjectID = objects.ID" followed by
			// the objectsgroups join.
			return groups.SelectMany (g => g).Select (j => string.Format (j, table)).ToArray ();
		}

		public static CustomQuerySource Find (string id)
		{
			// Matches ids by exact, case-sensitive comparison and returns null when no source has
			// the id.
			return All.FirstOrDefault (s => s.Id == id);
		}

		public static string TableCaption (string table)
		{
			System.Func<string> caption;
			return tableCaptions.TryGetValue (table, out caption) ? caption () : table;
		}

		/// <summary>
		/// Every field of the source with a translated caption, ordered by
		/// the tables and by the caption inside the table.
		/// </summary>
		public IEnumerable<DbField> Fields ()
		{
			var table = BusinessDomain.DataAccessProvider?.FieldsTable;
			if (null == table) {
				// Without a data access provider or fields table the enumeration is simply empty
				// and does not throw.
				yield break;
			}
			// Registration is ensured before table.Keys is enumerated and before any caption
			// lookups.
			CustomQueryCalculated.EnsureRegistered ();
			var source_tables = new HashSet<string> (Tables);
			var used = new HashSet<string> ();
			var fields = new List<KeyValuePair<int, DbField>> ();
			// every field is listed only once
			foreach (DbField field in table.Keys) {
				var field_table = table.GetFieldTable (field);
				// The position of the field's table in Tables becomes the sort key. A negative
				// result means the field belongs to a table outside this source.
				var belongs = System.Array.IndexOf (Tables, field_table);
				if (belongs < 0 || !source_tables.Contains (field_table)) {
					continue;
				}
				var name = field.StrongField.ToString ();
				// The check is a case-sensitive substring test, so a name such as "UserPassword"
				// is excluded because it contains "Password".
				if (excludedNameParts.Any (name.Contains)) {
					continue;
				}
				// a field without its own caption only adds noise next to
				// the captioned ones - an untranslated source keeps them all
				if (!IncludeUntranslated && !HasCaption (field)) {
					continue;
				}
				if (System.Array.IndexOf (HiddenFields, field.StrongField) >= 0) {
					continue;
				}
				// Fields are deduplicated by StrongField name, so when several entries share a
				// name only the first one in Keys order is kept.
				if (!used.Add (name)) {
					continue;
				}
				fields.Add (new KeyValuePair<int, DbField> (belongs, field));
			}
			// Extra fields are checked against the same set, so an extra field already listed from
			// a table is not added a second time.
			foreach (DataField extra in ExtraFields) {
				if (used.Add (extra.ToString ())) {
					fields.Add (new KeyValuePair<int, DbField> (0, extra));
				}
			}
			// Captions include the table prefix, so inside one table key they sort by the full
			// "Table: Field" text, ignoring case in the current culture.
			foreach (var f in fields.OrderBy (p => p.Key).ThenBy (p => FieldCaption (p.Value), System.StringComparer.CurrentCultureIgnoreCase)) {
				yield return f.Value;
			}
		}

		public static string FieldTable (DbField field)
		{
			CustomQueryCalculated.EnsureRegistered ();
			// Each step is null-conditional, so a missing provider or fields table yields an empty
			// string instead of an exception.
			var table = BusinessDomain.DataAccessProvider?.FieldsTable?.GetFieldTable (field) ?? string.Empty;
			if (string.IsNullOrEmpty (table)) {
				// extra fields of a multi-type source carry their own origin
				var name = field.StrongField.ToString ();
				// "OperationX" with no table maps to "operations". A name without either prefix
				// stays empty, and FieldCaption then returns the caption without a table label.
				if (name.StartsWith ("Operation")) {
					table = "operations";
				} else if (name.StartsWith ("Payment")) {
					table = "payments";
				}
			}
			return table;
		}

		public static bool HasCaption (DbField field)
		{
			// A field counts as captioned only when the translator returns something other than
			// the bare enum name.
			return Translator.GetReportFieldColumnName (field) != field.StrongField.ToString ();
		}

		static string Humanize (DbField field)
		{
			var name = field.StrongField.ToString ();
			// the common origin prefixes
			foreach (var prefix in new[] { "ECRReceipt", "Document", "CashEntry", "Payment", "Operation", "Item", "Partner", "Location", "User", "Shift", "Lot" }) {
				if (name.StartsWith (prefix) && name.Length > prefix.Length) {
					name = name.Substring (prefix.Length);
					break;
				}
			}
			var sb = new StringBuilder ();
			for (var i = 0; i < name.Length; i++) {
				if (i > 0 && char.IsUpper (name[i])
					&& (!char.IsUpper (name[i - 1])
						// inside an acronym only the first letter gets a space - VATGroupFileID
						|| i + 1 < name.Length && char.IsLower (name[i + 1]))) {
					sb.Append (' ');
				}
				sb.Append (name[i]);
			}
			return sb.ToString ();
		}

		public static string FieldCaption (DbField field)
		{
			// Trailing colons are trimmed from translated captions because a ": " separator is
			// added after the table caption.
			var caption = HasCaption (field) ? Translator.GetReportFieldColumnName (field).TrimEnd (':') : Humanize (field);
			var table = FieldTable (field);
			if (!string.IsNullOrEmpty (table)) {
				return TableCaption (table) + ": " + caption;
			}
			return caption;
		}

		// technical fields - never a meaningful report column
		static readonly string[] excludedNameParts = { "Password", "Json", "Signature" };
	}
}
