using System;
using System.Globalization;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;

// What the front office (013) calls on the presentation and its helpers.
namespace Warehouse.Presentation
{
	public partial class FrmMain
	{
		/// <summary>The main window's shortcut paths the touch pages give their buttons.</summary>
		public static AccelGroup AccelGroup { get; } = new AccelGroup ();
	}

	public static partial class PresentationDomain
	{
		/// <summary>The size of the screen the program shows on; null before there is one.</summary>
		public static Gdk.Rectangle? ScreenSize => ScreenInfo.Width > 0 ? ScreenInfo.Geometry : null;
	}
}

namespace Warehouse.Presentation.Dialogs
{
	public partial class Message
	{
		/// <summary>Asks the question (the message under the title) with the buttons; the answer.</summary>
		public static ResponseType ShowQuestionDialog (string title, string message, string dialogIcon, string messageIcon, MessageButtons buttons = MessageButtons.YesNo)
		{
			return ShowDialog (title, dialogIcon, message, messageIcon, buttons);
		}
	}

	/// <summary>About the program: its name and version.</summary>
	public class About : Message
	{
		public About () : base (Translator.GetString ("About"), null,
			string.Format ("{0} {1}", Warehouse.Data.DataHelper.ProductName, BusinessDomain.ApplicationVersionString), null)
		{
		}
	}

	/// <summary>A page of the database and the pages it is the master of: kept together in one transaction.</summary>
	public class DbMasterScope : IDisposable
	{
		private readonly Warehouse.Data.DbTransaction transaction;

		public DbMasterScope (Warehouse.Data.DataProvider provider)
		{
			transaction = new Warehouse.Data.DbTransaction (provider);
		}

		public void Commit ()
		{
			transaction.Complete ();
		}

		public void Dispose ()
		{
			transaction.Complete ();
			transaction.Dispose ();
		}
	}
}

namespace Warehouse.Component
{
	public static partial class ComponentHelper
	{
		public static Image ImageFromPixbuf (this Gdk.Pixbuf pixbuf)
		{
			return new Image (pixbuf);
		}

		/// <summary>The picture of the image saved as the item's picture at the index (PNG).</summary>
		public static void SaveForItem (this Image image, long itemId, int index)
		{
			Gdk.Pixbuf pixbuf = image.Pixbuf;
			if (pixbuf == null)
				return;
			ItemImage saved = ItemImage.Get (itemId, index, false) ?? new ItemImage { ItemId = itemId, Index = index };
			saved.Format = "png";
			saved.Data = pixbuf.SaveToBuffer ("png");
			saved.CommitChanges ();
		}

		/// <summary>The picture in the bytes, as an image.</summary>
		public static Image LoadGtkImage (this byte [] data)
		{
			return new Image (new Gdk.Pixbuf (data));
		}

		/// <summary>The picture scaled to fit the size, its proportions kept.</summary>
		public static Gdk.Pixbuf ScaleFitSmooth (this Gdk.Pixbuf pixbuf, Documenting.SizeD size, Gdk.InterpType interp)
		{
			double scale = Math.Min (size.Width / Math.Max (1, pixbuf.Width), size.Height / Math.Max (1, pixbuf.Height));
			return pixbuf.ScaleSimple (Math.Max (1, (int) (pixbuf.Width * scale)), Math.Max (1, (int) (pixbuf.Height * scale)), interp);
		}

		/// <summary>Removes the box's children.</summary>
		public static void DestroyChildren (this Box box)
		{
			box.DestroyChild ();
		}

		/// <summary>Removes the box's only child (GTK 3's alignment holding one widget).</summary>
		public static void RemoveChild (this Box box)
		{
			box.DestroyChild ();
		}

		public static void SetChildLabelText (this Button button, string text, bool markup, float xalign = 0.5f)
		{
			button.SetChildLabelText (text);
		}

		public static void SetChildImage (this Button button, Image image, string name)
		{
			button.SetChildImage (image);
		}

		/// <summary>The menu item shows the image named before its text.</summary>
		public static void SetImage (this ToggleButton button, Image image)
		{
			button.SetChildImage (image);
		}
	}


	public static class PangoStyleMarkup
	{
		/// <summary>The text in the style, as markup.</summary>
		public static string GetMarkup (this PangoStyle style, string text)
		{
			style.Text = text;
			return style.ToString ();
		}
	}

}

namespace Warehouse.Data
{
	public static class StringFieldExtensions
	{
		extension (string column) {
			/// <summary>The field a report's column carries: the <see cref="Warehouse.Data.DataField"/> it is named after.</summary>
			public Warehouse.Data.DbField Field => ToField (column);
		}

		private static Warehouse.Data.DbField ToField (string column)
		{
			Warehouse.Data.DbField dbField = new Warehouse.Data.DbField (column);
			if (Enum.TryParse (column, out Warehouse.Data.DataField field))
				dbField.StrongField = field;
			return dbField;
		}
	}
}

namespace Warehouse.Component.Documenting
{
	/// <summary>A size in points.</summary>
	public struct SizeD
	{
		public SizeD (double width, double height)
		{
			Width = width;
			Height = height;
		}

		public double Width { get; }

		public double Height { get; }
	}
}
