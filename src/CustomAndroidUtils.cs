/// <summary>
/// The Android build's state that the menus share: whether the main menu is up and whether the
/// mystery box is open (it holds the store back).
/// </summary>
public static class CustomAndroidUtils
{
	public static bool inMainMenu;
	public static bool isMysteryBoxActive;
}
