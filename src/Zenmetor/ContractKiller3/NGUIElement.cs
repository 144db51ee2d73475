namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A UI element made from an NGUI prefab (UIElement.CreateNGUI) and placed under a widget.
	/// </summary>
	public class NGUIElement : UIElement
	{
	}
}
