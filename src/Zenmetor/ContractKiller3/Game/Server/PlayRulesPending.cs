using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// TEMPORARY (issue 8): stands for PlayRules.RefreshSubs, which PlayRules.cs does not hold yet;
	/// delete this file once PlayRules has it (the instance method then wins).
	/// </summary>
	public static class PlayRulesPending
	{
		/// <summary>
		/// Each renewed product's subscription is held from now on.
		/// </summary>
		public static void RefreshSubs(this PlayRules rules, List<SubscriptionRenewal> renewals, DateTime now)
		{
			foreach (var renewal in renewals)
			{
				if (!rules.gameState.subscriptions.Exists(s => s.productId == renewal.productId))
					rules.gameState.subscriptions.Add(new SubscriptionState { productId = renewal.productId });
			}
		}
	}
}
