/*
 * On Awake, instantiates the prefab at pathToPrefab via Utils.LoadAndInstantiate and, if that
 * returns an object, places it under this transform.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class LoadExternalPrefab : MonoBehaviour
    {
        public string pathToPrefab;

        void Awake()
        {
            var go = Utils.LoadAndInstantiate(pathToPrefab);
            if (go != null)
            {
                go.PlaceUnder(transform);    
            }
            
        }
    }
}
