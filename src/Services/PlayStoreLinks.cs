using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Play's store lookups for the links into the store, and the connection check before a
	/// screen that needs the back end.
	/// </summary>
	public partial class Play
	{
		public CategoryRef GetItemCategory(StoreItemRef storeItem)
		{
			return reference.Find<CategoryRef>(storeItem.Get_category_id());
		}

		public bool IsHiddenInStore(StoreItemRef storeItem)
		{
			return storeItem.Get_hidden();
		}

		/// <summary>
		/// Runs the action when online; offline, the network-error dialog is shown instead.
		/// </summary>
		public void CheckConnectionAndInvoke(Action action)
		{
			if (Zenmetor.Platform.Networking.connectionStatus == Zenmetor.Platform.Networking.InternetConnectionStatus.Offline)
			{
				NetworkErrorDesc desc = new NetworkErrorDesc();
				desc.caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network error", "Cannot Connect to Server");
				desc.message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Please check your internet connection, then restart the game");
				desc.printoutUI = new OperationError().GetPrintoutForUI();
				desc.dialogType = ErrorDialogType.Close;
				Env.networkWatchdog.ErrorDispatch(desc, null);
				return;
			}
			action();
		}
	}
}
