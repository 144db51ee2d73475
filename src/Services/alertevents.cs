/*
 * Holds messaging alerts and an md5 string, both starting empty rather than null.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Services
{
	public class AlertEvents
	{
		public string md5;
		public List<MessagingAlertRef> alerts;

		public AlertEvents()
		{
			md5 = String.Empty;
			alerts = new List<MessagingAlertRef>();
		}
	}
}
