using System;
using System.IO;
using App.ItemImages;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Sales
{
	/// <summary>013's DB customizer: a clean database takes each item's picture from the file named by its code.</summary>
	public class ItemImageDbCustomizerTests : DatabaseTest
	{
		private string picture;

		/// <summary>The name 013 gives the picture file of the item code (its pieces stay in its string table).</summary>
		private static string PictureFile (string code)
		{
			Type table = typeof (ItemImageDbCustomizer).Assembly.GetType ("App.Resources.StringTable");
			string Piece (string name) => (string) table.GetMethod (name).Invoke (null, null);
			return StoragePaths.AppFolder + Piece ("GetString264") + code + Piece ("GetString265");
		}

		[Fact]
		public void CleanDatabaseTakesThePictureNamedByTheItemsCode ()
		{
			Item withPicture = new Item { Name = "Espresso", Code = "T" + Guid.NewGuid ().ToString ("N") }.CommitChanges ();
			Item without = new Item { Name = "Water", Code = "T" + Guid.NewGuid ().ToString ("N") }.CommitChanges ();
			// The customizer lists the favourite items (Item.GetAll's third argument)
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE goods SET IsVeryUsed = 1");
			picture = PictureFile (withPicture.Code);
			Directory.CreateDirectory (Path.GetDirectoryName (picture));
			// A picture of one pixel
			File.WriteAllBytes (picture, Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));

			Gui.Run (() => new ItemImageDbCustomizer ().DbCreated (BusinessDomain.AppConfiguration.DbFile, CreateDatabaseType.Clean));

			Assert.NotNull (ItemImage.Get (withPicture.Id, 0, false));
			Assert.Null (ItemImage.Get (without.Id, 0, false));
		}

		public override void Dispose ()
		{
			if (picture != null)
				File.Delete (picture);
			base.Dispose ();
		}
	}
}
