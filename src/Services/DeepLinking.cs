/*
 * Once StartProcessing enables it, Update polls Env.deepLinkURL every frame. A non-empty URL is
 * parsed into its "screen" and "select" query values and stored, but only if CanReactToDeepLinking
 * allows it, and the global URL is cleared either way. A caller checks HaveLink and then calls
 * ProcessLink. ProcessLink reports analytics and dispatches the screen value through the
 * ScreenActions table to a handler, which opens a store, campaign, PvP, offer wall or bank view.
 * Store handlers check the referenced item or category against reference data and return quietly
 * on any failed check; mbox and pack links fall back to the deals category.
 */
using Zenmetor.ContractKiller3;
using System.Collections.Generic;
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Services
{
    public class DeepLinking : Service
    {
        const string SCREEN_KEY = "screen";
        const string SELECT_KEY = "select";
        const string CATEGORY_DEALS = "deals";

        /// <summary>
        /// Starts false; only StartProcessing sets it, and nothing here sets it back.
        /// </summary>
        bool _enabled;
        /// <summary>
        /// A null value means no pending link.
        /// </summary>
        string _screen;
        string _select;

        public DeepLinking()
        {
        }

        /// <summary>
        /// Keys are "screen" values and handlers receive the "select" value; the pvp, offerwall and
        /// bank handlers ignore it. Lookup uses the default ordinal, case-sensitive comparer.
        /// </summary>
        static Dictionary<string, Action<string>> ScreenActions = new Dictionary<string, Action<string>>
            {
                { "weapon", OnWeaponLink },
                { "campaign", OnCampaignLink },
                { "mbox", OnMBoxLink },
                { "pack", OnPackLink },
                { "pvp", OnPVPLink },
                { "category", OnStoreCategory },
                { "categorycraft", OnStoreCraftCategory },
                { "offerwall", OnOpenOfferWall },
                { "bank", OnOpenBank }
            };

        public void StartProcessing()
        {
            _enabled = true;
        }

        public bool HaveLink
        {
            get { return _screen != null; }
        }

        public void ProcessLink()
        {
            ProcessLink( _screen, _select );
            // Clearing after dispatch stops the same link from being handled twice. Check HaveLink
            // first: with a null screen, the dictionary lookup throws.
            _screen = _select = null;
        }

        public override void StartUp()
        {
            base.StartUp();
            Init();
        }

        public override void Update()
        {
            if ( _enabled )
            {
                CheckForURL();
            }
        }
        
        void Init()
        {
        }

        void CheckForURL()
        {
            string url = Env.deepLinkURL;
            // The URL is cleared even when the link was rejected, so a refused link is dropped
            // rather than retried.
            if ( url != null && !string.IsNullOrEmpty( url ) )
            {
                Debug.Log( "DDD: CheckForURL " + url );
                ProcessUrl( url );
                Zenmetor.DeepLinking.Clear();
                Env.deepLinkURL = string.Empty;
            }
        }

        public void ProcessUrl( string url )
        {
            if ( CanReactToDeepLinking() )
            {
                // A new accepted URL overwrites any pending link that has not yet been processed.
                ParseUrl( url );
            }
        }

        void ParseUrl( string url )
        {
            // The success flag is ignored. A URL without a screen value leaves _screen null, so
            // HaveLink stays false, and a missing select leaves _select null.
            GetLinkFromUrl( url, out _screen, out _select );
        }

        /// <summary>
        /// Returns true while play data or reference data is missing. Once they exist, links are
        /// refused during a tutorial, during active gameplay, or while screen switching is
        /// disabled.
        /// </summary>
        static bool CanReactToDeepLinking()
        {
            if ( Env.play != null && Env.play.reference != null )
            {
                if ( Env.tutorial != null )
                {
                    return false;
                }

                if ( GameplayController.isGameplayActive )
                {
                    return false;
                }

                if ( ScreensManager.Instance != null && !ScreensManager.Instance.IsSwitchEnabled )
                {
                    return false;
                }
            }
            return true;
        }

        static void ProcessLink( string screen, string select )
        {
            // Analytics is sent before the lookup, so unknown screen values are reported too.
            Env.gameAnalytics.deepLinking.Process( screen, select );

            Action<string> actionByScreen;
            if ( ScreenActions.TryGetValue( screen, out actionByScreen ) )
            {
                actionByScreen( select );
            }
        }

        static bool IsInMenu()
        {
            return ScreensManager.Exists();
        }

        static void OnWeaponLink( string weaponStoreId )
        {
            OpenWeaponStoreWithStoreItemId( weaponStoreId );
        }

        /// <summary>
        /// Every check must pass: the store item exists, it holds a player weapon, it has a
        /// category, that category is in the store, and the item is not hidden.
        /// </summary>
        static void OpenWeaponStoreWithStoreItemId( string storeItemId )
        {
            StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>( storeItemId );
            if ( storeItemRef == null )
            {
                return;
            }

            PlayerWeaponRef weaponRef = storeItemRef.item as PlayerWeaponRef;
            if ( weaponRef == null )
            {
                return;
            }

            CategoryRef category = Env.play.GetItemCategory( storeItemRef );
            if ( category == null )
            {
                return;
            }
            if ( !category.in_store )
            {
                return;
            }
            if ( Env.play.IsHiddenInStore( storeItemRef ) )
            {
                return;
            }
            // The first lambda picks the category, and the second selects by the weapon's own id
            // rather than by the store item id.
            ScreensManager.Instance.SwitchTo<StoreScreen>( s => 
                { StoreScreen.SetupAsDefault( category.id ); },
                s => { s.SelectAfterUpdate( weaponRef.id ); } );
        }

        static void OnCampaignLink( string chapterId )
        {
            ChapterRef chapterRef = Env.play.reference.Get<ChapterRef>( chapterId );
            if ( chapterRef == null )
            {
                return;
            }

            ScreensManager.Instance.SwitchTo<PVECampaignScreen>( ( PVECampaignScreen s ) =>
                {
                    s.Init( c => { c.SelectChapter( chapterRef, true ); } );
                } );
        }

        static void OnPVPLink( string pvp )
        {
            // Skips the switch when the PvP landing screen is already showing.
            if ( !( ScreensManager.Instance.GetCurrentScreen() is PVPLandingScreen ) )
            {
                ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
            }
        }

        static void OnStoreCategory( string categoryId )
        {
            SelectCategory( categoryId, false );
        }

        static void OnStoreCraftCategory( string categoryId )
        {
            SelectCategory( categoryId, true );
        }

        /// <summary>
        /// The craft flag only chooses between the craft and default store setups for the same
        /// category checks.
        /// </summary>
        static void SelectCategory( string categoryId, bool craft )
        {
            CategoryRef category = Env.play.reference.Get<CategoryRef>( categoryId );
            if ( category == null )
            {
                return;
            }
            if ( !category.in_store )
            {
                return;
            }
            ScreensManager.Instance.SwitchTo<StoreScreen>( (StoreScreen s) =>
                {
                    if ( craft )
                    {
                        StoreScreen.SetupAsCraft( category.id );
                    }
                    else
                    {
                        StoreScreen.SetupAsDefault( category.id );
                    }
                } );
        }

        static void OnMBoxLink( string mboxStoreId )
        {
            if ( !LinkStoreItem( mboxStoreId ) )
            {
                OpenDealsCategoryScreen();
            }
        }

        static void OnPackLink( string packStoreId )
        {
            if ( !LinkStoreItem( packStoreId ) )
            {
                OpenDealsCategoryScreen();
            }
        }

        /// <summary>
        /// Same checks as the weapon link but for any item type, selecting by store item id.
        /// Returning false lets mbox and pack links fall back to the deals category.
        /// </summary>
        static bool LinkStoreItem( string storeItemId )
        {
            StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>( storeItemId );
            if ( storeItemRef == null )
            {
                return false;
            }

            CategoryRef category = Env.play.GetItemCategory( storeItemRef );
            if ( category == null )
            {
                return false;
            }
            if ( !category.in_store )
            {
                return false;
            }
            if ( Env.play.IsHiddenInStore( storeItemRef ) )
            {
                return false;
            }
            ScreensManager.Instance.SwitchTo<StoreScreen>( (StoreScreen s) => { StoreScreen.SetupAsDefault( category.id ); },
                                                         (StoreScreen s) => { s.SelectStoreItemAfterUpdate( storeItemId ); } );
            return true;
        }

        static void OpenDealsCategoryScreen()
        {
            // If the deals category is not found, no screen is opened at all.
            CategoryRef category = Env.play.reference.Find<CategoryRef>( CATEGORY_DEALS );
            if ( category != null )
            {
                ScreensManager.Instance.SwitchTo<StoreScreen>( (StoreScreen s) => { StoreScreen.SetupAsDefault( category.id ); } );
            }
        }

        private static void OnOpenOfferWall( string offerWall )
        {
            // The flag is set before the free-credits launch.
            Env.isOfferWallOpened = true;
            AAds_Wrapper.Instance.LaunchFreeCredits();
        }

        private static void OnOpenBank( string bank )
        {
            // The bank dialog is created only through the connection check wrapper.
            Env.play.CheckConnectionAndInvoke( () => { BankDialog.Create(); } );
            return;
        }

        /// <summary>
        /// Returns true only when both keys are present. Example: a query of "?screen=pvp" gives
        /// screen "pvp", select null and false.
        /// </summary>
        public static bool GetLinkFromUrl( string url, out string screen, out string select )
        {
            bool found = true;
            Dictionary<string, string> reqParams = DeepLinking.GetRequestParametersFromULR( url );

            found &= reqParams.TryGetValue( SCREEN_KEY, out screen );
            found &= reqParams.TryGetValue( SELECT_KEY, out select );

            return found;
        }

        public static Dictionary<string, string> GetRequestParametersFromULR( string url )
        {
            Dictionary<string, string> requestParameters = new Dictionary<string, string>();
            // Element 0, the text before the first separator, is skipped. Example:
            // "x?screen=bank&select=main" yields screen=bank and select=main. Pieces without '='
            // are dropped, "a=b=c" keeps only "b", later duplicates overwrite earlier ones, and
            // values are not URL-decoded.
            string[] args = url.Split( new char[] { '?', '&' } );
            for ( int i = 1 ; i < args.Length ; ++i )
            {
                string[] param = args[ i ].Split( new char[] { '=' } );
                if ( param.Length > 1 )
                {
                    requestParameters[ param[ 0 ] ] = param[ 1 ];
                }
            }
            return requestParameters;
        }

        /// <summary>
        /// Logger registered under the name "DeepLinking".
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName( "DeepLinking" );
            }
        }
    }
}
