/*
 * Applies one color to every widget in the list; an unassigned list makes SetColor do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class UIColoredWidgetsGroup : MonoBehaviour
	{
		public List<UIWidget> widgetsGroup;

		public void SetColor(Color newColor)
		{
			if(widgetsGroup == null)
			{
				return;
			}

			for(var i = 0; i < widgetsGroup.Count; i++)
			{
				widgetsGroup[i].color = newColor;
			}
		}
	}
}
