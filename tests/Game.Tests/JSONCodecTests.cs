/*
 * Checks that JSONCodec round-trips the shapes the game stores: a nested class, a loosely typed
 * receipt dictionary, a member whose class is chosen by a "__type" name, and malformed text.
 * Encoding must be stable, with dictionary keys sorted. Pretty output may differ from compact
 * output only in whitespace. Decoding turns a short type name into a full one by putting a
 * namespace prefix in front of it.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zenmetor.JSON;

namespace Game.Tests
{
	public class JSONCodecTests
	{
		/// <summary>
		/// .NET names a nested type with '+' after its declaring class, so this prefix plus "Rifle"
		/// gives the reflected name of the nested Rifle class.
		/// </summary>
		private const string Prefix = "Game.Tests.JSONCodecTests+";

		public enum Rank { Rookie, Veteran }

		public class Item
		{
			public string Id;
			public int Count;
		}

		public class State
		{
			public string Name;
			public int Level;
			public float Accuracy;
			public Rank Rank;
			public List<Item> Items = new List<Item>();
			public Dictionary<string, int> Ammo = new Dictionary<string, int>();
			public Item Missing;
			public DateTime Saved { get; set; }
			/// <summary>
			/// The first test's expected compact text starts at Name and closes right after Saved.
			/// That leaves no room for Cache or Derived in the output.
			/// </summary>
			[NonSerialized] public int Cache = 5;
			[System.Runtime.Serialization.IgnoreDataMember] public int Derived { get { return Level * 2; } }
		}

		public class Weapon
		{
			public string Name;
		}

		public class Rifle : Weapon
		{
			public int Zoom;
		}

		public class Holder
		{
			public Weapon Main;
		}

		private static State MakeState(bool reversed)
		{
			State s = new State { Name = "Agent \"47\" é", Level = 12, Accuracy = 0.1f, Rank = Rank.Veteran, Saved = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc) };
			s.Items.Add(new Item { Id = "pistol", Count = 1 });
			// The same keys are added forwards or backwards, so the output must not depend on
			// insertion order. Each value is the key's first char code (B 66, a 97, b 98, c 99).
			// The expected order B, a, b, c is ordinal, with uppercase before lowercase.
			string[] keys = { "b", "a", "B", "c" };
			for (int i = 0; i < keys.Length; i++)
			{
				string key = keys[reversed ? keys.Length - 1 - i : i];
				s.Ammo[key] = key[0];
			}
			return s;
		}

		[Fact]
		public void Encode_IsStable_AndPrettyDiffersOnlyInWhitespace()
		{
			string a = JSONCodec.Encode(MakeState(false), true);
			string b = JSONCodec.Encode(MakeState(true), true);
			string compact = JSONCodec.Encode(MakeState(false), false);

			Assert.Equal(a, b);
			Assert.NotEqual(a, compact);
			Assert.DoesNotContain("\n", compact);
			// Removing newlines, two-space indents and the space after each colon must turn the
			// pretty form into exactly the compact form.
			Assert.Equal(compact, a.Replace("\n", "").Replace("  ", "").Replace("\": ", "\":"));
			Assert.StartsWith("{\"Name\":\"Agent \\\"47\\\" \\u00e9\",\"Level\":12,\"Accuracy\":0.1,\"Rank\":\"Veteran\",", compact);
			Assert.Contains("\"Ammo\":{\"B\":66,\"a\":97,\"b\":98,\"c\":99},\"Missing\":null,\"Saved\":\"2020-05-06T07:08:09.0000000Z\"}", compact);
		}

		[Fact]
		public void EncodeThenDecode_RoundTripsNestedClass()
		{
			State original = MakeState(false);
			original.Accuracy = 1f / 3f;

			State copy = JSONCodec.Decode<State>(JSONCodec.Encode(original, true), Prefix);

			Assert.Equal(original.Name, copy.Name);
			Assert.Equal(original.Level, copy.Level);
			Assert.Equal(original.Accuracy, copy.Accuracy);
			Assert.Equal(Rank.Veteran, copy.Rank);
			Assert.Equal("pistol", Assert.Single(copy.Items).Id);
			Assert.Equal(1, copy.Items[0].Count);
			Assert.Equal(original.Ammo, copy.Ammo);
			Assert.Null(copy.Missing);
			Assert.Equal(original.Saved, copy.Saved);
			// DateTime equality ignores Kind, so UTC is checked on its own.
			Assert.Equal(DateTimeKind.Utc, copy.Saved.Kind);
		}

		[Fact]
		public void DecodeReceipt_AddKey_ReencodesCompactly()
		{
			string receipt = "{ \"receiptId\": \"q1YqVbJSSs\", \"itemType\": \"CONSUMABLE\", \"purchaseDate\": 1400000000000, \"price\": 0.99, \"isSandbox\": false, \"tags\": [1, \"x\"], \"extra\": { \"n\": null } }";

			// With an untyped target, whole numbers decode as long, fractions as double, arrays as
			// List<object> and objects as nested Dictionary<string, object>. A JSON null stays
			// null.
			Dictionary<string, object> dict = JSONCodec.Decode<Dictionary<string, object>>(receipt, "Zenmetor.ContractKiller3.Game.Server.");

			Assert.IsType<long>(dict["purchaseDate"]);
			Assert.IsType<double>(dict["price"]);
			Assert.Equal(new List<object> { 1L, "x" }, dict["tags"]);
			Assert.Null(Assert.IsType<Dictionary<string, object>>(dict["extra"])["n"]);

			dict["userId"] = "amzn1.account.ABC";
			// Re-encoding sorts every key, so the added userId comes out last.
			string encoded = JSONCodec.Encode(dict, false);

			Assert.Equal("{\"extra\":{\"n\":null},\"isSandbox\":false,\"itemType\":\"CONSUMABLE\",\"price\":0.99,\"purchaseDate\":1400000000000,\"receiptId\":\"q1YqVbJSSs\",\"tags\":[1,\"x\"],\"userId\":\"amzn1.account.ABC\"}", encoded);
		}

		[Fact]
		public void Decode_TypeMember_PicksDerivedClassFromPrefix()
		{
			// The lower-case "name" still fills Name, so member names match regardless of case.
			// Prefix + "Rifle" resolves to a class derived from the declared Weapon, so a Rifle is
			// built.
			Holder holder = JSONCodec.Decode<Holder>("{\"Main\":{\"__type\":\"Rifle\",\"name\":\"M4\",\"Zoom\":4}}", Prefix);
			Rifle rifle = Assert.IsType<Rifle>(holder.Main);
			Assert.Equal("M4", rifle.Name);
			Assert.Equal(4, rifle.Zoom);

			// Unknown or non-assignable type names fall back to the declared type.
			Assert.IsType<Weapon>(JSONCodec.Decode<Holder>("{\"Main\":{\"__type\":\"Nope\"}}", Prefix).Main);
			Assert.IsType<Weapon>(JSONCodec.Decode<Holder>("{\"Main\":{\"__type\":\"Item\"}}", Prefix).Main);
		}

		[Theory]
		[InlineData("{\"a\":1")]
		[InlineData("{a:1}")]
		[InlineData("[1,2,]")]
		[InlineData("")]
		public void Decode_MalformedJson_Throws(string json)
		{
			// Each input is expected to raise System.Text.Json's JsonException or a subtype: an
			// unclosed object, unquoted keys, a trailing comma and empty text.
			Assert.ThrowsAny<System.Text.Json.JsonException>(() => JSONCodec.Decode<Dictionary<string, object>>(json, ""));
		}
	}
}
