using System;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Marks a string field that holds a JSON list of ItemType records, read with RefUtils.ReadAll.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ConvertedListAttribute : Attribute
	{
		public ConvertedListAttribute(Type itemType)
		{
		}
	}
}
