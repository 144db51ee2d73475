/*
 * Hangs a randomly chosen particle effect under every child transform named MountPointName and
 * reveals them one at a time over a requested time. Start builds the hidden instances once.
 * EnableEffects then runs a worker coroutine that shows them at even intervals and calls the
 * completion callback once the full time has passed. DisableEffects stops that coroutine, so the
 * callback never fires, and hides every instance again. Start must have run before either call,
 * because both use the instance list it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
public class SentryGunSparks : MonoBehaviour
{
    public GameObject[] EffectPrototypes;
    private List<GameObject> _effectInstances;
    public string MountPointName = "fxMount";

    private void Start()
    {
        // GetComponentsInChildren with no arguments also returns this object's own Transform and
        // skips inactive children, so only active mount points get an effect.
        List<Transform> mountPoints = new List<Transform>(GetComponentsInChildren<Transform>()).FindAll(t => t.name.Equals(MountPointName));

        _effectInstances = new List<GameObject>(mountPoints.Count);
        for(int i=0; i<mountPoints.Count; i++)
        {
            // The integer Random.Range excludes its upper bound, so each prototype is equally
            // likely and the index stays within the array.
            GameObject selectedPrototype = EffectPrototypes[UnityEngine.Random.Range(0, EffectPrototypes.Length)];
            GameObject effectInstance = Instantiate(selectedPrototype);
            effectInstance.transform.parent = mountPoints[i];
            effectInstance.transform.localPosition = Vector3.zero;
            effectInstance.transform.localRotation = Quaternion.identity;
            // Instances start hidden, and only WorkerCoroutine shows them.
            effectInstance.SetActive(false);
            _effectInstances.Add(effectInstance);
        }
    }

    public bool effectsEnabled
    {
        get;
        private set;
    }

    public void EnableEffects(float time, Action onComplete)
    {
        effectsEnabled = true;
        StartCoroutine(WorkerCoroutine(time, onComplete));
    }

    public void DisableEffects()
    {
        // Stopping the worker first keeps it from showing another instance after the hide loop,
        // and from calling onComplete.
        StopAllCoroutines();
        foreach(GameObject effect in _effectInstances)
        {
            effect.SetActive(false);
        }
        effectsEnabled = false;
    }

    private IEnumerator WorkerCoroutine(float time, Action onComplete)
    {
        float startTime = Time.time;
        float startCount = 0;
        // The gaps spread the reveals across the whole time, e.g. time 2 with 4 effects gives one
        // every 0.5 seconds; with none, the one gap is the whole time.
        float interval = time/Mathf.Max(_effectInstances.Count - startCount, 1);
        int i = 0;

        for (i = 0; i < startCount; ++i)
        {
            // Simulating zero seconds with restart set resets the particle system before it
            // becomes visible.
            _effectInstances[i].GetComponent<ParticleSystem>().Simulate(0f, true, true);
            _effectInstances[i].SetActive(true);
        }
        // The loop runs until the time is up, even after every instance is shown. For time 2 with
        // 4 effects, instances appear near 0, 0.5, 1 and 1.5 seconds, and onComplete runs after
        // the wait that ends near 2 seconds.
        while(Time.time - startTime < time)
        {
            if (i < _effectInstances.Count)
            {
                _effectInstances[i].GetComponent<ParticleSystem>().Simulate(0f, true, true);
                _effectInstances[i++].SetActive(true);
            }
            yield return new WaitForSeconds(interval);
        }
        if (onComplete != null)
            onComplete();
    }

	// Update is called once per frame
	private void Update () 
    {
	}
}
}
