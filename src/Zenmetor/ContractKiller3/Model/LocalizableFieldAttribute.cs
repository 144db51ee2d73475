/*
 * Marks fields and properties as localizable; the attribute itself carries no data.
 */
using System;
namespace Zenmetor.ContractKiller3.Model
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class LocalizableFieldAttribute : Attribute
	{
	}
}
