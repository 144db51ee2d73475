using Zenmetor.ContractKiller3.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    using Zenmetor.ContractKiller3.Game;
    using UnityEngine;
    using Zenmetor.ContractKiller3.Model.ClanWars;
    using Zenmetor.ContractKiller3.Model;

    [RequireComponent(typeof(FollowTransform))]
    public class MapPreviewEntranceMarker : NGUIElement
    {
        private FollowTransform _follow;

        /// <summary>
        /// The FollowTransform is fetched on the first call and cached. RequireComponent on the
        /// class guarantees the lookup finds one.
        /// </summary>
        public void Init(Transform entranceTransform, Camera mapPreviewCamera)
        {
            if (_follow == null)
                _follow = gameObject.GetComponent<FollowTransform>();

            _follow.target = entranceTransform;
            _follow.targetCamera = mapPreviewCamera;
        }

        /// <summary>
        /// Resets the follow state on deactivation. The null check covers a marker deactivated
        /// before Init ever ran.
        /// </summary>
        override protected void OnDeactivate()
        {
            base.OnDeactivate();
            if (_follow != null)
                _follow.Reset();
        }
	}
}
