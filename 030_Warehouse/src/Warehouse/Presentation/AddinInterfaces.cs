using Gtk;

namespace Warehouse.Presentation
{
	/// <summary>Shows a message of a start-up launcher (in the main window's status bar).</summary>
	public delegate void MessageHandler (string message);

	/// <summary>Adds its items to the main menu ("/Warehouse/Presentation/Menu").</summary>
	public interface IMenuLauncher
	{
		void Initialize (FrmMain mainForm);
	}

	/// <summary>Starts its work once the user has logged in ("/Warehouse/Presentation/StartUp").</summary>
	public interface IStartupLauncher
	{
		void Launch (MessageHandler callback);
	}

	/// <summary>A widget of the main window's status bar ("/Warehouse/Presentation/StatusWidget"), lowest order first.</summary>
	public interface IStatusWidget
	{
		int Order { get; }

		Widget Widget { get; }

		/// <summary>Brings the widget up to date, e.g. after the settings changed.</summary>
		void Refresh ();
	}
}

namespace Warehouse.Presentation
{
	/// <summary>A check the program runs before it lets the user work ("/Warehouse/Presentation/Validate"); false refuses.</summary>
	public interface ILValidator
	{
		bool Validate ();
	}
}
