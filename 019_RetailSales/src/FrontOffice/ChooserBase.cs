using App.ItemImages;

namespace Warehouse.FrontOffice.Common.Dialogs
{
	/// <summary>
	/// A touch picker of elements, a page of buttons with a search entry: the front office's element picker
	/// (013) under the names 019's choosers override.
	/// </summary>
	public abstract class ChooserBase<T> : ElementPicker<T>
	{
		protected ChooserBase (int x = -1, int y = -1) : base (x, y)
		{
		}

		protected abstract void SetPromptStrings ();

		protected abstract string FormatRow (int position);

		protected abstract T FindElement (string searchStr);

		protected abstract bool MatchesSearchText (T element);

		protected override void LoadStrings () => SetPromptStrings ();

		protected override string MatchesSearch (int index) => FormatRow (index);

		protected override T MatchesSearch (string searchText) => FindElement (searchText);

		protected override bool MatchesSearch (T element) => MatchesSearchText (element);

		/// <summary>The element picked; null when the picker is cancelled.</summary>
		public T ChooseElement () => ShowDialog ();
	}
}
