/*
 * Points Application.dataPath at the Data folder beside the test binaries, so the shipped
 * localization table and catalogue are read from disk. It checks plain and formatted lookups,
 * context lookups and catalogue coverage. It also checks that Networking.Poll raises its change
 * event only when the status really changes.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.Localization;
using Zenmetor.Platform;

namespace Game.Tests
{
	public class LocalizationTests
	{
		public LocalizationTests()
		{
			// Set in the constructor, which xUnit runs before every test, so each lookup reads the
			// same folder.
			Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
		}

		[Fact]
		public void ShippedTableGivesTextsAndMissingIdsShowAsThemselves()
		{
			Assert.True(File.Exists(Path.Combine(Application.dataPath, "Localization", "strings.txt")));
			Assert.Equal("Victory", Strings.GetString("LID_VICTORY"));
			// Null gives an empty string. A format call with no arguments returns the pattern with
			// {0} untouched. A key that is not an id is used as the format itself.
			Assert.Equal("LID_NO_SUCH_TEXT", Strings.GetString("LID_NO_SUCH_TEXT"));
			Assert.Equal("", Strings.GetString(null));
			Assert.Equal("Unlocks at level 12", Strings.GetStringFormat("LID_LOCK_LEVEL", 12));
			Assert.Equal("Unlocks at level {0}", Strings.GetStringFormat("LID_LOCK_LEVEL"));
			Assert.Equal("03:07", Strings.GetStringFormat("{0:00}:{1:00}", 3, 7));
		}

		[Fact]
		public void EachIdOfTheShippedCatalogueHasItsText()
		{
			string catalogue = File.ReadAllText(Path.Combine(Application.dataPath, "Config/Data/XML/CK3/reference.bin.lz4"));
			// Every LID_ token found in the catalogue file must have a text. Since an unknown id
			// comes back unchanged, any id equal to its own lookup is missing from the table.
			var ids = System.Text.RegularExpressions.Regex.Matches(catalogue, "LID_[A-Z0-9_]+").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value);
			Assert.Empty(ids.Where(id => Strings.GetString(id) == id));
		}

		[Fact]
		public void ParticularStringsAreLookedUpInTheirContext()
		{
			Assert.Equal("NETWORK ERROR", Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"));
			Assert.Equal("Cannot Connect to Server", Strings.GetParticularString("Dialog caption for network error", "Cannot Connect to Server"));
			// Text with no entry under this context comes back as itself, without the context.
			Assert.Equal("Not in the table", Strings.GetParticularString("Dialog caption for network error", "Not in the table"));
			// The same text in another context is not the table's entry, and the key is not a plain id.
			Assert.Equal("Dialog caption for network error|NETWORK ERROR", Strings.GetString("Dialog caption for network error|NETWORK ERROR"));
		}

		[Fact]
		public void PollRaisesTheEventOncePerChange()
		{
			int changes = 0;
			Networking.InternetConnectionStatus seen = Networking.InternetConnectionStatus.Unknown;
			Action<Networking.InternetConnectionStatus> handler = s =>
			{
				changes++;
				seen = s;
			};
			// One poll while on LAN first sets a known online status before the handler is added.
			// So the first counted change is the drop to offline.
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Networking.Poll();
			Networking.onConnectionStatusChanged += handler;
			try
			{
				Application.internetReachability = NetworkReachability.NotReachable;
				Networking.Poll();
				// A second poll with unchanged reachability raises no event.
				Networking.Poll();
				Assert.Equal(Networking.InternetConnectionStatus.Offline, Networking.connectionStatus);
				Assert.Equal(1, changes);
				Assert.Equal(Networking.InternetConnectionStatus.Offline, seen);

				// Carrier data counts as online, the same as LAN.
				Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
				Networking.Poll();
				Assert.Equal(2, changes);
				Assert.Equal(Networking.InternetConnectionStatus.Online, seen);
				Assert.Equal(Networking.InternetConnectionStatus.Online, Networking.connectionStatus);
				Assert.Equal(2, changes);
			}
			finally
			{
				Networking.onConnectionStatusChanged -= handler;
				// The handler and the reachability are restored in finally, because both are
				// static and shared with later tests.
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}
	}
}
