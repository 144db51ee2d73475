using System.IO;
using UnityEngine;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The build's settings, read from GameProperties.json in the data folder.
	/// </summary>
	public class GameProperties
	{
		public bool UseAssetBundles;
		public SKUSettings SKU = new SKUSettings();

		public static GameProperties Load()
		{
			string json = File.ReadAllText(Path.Combine(Application.dataPath, "GameProperties.json"));
			return JSONCodec.Decode<GameProperties>(json, string.Empty);
		}
	}
}
