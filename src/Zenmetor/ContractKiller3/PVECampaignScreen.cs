using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The campaign's screen: the chapter selected; the callback given to Init runs once the
	/// screen has started.
	/// </summary>
	public class PVECampaignScreen : UnityEngine.MonoBehaviour
	{
		private Action<PVECampaignScreen> _onReady;

		public ChapterRef selectedChapter { get; private set; }

		public void Init(Action<PVECampaignScreen> onReady)
		{
			_onReady = onReady;
		}

		public void SelectChapter(ChapterRef chapter, bool animated)
		{
			selectedChapter = chapter;
		}

		private void Start()
		{
			LangUtils.InvokeEvent(_onReady, this);
		}
	}
}
