using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Unity's part of the start: points the data path at the shipped Data folder, fills the scene
/// table, loads scene 0 and runs the frame loop for the number of frames given.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;

		Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
		Engine.AddScene("Boot", typeof(Boot));
		Engine.AddScene("Menu", typeof(Zenmetor.ContractKiller3.ScreensManager));

		Application.LoadLevel(0);
		Engine.RunFrames(frames);

		Debug.Log(string.Format("Ran {0} frames ({1:0.0} s); saved play time: {2:0.0} s",
			Time.frameCount, Time.realtimeSinceStartup, PlayerPrefs.GetFloat("timeInGame")));
		return 0;
	}
}
