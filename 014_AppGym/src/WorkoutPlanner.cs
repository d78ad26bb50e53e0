/*
 * A GTK panel for managing training plans: the left column lists a templates entry and members,
 * and the right pane shows the plan for whatever is selected there. The fields partner, templates
 * and showWorkouts hold the selection, and every render reads them. Clicking a row or calling
 * SelectPartner changes that state and then calls Refresh, which rebuilds the member list and then
 * the plan pane. The plan pane either lists templates (partner id 0), shows a prompt, or shows a
 * member's programs or workout summary. Each program becomes a week-by-day grid of routine cells,
 * and any dialog that reports a change triggers another Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Data;

using Gtk;

namespace App.Gym;

/// <summary>
/// Training plans (templates and member programs).
/// </summary>
public sealed class WorkoutPlanner : Box
{
	private readonly Entry txtSearch;
	private readonly Box members;
	private readonly Box content;
	private readonly Label lblHeading;
	private readonly ToggleButton btnPrograms;
	private readonly ToggleButton btnWorkouts;

	/// <summary>Selected member, or null with templates active.</summary>
	private Partner partner;
	/// <summary>
	/// Starts true, so the first render shows templates rather than a member.
	/// </summary>
	private bool templates = true;
	/// <summary>
	/// For a selected member, chooses the workout summary (true) or the program list (false); it
	/// has no effect while templates are shown.
	/// </summary>
	private bool showWorkouts;
	/// <summary>
	/// Set while SwitchTo changes the toggle buttons, because each change raises Toggled, which
	/// calls SwitchTo again.
	/// </summary>
	private bool switching;

	/// <summary>
	/// Refresh does nothing while this is null; the other render paths use it without checking.
	/// </summary>
	private static DataProvider Db => BusinessDomain.DataAccessProvider;

	public WorkoutPlanner() : base(Orientation.Horizontal, 16)
	{
		MarginTop = MarginBottom = MarginStart = MarginEnd = 16;

		// Left: templates plus the member picker.
		Box left = new Box(Orientation.Vertical, 8) { Hexpand = false };
		left.SetSizeRequest(320, -1);

		txtSearch = new Entry
		{
			Name = StringTable.GetString1010(),
			PlaceholderText = Translator.GetString("Search members...")
		};
		txtSearch.AddCssClass(StringTable.GetString109());
		// Each edit rebuilds only the member list; the plan pane keeps showing the current
		// selection.
		txtSearch.Changed += (_, _) => RenderMembers();
		AxisKeyboard.Attach(txtSearch, 1.0);
		left.Append(txtSearch);

		members = new Box(Orientation.Vertical, 6);
		ScrolledWindow memberScroll = AxisLayout.VerticalScroll(members);
		memberScroll.Vexpand = true;
		AxisLayout.Transparent(memberScroll);
		left.Append(memberScroll);
		Append(left);

		// Right: the selected plan.
		Box pane = new Box(Orientation.Vertical, 10) { Hexpand = true };

		Box head = new Box(Orientation.Horizontal, 8);
		lblHeading = Styles.CreateLabel(StringTable.GetString122(), string.Empty, 0f);
		lblHeading.Hexpand = true;
		head.Append(lblHeading);
		btnPrograms = new ToggleButton
		{
			Label = Translator.GetString("Programs"),
			Active = true,
			Name = StringTable.GetString1012()
		};
		btnPrograms.AddCssClass(StringTable.GetString52());
		btnWorkouts = new ToggleButton
		{
			Label = Translator.GetString("Workouts"),
			Name = StringTable.GetString1014()
		};
		btnWorkouts.AddCssClass(StringTable.GetString52());
		btnPrograms.Toggled += (_, _) => SwitchTo(false);
		btnWorkouts.Toggled += (_, _) => SwitchTo(true);
		head.Append(btnPrograms);
		head.Append(btnWorkouts);
		pane.Append(head);

		content = new Box(Orientation.Vertical, 10);
		ScrolledWindow contentScroll = AxisLayout.VerticalScroll(content);
		contentScroll.Vexpand = true;
		AxisLayout.Transparent(contentScroll);
		pane.Append(contentScroll);
		Append(pane);
	}

	/// <summary>
	/// Makes the two toggles act as a radio pair. Clicking the already active button raises Toggled
	/// with workouts unchanged, and this sets it active again, so one button always stays pressed.
	/// The nested Toggled calls return at the guard, and RenderPlan runs once, after both buttons
	/// are set.
	/// </summary>
	private void SwitchTo(bool workouts)
	{
		if (switching) return;
		switching = true;
		btnPrograms.Active = !workouts;
		btnWorkouts.Active = workouts;
		switching = false;
		showWorkouts = workouts;
		RenderPlan();
	}

	/// <summary>Opens the plans of a specific member.</summary>
	public void SelectPartner(Partner member)
	{
		// A null member is ignored, and the current selection stays.
		if (member == null) return;
		partner = member;
		templates = false;
		Refresh();
	}

	public void Refresh()
	{
		if (Db == null) return;
		RenderMembers();
		RenderPlan();
	}

	/// <summary>
	/// Lists members who have a program (the keys of counts), a membership or a session pass. The
	/// HashSet collapses ids that appear in more than one source, so a member who has a membership
	/// but no plan still appears, under "No plan". Names are sorted case-insensitively in the
	/// current culture.
	/// </summary>
	private static List<Partner> MembersWithPlans(Dictionary<long, int> counts)
	{
		HashSet<long> ids = new HashSet<long>(counts.Keys);

		foreach (Membership membership in Membership.GetAll())
			ids.Add(membership.PartnerId);
		foreach (SessionPass session in SessionPass.GetAll())
			ids.Add(session.PartnerId);

		return Partner.GetAll()
			.Where(p => ids.Contains(p.Id))
			.OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase)
			.ToList();
	}

	private void RenderMembers()
	{
		Styles.ClearChildren(members);

		Dictionary<long, int> counts;
		int templateCount;
		// If loading the counts fails, the list shows only an error label, with no templates row.
		try
		{
			counts = GymRoutines.CountByPartner(Db);
			// Partner id 0 asks for templates, so this is the number shown on the templates row.
			templateCount = GymRoutines.GetPrograms(Db, 0).Count;
		}
		catch (Exception ex)
		{
			ErrorHandling.LogException(ex);
			members.Append(Styles.CreateLabel(StringTable.GetString53(), Translator.GetString("Training data unavailable."), 0.5f));
			return;
		}

		members.Append(Row(null, Translator.GetString("Templates"),
			string.Format(Translator.GetString("{0} templates"), templateCount), templates));

		string search = txtSearch.Text.Trim();
		// A non-empty search uses the member search capped at 50 results; an empty one falls back
		// to members who have plans or passes.
		List<Partner> source = search.Length > 0
			? GymService.FindMembers(search, 50).ToList()
			: MembersWithPlans(counts);

		// Keeps the selected member visible at the top when the default list would leave them out,
		// for example after SelectPartner on someone with no plan, membership or pass. It is
		// skipped while a search is active.
		if (partner != null && !templates && search.Length == 0 && source.All(x => x.Id != partner.Id))
			source.Insert(0, partner);

		// Shows at most 300 rows.
		foreach (Partner item in source.Take(300))
		{
			// Members missing from counts show "No plan" rather than "0 programs".
			int number = counts.TryGetValue(item.Id, out int current) ? current : 0;
			string meta = number == 0
				? Translator.GetString("No plan")
				: string.Format(Translator.GetString("{0} programs"), number);

			members.Append(Row(item, item.Name, meta,
				!templates && partner?.Id == item.Id));
		}
	}

	/// <summary>
	/// A null p builds the templates row (icon instead of initials), and activeRow adds the
	/// highlight class. A click stores the selection. When templates are chosen while workouts are
	/// showing, SwitchTo(false) resets the toggles first, because templates have no workout view;
	/// that call renders the plan once before Refresh renders both sides.
	/// </summary>
	private Widget Row(Partner p, string primary, string secondary, bool activeRow)
	{
		Button row = new Button { Name = (p == null ? StringTable.GetString1021() : StringTable.GetString1020()) };
		row.AddCssClass(StringTable.GetString70());

		Box content = new Box(Orientation.Horizontal, 10);
		content.AddCssClass(StringTable.GetString36());

		if (activeRow)
			content.AddCssClass(StringTable.GetString83());

		if (p == null)
			content.Append(Icons.CreateIcon(StringTable.GetString330(), Styles.Primary, 32));
		else
		{
			Label avatar = new Label(Styles.GetInitials(p.Name)) { Valign = Align.Center };
			avatar.AddCssClass(StringTable.GetString121());
			content.Append(avatar);
		}

		Box col = new Box(Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };

		Label label = Styles.CreateLabel(StringTable.GetString38(), primary, 0f);
		label.Wrap = false;
		label.Ellipsize = Pango.EllipsizeMode.End;
		col.Append(label);

		col.Append(Styles.CreateLabel("dimmed", secondary, 0f));

		content.Append(col);
		row.Child = content;

		row.Clicked += (_, _) =>
		{
			templates = (p == null);
			partner = p;

			if (templates && showWorkouts)
				SwitchTo(false);

			Refresh();
		};

		return row;
	}

	private void RenderPlan()
	{
		Styles.ClearChildren(content);

		// The Programs/Workouts toggles are visible only when a real member is selected.
		btnWorkouts.Visible = !templates && partner != null;
		btnPrograms.Visible = btnWorkouts.Visible;

		try
		{
			// Branch order matters: templates take priority over any remembered partner, and a
			// missing partner outside templates gets a prompt instead of an empty list.
			if (templates)
			{
				lblHeading.Text = Translator.GetString("Templates");
				RenderPrograms(0);
			}
			else if (partner == null)
			{
				lblHeading.Text = Translator.GetString("Programs");
				content.Append(Styles.CreateLabel(StringTable.GetString53(),
					Translator.GetString("Pick a member or templates to start a plan."), 0.5f));
			}
			else
			{
				lblHeading.Text = partner.Name;
				if (showWorkouts)
					WorkoutSummary.PopulateSummary(content, partner);
				else
					RenderPrograms(partner.Id);
			}
		}
		catch (Exception ex)
		{
			ErrorHandling.LogException(ex);
			content.Append(Styles.CreateLabel(StringTable.GetString53(), Translator.GetString("Training data unavailable."), 0.5f));
		}
	}

	/// <summary>
	/// Partner id 0 builds the template view and a positive id builds a member's view. The extra
	/// buttons appear only for members and use the partner field as it is when clicked. Each new
	/// program starts with this partner id and the current check-in user as trainer, and the page
	/// refreshes only when the dialog reports a save.
	/// </summary>
	private void RenderPrograms(long partnerId)
	{
		Box tools = new Box(Orientation.Horizontal, 8);

		Button newProgram = Styles.CreateButton(partnerId > 0 ? Translator.GetString("New program")
			: Translator.GetString("New template"), true, StringTable.GetString1023(), StringTable.GetString60());
		newProgram.Hexpand = false;
		newProgram.Clicked += (_, _) =>
		{
			if (BookingDialogs.EditProgram(new GymProgram
			{
				PartnerId = partnerId,
				TrainerUserId = CheckInFlows.UserId
			}))
				Refresh();
		};
		tools.Append(newProgram);

		if (partnerId > 0)
		{
			Button fromTemplate = Styles.CreateButton(Translator.GetString("Export PDF"), false, StringTable.GetString1024(), StringTable.GetString328());
			fromTemplate.Hexpand = false;
			fromTemplate.Clicked += (_, _) => ProgramPrintOperation.ExportProgram(partner, null, null);
			tools.Append(fromTemplate);

			Button availability = Styles.CreateButton(Translator.GetString("From template"), false, StringTable.GetString1025(), StringTable.GetString330());
			availability.Hexpand = false;
			availability.Clicked += (_, _) =>
			{
				if (BookingDialogs.AssignProgramToPartner(null, partner))
					Refresh();
			};
			tools.Append(availability);
		}

		content.Append(tools);

		List<GymProgram> programs = GymRoutines.GetPrograms(Db, partnerId);

		if (programs.Count == 0)
		{
			content.Append(Styles.CreateLabel(StringTable.GetString53(),
				partnerId > 0 ? Translator.GetString("This member has no program.")
					: Translator.GetString("Create a template to reuse it later."), 0.5f));
			return;
		}

		// Each listed program is loaded again by id before it is drawn, and any that now come back
		// null are skipped without a message.
		foreach (GymProgram number in programs)
		{
			GymProgram full = GymRoutines.GetProgram(Db, number.Id, true);

			if (full == null) continue;

			content.Append(RenderProgram(full));
		}
	}

	/// <summary>
	/// Builds one program card. The header joins weeks, days per week, an optional start date and a
	/// note with " · ", so Weeks 4 and DaysPerWeek 3 give "4, 3 times per week". Templates get no
	/// status chip and no result counts, because their results dictionary is left empty.
	/// </summary>
	private Widget RenderProgram(GymProgram program)
	{
		Box box = Styles.CreateColumn(null);

		Box header = new Box(Orientation.Horizontal, 8);
		Box titles = new Box(Orientation.Vertical, 2) { Hexpand = true };
		titles.Append(Styles.CreateLabel(StringTable.GetString66(), program.Name, 0f));

		List<string> parts = new List<string>
		{
			string.Format(Translator.GetString("{0}, {1} times per week"),
				program.Weeks, program.DaysPerWeek)
		};
		if (program.StartDate != null)
			parts.Add(string.Format(Translator.GetString("since {0}"), MemberDisplay.FormatDate(program.StartDate.Value)));
		if (!string.IsNullOrWhiteSpace(program.Note))
			parts.Add(program.Note);
		titles.Append(Styles.CreateLabel("dimmed", string.Join(" · ", parts), 0f));

		header.Append(titles);

		if (!program.IsTemplate)
			header.Append(Styles.CreateChip(program.Status == GymProgramStatus.Open ? Translator.GetString("Active") : Translator.GetString("Finished"),
				program.Status == GymProgramStatus.Open ? StringTable.GetString125() : StringTable.GetString183()));

		box.Append(header);

		List<GymRoutine> routines = GymRoutines.WithinProgram(program);
		Dictionary<long, int> results = program.IsTemplate ? new Dictionary<long, int>()
			: GymWorkouts.CountByRoutine(Db, routines.Select(x => x.Id));

		Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 6 };

		// Grid row 0 holds the day headers in columns 1 to DaysPerWeek, and column 0 holds the
		// week labels; each cell sits at (day, week). With 4 weeks and 3 days there are 12 cells.
		for (int day = 1; day <= program.DaysPerWeek; day++)
			grid.Attach(Styles.CreateLabel(StringTable.GetString1028(), string.Format(Translator.GetString("Day {0}"), day), 0.5f), day, 0, 1, 1);

		for (int week = 1; week <= program.Weeks; week++)
		{
			grid.Attach(Styles.CreateLabel(StringTable.GetString1028(), string.Format(Translator.GetString("Week {0}"), week), 0f), 0, week, 1, 1);

			for (int day = 1; day <= program.DaysPerWeek; day++)
			{
				int currentWeek = week;
				int currentDay = day;
				// If several routines share a week and day, only the first one in the list is
				// shown.
				GymRoutine existing = routines.FirstOrDefault(x => x.Week == currentWeek && x.Day == currentDay);

				grid.Attach(Cell(program, existing, results), day, week, 1, 1);
			}
		}

		// Wide grids scroll sideways, and the natural height is kept so there is no vertical
		// scrollbar inside the card.
		ScrolledWindow scroll = new ScrolledWindow
		{
			Child = grid,
			VscrollbarPolicy = PolicyType.Never,
			HscrollbarPolicy = PolicyType.Automatic,
			PropagateNaturalHeight = true
		};
		box.Append(scroll);

		Box tools = new Box(Orientation.Horizontal, 8);

		// Adds a button whose action returns whether something changed; the page refreshes only on
		// true.
		void Tool(string label, string icon, string name, Func<bool> act)
		{
			Button b = Styles.CreateButton(label, false, name, icon);
			b.Hexpand = false;
			b.Clicked += (_, _) => { if (act()) Refresh(); };
			tools.Append(b);
		}

		Tool(Translator.GetString("Edit"), StringTable.GetString316(), StringTable.GetString1029(), () => BookingDialogs.EditProgram(program));
		Tool(Translator.GetString("Copy week"), StringTable.GetString314(), StringTable.GetString1030(), () => BookingDialogs.CopyWeekDialog(program));
		if (!program.IsTemplate && partner != null)
		{
			// Captures the member shown when the card was built, so a later selection change does
			// not alter what this button exports.
			Partner member = partner;
			Tool(Translator.GetString("Export PDF"), StringTable.GetString328(), StringTable.GetString1032(),
				() =>
				{
					ProgramPrintOperation.ExportProgram(member, program, null);
					// Exporting changes no data, so it never triggers a refresh.
					return false;
				});
		}

		if (program.IsTemplate)
			Tool(Translator.GetString("Assign to members"), StringTable.GetString269(), StringTable.GetString1034(), () => BookingDialogs.AssignProgramToPartner(program, null));
		else
			Tool(Translator.GetString("Save as template"), StringTable.GetString330(), StringTable.GetString1035(), () => BookingDialogs.SaveAsTemplate(program));

		Tool(Translator.GetString("Delete"), StringTable.GetString304(), StringTable.GetString1036(), () => BookingDialogs.ConfirmDeleteProgram(program));

		box.Append(tools);
		return box;
	}

	/// <summary>
	/// Builds one grid cell. With no routine it is a disabled placeholder. Otherwise CSS classes
	/// mark cells that have exercises and cells planned for today. The title prefers the non-empty
	/// result of TitleName and falls back to the raw title. A result chip appears only for a
	/// positive count: 1 gives "1 result" and 3 gives "3 results".
	/// </summary>
	private Widget Cell(GymProgram program, GymRoutine routine, Dictionary<long, int> results)
	{
		Button button = new Button { Name = StringTable.GetString1037() };
		button.AddCssClass(StringTable.GetString1038());
		button.SetSizeRequest(150, -1);

		Box content = new Box(Orientation.Vertical, 2);

		if (routine == null)
		{
			content.Append(Styles.CreateLabel("dimmed", StringTable.GetString20(), 0.5f));
			button.Sensitive = false;
		}
		else
		{
			if (routine.Exercises.Count > 0)
				button.AddCssClass(StringTable.GetString1039());
			if (routine.PlannedDate?.Date == DateTime.Today)
				button.AddCssClass(StringTable.GetString1040());

			Label title = Styles.CreateLabel(StringTable.GetString38(),
				(GymRoutines.TitleName(routine.Title) is { Length: > 0 } tpl ? tpl : routine.Title), 0f);
			title.Wrap = false;
			title.Ellipsize = Pango.EllipsizeMode.End;
			title.MaxWidthChars = 16;
			content.Append(title);

			List<string> meta = new List<string>();
			if (routine.PlannedDate != null)
				meta.Add(MemberDisplay.FormatDate(routine.PlannedDate.Value));
			meta.Add(string.Format(Translator.GetString("{0} exercises"), routine.Exercises.Count));
			content.Append(Styles.CreateLabel("dimmed", string.Join(" · ", meta), 0f));

			if (results.TryGetValue(routine.Id, out int performed) && performed > 0)
				content.Append(Styles.CreateChip(performed == 1 ? Translator.GetString("1 result")
					: string.Format(Translator.GetString("{0} results"), performed), StringTable.GetString125()));

			GymProgram thisProgram = program;
			GymRoutine thisRoutine = routine;
			// Opens the routine editor by id and refreshes the whole page only when it reports a
			// change.
			button.Clicked += (_, _) =>
			{
				if (BookingDialogs.EditRoutine(thisProgram, thisRoutine.Id))
					Refresh();
			};
		}

		button.Child = content;
		return button;
	}
}
