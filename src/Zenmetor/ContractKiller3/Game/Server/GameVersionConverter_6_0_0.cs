/*
 * Moves completed missions from the old CompletedMissions_02 list into a set of plain mission ids
 * and a map from repeatable mission ids to their completion times. It then records the last
 * completed mission and empties the old list.
 */
using System;
using System.Collections.Generic;
using VersionSupport;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_6_0_0 : IGameVersionConverter
	{
		public GameState Convert( GameState gameState, IReference reference )
		{
            PlayerData playerData = gameState.PlayerData;

            // move complete missions from old field into new fields
            playerData.CompletedMissions = new HashSet<string>();
            // Both new collections are replaced outright, so anything already in them is dropped
            // before they are refilled.
            playerData.CompletedRepeatableMissions = new Dictionary<string, DateTime>();

            if (playerData.CompletedMissions_02 != null)
            {
                for (int i = 0; i < playerData.CompletedMissions_02.Count; i++)
                {
                    CompletedMissionData missionData = playerData.CompletedMissions_02[i];
                    var repeatableMissionData = missionData as CompletedRepeatableMissionData;
                    if ( repeatableMissionData != null )
                    {
                        // Dictionary.Add throws on a repeated repeatable id, while the set simply
                        // ignores a repeated plain id.
                        playerData.CompletedRepeatableMissions.Add(repeatableMissionData.Id, repeatableMissionData.CompletionTime);
                    }
                    else
                    {
                        playerData.CompletedMissions.Add(missionData.Id);
                    }
                    
                }
            }

            // populating last mission completed - to handle this for old clients
            if (playerData.CompletedMissions_02 != null && playerData.CompletedMissions_02.Count > 0)
            {
                // supposed to stop when encountering first not walled garden mission
                for (var i = playerData.CompletedMissions_02.Count - 1; i >= 0; i--)
                {
                    // Walks backward from the newest entry. If every entry is a
                    // PVPWalledGardenBotRef, LastMissionCompleted keeps its previous value.
                    MissionRef mission = reference.Get<MissionRef>(playerData.CompletedMissions_02[i].Id);
                    if (!(mission is PVPWalledGardenBotRef))
                    {
                        playerData.LastMissionCompleted = mission.id;
                        break;
                    }
                }
            }
            else
            {
                playerData.LastMissionCompleted = string.Empty;
            }

            // Clearing waits until here because the backward walk above still reads the old list.
            if (playerData.CompletedMissions_02 != null)
            {
                playerData.CompletedMissions_02.Clear();
            }

			return gameState;
		}
	}
}
