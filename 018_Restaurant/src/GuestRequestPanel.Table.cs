using System.Linq;

namespace Restaurant;

public sealed partial class GuestRequestPanel
{
	/// <summary>A table named from outside (the page, a phone): its requests are read again and the sheet shown. Returns false (an idle callback).</summary>
	public bool ShowTableFromExternal (long tableId)
	{
		Refresh ();
		if (sheet == null && pending.Any (row => row.LocationId == tableId))
			ShowSheet ();
		return false;
	}
}
