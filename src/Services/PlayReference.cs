using System;
using System.IO;
using Zenmetor.AOps;
using Zenmetor.AOps.OperationBase;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Play's reference part: the catalogue is assigned from the reference data, then every record
	/// is linked to it (CacheReference) and refreshed (Refresh).
	/// </summary>
	public partial class Play : Service
	{
		/// <summary>
		/// Raises Env.referenceAssigned once the data is in; a stream that cannot be read fails
		/// the operation and leaves the reference as it was.
		/// </summary>
		public IOperation AssignReference(Stream data)
		{
			try
			{
				reference = Reference.Load(data);
			}
			catch (Exception ex)
			{
				return new Completed(ex);
			}

			LangUtils.InvokeEvent(Env.referenceAssigned);
			return new Completed(null);
		}

		public IOperation CacheAllReferences()
		{
			return ForEachRecord(record => record.CacheReference(reference));
		}

		public IOperation RefreshAllReferences()
		{
			return ForEachRecord(record =>
			{
				var overridable = record as IOverridableRef;
				if (overridable != null)
					overridable.Refresh();
			});
		}

		/// <summary>
		/// Drops the records' caches and the catalogue.
		/// </summary>
		public void ResetReference()
		{
			if (reference != null)
				foreach (var record in ((Reference)reference).records)
					record.ClearCache();
			reference = null;
		}

		/// <summary>
		/// Drops the rules and the player's state with them.
		/// </summary>
		public void Reset()
		{
			rules = null;
		}

		private IOperation ForEachRecord(Action<EntityRef> action)
		{
			try
			{
				foreach (var record in ((Reference)reference).records)
					action(record);
			}
			catch (Exception ex)
			{
				return new Completed(ex);
			}
			return new Completed(null);
		}

		/// <summary>
		/// An operation already finished with the outcome given.
		/// </summary>
		private class Completed : OperationBase
		{
			public Completed(Exception ex)
			{
				FinishWithException(ex);
			}

			protected override void CancelImplementation()
			{
			}
		}
	}
}
