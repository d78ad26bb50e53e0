using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>The access levels of users, lowest first.</summary>
	public enum UserAccessLevel
	{
		Operator,
		Regular,
		Supervisor,
		Administrator,
		SystemAdmin,
		/// <summary>No level: a node restricted for it is restricted for every user until allowed.</summary>
		None = -1,
		OPERATOR = Operator,
		/// <summary>The level of a user who has not been given more rights.</summary>
		Default = Regular,
		/// <summary>The floor worker's level, as 026 names it.</summary>
		Warrior = Operator,
		Admin = Administrator,
		/// <summary>A login of the members' portal only: below every level, restricted only where a node says so.</summary>
		PortalOnly = -2
	}

	/// <summary>
	/// A user of the program. The password is kept as a salted PBKDF2 hash.
	/// </summary>
	public class User : DbEntity<User>
	{
		private const int HashIterations = 10000;

		protected override string TableName => "users";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Password")]
		private string Password { get; set; } = string.Empty;

		[DbColumn ("UserLevel")]
		public UserAccessLevel UserLevel { get; set; }

		[DbColumn ("CardNumber")]
		public string CardNumber { get; set; } = string.Empty;

		[DbColumn ("GroupID")]
		public long GroupId { get; set; } = 1;

		[DbColumn ("HideItemsPurchasePrice")]
		public bool HideItemsPurchasePrice { get; set; }

		[DbColumn ("HideItemsAvailability")]
		public bool HideItemsAvailability { get; set; }

		[DbColumn ("AllowZeroPrices")]
		public bool AllowZeroPrices { get; set; } = true;

		[DbColumn ("LockedPartnerID")]
		public long LockedPartnerId { get; set; }

		[DbColumn ("Name2")]
		public string Name2 { get; set; } = string.Empty;

		/// <summary>The stored (hashed) password, as it is kept in the row.</summary>
		public string PasswordEncrypted
		{
			get => Password;
			set => Password = value;
		}

		public string CardNo
		{
			get => CardNumber;
			set => CardNumber = value;
		}

		[DbColumn ("LockedLocationID")]
		public long LockedLocationId { get; set; }

		[DbColumn ("LockedLocationGroupID")]
		public long LockedLocationGroupId { get; set; }

		[DbColumn ("DefaultPartnerID")]
		public long DefaultPartnerId { get; set; }

		[DbColumn ("DefaultCompanyID")]
		public long DefaultCompanyId { get; set; }

		public string GroupName => GroupNameOf ("usersgroups", GroupId);

		public static List<User> GetAll ()
		{
			return Load ("1 = 1");
		}

		public static User GetByCard (string cardNumber)
		{
			return string.IsNullOrEmpty (cardNumber) ? null : Load ("CardNumber = @card", new DbParam ("card", cardNumber)).FirstOrDefault ();
		}

		public void SetPassword (string password)
		{
			byte [] salt = RandomNumberGenerator.GetBytes (16);
			Password = $"{HashIterations}:{Convert.ToBase64String (salt)}:{Convert.ToBase64String (Hash (password, salt, HashIterations))}";
		}

		/// <summary>True when the password is the user's.</summary>
		public bool CheckPassword (string password)
		{
			string [] parts = Password.Split (':');
			if (parts.Length != 3 || !int.TryParse (parts [0], out int iterations))
				return false;
			return CryptographicOperations.FixedTimeEquals (Hash (password, Convert.FromBase64String (parts [1]), iterations),
				Convert.FromBase64String (parts [2]));
		}

		private static byte [] Hash (string password, byte [] salt, int iterations)
		{
			return Rfc2898DeriveBytes.Pbkdf2 (password ?? string.Empty, salt, iterations, HashAlgorithmName.SHA256, 32);
		}
	}
}
