/*
 * Each text the hotel module shows or matches comes from one parameterless method here that
 * returns a constant, so every caller uses the same spelling. Related entries sit next to each
 * other: a label is often followed by its button's widget name and its icon name, and the format
 * strings carry numbered placeholders that string.Format fills in argument order. The stylesheet
 * near the end is a template. Each of its colour tokens has a matching token string after it,
 * braces included. Its numeric size placeholders match the regular expression that follows those
 * token strings.
 */
namespace Resources
{
	/// <summary>
	/// The hotel module's fixed texts. Its values were written from its callers: the English words of labels and
	/// messages (the source text Translator.GetString takes), format strings with the placeholders their arguments
	/// fill, keys that only have to match each other (section names, the permission ids of HotelMenuNames, menu and
	/// report anchors, widget names, checkbox name prefix), CSS classes (the ht-* classes of the hotel sheet, the
	/// gy-* classes of the shared gym sheet), icon and image names, and the hotel stylesheet with its colour tokens.
	/// </summary>
	internal static class StringPool
	{
		/// <summary>
		/// A separator with one space on each side. The count formats below use the same middle
		/// dot, so joined lines and formatted lines read alike.
		/// </summary>
		internal static string GetString23 () => " · ";
		/// <summary>
		/// This label, its button's widget name and its icon name come in that order. The pattern
		/// repeats for other buttons further down.
		/// </summary>
		internal static string GetString33 () => "New booking";
		internal static string GetString34 () => "btnDeskNewBooking";
		internal static string GetString35 () => "plus";
		internal static string GetString36 () => "Arrivals today";
		internal static string GetString37 () => "Due out";
		internal static string GetString38 () => "In house";
		internal static string GetString39 () => "Dirty rooms";
		internal static string GetString40 () => "Channel problems";
		internal static string GetString41 () => "Arrivals";
		internal static string GetString42 () => "No arrivals today";
		internal static string GetString43 () => "Departures";
		internal static string GetString44 () => "No departures due";
		internal static string GetString45 () => "No other guests in house";
		/// <summary>
		/// None of the gy-* classes has a rule in the hotel sheet below, so these widgets are
		/// styled only if the shared gym sheet defines them.
		/// </summary>
		internal static string GetString46 () => "gy-col";
		internal static string GetString47 () => "gy-colhead";
		internal static string GetString48 () => "gy-hint";
		internal static string GetString49 () => "btnStay";
		internal static string GetString50 () => "gy-rowbtn";
		internal static string GetString51 () => "gy-row";
		internal static string GetString52 () => "gy-selected";
		internal static string GetString53 () => "gy-text";
		internal static string GetString54 () => "🎂";
		internal static string GetString55 () => "gy-warn";
		internal static string GetString56 () => "gy-info";
		internal static string GetString57 () => " – ";
		internal static string GetString58 () => "No-show";
		internal static string GetString59 () => "gy-sub";
		internal static string GetString60 () => "Select a stay to see its details.";
		internal static string GetString61 () => "Show in rack";
		internal static string GetString62 () => "btnShowInRack";
		internal static string GetString63 () => "calendar";
		internal static string GetString64 () => "Mark all clean";
		internal static string GetString65 () => "btnCleanAll";
		internal static string GetString66 () => "check";
		/// <summary>
		/// Takes three arguments in order: all rooms, dirty rooms, inspected rooms. With 12, 3 and
		/// 2 it reads "12 rooms · 3 dirty · 2 inspected".
		/// </summary>
		internal static string GetString67 () => "{0} rooms · {1} dirty · {2} inspected";
		internal static string GetString68 () => "No rooms have been set up yet.";
		internal static string GetString69 () => "btnRoomTile";
		/// <summary>
		/// The hotel sheet has button.gy-locker rules for ht-dirty, ht-cleaning and ht-clean, so a
		/// tile needs gy-locker and one of those classes to take a state colour. The .ht-dirty
		/// .gy-locker-who rules likewise recolour the occupant text inside such a tile.
		/// </summary>
		internal static string GetString70 () => "gy-locker";
		internal static string GetString71 () => "gy-locker-no";
		internal static string GetString72 () => "gy-locker-who";
		internal static string GetString73 () => "gy-title";
		internal static string GetString74 () => "No room selected";
		internal static string GetString75 () => "Select a room to see who is in it and to set its cleaning state.";
		internal static string GetString76 () => "Free";
		/// <summary>
		/// Takes exactly one argument. If string.Format gets fewer, it throws a FormatException.
		/// </summary>
		internal static string GetString77 () => "until {0}";
		internal static string GetString78 () => "alert-triangle";
		internal static string GetString79 () => "clipboard-check";
		internal static string GetString80 () => "btnCleanState";
		internal static string GetString81 () => "Hotel";
		/// <summary>
		/// Has the same text as the entry above, but the two are separate entries, so editing one
		/// leaves the other unchanged.
		/// </summary>
		internal static string GetString82 () => "Hotel";
		internal static string GetString83 () => "Restaurant";
		internal static string GetString84 () => "Sales";
		internal static string GetString85 () => "Hotel or guest house";
		internal static string GetString86 () => "bed";
		internal static string GetString87 () => "btnPreviousWeek";
		internal static string GetString88 () => "chevron-left";
		internal static string GetString89 () => "btnPickDate";
		internal static string GetString90 () => "btnNextWeek";
		internal static string GetString91 () => "chevron-right";
		internal static string GetString92 () => "Today";
		internal static string GetString93 () => "btnToday";
		/// <summary>
		/// A widget name separate from btnDeskNewBooking, so the two new-booking buttons can be
		/// told apart by name.
		/// </summary>
		internal static string GetString94 () => "btnRackNewBooking";
		/// <summary>
		/// In the sheet, this class gives the card colour and border, and its padding comes from a
		/// numeric placeholder.
		/// </summary>
		internal static string GetString95 () => "ht-rack";
		/// <summary>
		/// Takes three arguments in order. With 20, 14 and 3 it reads "20 rooms · 14 occupied today
		/// · 3 arriving today".
		/// </summary>
		internal static string GetString96 () => "{0} rooms · {1} occupied today · {2} arriving today";
		internal static string GetString97 () => "No rooms yet";
		internal static string GetString98 () => "Set up the rooms of the house to start booking stays in the rack.";
		internal static string GetString99 () => "Set up rooms";
		internal static string GetString100 () => "btnSetupRooms";
		internal static string GetString101 () => "ht-dayhead";
		/// <summary>
		/// The leading space lets this be appended to a class list. "ht-dayhead" + " ht-today"
		/// gives "ht-dayhead ht-today", which the .ht-dayhead.ht-today selector matches. Without
		/// the space the result would be the single class "ht-dayheadht-today".
		/// </summary>
		internal static string GetString102 () => " ht-today";
		/// <summary>
		/// If both suffixes are appended, both selectors have the same specificity and the weekend
		/// rule comes later in the sheet. A weekend day that is today therefore takes the warning
		/// colour, not the primary one.
		/// </summary>
		internal static string GetString103 () => " ht-weekend";
		internal static string GetString104 () => "btnRoom";
		internal static string GetString105 () => "ht-roomhead";
		internal static string GetString106 () => "ht-roomsub";
		internal static string GetString107 () => "{0} guests";
		internal static string GetString108 () => "Click to change the cleaning state; right-click to block the room from today";
		internal static string GetString109 () => "btnCell";
		/// <summary>
		/// Every cell rule begins with button.ht-cell, so this class and the state classes added to
		/// it take effect only on button widgets.
		/// </summary>
		internal static string GetString110 () => "ht-cell";
		internal static string GetString111 () => "ht-blocked";
		/// <summary>
		/// Marks the first cell of a stay with a thick accent left border. The in-house, draft and
		/// blocked start rules each carry one more class, so their left-border colour wins over the
		/// accent wherever they sit in the sheet.
		/// </summary>
		internal static string GetString112 () => "ht-start";
		/// <summary>
		/// On a selected cell the Primary border wins over a state rule's border colour, because it
		/// has equal specificity and comes later. On a start cell, though, the three-class start
		/// rule keeps the left edge in the state colour.
		/// </summary>
		internal static string GetString113 () => "ht-selected";
		internal static string GetString114 () => "Select a stay in the rack to see its details.";
		/// <summary>
		/// Also gym-sheet classes; the hotel sheet has no rule for gy-muted or gy-bad.
		/// </summary>
		internal static string GetString115 () => "gy-muted";
		internal static string GetString116 () => "gy-bad";
		internal static string GetString117 () => "Release block";
		internal static string GetString118 () => "btnReleaseBlock";
		internal static string GetString119 () => "lblStatus";
		internal static string GetString120 () => "Agency: {0}";
		internal static string GetString121 () => "—";
		internal static string GetString122 () => "Birthday during the stay";
		internal static string GetString123 () => "Companions: {0}";
		internal static string GetString124 () => "Lodging: {0}";
		internal static string GetString125 () => "Advance: {0}";
		internal static string GetString126 () => "Sale: {0}";
		internal static string GetString127 () => "Check in";
		internal static string GetString128 () => "btnCheckIn";
		internal static string GetString129 () => "login";
		internal static string GetString130 () => "Bill";
		internal static string GetString131 () => "Check out and bill";
		internal static string GetString132 () => "btnSettle";
		internal static string GetString133 () => "receipt";
		internal static string GetString134 () => "Add charge";
		internal static string GetString135 () => "btnAddCharge";
		internal static string GetString136 () => "coin";
		internal static string GetString137 () => "Folio";
		internal static string GetString138 () => "btnFolio";
		internal static string GetString139 () => "file-text";
		internal static string GetString140 () => "Early check-out";
		internal static string GetString141 () => "btnEarlyCheckOut";
		internal static string GetString142 () => "logout";
		internal static string GetString143 () => "Change room";
		internal static string GetString144 () => "Move to another room";
		internal static string GetString145 () => "btnChangeRoom";
		internal static string GetString146 () => "Edit dates";
		internal static string GetString147 () => "btnEditDates";
		internal static string GetString148 () => "calendar-event";
		internal static string GetString149 () => "Print";
		internal static string GetString150 () => "btnPrintStay";
		internal static string GetString151 () => "printer";
		internal static string GetString152 () => "Edit guest";
		internal static string GetString153 () => "btnEditGuest";
		internal static string GetString154 () => "user-edit";
		internal static string GetString155 () => "E-mail confirmation";
		internal static string GetString156 () => "btnEmailConfirmation";
		internal static string GetString157 () => "Confirm";
		internal static string GetString158 () => "btnConfirm";
		// Also StayLabels.StatusText's default text; the no-show button's label decides.
		internal static string GetString159 () => "No-show";
		internal static string GetString160 () => "btnNoShow";
		internal static string GetString161 () => "Cancel booking";
		internal static string GetString162 () => "btnCancelBooking";
		internal static string GetString163 () => "x";
		internal static string GetString164 () => "btnBill";
		internal static string GetString165 () => "Show the rack from";
		internal static string GetString166 () => "mnuRepGymStaffCommissions";
		internal static string GetString167 () => "mnuRepWaste";
		internal static string GetString173 () => "All";
		internal static string GetString180 () => "mnuHotelDesk";
		internal static string GetString181 () => "mnuHotelRack";
		internal static string GetString182 () => "mnuHotelRooms";
		internal static string GetString183 () => "mnuHotelHousekeeping";
		internal static string GetString190 () => "btnBook";
		internal static string GetString191 () => "btnCheckInOut";
		internal static string GetString193 () => "btnCancelStays";
		internal static string GetString194 () => "btnChargeToRoom";
		internal static string GetString196 () => "btnRemoveCharge";
		internal static string GetString212 () => "spbRackDays";
		internal static string GetString214 () => "chbCustomerScreen";
		internal static string GetString216 () => "chbDirtyWarning";
		internal static string GetString219 () => "chbBoardItem";
		// Follows the pinned item's retail price: nothing is added.
		internal static string GetString221 () => "";
		internal static string GetString222 () => "chbSyncChannels";
		internal static string GetString224 () => "chbOfferMail";
		internal static string GetString226 () => "txtMailSubject";
		internal static string GetString229 () => "txtMailBody";
		internal static string GetString274 () => "Information.png";
		internal static string GetString403 () => " ";
		internal static string GetString410 () => "Confirmation e-mail";
		internal static string GetString413 () => "Warning.png";
		/// <summary>
		/// Holds two kinds of placeholder. Named ones such as {Card} and {Ink} each have a matching
		/// token string below. Numeric ones such as {6} or {15} appear in sizes and paddings and
		/// are matched by the regular expression below. Literal values such as the 12px radius, the
		/// 1px borders and the opacities are not placeholders and stay as written. Where two rules
		/// have the same specificity, the later one wins, so moving rules can change colours.
		/// </summary>
		internal static string GetString415 () => @"
.ht-rack { background-color: {Card}; background-image: none; border-radius: 12px; border: 1px solid {Border}; padding: {6}px; }
.ht-roomhead { font-size: {15}px; font-weight: 700; color: {Ink}; padding: {4}px {8}px; }
.ht-roomsub { font-size: {11}px; color: {InkMuted}; }
.ht-dayhead { font-size: {12}px; font-weight: 700; color: {InkMuted}; padding: {4}px 0; }
.ht-dayhead.ht-today { color: {Primary}; }
.ht-dayhead.ht-weekend { color: {Warning}; }
button.ht-cell { min-height: {44}px; min-width: {56}px; padding: 0; border: 1px solid {Border}; border-radius: 6px; box-shadow: none; background-image: none; background-color: {Field}; margin: 1px; }
button.ht-cell:hover { background-color: {TileHover}; }
button.ht-cell.ht-reserved { background-color: {AccentBg}; border-color: {AccentBorder}; }
button.ht-cell.ht-inhouse { background-color: {SuccessBg}; border-color: {SuccessBorder}; }
button.ht-cell.ht-draft { background-color: {WarningBg}; border-color: {WarningBorder}; }
button.ht-cell.ht-done { background-color: {Field}; border-color: {Border}; opacity: 0.7; }
button.ht-cell.ht-blocked { background-color: {DangerBg}; border-color: {DangerBorder}; opacity: 0.8; }
button.ht-cell.ht-blocked.ht-start { border-left-color: {Danger}; }
button.ht-cell.ht-start { border-left: 4px solid {Accent}; border-top-left-radius: 10px; border-bottom-left-radius: 10px; }
button.ht-cell.ht-inhouse.ht-start { border-left-color: {Success}; }
button.ht-cell.ht-draft.ht-start { border-left-color: {Warning}; }
button.ht-cell.ht-selected { border-color: {Primary}; border-width: 2px; }
.ht-cell label { font-size: {12}px; font-weight: 600; color: {Ink}; }
.ht-dot { border-radius: 999px; min-width: {10}px; min-height: {10}px; }
.ht-dot.ht-clean { background-color: {Success}; }
.ht-dot.ht-dirty { background-color: {Danger}; }
.ht-dot.ht-cleaning { background-color: {Warning}; }
button.gy-locker.ht-dirty { background-color: {DangerBg}; border-color: {DangerBorder}; }
button.gy-locker.ht-cleaning { background-color: {WarningBg}; border-color: {WarningBorder}; }
button.gy-locker.ht-clean { background-color: {SuccessBg}; border-color: {SuccessBorder}; }
.ht-dirty .gy-locker-who { color: {Danger}; }
.ht-cleaning .gy-locker-who { color: {Warning}; }
.ht-clean .gy-locker-who { color: {Success}; }
.ht-total { font-size: {22}px; font-weight: 800; color: {Ink}; }
.ht-row-total { font-size: {15}px; font-weight: 700; color: {Ink}; }
";
		/// <summary>
		/// Each token includes its braces, so a text replace swaps the whole placeholder and leaves
		/// no stray braces in the finished sheet.
		/// </summary>
		internal static string GetString416 () => "{Card}";
		internal static string GetString417 () => "{Field}";
		internal static string GetString418 () => "{Border}";
		internal static string GetString419 () => "{Primary}";
		internal static string GetString420 () => "{Ink}";
		internal static string GetString421 () => "{InkMuted}";
		internal static string GetString422 () => "{TileHover}";
		/// <summary>
		/// The closing brace ends the token, so replacing {Success} leaves {SuccessBg} and
		/// {SuccessBorder} untouched, and the same holds for the Warning, Danger and Accent
		/// families.
		/// </summary>
		internal static string GetString423 () => "{Success}";
		internal static string GetString424 () => "{SuccessBg}";
		internal static string GetString425 () => "{SuccessBorder}";
		internal static string GetString426 () => "{Warning}";
		internal static string GetString427 () => "{WarningBg}";
		internal static string GetString428 () => "{WarningBorder}";
		internal static string GetString429 () => "{Danger}";
		internal static string GetString430 () => "{DangerBg}";
		internal static string GetString431 () => "{DangerBorder}";
		internal static string GetString432 () => "{Accent}";
		internal static string GetString433 () => "{AccentBg}";
		internal static string GetString434 () => "{AccentBorder}";
		/// <summary>
		/// Matches an opening brace, one or more digits and a closing brace, and captures the
		/// digits as group 1. In "padding: {4}px {8}px" it finds {4} and {8}, with groups "4" and
		/// "8". The named colour tokens contain letters, so it never matches them.
		/// </summary>
		internal static string GetString435 () => @"\{(\d+)\}";
		/// <summary>
		/// The sheet makes this class a round marker of at least 10 by 10. Combined with ht-clean,
		/// ht-dirty or ht-cleaning it takes the success, danger or warning colour.
		/// </summary>
		internal static string GetString436 () => "ht-dot";
		internal static string GetString437 () => "ht-dirty";
		internal static string GetString438 () => "ht-cleaning";
		internal static string GetString439 () => "ht-clean";
		internal static string GetString440 () => "Draft";
		internal static string GetString441 () => "Reserved";
		internal static string GetString442 () => "Checked out";
		/// <summary>
		/// A third separate "No-show" entry; each of the three can be changed on its own.
		/// </summary>
		internal static string GetString443 () => "No-show";
		internal static string GetString444 () => "gy-ok";
		/// <summary>
		/// Each of these cell state classes needs ht-cell on the same button, because every rule
		/// for them begins with button.ht-cell.
		/// </summary>
		internal static string GetString445 () => "ht-inhouse";
		internal static string GetString446 () => "ht-done";
		internal static string GetString447 () => "ht-draft";
		internal static string GetString448 () => "ht-reserved";
		internal static string GetString449 () => "Blocked";
		internal static string GetString450 () => "Dirty";
		internal static string GetString451 () => "Inspected";
		internal static string GetString452 () => "Clean";
		/// <summary>
		/// Takes the count of nights. One night has its own entry because a single format string
		/// cannot switch to the singular.
		/// </summary>
		internal static string GetString453 () => "{0} nights";
		internal static string GetString454 () => "1 night";
		internal static string GetString455 () => "Icons.Icon.png";
		internal static string GetString457 () => "mnuGym";
		internal static string GetString458 () => "mnuFile";
		internal static string GetString466 () => "desk";
		internal static string GetString467 () => "rack";
		internal static string GetString468 () => "rooms";
		internal static string GetString469 () => "housekeeping";
		internal static string GetString476 () => "off";
		internal static string GetString477 () => "on";
		internal static string GetString527 () => "Booking";
		internal static string GetString528 () => "View";
	}
}
