using UnityEngine;

/// <summary>
/// A button that can be locked: a locked one does not take taps.
/// </summary>
public class LockableButton : MonoBehaviour
{
	private bool _locked;

	public void SetLocked(bool locked)
	{
		_locked = locked;
		UIButton button = GetComponent<UIButton>();
		if (button != null)
			button.isEnabled = !locked;
	}

	public bool IsLocked()
	{
		return _locked;
	}
}
