using System;
using System.Collections.Generic;
using App.ItemImages;
using Gtk;

namespace Restaurant
{
	/// <summary>
	/// The touch picker of elements the restaurant's choosers derive from: 013's ElementPicker under the names
	/// 018 overrides (a label per element, a lookup by text, a search match, the strings, the search button and
	/// keys).
	/// </summary>
	public abstract class EntityPicker<T> : ElementPicker<T>
	{
		protected EntityPicker (List<T> elements) : base (elements)
		{
		}

		protected abstract string GetLabel (int index);

		protected abstract T FindElement (string text);

		protected abstract bool MarkGroup (T element);

		protected override string MatchesSearch (int index) => GetLabel (index);

		protected override T MatchesSearch (string searchText) => FindElement (searchText);

		protected override bool MatchesSearch (T element) => MarkGroup (element);

		protected override void LoadStrings ()
		{
			base.LoadStrings ();
			OnSaleCompleted ();
		}

		/// <summary>Sets the picker's strings (the prompt and the not-found text).</summary>
		protected virtual void OnSaleCompleted ()
		{
		}

		protected override void BuildLayout ()
		{
			base.BuildLayout ();
			HideSearchButton ();
		}

		/// <summary>Called once the layout is built, for a picker without search to hide it.</summary>
		protected virtual void HideSearchButton ()
		{
		}

		protected override void OnSearchKeyReleased (object o, KeyReleaseEventArgs args)
		{
			OnKeyReleased (o, args);
		}

		protected virtual void OnKeyReleased (object o, KeyReleaseEventArgs args)
		{
			base.OnSearchKeyReleased (o, args);
		}

		/// <summary>Scanned codes look the element up; a picker without search leaves it.</summary>
		protected virtual void RefreshBarcodeSubscription (object o, EventArgs args)
		{
		}
	}
}
