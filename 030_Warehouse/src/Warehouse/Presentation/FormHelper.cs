using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Gtk;

namespace Warehouse.Presentation
{
	/// <summary>
	/// The images and help of the program, through the resources provider given to <see cref="Init"/>.
	/// </summary>
	public static class FormHelper
	{
		private static ResourcesProviderBase resourcesProvider;

		public static void Init (ResourcesProviderBase provider)
		{
			resourcesProvider = provider;
			Warehouse.Data.DataHelper.ResourcesAssembly = provider?.GetType ().Assembly;
		}

		/// <summary>The name of the embedded resource that holds the program's resource of that name.</summary>
		public static string GetResourceName (string name)
		{
			return resourcesProvider?.GetResourceName (name);
		}

		/// <summary>
		/// The program's image of that name at width x height; an empty image when there is none.
		/// </summary>
		public static Image LoadImage (string name, int width, int height)
		{
			return LoadImage (resourcesProvider?.GetResourceStream (name), width, height);
		}

		/// <summary>
		/// The image in the calling assembly's embedded resource of that full name.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static Image LoadLocalImage (string fullName, int width, int height)
		{
			return LoadImage (Assembly.GetCallingAssembly ().GetManifestResourceStream (fullName), width, height);
		}

		internal static Image LoadImage (Stream stream, int width, int height)
		{
			Image image = new Image ();
			if (stream == null)
				return image;
			using (stream) {
				MemoryStream bytes = new MemoryStream ();
				stream.CopyTo (bytes);
				image.Pixbuf = new Gdk.Pixbuf (bytes.ToArray (), width, height);
			}
			image.PixelSize = Math.Max (width, height);
			return image;
		}

		/// <summary>The extensions (without the dot) of the pictures the program reads.</summary>
		public static string [] GetAllSupportedPictureExtensions ()
		{
			return new [] { "png", "jpg", "jpeg", "gif", "bmp", "svg" };
		}

		/// <summary>The names of the program's resources that start with the prefix.</summary>
		public static string [] GetProductResources (string prefix)
		{
			Assembly assembly = resourcesProvider?.GetType ().Assembly;
			if (assembly == null)
				return new string [0];
			return Array.FindAll (assembly.GetManifestResourceNames (), n => n.StartsWith (prefix ?? string.Empty, StringComparison.Ordinal));
		}

		/// <summary>Opens the program's resource of that full name; null when there is none.</summary>
		public static Stream OpenProductResource (string name)
		{
			return resourcesProvider?.GetType ().Assembly.GetManifestResourceStream (name);
		}

		public static void ShowWindowHelp (string windowName)
		{
			resourcesProvider?.ShowWindowHelp (windowName);
		}

		public static Image LoadImage (string name)
		{
			return LoadImage (name, 24, 24);
		}

		/// <summary>Opens the page of the document of the type and number, from the operation editor of its type.</summary>
		public static void EditOperation (Warehouse.Data.OperationType type, long id)
		{
			WbpOperationBase page = WbpOperationFactory.GetEditor (type)?.GetEditorPage (id);
			if (page != null)
				PresentationDomain.MainForm?.AddNewPage (page);
		}

		/// <summary>Shows a document, report or grid as it will print, to print it from there.</summary>
		public static void PrintPreviewObject (object document)
		{
			using Dialogs.PrintPreview preview = new Dialogs.PrintPreview (document);
			if (preview.Run () == ResponseType.Ok)
				Dialogs.PrintPreview.Print (document);
		}
	}
}
