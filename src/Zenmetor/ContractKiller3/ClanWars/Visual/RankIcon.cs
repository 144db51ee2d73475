using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    using UnityEngine;
    
    [RequireComponent(typeof(UISprite))]
    public class RankIcon : MonoBehaviour
    {
        private UISprite _sprite;

        /// <summary>
        /// Init can run before Awake (for example on an inactive object), so the getter fetches the
        /// sprite itself.
        /// </summary>
        public UISprite uiSprite 
        {
            get
            {
                if (_sprite == null)
                    _sprite = GetComponent<UISprite>();
                return _sprite;
            }
        }

        public void Init(ClanMemberState.Rank rank)
        {
            string sprite = null;
            switch(rank)
            {
                case ClanMemberState.Rank.ClanLeader:
                    sprite = "cell_rang_icon_leader";
                    break;
                case ClanMemberState.Rank.Member:
                    sprite = "cell_rang_icon_member";
                    break;
                case ClanMemberState.Rank.Officer:
                    sprite = "cell_rang_icon_officer";
                    break;
            }
            // The sprite may change size, so the widget is invalidated and its anchors reset to
            // lay out the new dimensions.
            uiSprite.SetSpriteAndResize(sprite);
            uiSprite.Invalidate(true);
            uiSprite.ResetAnchors();
        }

        private void Awake()
        {
            if (_sprite == null)
                _sprite = GetComponent<UISprite>();
        }
    }
}
