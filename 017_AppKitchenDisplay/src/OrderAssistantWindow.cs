/*
 * A Gtk window for hosting the kitchen display, named and titled from one string, with a default
 * size of 800 by 480.
 */
using Gtk;
using Localization;

namespace App.KitchenDisplay
{
	public class OrderAssistantWindow : Gtk.Window
	{

		public OrderAssistantWindow ()
		{
			ConfigureWindow ();
		}

		protected virtual void ConfigureWindow ()
		{
			Name = StringDecoder.GetString184 ();
			Title = StringDecoder.GetString184 ();
			if (Child != null)
				Child.ShowAll ();
			this.DefaultWidth = 800;
			this.DefaultHeight = 480;
		}
	}
}
