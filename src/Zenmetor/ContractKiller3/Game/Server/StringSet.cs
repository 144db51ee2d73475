/*
 * A HashSet of strings under its own name, adding no members.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class StringSet : HashSet<string>
	{
	}
}
