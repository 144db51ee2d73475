/*
 * Adds nothing to ProgressDot; it only fixes the dot element type to Transform.
 */
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BankDot : ProgressDot<Transform>
	{
		
	}
}
