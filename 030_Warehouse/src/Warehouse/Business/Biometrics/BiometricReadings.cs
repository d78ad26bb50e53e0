/*
 * Handles one reading reported by a reader. It records the device as seen, decides the reading's
 * result, applies a gym check-in or check-out when that case holds, stores the reading, and raises
 * a movement only when the result stays Registered. The device lookup, identity lookup and save
 * happen on every call.
 */
using System;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;

namespace Warehouse.Business.Biometrics
{
	/// <summary>
	/// The readings the readers send: each is logged (table biometricevents); a member's at the gym's entrance
	/// checks the member in or out; a known person's is raised as a movement through <see cref="BiometricRouter.Recorded"/>.
	/// </summary>
	public static class BiometricReadings
	{
		public static BiometricEvent Receive (string serial, string deviceUserId, DateTime at, bool isExit, string ip)
		{
			// An unknown serial gives a new device record, which is saved below, so later readings
			// with the same serial find it.
			BiometricDevice device = BiometricDevice.GetAll ().FirstOrDefault (d => d.Serial == serial) ?? new BiometricDevice { Serial = serial ?? string.Empty };
			device.LastIp = ip ?? string.Empty;
			device.LastSeen = DateTime.Now;
			// The device is saved before the reading is built, because the reading takes its Id.
			device.Save ();

			BiometricIdentity identity = BiometricIdentity.GetAll ().FirstOrDefault (i => i.DeviceUserId == deviceUserId);
			BiometricEvent reading = new BiometricEvent { At = at, DeviceId = device.Id, DeviceUserId = deviceUserId ?? string.Empty };
			// The checks run in this order: an inactive device rejects even a known person; an
			// unknown user is Unauthorized; other known persons keep the default Registered
			// result.
			if (!device.IsActive)
				reading.Result = BiometricEventResult.Rejected;
			else if (identity == null)
				reading.Result = BiometricEventResult.Unauthorized;
			else if (device.Purpose == BiometricPurpose.GymEntrance && identity.PersonKind == BiometricPersonKind.Member)
				try {
					// A check-out passes only the person id, while a check-in first asks
					// GymService for the member's status on the reading's calendar day (at.Date).
					if (isExit)
						GymService.RegisterCheckOut (identity.PersonId, 0, device.DisplayName);
					else
						GymService.RegisterCheckIn (GymService.GetStatus (Partner.GetById (identity.PersonId), at.Date), 0, device.DisplayName);
				} catch (InvalidOperationException ex) {
					// When the gym refuses the member, the reading is kept as Rejected with the
					// refusal text, and no movement is raised.
					reading.Result = BiometricEventResult.Rejected;
					reading.Message = ex.Message;
				}
			reading.CommitChanges ();

			// Registered covers two cases: known persons on devices other than the gym entrance,
			// and gym members whose check-in or check-out succeeded.
			if (reading.Result == BiometricEventResult.Registered)
				BiometricRouter.OnRecorded (new BiometricMovement { Device = device, PersonKind = identity.PersonKind, PersonId = identity.PersonId, IsExit = isExit, Moment = at });
			return reading;
		}
	}
}
