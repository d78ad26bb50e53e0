/*
 * Stores and checks employee PINs as PBKDF2 hashes with a random salt per employee, both kept as
 * Base64 text in employeepins. Set replaces the employee's row, and Verify finds the active
 * employee by code and recomputes the hash with the stored salt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Warehouse.Data;

namespace Warehouse.Business.Hr
{
	/// <summary>The employees' time clock PINs, kept as salted hashes (table employeepins).</summary>
	public static class EmployeePin
	{
		/// <summary>
		/// The iteration count is not stored with the hash, so changing it makes every saved PIN
		/// fail Verify until it is set again.
		/// </summary>
		private const int Iterations = 100000;

		/// <summary>
		/// Whether the active employee of that code has that PIN; on success gives the employee's id and
		/// full name.
		/// </summary>
		public static bool Verify (string code, string pin, out long employeeId, out string fullName)
		{
			// The out values are set first, so every failing return leaves them as 0 and null.
			employeeId = 0;
			fullName = null;
			// Codes match ignoring surrounding spaces and letter case, among active employees
			// only; when several match, the first one is used.
			Employee employee = Employee.GetAll ().FirstOrDefault (e => e.IsActive &&
				string.Equals (e.Code?.Trim (), code?.Trim (), StringComparison.OrdinalIgnoreCase));
			// An empty or null PIN fails without touching the database.
			if (employee == null || string.IsNullOrEmpty (pin))
				return false;

			using var reader = BusinessDomain.DataAccessProvider.ExecuteReader (
				"SELECT Salt, Hash FROM employeepins WHERE EmployeeID = @employee", new DbParam ("employee", employee.Id));
			// An employee with no PIN row can't pass.
			if (!reader.Read ())
				return false;

			byte [] expected = Convert.FromBase64String (reader.GetString (1));
			// FixedTimeEquals takes the same time wherever the bytes differ, and returns false
			// when the lengths differ.
			if (!CryptographicOperations.FixedTimeEquals (Hash (pin, Convert.FromBase64String (reader.GetString (0))), expected))
				return false;

			employeeId = employee.Id;
			fullName = employee.FullName;
			return true;
		}

		/// <summary>Sets the employee's PIN; null clears it.</summary>
		public static void Set (long employeeId, string pin)
		{
			DataProvider provider = BusinessDomain.DataAccessProvider;
			// The old row is deleted first, so this method leaves at most one row per employee,
			// and an empty or null PIN just removes it.
			provider.ExecuteNonQuery ("DELETE FROM employeepins WHERE EmployeeID = @employee", new DbParam ("employee", employeeId));
			if (string.IsNullOrEmpty (pin))
				return;

			// A new 16-byte salt is drawn on every set, so the same PIN gives a different hash
			// each time.
			byte [] salt = RandomNumberGenerator.GetBytes (16);
			provider.ExecuteNonQuery ("INSERT INTO employeepins (EmployeeID, Salt, Hash) VALUES (@employee, @salt, @hash)",
				new DbParam ("employee", employeeId), new DbParam ("salt", Convert.ToBase64String (salt)),
				new DbParam ("hash", Convert.ToBase64String (Hash (pin, salt))));
		}

		public static List<long> GetEmployeeIdsWithPin ()
		{
			// Ids of employees that have a PIN row, whether or not they are active.
			return BusinessDomain.DataAccessProvider.ExecuteList<long> ("SELECT EmployeeID FROM employeepins");
		}

		private static byte [] Hash (string pin, byte [] salt)
		{
			// The PIN's UTF-8 bytes are hashed with SHA-256 PBKDF2 into 32 bytes; Verify and Set
			// must use the same parameters.
			return Rfc2898DeriveBytes.Pbkdf2 (Encoding.UTF8.GetBytes (pin), salt, Iterations, HashAlgorithmName.SHA256, 32);
		}
	}
}
