/*
 * Upgrades a saved GameState by walking a chain of version steps, each step applying one
 * converter, until the state's version has no further step. Conversions maps a version to the next
 * one, and Converters maps that next version to the object that produces it, so every target in
 * Conversions needs a matching key in Converters.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using VersionSupport;
using Zenmetor.Plugins.AStory.BugReporting;
using Zenmetor.StringInterning;
using LZ4Sharp;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class GameStateVersioning
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GameStateVersioning");
			}
		}

		public const string VERSION_0_2_0 = "0.2.0";
		public const string VERSION_0_3_0 = "0.3.0";
		public const string VERSION_0_4_0 = "0.4.0";

		public const string VERSION_0_4_1 = "0.4.1";

		public const string VERSION_1_0_0 = "1.0.0";
		public const string VERSION_1_0_1 = "1.0.1";
		public const string VERSION_1_1_0 = "1.1.0";
		public const string VERSION_1_2_0 = "1.2.0";
		public const string VERSION_2_0_0 = "2.0.0";
		public const string VERSION_3_0_0 = "3.0.0";
		public const string VERSION_3_1_0 = "3.1.0";
		public const string VERSION_4_0_0 = "4.0.0";
		public const string VERSION_4_0_1 = "4.0.1";
		public const string VERSION_5_0_0 = "5.0.0";
		public const string VERSION_5_0_2 = "5.0.2";
		public const string VERSION_6_0_0 = "6.0.0";

        #region CKM
		public const string VERSION_1_0_0_MI5 = "1.0.0.mi5";
		public const string VERSION_1_0_1_MI5 = "1.0.1.mi5";
		public const string VERSION_1_0_3_MI5 = "1.0.3.mi5";
		public const string VERSION_1_1_0_MI5 = "1.1.0.mi5";
		#endregion

		private static Dictionary<string, string> Conversions = new Dictionary<string, string>() {
			{ VERSION_5_0_0, VERSION_5_0_2 },
            { VERSION_5_0_2, VERSION_6_0_0 }
		};

		private static Dictionary<string, IGameVersionConverter> Converters = new Dictionary<string, IGameVersionConverter>() {
			{ VERSION_5_0_2, new GameVersionConverter_5_0_2() },
			{ VERSION_6_0_0, new GameVersionConverter_6_0_0() }

		};

		/// <summary>
		/// Starting at "5.0.0", the loop runs GameVersionConverter_5_0_2 and then
		/// GameVersionConverter_6_0_0, and stamps "6.0.0". A version with no entry, such as "6.0.0"
		/// itself, comes back with no converter applied.
		/// </summary>
		public static GameState ConvertToNewest(GameState gameState, IReference reference)
		{
         
            var currentVersion = gameState.version;
			while ( Conversions.ContainsKey( currentVersion ) ) {
				var nextVersion = Conversions[ currentVersion ];
				gameState = Converters[ nextVersion ].Convert( gameState, reference);
				currentVersion = nextVersion;
			}
			// The version is set here, not by the converters, so it records the last step the loop
			// reached.
			gameState.version = currentVersion;
			return gameState;
		}

		public static string GetCKTVVersion()
		{
			return VERSION_5_0_2;
		}
	}
}
