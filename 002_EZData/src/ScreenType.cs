/// <summary>
/// An enumeration that describes the different ways that a screen can be presented.
/// </summary>
public enum ScreenType {
	/// <summary>
	/// Show the screen so that it occupies all screen space.
	/// </summary>
	Default,
	/// <summary>
	/// Shows the screen so it occupies everything but the status bar at the top.
	/// </summary>
	Main,
	/// <summary>
	/// Shows the screen so that it occupies all screen space.
	/// </summary>
	Puzzle,
	/// <summary>
	/// Displays within a dialog box.  The dialog box is positioned at the prize display location defined by Constants.  Uses Dialog to display the screen.
	/// </summary>
	Prize,
	/// <summary>
	/// Displays screen so that it occupies all screen space.
	/// </summary>
	Welcome,
	/// <summary>
	/// Shows the modal box and positions the dialog vertically.  Shows the status bar with all navigation required for a main screen (e.g. without the back button.)
	/// Positions the status bar lower on the screen.  Uses Dialog to display the screen.
	/// </summary>
	CoinShop,
	/// <summary>
	/// Displays the menu with all items shifted to the right.  The dialog box is positioned at the far right edge of the screen.  Uses Dialog to display the screen.
	/// </summary>
	Menu,
	/// <summary>
	/// Shows the modal box and positions the dialox box vertically.  Shows the status bar with all navigation required for a main screen (e.g. without the Back button).
	/// Positions the status bar lower on the screen.  Uses Dialog to display the screen.
	/// </summary>
	Info,
	/// <summary>
	/// Overlays the quit dialog box on the screen.  Uses Dialog to display the screen.
	/// </summary>
	Quit,
	/// <summary>
	/// Displays the screen so that it occupies all screen space.
	/// </summary>
	DozerDollarShop,
	/// <summary>
	/// Shows the screen so that it occupies all screen space.
	/// </summary>
	MoreGames,
	/// <summary>
	/// Shows the modal box and positions the dialog box vertically.  Shows the status bar with all navigation required for a main screen (e.g. without the Back button).
	/// </summary>
	Social,
}
