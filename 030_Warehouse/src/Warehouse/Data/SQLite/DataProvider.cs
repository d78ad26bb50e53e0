/*
 * Opens connections to one SQLite file, creates that file from the embedded schema.sql when it is
 * missing, and supplies SQLite's date functions and last insert id to the SQL data provider. Its
 * field table starts with the SQLite column names below, and the base constructor adds the report
 * fields to them. CreateDatabase should run before anything opens a connection: opening creates an
 * empty file, which CreateDatabase would then leave without a schema.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Warehouse.Data.SQLite
{
	/// <summary>
	/// The data provider on an SQLite database file. <see cref="CreateDatabase"/> makes the file with
	/// the program's schema (the resource schema.sql).
	/// </summary>
	public class DataProvider : Warehouse.Data.SQL.DataProvider
	{
		private static readonly Dictionary<DataField, string> fields = new Dictionary<DataField, string> {
			{ DataField.LocationID, "objects.ID" }, { DataField.LocationCode, "objects.Code" }, { DataField.LocationName, "objects.Name" },
			{ DataField.PartnerId, "partners.ID" }, { DataField.PartnerName, "partners.Company" },
			{ DataField.ItemId, "goods.ID" }, { DataField.ItemCode, "goods.Code" }, { DataField.ItemName, "goods.Name" },
			{ DataField.GoodID, "goods.ID" }, { DataField.GoodCode, "goods.Code" }, { DataField.GoodName, "goods.Name" },
			{ DataField.UserId, "users.ID" }, { DataField.UserName, "users.Name" },
			{ DataField.UserLevel, "users.UserLevel" }, { DataField.UserAccess, "users.UserLevel" },
			{ DataField.OperationId, "operations.ID" }, { DataField.OperationNumber, "operations.Acct" },
			{ DataField.OperationType, "operations.OperType" }, { DataField.OperationDate, "operations.Date" },
			{ DataField.OperationTime, "operations.UserRealTime" }, { DataField.OperationLocationId, "operations.ObjectID" },
			{ DataField.OperationUserId, "operations.OperatorID" }, { DataField.PriceIn, "operations.PriceIn" },
			{ DataField.Lot, "operations.Lot" }, { DataField.LotId, "operations.LotID" }, { DataField.Discount, "operations.Discount" },
			{ DataField.PaymentDate, "payments.Date" }, { DataField.PaymentTypeId, "payments.Type" }, { DataField.Time, "payments.UserRealTime" },
			{ DataField.StoreQuantity, "store.Qtty" }
		};

		private readonly string connectionString;

		public DataProvider (string file) : base (new FieldTranslation (fields))
		{
			File = file;
			// ReadWriteCreate makes opening a missing file create it empty.
			connectionString = new SqliteConnectionStringBuilder { DataSource = file, Mode = SqliteOpenMode.ReadWriteCreate }.ToString ();
		}

		public string File { get; }

		/// <summary>
		/// Makes the database file with the schema unless it exists; true when it was made.
		/// </summary>
		public bool CreateDatabase ()
		{
			if (System.IO.File.Exists (File))
				return false;

			// Creates any missing folders of the path and leaves existing folders alone.
			Directory.CreateDirectory (Path.GetDirectoryName (Path.GetFullPath (File)));
			using Stream stream = typeof (DataProvider).Assembly.GetManifestResourceStream ("Warehouse.Data.SQLite.schema.sql");
			using StreamReader reader = new StreamReader (stream);
			string schema = reader.ReadToEnd ();
			try {
				using DbTransaction transaction = new DbTransaction (this);
				ExecuteNonQuery (schema);
				transaction.Complete ();
			} catch {
				// Pooled connections can still hold the file open, so they are released before the
				// half-built file is deleted; the original exception is then rethrown.
				SqliteConnection.ClearAllPools ();
				System.IO.File.Delete (File);
				throw;
			}
			return true;
		}

		/// <summary>
		/// %H gives two-digit text such as 07, which is cast to the integer 7.
		/// </summary>
		public override string SqlHourOf (string expression) => $"CAST(strftime('%H', {expression}) AS INTEGER)";

		/// <summary>
		/// strftime %w counts Sunday as 0; adding 6 and taking the remainder by 7 moves Monday (1)
		/// to 0 and Sunday (0) to 6.
		/// </summary>
		public override string SqlWeekdayOf (string expression) => $"((CAST(strftime('%w', {expression}) AS INTEGER) + 6) % 7)";

		public override string SqlYearMonthOf (string expression) => $"strftime('%Y-%m', {expression})";

		public override string SqlYearOf (string expression) => $"CAST(strftime('%Y', {expression}) AS INTEGER)";

		protected override IDbConnection OpenConnection ()
		{
			SqliteConnection connection = new SqliteConnection (connectionString);
			connection.Open ();
			return connection;
		}

		/// <summary>
		/// The restaurant's query of its tables names them by the sales schema (VENDAS.LOCALIZACOES); here every
		/// table is in the one database, so the schema's name is dropped (LOCALIZACOES, the view of the locations).
		/// </summary>
		protected override string AdaptSql (string sql)
		{
			return sql.Contains ("VENDAS.", System.StringComparison.Ordinal) ? sql.Replace ("VENDAS.", string.Empty) : sql;
		}

		protected override long GetLastInsertId (IDbCommand command)
		{
			using IDbCommand last = command.Connection.CreateCommand ();
			// last_insert_rowid is per connection, so the query runs on the insert's own
			// connection and transaction.
			last.Transaction = command.Transaction;
			last.CommandText = "SELECT last_insert_rowid()";
			// SQLite returns the id as a 64-bit integer, so the unboxing cast matches.
			return (long) last.ExecuteScalar ();
		}
	}
}
