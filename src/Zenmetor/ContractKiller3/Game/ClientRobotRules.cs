/*
 * Finds robot evolution steps. The next step is indexed by the robot's inventory level plus one,
 * and the last step is the end of the list. Equip sends an equip command to the server with no
 * callback.
 */
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.PlayerAccounts;

namespace Zenmetor.ContractKiller3.Game
{
    public class ClientRobotRules
    {
        private readonly GameState _gameState;
        private readonly IReference _reference;

        public ClientRobotRules( GameState gameState, IReference reference )
        {
            _gameState = gameState;
            _reference = reference;
        }

        /// <summary>
        /// Example: with 3 evolves at level 1, index 2 is returned; at level 2, 3 &gt;= 3 gives
        /// null, meaning fully evolved.
        /// </summary>
        public RobotEvolveRef GetNxtEvolveRef( RobotRef robotRef )
        {
            if ( robotRef.robotEvolves.Count == 0 )
            {
                return null;
            }
            int nextLevel = _gameState.Inventory.GetRobotLevel( robotRef.id ) + 1;

            if( nextLevel >= robotRef.robotEvolves.Count ){
                return null;
            }

            return robotRef.robotEvolves[ nextLevel ];
        }

        public static RobotEvolveRef GetMaxEvolveRef( RobotRef robotRef )
        {
            if ( robotRef.robotEvolves.Count == 0 )
            {
                return null;
            }

            return robotRef.robotEvolves[ robotRef.robotEvolves.Count - 1 ];
        }

        public static void Equip( string robotId, string slotId )
        {
            Env.cgs.SendCmd_equipRobot( new EquipRobotCmdParams { robotId = robotId, slotId = slotId }, null );
        }
    }
}
