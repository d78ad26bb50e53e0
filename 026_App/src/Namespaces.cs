global using Warehouse.Business.Licensing;
// Action is System's in every file but the one that names GTK 3's action (DateTimeDialog, whose own alias wins).
global using Action = System.Action;
// The sync report under the name the console and the status widget give it.
global using ExportReport = App.Export.SyncReport;
// Namespaces that 026's files import but whose types live elsewhere (the licence consumers' status is the
// core's Warehouse.Business.Licensing); declared so that the imports resolve.
namespace Warehouse.Presentation.Licensing
{
}

namespace Warehouse.Business.Manager
{
}

namespace Warehouse.Presentation.ActionContexts
{
}

namespace Gtk
{
	// GTK 3's actions, named by aliases in 026's files; GTK 4 has none and nothing here uses one. Kept
	// inside this part so that no other file sees a Gtk.Action beside System.Action.
	internal class Action
	{
	}

	internal class RadioAction : Action
	{
	}
}

namespace App.Export
{
	/// <summary>The state of a job or of a stage of one (a stage not started yet is Pending).</summary>
	public enum JobStatus
	{
		Pending,
		Running,
		Ok,
		Warning,
		Error,
		Skipped
	}

	/// <summary>The members of the sync report its callers use under other names.</summary>
	public static class SyncReportExtensions
	{
		extension (SyncReport)
		{
			/// <summary>A report of no run: nothing started, nothing pending.</summary>
			public static SyncReport Idle () => new SyncReport { StartedAt = System.DateTime.Now, FinishedAt = System.DateTime.Now };

			/// <summary>The last report saved, else an idle one.</summary>
			public static SyncReport CreateNew () => SyncReport.Load () ?? Idle ();
		}

		extension (SyncReport report)
		{
			/// <summary>A copy that the running sync no longer changes.</summary>
			public SyncReport Snapshot () => report.Clone ();

			/// <summary>Ends the stages still open (skipped) and keeps the report as the last one.</summary>
			public void FinishStages ()
			{
				report.Finish ();
				report.Save ();
			}
		}
	}
}

namespace App.Export
{
	using Warehouse.Presentation;
	using Warehouse.Presentation.OS;

	/// <summary>
	/// The program's file choosers as 026's exporters call them: statically, the way their import of
	/// PresentationDomain (as if it were a namespace) meant, through PresentationDomain.OSIntegration.
	/// </summary>
	internal static class OSIntegration
	{
		public static bool ChooseFileForOpen (string title, string folder, out string file, params FileChooserFilter [] filters)
		{
			return PresentationDomain.OSIntegration.ChooseFileForOpen (title, folder, out file, filters);
		}

		/// <summary>Asks for a file to write; the suggested name is the title's hint only.</summary>
		public static bool ChooseFileForSave (string title, string folder, string suggestedName, out string file, params FileChooserFilter [] filters)
		{
			return PresentationDomain.OSIntegration.ChooseFileForSave (title, folder, out file, filters);
		}
	}
}

namespace App.Export
{
	/// <summary>The export dialog of the stock-taking files under the name the importer gives it, answering as a number.</summary>
	internal class N : ExportParamsDialog
	{
		public new int Run () => (int) base.Run ();
	}
}

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The program's About box under the name the document exporter's imports give it.</summary>
	internal class AboutDialog : About
	{
	}
}
