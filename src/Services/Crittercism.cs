/*
 * Starts Zenmetor.Crittercism reporting once an environment result enables it, then forwards the
 * user id and breadcrumbs such as suspend and resume; all of these are ignored until it is
 * initialised. StartUp and ShutDown pair the subscription to Env.referenceAssigned, which
 * refreshes a throttle flag that suppresses breadcrumbs.
 */
using UnityEngine;
using Zenmetor.UnityBuildSystem;

namespace Services
{
	public class Crittercism : Service
	{
		const string REF_KEY_CRITTERCISM_BREADCRUMBS_THROTTLE = "crittercism_breadcrumbs_throttle";
		bool _inited = false;
		string _appId;
		bool _breadcrumbsThrottled = false;
		
		public Crittercism()
		{
		}
		
		public void UpdateState(DCPGetEnvironment.Result result) 
		{
			// Runs once: later results cannot re-initialise, change the app id or turn reporting
			// off.
			if (_inited == false && result.environmentState.crittercismEnabled == true)
			{
				_inited = true;
				_appId = result.environmentState.crittercismAppId;
				Zenmetor.Crittercism.Crittercism.Init(_appId);
				Zenmetor.Crittercism.Crittercism.SetValue(BuildInfo.buildTag, "BuildType");
				Zenmetor.Crittercism.Crittercism.SetValue(result.environmentState.envId, "Environment");

				LeaveBreadcrumb("crittercism_inited");
			}
		}
		
		public void SetTelbeToUserId(string userId)
		{
			if (_inited)
			{
				Zenmetor.Crittercism.Crittercism.SetUsername(userId);
			}
		}
		
		public override void StartUp()
		{
			base.StartUp();

			Env.referenceAssigned += SetBreadcrumbsTrottle;
		}
		
		public override void ShutDown()
		{
			base.ShutDown();	

			// Unsubscribes the same handler that StartUp added.
			Env.referenceAssigned -= SetBreadcrumbsTrottle;
		}

		
		public override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);
			LeaveBreadcrumb(pause ? "suspend": "resume");
		}

		public string GetAppId()
		{
			// Returns "disabled" until UpdateState has initialised.
			return _inited ? _appId : "disabled";
		}
		
		public void LeaveBreadcrumb(string bc)
		{
			if (!_breadcrumbsThrottled && _inited)
				Zenmetor.Crittercism.Crittercism.LeaveBreadcrumb(bc);
		}

		void SetBreadcrumbsTrottle()
		{
			// A missing key defaults to false, which leaves breadcrumbs on.
			_breadcrumbsThrottled = Zenmetor.ContractKiller3.Model.RefUtils.GetBoolOrDefault(Env.play.reference, REF_KEY_CRITTERCISM_BREADCRUMBS_THROTTLE, false);
		}
	}
}
