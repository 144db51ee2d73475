using UnityEngine;

/// <summary>
/// A panel that a screen shows or hides.
/// </summary>
public class HideablePanel : MonoBehaviour
{
	public void Show(bool value)
	{
		gameObject.SetActive(value);
	}
}
