/*
 * Checks whether a client GameState and a server GameState match by encoding both to JSON and
 * comparing the text. Before encoding, both inventories are sorted by id, and three server fields
 * are copied onto the client so they never count as a difference. Both states are changed in
 * place. On a mismatch, both JSON texts are written to files in Unity's temporary cache folder.
 */
using System.IO;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Game.Master;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Instances;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using UnityEngine;
namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class StateComparator
	{
		private const string CLIENT_STATE_FILENAME = "unsynced_CLIENT_State.txt";
		private const string SERVER_STATE_FILENAME = "unsynced_SERVER_State.txt";

		public static bool CompareStates (GameState clientState, GameState serverState)
		{
			PrepareStateS (clientState, serverState);
			string clientStateStringed = JSONCodec.Encode (clientState, true);
			string serverStateStringed = JSONCodec.Encode (serverState, true);
			bool states_are_identical = clientStateStringed == serverStateStringed;
			if (!states_are_identical) {
				SaveStates (clientStateStringed, serverStateStringed);
			}
			return states_are_identical;
		}

		private static void PrepareStateS (GameState clientState, GameState serverState)
		{
			PrepareState (clientState);
			PrepareState (serverState);

			clientState.PlayerData.LastLeaderboardSync = serverState.PlayerData.LastLeaderboardSync;
			clientState.LastPlayedMissionID = serverState.LastPlayedMissionID;
			clientState.ActiveMissionID = serverState.ActiveMissionID;
		}
				
		private static void PrepareState (GameState state)
		{
			state.Inventory.SortById ();
		}

		private static void SaveStates (string clientStateStringed, string serverStateStringed)
		{
			// CreateText overwrites any earlier file, so only the latest mismatch is kept.
			using (StreamWriter output_file = File.CreateText (Application.temporaryCachePath + "/"+ CLIENT_STATE_FILENAME))
			{
				output_file.WriteLine (clientStateStringed);
			}

			using (StreamWriter output_file = File.CreateText (Application.temporaryCachePath + "/"+ SERVER_STATE_FILENAME))
			{
				output_file.WriteLine (serverStateStringed);
			}
		}
	}
}
