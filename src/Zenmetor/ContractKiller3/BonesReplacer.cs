/*
 * Rebinds skinned meshes from one hierarchy onto the bones of another. GetBonesMap builds a
 * name-to-Transform lookup from the source hierarchy. The public ReplaceBones then walks every
 * SkinnedMeshRenderer under the target, reparents it under the source and swaps each bone and its
 * root bone for the source Transform with the same name. The map must come from a matching source,
 * because lookups use the dictionary indexer and throw on a missing name.
 */
namespace Zenmetor.ContractKiller3
{
    using System.Linq;
    using System.Collections.Generic;
    using UnityEngine;

    public static class BonesReplacer
    {
        public static void ReplaceBones(GameObject targetObject, GameObject sourceObject, Dictionary<string,Transform> bonesHash)
        {
            var targetSkins = targetObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            for (var i = 0; i < targetSkins.Length; ++i)
            {
                ReplaceBones(targetSkins[i], sourceObject, bonesHash, targetSkins[i].rootBone != null ? targetSkins[i].rootBone.name : string.Empty);
            }
        }


        public static Dictionary<string, Transform> GetBonesMap(GameObject sourceObject)
        {
            var sourceBones = sourceObject.transform.GetComponentsInChildren<Transform>(true).ToList();
            var parentBonesHash = new Dictionary<string, Transform>();
            // Only the first Transform with a given name is kept, in GetComponentsInChildren
            // order, so duplicate names resolve to that one.
            sourceBones.ForEach(bone => { if (!parentBonesHash.ContainsKey(bone.name)) parentBonesHash.Add(bone.name, bone); });
            return parentBonesHash;
        }

        private static Transform FindTransform(Transform parent, string name)
        {
            if (parent.name == name)
                return parent;

            var bones = parent.GetComponentsInChildren<Transform>(true);
            for (var i = 0; i < bones.Length; ++i)
            {
                if (bones[i].name == name)
                    return bones[i];
            }
            return null;
        }

        private static void ReplaceBones(SkinnedMeshRenderer targetSkin, GameObject sourceObject, Dictionary<string, Transform> bonesHash, string rootBoneName)
        {
            targetSkin.transform.parent = sourceObject.transform;
            var bonesCount = targetSkin.bones.Length;
            var sharedBones = new Transform[bonesCount];

            for (var i = 0; i < bonesCount; ++i)
            {
                var targetBone = targetSkin.bones[i];
                // Null bone slots stay null in the new array, which keeps indices aligned with the
                // mesh's bone weights.
                if (targetBone == null) continue;
                sharedBones[i] = bonesHash[targetBone.name];

            }
            targetSkin.bones = sharedBones;

            targetSkin.rootBone = bonesHash[rootBoneName];
        }
    }
}
