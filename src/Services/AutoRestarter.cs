/*
 * Sets Env.shouldSoftRestart once the play state is loaded and the game has started, in three
 * cases. The device stays offline outside gameplay for a configured time, which dispatches a
 * restart-type network error dialog. The telbeto connection comes back after a disconnect. Or the
 * app resumes after being idle longer than the menu or gameplay timeout. Idle time runs from the
 * later of the last telbeto heartbeat and the last game-state request, measured against
 * approximate server UTC. StartUp reads the three thresholds from reference data and subscribes to
 * the disconnect event, and ShutDown unsubscribes.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class AutoRestarter : Service
    {
        private float _deltaToRestartInMenu;
        private float _deltaToRestartInGameplay;
        private float _deltaToCheckNetwork;
        /// <summary>
        /// Offline countdown in seconds of real time; zero means no countdown is running.
        /// </summary>
        private float _noInternetTime;
        /// <summary>
        /// Set by the disconnect event and cleared either when the reconnect check runs or while
        /// play has not started.
        /// </summary>
        private bool _telbetoDisconnected;

        private ActionSequence _checkNetwork;

        public AutoRestarter()
        {
        }

        public override void StartUp()
        {
            base.StartUp();

            _deltaToRestartInMenu     = RefUtils.GetFloat( Env.play.reference, "seconds_in_pause_to_restart_menu" );
            _deltaToRestartInGameplay = RefUtils.GetFloat( Env.play.reference, "seconds_in_pause_to_restart_game" );
            _deltaToCheckNetwork      = RefUtils.GetFloat( Env.play.reference, "seconds_in_menu_to_restart_popup" );

            _noInternetTime = 0;
            _telbetoDisconnected = false;

            Env.telbeto.OnTelbeToDisconnect += Handle_TelbetoDisconnect;
        }

        public override void ShutDown()
        {
            base.ShutDown();
            Env.telbeto.OnTelbeToDisconnect -= Handle_TelbetoDisconnect;
        }

        private void Handle_TelbetoDisconnect()
        {
            _telbetoDisconnected = true;
        }

        public override void Update()
        {
            // Until play is loaded and started, both the countdown and the disconnect flag are
            // reset, so an earlier disconnect or offline spell cannot trigger anything later.
            if( !Env.flags.Has( EnvFlags.PlayStateLoaded ) || !Env.flags.Has( EnvFlags.GameStarted ) )
            {
                _noInternetTime = 0;
                _telbetoDisconnected = false;
                return;
            }

            // Example: with a 30 second threshold the countdown starts at 30 and the dialog is
            // dispatched after about 30 seconds of real time without a connection.
            if ( _noInternetTime > 0 )
            {
                _noInternetTime -= Env.realTime.Delta;

                if ( _noInternetTime <= 0 )
                {
                    _noInternetTime = 0;

                    NetworkErrorDesc desc = new NetworkErrorDesc();
                    desc.caption = Zenmetor.Localization.Strings.GetParticularString( "Dialog caption for network error",
                                                                                 "Cannot Connect to Server" );
                    desc.message = Zenmetor.Localization.Strings.GetParticularString( "Dialog message for network error",
                                                                                 "Please check your internet connection, then restart the game" );
                    desc.printoutUI   = new OperationError().GetPrintoutForUI();
                    desc.dialogType   = ErrorDialogType.Restart;

                    // Restart is handed to the watchdog as the dialog's callback; no restart is
                    // requested directly here.
                    Env.networkWatchdog.ErrorDispatch( desc, Restart );
                }
            }

            // Any status other than Offline cancels the countdown. While still offline, a
            // countdown that just reached zero is started again in the same frame, so the dialog
            // can be dispatched once per interval.
            if ( Zenmetor.Platform.Networking.connectionStatus != Zenmetor.Platform.Networking.InternetConnectionStatus.Offline )
            {
                _noInternetTime = 0;
            }
            else if ( _noInternetTime <= 0 && !Zenmetor.ContractKiller3.GameplayController.Present )
            {
                _noInternetTime = _deltaToCheckNetwork;
            }

            if( _telbetoDisconnected )
            {
                // The flag is cleared before the restart check, so each disconnect leads to at
                // most one check, even when TryRestartApp declines.
                if( Env.telbeto.IsConnectionEstablished() )
                {
                    _telbetoDisconnected = false;
                    TryRestartApp();
                }
            }
        }
        
        public override void OnApplicationPause( bool pause )
        {
            if( pause )
            {
                return;
            }

            // On resume, either a restart is requested or playhaven is told about a game launch,
            // never both.
            if( TryRestartApp() )
            {
                return;
            }

            Env.playhaven.GameLaunch();
        }

        private bool TryRestartApp()
        {
            // The idle limit depends on whether gameplay is present: the menu value applies
            // outside gameplay and the gameplay value inside it.
            float timeout = !GameplayController.Present ?
                _deltaToRestartInMenu : _deltaToRestartInGameplay;

            if( Env.flags.Has( EnvFlags.PlayStateLoaded ) && Env.flags.Has( EnvFlags.GameStarted ) &&
                GetNotActiveTime() > timeout )
            {
                Restart();
                return true;
            }

            return false;
        }

        private void Restart()
        {
            // Only raises the flag; nothing in this class performs the restart itself.
            Env.shouldSoftRestart = true;
        }

        private float GetNotActiveTime()
        {
            // lastHeartBeatTime is nullable, and a lifted comparison with null is false, so with
            // no heartbeat the request time is used. Example: heartbeat at 100 s, request at 95 s,
            // now 160 s gives 60 idle seconds.
            var lastPlayTime = ( Env.telbeto.lastHeartBeatTime > Env.play.rules.gameState.lastRequestTime ) ?
                    Env.telbeto.lastHeartBeatTime.Value : Env.play.rules.gameState.lastRequestTime;

            return (float)( Env.serverTime.ApproximatelyUtcNow - lastPlayTime ).TotalSeconds;
        }
    }
}
