namespace Warehouse.Presentation.OS
{
	public partial class OSIntegration
	{
		/// <summary>Asks for a file to write, starting in the given folder; false when cancelled.</summary>
		public bool ChooseFileForSave (string title, string currentFolder, out string file, params FileChooserFilter [] filters)
		{
			return Choose (title, ActionSave, currentFolder, filters, out file);
		}
	}
}
