/*
 * Exercises the gym training code and the expiry reminders against the data provider. Same is
 * passed wherever a call takes a string function, so texts pass through unchanged. The program
 * test saves a program, fills one routine, copies its week and reloads it. The reminder test
 * points the mail settings at a local SMTP server and runs the reminder steps in the order a
 * scheduler would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Gym;
using SmtpServer;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Xunit;

namespace ValtaTro.Tests.Resv
{
	/// <summary>Training programs, the exercise library and the reminder mails of the gym desk, as the desk calls them.</summary>
	public class GymTrainingTests : DatabaseTest
	{
		private static string Same (string text) => text;

		[Fact]
		public void ProgramIsSavedCopiedAWeekAndLoaded ()
		{
			var db = BusinessDomain.DataAccessProvider;
			GymExercises.LoadStarter (db, Same, DateTime.Now);
			GymExerciseItem squat = GymExercises.GetAll (db).First (e => e.Name == "Squat");
			// Two weeks of two days each; saving creates the four routines, one of which is filled
			// below.
			GymProgram program = new GymProgram { Name = "Strength", Weeks = 2, DaysPerWeek = 2 };
			GymTraining.SaveProgram (db, program, false, Same, DateTime.Now);

			GymRoutine monday = GymRoutines.GetProgram (db, program.Id, true).Routines.Single (r => r.Week == 1 && r.Day == 1);
			monday.Title = "Legs";
			// Two sets: 60 kg for 8 to 12 reps, and 70 kg with only a minimum of 6 reps.
			monday.Exercises.Add (new GymRoutineExercise { ExerciseId = squat.Id, Unit = "kg", Sets = { new GymRoutineSet { Weight = 60, RepsMin = 8, RepsMax = 12 }, new GymRoutineSet { Weight = 70, RepsMin = 6 } } });
			// Null is the success result of the save.
			Assert.Null (GymTraining.SaveRoutine (db, monday, Same));
			int added = 0;
			// Copies week 1 into week 3, which extends the program to three weeks; added is
			// updated by reference and must end at 1.
			Assert.Null (GymTraining.CopyWeek (db, program.Id, 1, 3, false, Same, DateTime.Now, ref added));

			GymProgram loaded = GymRoutines.GetProgram (db, program.Id, true);
			Assert.Equal (3, loaded.Weeks);
			// Three weeks of two days give 6 routines.
			Assert.Equal (6, GymRoutines.WithinProgram (loaded).Count);
			GymRoutine copied = loaded.Routines.Single (r => r.Week == 3 && r.Day == 1);
			Assert.Equal ("Legs", copied.Title);
			Assert.Equal (squat.Id, copied.Exercises.Single ().ExerciseId);
			Assert.Equal (new double? [] { 60, 70 }, copied.Exercises [0].Sets.Select (s => s.Weight));
			Assert.Equal (1, added);
			// The source routine keeps both of its sets after the copy.
			Assert.Equal (2, loaded.Routines.Single (r => r.Week == 1 && r.Day == 1).Exercises [0].Sets.Count);
		}

		[Fact]
		public void RetiredExerciseLeavesTheList ()
		{
			var db = BusinessDomain.DataAccessProvider;
			GymExercises.LoadStarter (db, Same, DateTime.Now);
			// Right after loading, no starter exercise is missing.
			Assert.Equal (0, GymExercises.MissingStarter (db));
			GymExerciseItem plank = GymExercises.GetAll (db).First (e => e.Name == "Plank");

			GymExercises.Retire (db, plank.Id);

			Assert.DoesNotContain (GymExercises.GetAll (db), e => e.Id == plank.Id);
			// A retired exercise drops out of GetAll but is still returned when asked for by id.
			Assert.Equal ("Plank", GymExercises.GetMany (db, new [] { plank.Id }) [plank.Id].Name);
		}

		[Fact]
		public void ExpiryRemindersAreSentOnceADay ()
		{
			using SmtpServerHost smtp = SmtpServerHost.Start (0, Path.Combine (folder, "mails"));
			// The SMTP server listens on a port the system picks, read back from smtp.Port.
			var settings = (EmailServerSettings) BusinessDomain.AppConfiguration.Addins [typeof (EmailServerSettings)];
			settings.SmtpServer = "127.0.0.1";
			settings.SmtpPort = smtp.Port;
			Item monthly = new Item { Code = "GM", Name = "Monthly", PriceOut = 40 }.CommitChanges ();
			void Member (string name, string mail, int daysLeft)
			{
				Partner partner = new Partner { Name = name, Email = mail }.CommitChanges ();
				new Membership { PartnerId = partner.Id, ItemId = monthly.Id, StartDate = DateTime.Today, PaidThrough = DateTime.Today.AddDays (daysLeft), CreatedAt = DateTime.Now }.CommitChanges ();
			}
			// Three members: one with a mail and one day left, one with no mail and one day left,
			// and one with a mail and five days left; only the first both matches
			// ReminderDaysBefore 1 and has an address to send to.
			Member ("Ann Smith", "ann@example.com", 1);
			Member ("Bob Jones", string.Empty, 1);
			Member ("Cy Brown", "cy@example.com", 5);

			// With ReminderHour 0 the reminder is due whenever the test runs, as the first run's
			// non-null result shows.
			SchedulingConfiguration profile = new SchedulingConfiguration {
				SendExpiryReminders = true, ReminderHour = 0, ReminderDaysBefore = 1, ReminderSubject = "Bye {firstname}", ReminderBody = "Your {membership} ends."
			};
			GymReminderOutcome Run ()
			{
				DateTime now = DateTime.Now;
				// Returns null when the reminder is not due or the SMTP check fails, before any
				// recipient is read.
				if (!GymReminderService.IsExpiryDue (profile, now) || GymReminderService.CheckSmtp () != EmailResult.Sent)
					return null;
				IList<MemberStatus> members = GymReminderService.GetRecipients (profile.ReminderDaysBefore, now);
				// Today is marked as sent before the mails go out, which is why the second run
				// finds the reminder not due and returns null without a second mail.
				GymReminderService.MarkExpirySent (now.Date);
				return GymReminderService.SendExpiryReminders (members, GymReminderService.BuildOptions (profile));
			}

			GymReminderOutcome first = Run ();
			Assert.Equal (1, first.Recipients);
			Assert.Equal (0, first.Failed);
			string mail = File.ReadAllText (Assert.Single (smtp.Mails));
			Assert.Contains ("X-Envelope-To: ann@example.com", mail);
			// The {firstname} placeholder is filled with the member's first name, and the body
			// names the membership's item.
			Assert.Contains ("Subject: Bye Ann", mail);
			Assert.Contains ("Monthly", mail);
			Assert.Null (Run ());
			Assert.Single (smtp.Mails);
		}
	}
}
