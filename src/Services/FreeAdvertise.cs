/*
 * Holds an md5 string and a list of FreeAdvertiseRef entries, plus two Source kinds.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class FreeAdvertise
	{
		public string md5;
		public List<FreeAdvertiseRef> refs;

		public enum Source
		{
			GetMore,
			WatchVideo
		}
	}
}
