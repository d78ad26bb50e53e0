/*
 * Implements a paged, searchable popup for picking one element of type T0, plus an event-args type
 * that pairs a CallState with a message. Construction always calls Initialize, which runs
 * LoadElements, then LoadStrings, then BuildLayout. BuildLayout fills the first page and wraps it
 * in an AxisWindow. The fields elementsArray and currentIndex decide which buttons ShowCurrentPage
 * draws. Typing in the search entry refilters allElements into elementsArray and returns to page
 * one. ShowDialog runs the window and returns selectedElement only when the result is Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Business;
using Warehouse.AxisWidgets;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using App.Resources;
using Gtk;

namespace App.ItemImages
{
	/// <summary>
	/// Carries a CallState and a text message to event handlers; both are set once in the
	/// constructor.
	/// </summary>
	public class TypedMessageEventArgs : EventArgs {
		public CallState type;
		private readonly string message;

		public CallState Type => type;
		public string Message => message;

		public TypedMessageEventArgs(CallState type, string message)
		{
			this.type = type;
			this.message = message;
		}	
	}

	/// <summary>
	/// Base for pickers whose subclasses supply the elements, their button labels and the search
	/// rules.
	/// </summary>
	public abstract class ElementPicker<T0>
	{
		public List<T0> allElements;
		protected T0[] elementsArray;
		protected T0 selectedElement;
		protected Box mainWidget;
		protected Box elementsContainer;
		protected AxisWindow parentWindow;
		protected AxisButton btnPreviousPage;
		protected AxisButton btnNextPage;
		protected int offsetX;
		protected int offsetY;
		protected string strChooseElement;
		protected string strElementNotFound;
		/// <summary>
		/// Page size: 7 buttons on screens under 600 pixels high, 10 otherwise.
		/// </summary>
		protected int elementToSHow;
		public readonly Entry searchElement = new Entry{MaxLength = 32, Name = StringTable.GetString155()};
		protected long groupId = -1;
		/// <summary>
		/// Pages are numbered from 1, so page n shows indices (n-1)*elementToSHow up to
		/// n*elementToSHow-1.
		/// </summary>
		protected int currentIndex = 1;

		protected abstract void LoadElements();

		/// <summary>
		/// Returns the button label for elementsArray[index].
		/// </summary>
		protected abstract string MatchesSearch(int index);
		/// <summary>
		/// Resolves typed text to one element, or null when nothing matches.
		/// </summary>
		protected abstract T0 MatchesSearch(string searchText);
		/// <summary>
		/// Filter predicate passed to List.FindAll when the search text changes.
		/// </summary>
		protected abstract bool MatchesSearch(T0 Element);

		protected ElementPicker(long groupId)
		{
			offsetX = offsetY = -1;
			this.groupId = groupId;
			elementToSHow = ScreenInfo.Height < 600 ? 7 : 10;
			Initialize();
		}

		public ElementPicker(List<T0> list)
		{
			offsetX = offsetY = -1;
			allElements = new List<T0>(list);
			elementToSHow = ScreenInfo.Height < 600 ? 7 : 10;
			Initialize();
		}

		protected ElementPicker(int x = -1, int y = -1)
		{
			this.offsetX = x;
			this.offsetY = y;
			elementToSHow = ScreenInfo.Height < 600 ? 7 : 10;
			Initialize();
		}

		/// <summary>
		/// These run from the base constructor, so overrides execute before any derived constructor
		/// body has run.
		/// </summary>
		protected void Initialize()
		{
			LoadElements();
			LoadStrings();
			BuildLayout();
		}

		protected virtual void LoadStrings()
		{
			strChooseElement = Translator.GetString(StringTable.GetString156());
			strElementNotFound = Translator.GetString(StringTable.GetString157());
		}

		protected virtual void BuildLayout()
		{
			elementsContainer = new Box(Orientation.Vertical, 2);
			ShowCurrentPage();
			elementsContainer.ShowAll();

			mainWidget = new Box(Orientation.Vertical, 1);
			mainWidget.PackStartClassic(elementsContainer, false, false, 1);

			// Paging buttons are created only when the first load has more elements than one page;
			// otherwise both button fields stay null, which later code checks.
			if (elementsArray.Length > elementToSHow)
			{
				var navigationButtons = new Box(Orientation.Horizontal, 2);

				btnPreviousPage = new AxisButton(FormHelper.LoadImage(StringTable.GetString158(), 24, 24));
				btnPreviousPage.TooltipText = Translator.GetString(StringTable.GetString159());
				btnPreviousPage.DrawBackground = true;
				btnPreviousPage.Enabled = false;
				btnPreviousPage.CustomData = -1;
				btnPreviousPage.SetSizeRequest(80, 45);
				btnPreviousPage.Clicked += OnPageButtonClicked;

				btnNextPage = new AxisButton(FormHelper.LoadImage(StringTable.GetString160(), 24, 24));
				btnNextPage.TooltipText = Translator.GetString(StringTable.GetString161());
				btnNextPage.ImagePosition = PositionType.Right;
				btnNextPage.DrawBackground = true;
				btnNextPage.Enabled = true;
				btnNextPage.CustomData = 1;
				btnNextPage.SetSizeRequest(80, 45);
				btnNextPage.Clicked += OnPageButtonClicked;

				navigationButtons.PackStartClassic(btnPreviousPage, false, false, 2);
				navigationButtons.PackEndClassic(btnNextPage, false, false, 2);
				mainWidget.PackEndClassic(navigationButtons, false, false, 2);
			}

			mainWidget.PackEnd(searchElement, false, false, 0);
			searchElement.Activated += OnSearchActivated;
			searchElement.KeyReleaseEvent += OnSearchKeyReleased;

			AttachKeyboard();

			// The window takes 10/35 of the shell width, e.g. 1400 pixels gives 400.
			int width = (ShellState.ScreenWidth * 10) / 35;
			int height = ScreenInfo.Height > 600 ? 600 : ScreenInfo.Height;
			parentWindow = new AxisWindow(mainWidget, StringTable.GetString80(), WindowType.Toplevel, false, width, height);
			parentWindow.HideButton.GtkLabel.Markup = ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString19()), PangoStyle.TextSize.Normal, null, true, false, false, false);
			parentWindow.OptionsButton.NoShowAll = true;
			parentWindow.OptionsButton.Hide();

			if (elementsArray.Length == 0)
			{
				parentWindow.Heading = strElementNotFound;
				parentWindow.OptionsButton.Hide();
			}
			else
			{
				parentWindow.Heading = strChooseElement;
				parentWindow.OptionsButton.Hide();
			}
		}

		protected virtual void ShowCurrentPage()
		{
			elementsContainer.DestroyChildren();

			// With 10 per page and 23 elements, page 3 runs i from 20 to 22, stopping at the array
			// end.
			for (int i = (currentIndex - 1) * elementToSHow; i < currentIndex * elementToSHow && i < elementsArray.Length; i++)
			{
				AxisButton button = new AxisButton();
				button.Label = MatchesSearch(i);
				button.SetSizeRequest(-1, 40);
				// The element itself rides on the button so that OnElementClicked can read it back
				// with a cast.
				button.CustomData = elementsArray[i];
				button.GtkLabel.Xalign = 0;
				button.GtkLabel.Yalign = .5f;
				button.GtkLabel.Markup = ShellState.CreatePangoStyle(button.Label, PangoStyle.TextSize.Normal, null, true, false, false, false);
				button.DrawBackground = true;
				button.OpaqueBackground = false;
				button.BorderWidth = 3;
				button.ShowAll();
				elementsContainer.PackStartClassic(button, false, false, 1);
				button.Clicked += OnElementClicked;
			}

			if (btnPreviousPage != null)
			{
				btnPreviousPage.Enabled = currentIndex > 1;
			}

			if (btnNextPage != null)
			{
				// Next stays enabled while later elements remain: 2*10 < 23 is true, but 3*10 < 23
				// is false.
				btnNextPage.Enabled = currentIndex * elementToSHow < elementsArray.Length;
			}

			elementsContainer.ShowAll();
		}

		public virtual T0 ShowDialog()
		{
			// Any result other than Ok yields default(T0), which is null for reference types.
			if (parentWindow.Run(true) == AxisDialogResult.Ok)
			{
				return selectedElement;
			}

			return default;
		}

		public virtual void OnElementClicked(object sender, EventArgs e)
		{
			selectedElement = (T0)((AxisButton)sender).CustomData;
			if (parentWindow != null)
			{
				// Clicking the hidden options button is how an element choice ends the window run.
				parentWindow.OptionsButton.Click(true);
			}
		}

		protected void OnPageButtonClicked(object sender, EventArgs e)
		{
			// Any sender other than the next button counts as the previous button.
			if (sender.Equals(btnNextPage))
				currentIndex++;
			else
				currentIndex--;

			ShowCurrentPage();
		}

		protected void AttachKeyboard()
		{
			// On compact screens the on-screen keyboard is scaled to 0.8. Its edits reuse the
			// key-release handler with null args so that filtering happens the same way.
			AxisKeyboard keyboard = AxisKeyboard.Attach(searchElement, ShellState.CompactScreen ? .8 : 1, false, true);
			if (keyboard != null)
				keyboard.Edited += (o, args) => OnSearchKeyReleased(searchElement, null);
		}

		protected virtual void OnSearchActivated(object sender, EventArgs e)
		{
			// An exact match from MatchesSearch(string) closes at once with Ok.
			if (!string.IsNullOrWhiteSpace(searchElement.Text))
			{
				T0 element = MatchesSearch(searchElement.Text);

				if (element != null)
				{
					selectedElement = element;
					parentWindow.Result = AxisDialogResult.Ok;
					parentWindow.KillWindow(true);
					return;
				}
			}

			// With no filtered results, the user is asked a question. A Yes answer keeps the
			// window open and refocuses the entry, and any other answer closes with Cancel.
			if (elementsArray.Length == 0)
			{
				string msg = string.Format(Translator.GetString(StringTable.GetString162()), searchElement.Text);
				var result = Message.ShowQuestionDialog(strElementNotFound, msg, StringTable.GetString80(), StringTable.GetString53(), MessageButtons.CancelOrNone);

				if (result == ResponseType.Yes)
				{
					searchElement.GrabFocus();
					return;
				}

				parentWindow.Result = AxisDialogResult.Cancel;
			}
			else
			{
				// Otherwise the first filtered element is taken as the choice.
				selectedElement = elementsArray[0];
				parentWindow.Result = AxisDialogResult.Ok;
			}

			parentWindow.KillWindow(true);
		}

		protected virtual void OnSearchKeyReleased(object o, KeyReleaseEventArgs args)
		{
			if (searchElement.Text.Length > 0 && btnNextPage != null)
			{
				btnNextPage.Enabled = btnPreviousPage.Enabled = false;
			}

			// The filter always starts again from the full allElements list, so deleting
			// characters widens the results again.
			elementsArray = allElements.FindAll(MatchesSearch).ToArray();
			currentIndex = 1;
			ShowCurrentPage();
		}
	}
}
