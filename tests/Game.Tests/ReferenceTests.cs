/*
 * Tests loading the reference catalogue: booting from the shipped data, from an LZ4-compressed
 * copy, and assigning a catalogue from JSON text. The JSON's values, overrides and typed records
 * are read back through the lookup methods. Unreadable input must leave the current catalogue in
 * place. A scene test follows a load whose memory report is shown on a label. Each test boots
 * through the EngineTest base and reads Env.play afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using K4os.Compression.LZ4.Streams;
using UnityEngine;
using Xunit;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Game.Tests
{
	public class ReferenceTests : EngineTest
	{
		/// <summary>
		/// Data folder copied next to the test assembly; the LZ4 test reads its source files from
		/// here.
		/// </summary>
		private static readonly string ShippedData = Path.Combine(AppContext.BaseDirectory, "Data");

		/// <summary>
		/// Wraps JSON text as a UTF-8 stream, the form AssignReference reads.
		/// </summary>
		private static Stream Json(string json)
		{
			return new MemoryStream(Encoding.UTF8.GetBytes(json));
		}

		[Fact]
		public void Boot_LoadsTheShippedCatalogueAndRaisesReferenceAssigned()
		{
			int assigned = 0;
			Action onAssigned = () => assigned++;
			// Env.referenceAssigned is static, so the handler is removed in finally to keep a
			// failed boot from leaving it subscribed for later tests.
			Env.referenceAssigned += onAssigned;
			try
			{
				BootGame();
			}
			finally
			{
				Env.referenceAssigned -= onAssigned;
			}

			Assert.Equal(1, assigned);
			var curve = Env.play.reference.Get<CurveRef>("immortality_robot_effect_curve");
			Assert.Same(Env.play.reference, curve.reference);
			// Checks the curve data was parsed: evaluated at 0.5 it gives 0.25, to three decimals.
			Assert.Equal(0.25f, curve.Curve.Evaluate(0.5f), 3);
		}

		[Fact]
		public void Boot_ReadsLZ4CompressedData()
		{
			string dataDir = Path.Combine(persistentDir, "Data");
			string ck3 = Path.Combine(dataDir, "Config", "Data", "XML", "CK3");
			Directory.CreateDirectory(ck3);
			File.Copy(Path.Combine(ShippedData, "GameProperties.json"), Path.Combine(dataDir, "GameProperties.json"));
			byte[] plain = File.ReadAllBytes(Path.Combine(ShippedData, "Config", "Data", "XML", "CK3", "reference.bin.lz4"));
			// Writes the shipped bytes through an LZ4 frame encoder into a fresh data tree under
			// persistentDir, so the boot below must decode LZ4 to find the curve.
			using (var file = File.Create(Path.Combine(ck3, "reference.bin.lz4")))
			using (var encoder = LZ4Stream.Encode(file))
				encoder.Write(plain, 0, plain.Length);
			// Points the game's data path at the new tree before booting.
			Application.dataPath = dataDir;

			BootGame();
			Assert.NotNull(Env.play.reference.Find<CurveRef>("immortality_robot_effect_curve"));
		}

		[Fact]
		public void Reference_FindsRecordsByTypeAndReadsValuesAndOverrides()
		{
			BootGame();
			var op = Env.play.AssignReference(Json(@"{
				""values"": { ""rate"": 2, ""names"": [""a"", ""b""], ""flag"": true },
				""overrides"": { ""curve_b"": { ""curve_data"": ""0,5"" } },
				""records"": {
					""CurveRef"": [ { ""id"": ""curve_a"", ""curve_data"": ""0,1"" }, { ""id"": ""curve_b"", ""curve_data"": ""0,2"" } ],
					""RoomRef"": [ { ""id"": ""room_a"", ""nav_mesh"": ""nav_1,nav_2"" } ]
				}
			}"));
			Assert.Null(op.exception);
			var reference = Env.play.reference;

			Assert.Equal(2f, RefUtils.GetFloat(reference, "rate"));
			Assert.Equal(new List<string> { "a", "b" }, RefUtils.GetListOfString(reference, "names"));
			Assert.True(reference.GetBoolOrDefault("flag", false));
			Assert.Equal("fallback", reference.GetStringOrDefault("absent", "fallback"));
			Assert.Null(reference.GetString("absent"));

			Assert.Equal(new[] { "curve_a", "curve_b" }, reference.GetAll<CurveRef>().ConvertAll(c => (string)c.id));
			// The base type EntityRef gathers records of every type: the two curves and the room
			// make 3.
			Assert.Equal(3, reference.GetAll<EntityRef>().Count);
			// Find matches on id and type together, so a RoomRef id asked for as a CurveRef gives
			// null.
			Assert.Null(reference.Find<CurveRef>("room_a"));
			Assert.Null(reference.Get<CurveRef>("missing"));
			// nav_mesh holds a comma-separated list that GetNavMeshes splits.
			Assert.Equal(new[] { "nav_1", "nav_2" }, reference.Get<RoomRef>("room_a").GetNavMeshes());
			Assert.True(reference.GetRefDict<CurveRef>().ContainsKey("curve_b"));

			Assert.Equal("0,5", reference.GetOverrideOrDefault("curve_b", "curve_data", "none"));
			// Only curve_b has an override entry, so curve_a falls back to the default.
			Assert.Equal("none", reference.GetOverrideOrDefault("curve_a", "curve_data", "none"));
		}

		[Fact]
		public void AssignReference_FailsOnUnreadableDataAndKeepsTheCatalogue()
		{
			BootGame();
			var shipped = Env.play.reference;

			// A record type the catalogue does not know makes the load fail with
			// InvalidDataException instead of skipping the record.
			IOperation unknownType = Env.play.AssignReference(Json(@"{ ""records"": { ""NoSuchRef"": [ { ""id"": ""x"" } ] } }"));
			Assert.IsType<InvalidDataException>(unknownType.exception);
			Assert.NotNull(Env.play.AssignReference(Json("{ not json")).exception);
			// Neither failed assignment replaced the catalogue loaded at boot.
			Assert.Same(shipped, Env.play.reference);

			// A null JSON array reads as an empty list.
			Assert.Empty(RefUtils.ReadAll<CurrencyAmount>(null));
			var amounts = RefUtils.ReadAll<CurrencyAmount>(@"[{""currencyId"":""hc"",""amount"":5}]");
			Assert.Equal(5, amounts[0].amount);
		}

		[Fact]
		public void TestReferenceLoading_ReportsTheMemoryAroundALoad()
		{
			// Clears Env.play so the prefab starts its own load and the label passes through every
			// state.
			Env.play = null;
			var test = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Test/TestReferenceLoading"));
			var label = test.GetComponent<TestReferenceLoading>().label;
			Engine.RunFrame();
			Assert.Equal("Waiting", label.nonLocalizedText);

			Engine.RunFrames(50);
			Assert.Equal("Loading", label.nonLocalizedText);
			Assert.Same(Env.play.reference, Env.play.rules.reference);

			Engine.RunFrames(50);
			Assert.Contains("Start reference memory: ", label.nonLocalizedText);
			Assert.Contains("End reference memory: ", label.nonLocalizedText);
			// The exception slot at the end of the report stays blank, which means the load ran
			// without an error.
			Assert.EndsWith("Exception:\n \n", label.nonLocalizedText);
			// Once the report is written, the scene releases the catalogue and the rules.
			Assert.Null(Env.play.reference);
			Assert.Null(Env.play.rules);
		}
	}
}
