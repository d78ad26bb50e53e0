using System.Collections.Generic;
using Kiosk;
using Xunit;

namespace ValtaTro.Tests.KioskScreens
{
	/// <summary>The kiosk's named profiles: saved, made the default, loaded back, one entry per name.</summary>
	public class KioskConfigTests : DatabaseTest
	{
		[Fact]
		public void ProfileSavedBecomesTheDefaultAndLoadsBackOncePerName ()
		{
			new KioskConfig { Name = "Lobby", GridColumns = 5, WelcomeText = "Welcome" }.SaveProfile ();
			new KioskConfig { Name = "Lobby", GridColumns = 6 }.CommitChanges ();
			new KioskConfig { Name = "Lobby", GridColumns = 6 }.CommitChanges ();

			Assert.Equal ("Lobby", new KioskConfig ().GetDefaultProfileName ());
			KioskConfig loaded = KioskConfig.LoadDefaultProfile ();
			Assert.Equal (5, loaded.GridColumns);
			Assert.Equal ("Welcome", loaded.WelcomeText);
			Assert.Single (new KioskConfig ().GetEntities (new Dictionary<string, object> { { "Name", "Lobby" } }));
		}
	}
}
