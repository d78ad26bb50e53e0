/*
 * Offers a setup-assistant purpose at ordinal 4 with three module names, a translated label and a
 * 120-pixel icon. Select stores the HotelPage full type name as text in the app configuration, not
 * the type itself.
 */
using Gtk;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.SetupAssistant;

namespace App.Hotel;

// The "Hotel" installation purpose: selecting it makes the hotel page the startup page.
[ValtaTro.Addins.Extension ("/Warehouse/Presentation/SetupAssistant/Purpose")]
public class FrontDeskSetupPurpose : PurposeBase {

	public override int Ordinal
	{
		get { return 4; }
	}

	public override string[] Modules
	{
		get { return new [] { Resources.StringPool.GetString82 (), Resources.StringPool.GetString83 (), Resources.StringPool.GetString84 () }; }
	}

	protected override string Label
	{
		get { return Translator.GetString (Resources.StringPool.GetString85 ()); }
	}

	public override Image Image
	{
		get { return TablerIcons.Image (Resources.StringPool.GetString86 (), AppTheme.Primary, 120); }
	}

	public override void Select ()
	{
		BusinessDomain.AppConfiguration.StartupPageClass = typeof (HotelPage).FullName;
	}
}
