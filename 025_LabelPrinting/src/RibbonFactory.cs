/*
 * Builds the label designer's commands once as ten ribbon context groups spread over two tabs, and
 * serves that one set to two consumers: RegisterRibbon registers it for LabelDesignerPage, and
 * BuildPanel turns it into a flat button strip bound to one page. Each command wraps a
 * LabelDesignerPage action behind a WbpBase-typed callback that does nothing for any other page
 * type, and its predicates report false there. Captions and tab names are stored untranslated and
 * go through Translator each time they are read. After designer state changes, the refresh closure
 * that BuildPanel returns must be called to resync the buttons.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Gtk;
using Localization;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Presentation;

namespace LabelPrinting;

/// <summary>
/// The label designer's ribbon surface — contextual tabs whose command groups expose
/// the designer's operations. Every action is a <see cref="RibbonCommand"/> here; the
/// canvas builds no buttons of its own. <see cref="BuildPanel"/> renders the same
/// <see cref="Groups"/> as a horizontal strip.
/// </summary>
public static class RibbonFactory
{
    /// <summary>
    /// Stays null until the first read of Groups and is then reused, so registration and every
    /// panel share the same RibbonCommand instances.
    /// </summary>
    private static RibbonContextGroup[] groups;

    /// <summary>The designer page the commands act on, or null for any other page.</summary>
    private static LabelDesignerPage AsPage(WbpBase page) => page as LabelDesignerPage;

    /// <summary>
    /// Returns the text unchanged, so captions stay untranslated source strings until the lambdas
    /// built in Command and Group translate them.
    /// </summary>
    private static string Caption(string text) => text;

    /// <summary>
    /// Adapts a designer-typed action and optional predicates to RibbonCommand's WbpBase-typed
    /// delegates. The caption is translated on every read, so a language switch shows up without a
    /// rebuild. A null enabled or isChecked leaves the matching RibbonCommand property null. A
    /// supplied predicate yields false for any page that is not a LabelDesignerPage.
    /// </summary>
    private static RibbonCommand Command(
        string caption,
        string icon,
        System.Action<LabelDesignerPage> run,
        bool large = false,
        Func<LabelDesignerPage, bool> enabled = null,
        Func<LabelDesignerPage, bool> isChecked = null)
    {
        return new RibbonCommand(() => Translator.GetString(caption, null), icon, page => {
            // The pattern match both casts and null-checks, so running a command against any other
            // page type silently does nothing.
            if (AsPage(page) is LabelDesignerPage stencil)
            {
                run(stencil);
            }
        })
        {
            // The name is a fixed prefix plus the untranslated caption with every match of a
            // StringTable pattern removed, so it does not vary with the UI language.
            Name = StringTable.CachedString6() + Regex.Replace(caption, StringTable.CachedString7(), string.Empty),
            Large = large,
            Enabled = enabled == null ? (Func<WbpBase, bool>)null : page => AsPage(page) is LabelDesignerPage stencil && enabled(stencil),
            Checked = isChecked == null ? (Func<WbpBase, bool>)null : page => AsPage(page) is LabelDesignerPage stencil && isChecked(stencil)
        };
    }

    private static RibbonContextGroup Group(
        Func<string> tab,
        string caption,
        params RibbonCommand[] commands)
    {
        // The tab is kept as a delegate rather than a string, so the tab name is also resolved at
        // use time, and BuildPanel depends on that when it compares tab names.
        return new RibbonContextGroup(() => Translator.GetString(caption, null), commands) { Tab = tab };
    }

    /// <summary>The designer's ribbon context groups.</summary>
    public static RibbonContextGroup[] Groups
    {
        get
        {
            // The null-coalescing assignment builds the array only on the first read, and later
            // reads return that same array.
            return groups ?? (groups = BuildGroups());
        }
    }

    private static RibbonContextGroup[] BuildGroups()
    {
        // Both tab names are delegates, so each group reports its tab in the current language, and
        // BuildPanel compares against the same translation of printTab's string.
        Func<string> stencilTab = () => Translator.GetString(StringTable.CachedString254(), null);
        Func<string> printTab = () => Translator.GetString(StringTable.CachedString490(), null);

        // This enabled predicate is shared by every command that acts on the current selection.
        Func<LabelDesignerPage, bool> hasSelection = stencil => stencil.HasSelection;
        // Align is only a container: its own action does nothing, and BuildPanel renders it as a
        // drop-down of its Items.
        RibbonCommand align = Command(
            Caption(StringTable.CachedString8()),
            StringTable.CachedString9(),
            _ => { /* the ▾ drop-down carries the options */ },
            large: true,
            enabled: hasSelection);
        // Each item calls AlignSelected with a different StringTable argument, and all of them
        // need a selection.
        align.Items = new List<RibbonCommand>
        {
            Command(Caption(StringTable.CachedString10()), StringTable.CachedString9(), stencil => stencil.AlignSelected(StringTable.CachedString269()), enabled: hasSelection),
            Command(Caption(StringTable.CachedString11()), StringTable.CachedString12(), stencil => stencil.AlignSelected(StringTable.CachedString270()), enabled: hasSelection),
            Command(Caption(StringTable.CachedString13()), StringTable.CachedString14(), stencil => stencil.AlignSelected(StringTable.CachedString271()), enabled: hasSelection),
            Command(Caption(StringTable.CachedString15()), StringTable.CachedString16(), stencil => stencil.AlignSelected(StringTable.CachedString273()), enabled: hasSelection),
            Command(Caption(StringTable.CachedString17()), StringTable.CachedString18(), stencil => stencil.AlignSelected(StringTable.CachedString274()), enabled: hasSelection),
            Command(Caption(StringTable.CachedString19()), StringTable.CachedString20(), stencil => stencil.AlignSelected(StringTable.CachedString275()), enabled: hasSelection)
        };

        // Template file operations; the two SaveTemplate commands differ only in the flag they
        // pass.
        RibbonContextGroup stencilTabCommands = Group(stencilTab, Caption(StringTable.CachedString21()), new RibbonCommand[]
        {
            Command(
                Caption(StringTable.CachedString22()),
                StringTable.CachedString23(),
                stencil => stencil.NewTemplate(),
                large: true),
            Command(
                Caption(StringTable.CachedString24()),
                StringTable.CachedString25(),
                stencil => stencil.OpenTemplate()),
            Command(
                Caption(StringTable.CachedString26()),
                StringTable.CachedString27(),
                stencil => stencil.SaveTemplate(false)),
            Command(
                Caption(StringTable.CachedString28()),
                StringTable.CachedString29(),
                stencil => stencil.SaveTemplate(true)),
            Command(
                Caption(StringTable.CachedString30()),
                StringTable.CachedString31(),
                stencil => stencil.ImportTrix()),
            Command(
                Caption(StringTable.CachedString32()),
                StringTable.CachedString33(),
                stencil => stencil.DeleteTemplate())
        });
        // Undo and Redo are enabled only while the page reports CanUndo or CanRedo respectively.
        RibbonContextGroup historyTabCommands = Group(stencilTab, Caption(StringTable.CachedString34()), new RibbonCommand[]
        {
            Command(
                Caption(StringTable.CachedString35()),
                StringTable.CachedString36(),
                stencil => stencil.Undo(),
                enabled: stencil => stencil.CanUndo),
            Command(
                Caption(StringTable.CachedString37()),
                StringTable.CachedString38(),
                stencil => stencil.Redo(),
                enabled: stencil => stencil.CanRedo)
        });
        // This group leads with the align drop-down, and each of its other commands also requires
        // a selection.
        RibbonContextGroup arrangeTabCommands = Group(stencilTab, Caption(StringTable.CachedString39()), new RibbonCommand[]
        {
            align,
            Command(
                Caption(StringTable.CachedString40()),
                StringTable.CachedString41(),
                stencil => stencil.BringToFront(),
                enabled: hasSelection),
            Command(
                Caption(StringTable.CachedString42()),
                StringTable.CachedString43(),
                stencil => stencil.SendToBack(),
                enabled: hasSelection),
            Command(
                Caption(StringTable.CachedString44()),
                StringTable.CachedString45(),
                stencil => stencil.DuplicateSelected(),
                enabled: hasSelection),
            Command(
                Caption(StringTable.CachedString46()),
                StringTable.CachedString33(),
                stencil => stencil.DeleteSelected(),
                enabled: hasSelection)
        });
        // The first four commands flip a page flag and read that same flag back as their checked
        // state, so BuildPanel renders them as ToggleButtons. The zoom factors are reciprocal
        // (1.25 × 0.8 = 1.0).
        RibbonContextGroup viewTabCommands = Group(stencilTab, Caption(StringTable.CachedString47()), new RibbonCommand[]
        {
            Command(
                Caption(StringTable.CachedString48()),
                StringTable.CachedString49(),
                stencil => stencil.ShowGrid = !stencil.ShowGrid,
                isChecked: stencil => stencil.ShowGrid),
            Command(
                Caption(StringTable.CachedString50()),
                StringTable.CachedString51(),
                stencil => stencil.ShowRulers = !stencil.ShowRulers,
                isChecked: stencil => stencil.ShowRulers),
            Command(
                Caption(StringTable.CachedString52()),
                StringTable.CachedString53(),
                stencil => stencil.SnapToGrid = !stencil.SnapToGrid,
                isChecked: stencil => stencil.SnapToGrid),
            Command(
                Caption(StringTable.CachedString54()),
                StringTable.CachedString55(),
                stencil => stencil.LockElements = !stencil.LockElements,
                isChecked: stencil => stencil.LockElements),
            Command(
                Caption(StringTable.CachedString56()),
                StringTable.CachedString57(),
                stencil => stencil.ZoomToFit()),
            Command(
                Caption(StringTable.CachedString58()),
                StringTable.CachedString59(),
                stencil => stencil.ZoomBy(1.25)),
            Command(
                Caption(StringTable.CachedString60()),
                StringTable.CachedString61(),
                stencil => stencil.ZoomBy(0.8))
        });
        // Despite its variable name, this group sits on stencilTab, so BuildPanel places it after
        // every printTab group. All three output commands share the CanPrint predicate.
        RibbonContextGroup printTabCommands = Group(stencilTab, Caption(StringTable.CachedString62()), new RibbonCommand[]
        {
            Command(
                Caption(StringTable.CachedString62()),
                StringTable.CachedString63(),
                stencil => stencil.PrintFromDialog(),
                large: true,
                enabled: stencil => stencil.CanPrint),
            Command(
                Caption(StringTable.CachedString64()),
                StringTable.CachedString65(),
                stencil => stencil.PrintToLabeler(),
                large: true,
                enabled: stencil => stencil.CanPrint),
            Command(
                Caption(StringTable.CachedString66()),
                StringTable.CachedString67(),
                stencil => stencil.ExportPdf(),
                large: true,
                enabled: stencil => stencil.CanPrint)
        });
        // Groups _1 through _5 belong to printTab, and every command in them calls AddElementKind
        // with a StringTable kind, except one command in _4.
        RibbonContextGroup printTabCommands_1 = Group(printTab, Caption(StringTable.CachedString68()), new RibbonCommand[]
        {
            Command(
                Caption(StringTable.CachedString68()),
                StringTable.CachedString69(),
                stencil => stencil.AddElementKind(StringTable.CachedString5()),
                large: true),
            Command(
                Caption(StringTable.CachedString70()),
                StringTable.CachedString71(),
                stencil => stencil.AddElementKind(StringTable.CachedString231()),
                large: true)
        });
        RibbonContextGroup printTabCommands_2 = Group(printTab, Caption(StringTable.CachedString72()), new RibbonCommand[]
        {
            Command(
                Caption(StringTable.CachedString73()),
                StringTable.CachedString74(),
                stencil => stencil.AddElementKind(StringTable.CachedString74()),
                large: true),
            Command(
                Caption(StringTable.CachedString75()),
                StringTable.CachedString76(),
                stencil => stencil.AddElementKind(StringTable.CachedString470()),
                large: true),
            Command(
                Caption(StringTable.CachedString77()),
                StringTable.CachedString49(),
                stencil => stencil.AddElementKind(StringTable.CachedString471()),
                large: true)
        });
        RibbonContextGroup printTabCommands_3 = Group(printTab, Caption(StringTable.CachedString78()), new RibbonCommand[]
        {
            Command(
                Caption(StringTable.CachedString79()),
                StringTable.CachedString80(),
                stencil => stencil.AddElementKind(StringTable.CachedString80())),
            Command(
                Caption(StringTable.CachedString81()),
                StringTable.CachedString82(),
                stencil => stencil.AddElementKind(StringTable.CachedString235())),
            Command(
                Caption(StringTable.CachedString83()),
                StringTable.CachedString84(),
                stencil => stencil.AddElementKind(StringTable.CachedString234()))
        });
        // The second command here adds nothing; it calls FocusSymbols on the page.
        RibbonContextGroup printTabCommands_4 = Group(printTab, Caption(StringTable.CachedString85()), new RibbonCommand[]
        {
            Command(
                Caption(StringTable.CachedString86()),
                StringTable.CachedString87(),
                stencil => stencil.AddElementKind(StringTable.CachedString233()),
                large: true),
            Command(
                Caption(StringTable.CachedString88()),
                StringTable.CachedString89(),
                stencil => stencil.FocusSymbols(),
                large: true)
        });
        RibbonContextGroup printTabCommands_5 = Group(printTab, Caption(StringTable.CachedString90()), new RibbonCommand[]
        {
            Command(
                Caption(StringTable.CachedString91()),
                StringTable.CachedString92(),
                stencil => stencil.AddElementKind(StringTable.CachedString232()),
                large: true)
        });

        // This array order is the registration order, and BuildPanel keeps it within each tab when
        // it regroups.
        return new RibbonContextGroup[]
        {
            stencilTabCommands,
            historyTabCommands,
            arrangeTabCommands,
            viewTabCommands,
            printTabCommands,
            printTabCommands_1,
            printTabCommands_2,
            printTabCommands_3,
            printTabCommands_4,
            printTabCommands_5
        };
    }

    /// <summary>
    /// Register the designer groups once (process-wide); the active page decides which appear.
    /// </summary>
    public static void RegisterRibbon()
    {
        // Reading Groups here triggers the one-time build if no panel has done it yet.
        RibbonContextualTabs.Register(typeof(LabelDesignerPage), Groups);
    }

    /// <summary>
    /// The plain strip renderer: the groups of the second tab come first, then the rest,
    /// joined left to right with a <see cref="Separator"/>; each <see cref="RibbonCommand"/>
    /// becomes a flat icon button (a <see cref="ToggleButton"/> for commands with
    /// <see cref="RibbonCommand.Checked"/>; a <see cref="MenuButton"/> drop-down when the
    /// command has <see cref="RibbonCommand.Items"/>). The returned refresh updates every
    /// Sensitive/Active flag; clicks raised while it runs are ignored.
    /// </summary>
    public static Widget BuildPanel(LabelDesignerPage page, out System.Action refresh)
    {
        Box box = new Box(Orientation.Horizontal, 2);
        box.AddCssClass(StringTable.CachedString93());
        // Collects every widget that refresh must update, paired with its command: plain and
        // toggle buttons plus each drop-down item button. The MenuButton itself is not added.
        List<(RibbonCommand command, Button widget)> buttons = new List<(RibbonCommand command, Button widget)>();
        string mutedHex = AppStyle.Hex(AppStyle.Palette.InkMuted);
        // Captured by both the click handlers and refresh, and true only while refresh is running.
        bool updating = false;
        List<RibbonContextGroup> chainLast = new List<RibbonContextGroup>();
        // Takes two passes over Groups, each keeping array order: first the groups whose
        // translated tab equals printTab's translation, then all others. With the current groups
        // this gives _1 to _5 first, then the stencil, history, arrange, view and output groups.
        chainLast.AddRange(Array.FindAll(Groups, g => g.Tab() == Translator.GetString(StringTable.CachedString490(), null)));
        chainLast.AddRange(Array.FindAll(Groups, g => g.Tab() != Translator.GetString(StringTable.CachedString490(), null)));
        foreach (RibbonContextGroup group in chainLast)
        {
            // The box has no child until the first group's buttons are appended, so a separator
            // goes before every group except the first.
            if (box.FirstChild != null)
            {
                box.Append(new Separator(Orientation.Vertical) { MarginStart = 3, MarginEnd = 3 });
            }

            foreach (RibbonCommand command in group.Commands)
            {
                Image image = TablerIcons.Image(command.Icon, mutedHex, 18);
                // A command with a non-empty Items list becomes a MenuButton whose popover holds
                // one flat button per item; the parent command's own Run is never wired.
                if (command.Items != null && command.Items.Count > 0)
                {
                    Box menuBox = new Box(Orientation.Vertical, 0);
                    Popover pop = new Popover { Child = menuBox, HasArrow = false };
                    foreach (RibbonCommand item in command.Items)
                    {
                        Box inner = new Box(Orientation.Horizontal, 6);
                        inner.Append(TablerIcons.Image(item.Icon, mutedHex, 16));
                        inner.Append(new Label { Text = item.Caption(), Xalign = 0f });
                        Button itemButton = new Button { Child = inner, HasFrame = false };
                        itemButton.Clicked += (sender, args) =>
                        {
                            // The popover is closed before the item's action runs.
                            pop.Popdown();
                            item.Run(page);
                        };
                        menuBox.Append(itemButton);
                        buttons.Add((item, itemButton));
                    }

                    box.Append(new MenuButton
                    {
                        Child = image,
                        Popover = pop,
                        TooltipText = command.Caption(),
                        Name = command.Name + StringTable.CachedString94()
                    });
                }
                else
                {
                    // Commands with a Checked predicate get a ToggleButton, so refresh can mirror
                    // their checked state through Active.
                    Button button = command.Checked != null ? new ToggleButton() : new Button();
                    button.Child = image;
                    button.TooltipText = command.Caption();
                    // The widget name is the command's Name plus a fixed StringTable suffix, the
                    // same scheme the MenuButtons use.
                    button.Name = command.Name + StringTable.CachedString94();
                    button.Clicked += (sender, args) =>
                    {
                        // Skips Run while refresh is writing Sensitive or Active, so a Clicked
                        // raised by those writes does not run the command.
                        if (!updating)
                        {
                            command.Run(page);
                        }
                    };
                    buttons.Add((command, button));
                    box.Append(button);
                }
            }
        }

        // Re-reads the enabled and checked state of every tracked command from page. Call it after
        // anything that changes selection, history, view flags or printability. The try/finally
        // clears updating even if a predicate throws.
        refresh = () =>
        {
            updating = true;
            try
            {
                foreach ((RibbonCommand command, Button widget) in buttons)
                {
                    widget.Sensitive = command.IsEnabled(page);
                    if (widget is ToggleButton toggle)
                    {
                        toggle.Active = command.IsChecked(page);
                    }
                }
            }
            finally
            {
                updating = false;
            }
        };
        // Run once so the strip starts in sync with the page's current state.
        refresh();
        // Scrolls only horizontally; the natural height propagates, so the strip stays as tall as
        // its buttons.
        return new ScrolledWindow { Child = box, HscrollbarPolicy = PolicyType.Automatic, VscrollbarPolicy = PolicyType.Never, PropagateNaturalHeight = true };
    }
}
