/*
 * Checks two joins. The first is the Retire button in the equipment editor: it asks for
 * confirmation, and the machine then leaves the list GymEquipment.GetAll returns. The second is a
 * reading from a reader with the GymEntrance purpose. It is passed to BiometricReadings.Receive,
 * registered as a check-in for the member mapped to the number, and raises Changed on the member
 * desk's CheckInPanel. The constructor logs in the default admin before every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Gym;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Biometrics;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Gym
{
	/// <summary>The equipment editor's Retire button, and a reading at the gym's entrance reader reaching the member desk.</summary>
	public class GymJoinsTests : DatabaseTest
	{
		public GymJoinsTests ()
		{
			// The default admin logs in with an empty password, and the login must succeed.
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
		}

		[Fact]
		public void RetireInTheEquipmentEditorTakesTheMachineOffTheActiveList ()
		{
			GymEquipmentItem treadmill = new GymEquipmentItem { Name = "Treadmill A", TypeKey = "treadmill" };
			// Save returns the new row's id, which is stored on the item so the editor works on
			// the saved record.
			treadmill.Id = GymEquipment.Save (BusinessDomain.DataAccessProvider, treadmill, DateTime.Now);
			bool done = false, changed = false;

			// EditEquipment returns only when its window closes, so it is started without waiting;
			// changed records its answer.
			Gui.Start (() => {
				changed = BookingDialogs.EditEquipment (treadmill);
				done = true;
			});
			AxisWindow editor = null;
			Gui.WaitFor (() => (editor = Gui.Toplevels ().OfType<AxisWindow> ().FirstOrDefault ()) != null);
			// The click opens a confirmation dialog, so it is started without waiting for the
			// dialog to close.
			Gui.Start (() => ((Button) Gui.Descendants (editor).First (w => w.Name == "btnRetireEquipment")).Click ());
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => done);

			Assert.True (changed);
			Assert.Empty (GymEquipment.GetAll (BusinessDomain.DataAccessProvider));
		}

		[Fact]
		public void AMembersReadingAtTheGymEntranceChecksTheMemberInAtTheDesk ()
		{
			Partner member = new Partner { Name = "Ann Member" }.CommitChanges ();
			// The membership is paid 20 days ahead, so the member may enter today.
			new Membership {
				PartnerId = member.Id, Periodicity = MembershipPeriodicity.Monthly,
				StartDate = DateTime.Today, PaidThrough = DateTime.Today.AddDays (20), CreatedAt = DateTime.Now
			}.CommitChanges ();
			new BiometricDevice { Serial = "R-1", Name = "Front door", Purpose = BiometricPurpose.GymEntrance }.Save ();
			// SetNumber gives null when it accepts mapping number 7001 to this member.
			Assert.Null (BiometricIdentity.SetNumber ("7001", BiometricPersonKind.Member, member.Id, 1));
			bool told = false;
			// The page is built on the GUI thread, and its single CheckInPanel is the one told
			// about new check-ins.
			CheckInPanel desk = Gui.Get (() => Gui.Descendants (new MemberDeskPage ()).OfType<CheckInPanel> ().Single ());
			desk.Changed += (o, e) => told = true;

			// The reading comes from the test thread with the reader's serial R-1 and the mapped
			// number 7001.
			BiometricEvent reading = BiometricReadings.Receive ("R-1", "7001", DateTime.Now, false, "127.0.0.1");

			Gui.WaitFor (() => told);
			// The panel stops listening before the assertions, so it no longer reacts to readings
			// after the test.
			Gui.Run (desk.StopListening);
			Assert.Equal (BiometricEventResult.Registered, reading.Result);
			// The single check-in today is noted with the reader's name, Front door.
			Assert.Equal ("Front door", Assert.Single (CheckIn.GetByPartner (member.Id, DateTime.Today)).Note);
		}
	}
}
