using System;
using UnityEngine;
using Zenmetor.ContractKiller3;

/// <summary>
/// A label showing a time left, as hours, minutes and seconds.
/// </summary>
[RequireComponent(typeof(LabelLocalization))]
public class UITimerLabel : MonoBehaviour
{
	public LabelLocalization Label
	{
		get { return GetComponent<LabelLocalization>(); }
	}

	public void UpdateTimer(int seconds)
	{
		Label.nonLocalizedText = TimeSpan.FromSeconds(seconds).ToStringStyle1();
	}
}
