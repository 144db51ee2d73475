using System;
using System.Collections.Generic;
using Zenmetor.Events;
#if UNITY_IOS
using Zenmetor.Store;
#endif
using Zenmetor.Platform;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.DomainDictionary;

namespace Zenmetor.ContractKiller3.Game
{
    public class ClientPlayRules : PlayRules
    {
        private Dictionary<WeaponType, int> _maxEvolvedWeaponTier = new Dictionary<WeaponType, int>();

        public ClientPlayRules( IReference iReference, StoreRules storeRules, GameState gameState, IPlayRulesCallbackReceiver callbackReceiver )
            : base( iReference, storeRules, gameState, callbackReceiver )
        {
        }

        protected override PersonalRules CreatePersonalRules()
        {
            return new ClientPersonalRules( this );
        }

        public override bool AddStoreItem( StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride )
        {
            EntityRef item = storeItem.item;

            bool result = base.AddStoreItem( storeItem, fromIap, withAnalytic, eventSource, sourceOverride );

            if ( item is PlayerWeaponRef )
            {
                if ( eventSource != EventSource.Store )
                {
                    Env.upsight.analytic.ECONOMY__EARN_WEAPON( storeItem );
                }
            }
            else if ( item is CurrencyRef )
            {
                Env.upsight.analytic.ECONOMY__CURRENCY_ADD( ( string )item.id, storeItem.Get_amount(), eventSource );
            }

            return result;
        }

        public override StoreItemRef GetStoreItemOf( InternedString id )
        {
            return Env.play.GetStoreItemFor( id );
        }

        public override void Cheat( Cheat cheat, System.DateTime now )
        {
            base.Cheat( cheat, now );

            if( cheat.addCurrency.count > 0 )
            {
                Env.upsight.analytic.ECONOMY__CURRENCY_ADD( cheat.addCurrency.item, cheat.addCurrency.count, "cheat", true );
            }
        }

        public override void FinishDuel( RewardData reward, bool offerVideoAvailable, System.DateTime now,
                                         List<StoreItemRef> droppedStoreItems )
        {
            string vaultCurrency = GetCurrencyRules().GetVaultCurrency();

            base.FinishDuel( reward, offerVideoAvailable, now, droppedStoreItems );

            Env.upsight.analytic.ECONOMY__CURRENCY_ADD( vaultCurrency, reward.ThirdCurrencyVault + reward.ThirdCurrencySupply, "pvp_mission", true );
        }

        public override void GiveReward( RewardRef reward, System.DateTime now, EventSource eventSource )
        {
            base.GiveReward( reward, now, eventSource );

            if ( reward != null && reward.currencies != null )
            {
                for ( int i = 0; i < reward.currencies.Count; i++ )
                {
                    var currency = reward.currencies[ i ];
                    Env.upsight.analytic.ECONOMY__CURRENCY_ADD( currency.currencyId, currency.amount, eventSource );
                }
            }
        }

        public override void OnPushNotificationsButtonPressed( long currencyAmount )
        {
            base.OnPushNotificationsButtonPressed( currencyAmount );
            Env.upsight.analytic.ECONOMY__CURRENCY_ADD( GetCurrencyRules().GetPushNotificationCurrency(), currencyAmount, "clan_push_notification", true );
        }

        public override void IncentivizedRateMe()
        {
            bool willReceiveReward = consts.prizedRateMeValue > 0 && !gameState.RatedOrDenied;

            base.IncentivizedRateMe();

            if( willReceiveReward )
            {
                Env.upsight.analytic.ECONOMY__CURRENCY_ADD( GetCurrencyRules().GetRateMeCurrency(), consts.prizedRateMeValue, "reward", false );
            }
        }

        public override void AddHCBySubs( int amount, System.DateTime now )
        {
            base.AddHCBySubs( amount, now );

            Env.upsight.analytic.ECONOMY__CURRENCY_ADD( GetCurrencyRules().GetSubscribersCurrency(), amount,
                                                        "subscriptions", true );
        }

        public override void GiveCVADoubleMissionReward( string missionId )
        {
            if ( gameState.doubleRewardCVAMissions != null &&
                 !gameState.doubleRewardCVAMissions.Contains( missionId ) )
            {
                return;
            }

            base.GiveCVADoubleMissionReward( missionId );

            MissionRef missionRef = reference.Find<MissionRef>( missionId );
            if ( missionRef != null && !missionRef.block_cva )
            {
                RewardRef reward = reference.Find<RewardRef>( missionRef.reward_id_win );

                if ( reward != null && reward.currencies != null )
                {
                    for ( int i = 0; i < reward.currencies.Count; i++ )
                    {
                        var currency = reward.currencies[ i ];

                        // doble reward of cash is discounted in difficulty
                        if ( currency.currencyId == GetCurrencyRules().GetSCCurrency().id )
                        {
                            Env.upsight.analytic.IncreaseDoubleRewardCash( currency.amount );
                        }
                        Env.upsight.analytic.ECONOMY__CURRENCY_ADD( currency.currencyId, currency.amount, "video",
                                                                    false );
                    }
                }
            }
        }

        public override void GiveUpsightReward( string product, int quantity, DateTime now )
        {
            EntityRef offer = Env.play.reference.Get<EntityRef>( product );
            if ( offer is CurrencyRef )
            {
                long amount = GetHCBonusesForVideoReward( quantity );

                HardCurrencyDialog.Create( (int)amount, () =>
                {
                    base.GiveUpsightReward( product, quantity, Env.serverTime.UtcNow );

                    Env.gameAnalytics.AD__AD_CONVERSION( (int)amount );

                    Env.upsight.analytic.ECONOMY__CURRENCY_ADD( product, amount, "video", false );
                } );
            }
            else if ( offer is CVAOfferRef )
            {
                var cvaOffer = offer as CVAOfferRef;
                Env.play.UpdateCVAOfferRewardData( cvaOffer );
                base.GiveUpsightReward( product, quantity, Env.serverTime.UtcNow );

                Env.gameAnalytics.AD__AD_CONVERSION( cvaOffer, "UPSIGHT" );

                if( cvaOffer is CVAFreeItemsRef ){
                    Env.play.ShowFreeItemsCVARewardDialog( cvaOffer, null );
                }
                else if( !string.IsNullOrEmpty( cvaOffer.rewardItemId ) ){
                    PlayNotInGameplay( () =>
                    {
                        CVAOfferDialog.Create( cvaOffer, CVAOfferDialog.DialogType.REWARD, null );
                    } );
                }
            }
            // no CGS call here
        }

        public override int GetMaxEvolvedWeaponTier( WeaponType weaponType )
        {
            int res;
            if ( _maxEvolvedWeaponTier.TryGetValue( weaponType, out res ) )
            {
                return res;
            }

            res = base.GetMaxEvolvedWeaponTier( weaponType );
            _maxEvolvedWeaponTier.Add( weaponType, res );

            return res;
        }

        public override void AssignWeaponUpgrade( string item_id, UpgradeType upgradeType, string upgrade_id )
        {
            if ( upgradeType == UpgradeType.weapon_parameter_evolution_tier )
            {
                PlayerWeaponRef weaponRef = reference.Get<PlayerWeaponRef>( item_id );
                _maxEvolvedWeaponTier.Remove( weaponRef.typeRef.weapon_type );
            }

            base.AssignWeaponUpgrade( item_id, upgradeType, upgrade_id );
        }

        private void PlayNotInGameplay( Action action )
        {
            new ActionSequence( new ActionTrigger( () => ScreensManager.Instance != null && Env.flags.Has( EnvFlags.SessionStarted ) &&
                                                         !Env.flags.Has( EnvFlags.GameplayRunning ) && ( Env.eliteModeTutorial == null || Env.eliteModeTutorial.CanShowDialogs ) ),
                                new ActionCall( action )
                ).Start();
        }
    }
}
