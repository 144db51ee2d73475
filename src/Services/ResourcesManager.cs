/*
 * Loads a fixed list of assets by Resources path, currently one Texture2D atlas, and unloads them
 * with Resources.UnloadAsset before gameplay. PrepareForMenu loads them back. Both methods are
 * coroutines that yield frames between steps.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Services
{
    public class ResourcesManager : Service
    {
        private readonly Dictionary<System.Type, string> _unloadedInGamePlayAssets = new Dictionary<System.Type, string>
        {
            { typeof( Texture2D ), "Atlases/AtlasMenu/AtlasMenu" },
        };

        public ResourcesManager()
        {
        }

        public IEnumerator UnloadForGameplay()
        {
            // The assets are loaded first so there are object references to pass to UnloadAsset.
            List<Object> objects = Load();

            // The UI cache is cleared only when the current quality setting asks for it, followed
            // by a 0.3 second wait.
            if ( Env.qualitySettings.Quality.currentQuality.cleanOnLevelLoad )
            {
                Zenmetor.ContractKiller3.UIElement.manager.ClearCache( true );
                yield return new WaitForSeconds( 0.3f );
            }

            // Unloading always waits at least one frame.
            yield return null;
            Unload( objects );
        }

        public IEnumerator PrepareForMenu()
        {
            // The loaded objects are discarded; the load alone brings the atlas back.
            Load();
            yield return YieldWaiters.WaitForEndOfFrame;
        }

        private void Unload( List<Object> objects )
        {
            foreach( Object obj in objects )
            {
                Resources.UnloadAsset( obj );
            }
        }

        private List<Object> Load()
        {
            List<Object> objects = new List<Object>();

            foreach ( KeyValuePair<System.Type, string> item in _unloadedInGamePlayAssets )
            {
                objects.Add( Resources.Load( item.Value, item.Key ) );
            }

            return objects;
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName( "ResourcesManager" );
            }
        }
    }
}
