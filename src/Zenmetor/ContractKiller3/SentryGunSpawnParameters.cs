/*
 * Inspector settings for a sentry gun spawn: how it is mounted and how it behaves.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Unity adds an EnemySpawnNode to any GameObject that gets this component, so the parameters
    /// always sit next to a spawn node.
    /// </summary>
    [RequireComponent(typeof(EnemySpawnNode))]
    public class SentryGunSpawnParameters : MonoBehaviour
    {
        public enum MountType
        {
            Floor,
            Wall,
            Ceiling
        }

        public enum BehaviourType
        {
            TargetPlayer,
            Timed
        }

        public MountType mountType;
        public BehaviourType behaviourType;
    }
}
