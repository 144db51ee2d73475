/*
 * Measures Mono heap growth from loading the game reference data. Start waits two seconds, then
 * TestMemory records used and reserved megabytes after a collection and loads a minimal
 * environment. One second after completion it resets the reference, collects again and writes
 * start, end, delta and any exception to the label. LoadMinimalEnv creates the Env services only
 * when Env.play is null, then runs LoadCoroutine, which chains assigning the reference from a
 * possibly LZ4-compressed file, caching all references and refreshing them.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using UnityEngine;
using Compression;
using Compression.LZ4Decoder;
using Zenmetor.AOps;
using Zenmetor.AOps.Coroutines;
using Zenmetor.AOps.MainThreadCallbackPump;
using Zenmetor.ContractKiller3;

public class TestReferenceLoading : MonoBehaviour
{
	public LabelLocalization label;

	private WeakReference _weak;

	private Action<Exception> _onComplete;
	
	private StringBuilder sb = new StringBuilder();
	
	public void TestMemory()
	{
		label.nonLocalizedText = "Loading";
		
		GC.Collect();
		// Sizes are whole megabytes, so anything under 1 MB reads as 0; for example 5,767,168
		// bytes / 1024 / 1024 = 5.
		uint startUsedMemory = Profiler.GetMonoUsedSize() / 1024u / 1024u;
		uint startReservedMemory = Profiler.GetMonoHeapSize() / 1024u / 1024u;
		
		sb.AppendFormat("Start reference memory: {0}/{1} (used/reserved)\n", startUsedMemory, startReservedMemory);
		
		LoadMinimalEnv(ex => {
				Zenmetor.ContractKiller3.DelayedCall.ExecuteAfterSeconds(() => {
						ResetReference();
						
						GC.Collect();
						
						uint endUsedMemory = Profiler.GetMonoUsedSize() / 1024u / 1024u;
						uint endReservedMemory = Profiler.GetMonoHeapSize() / 1024u / 1024u;
						
						sb.AppendFormat("End reference memory: {0}/{1} (used/reserved)\n", endUsedMemory, endReservedMemory);
						sb.AppendFormat("Delta memory: {0}/{1} (used/reserved)\n", endUsedMemory - startUsedMemory, endReservedMemory - startReservedMemory);
						sb.AppendFormat("Exception:\n {0}\n", ex);
						
						label.nonLocalizedText = sb.ToString();
						// A fresh builder keeps the next run's report from including this one.
						sb = new StringBuilder();
					}, 1f);
			});
	}
	
	public void ResetReference()
	{
		Env.play.ResetReference();
		Env.play.Reset();
		GC.Collect();
	}

	public void LoadMinimalEnv(Action<Exception> onComplete = null)
	{
		_onComplete = onComplete;
		
		try
		{
			if (Env.play == null)
			{
				Env.props = GameProperties.Load();
				
				Env.play = new Services.Play();
				Env.realTime = new Services.RealTime();
				Env.coroutineStarter = new CoroutineStarter();
				Env.callbackPump = new CoroutineCallbackPump(Env.coroutineStarter);
			}
			
			StartCoroutine(LoadCoroutine());
		}
		catch (Exception ex)
		{
			// Setup failures are reported through the same callback as load results.
			_onComplete.InvokeEvent(ex);
		}
	}

	public static Stream GetConfigData(string filename)
	{
		Stream stream = File.OpenRead(filename);

		var header = LZ4Header.ReadFromStream(stream);

		// Reading the header advances the file, so it is rewound before it is wrapped or handed to
		// the caller.
		stream.Position = 0;

		// A null header means the file is not LZ4-framed, and the raw stream is returned as it is.
		if (header != null)
		{
			stream = new DecompressionStream(stream); // заворачиваем в декомпрессор
		}

		return stream;
	}
	
	public IEnumerator LoadCoroutine()
	{
		var op =
			Chaining.Chain(Chaining.Chain(Env.play.AssignReference(GetConfigData(Application.dataPath + "/Config/Data/XML/CK3/reference.bin.lz4")), _ => Env.play.CacheAllReferences()), _ =>
			Env.play.RefreshAllReferences());

		while (!op.isFinished)
		{
			yield return null;
		}

		if (op.exception != null)
		{
			_onComplete.InvokeEvent(op.exception);
			yield break;
		}

		GC.Collect();

		// On success the callback receives null, since op.exception was checked above; the rules
		// are built only after the callback returns.
		_onComplete.InvokeEvent(op.exception);

		Env.play.rules = new Zenmetor.ContractKiller3.Game.Server.PlayRules(Env.play.reference, new Zenmetor.ContractKiller3.Game.Server.StoreRules(), new Zenmetor.ContractKiller3.Game.Server.GameState());
	}
	
	private IEnumerator Start()
	{
		EntityValuesSetterData.Init();

		label.nonLocalizedText = "Waiting";
		yield return new WaitForSeconds(2);
		
		TestMemory();
	}
}
