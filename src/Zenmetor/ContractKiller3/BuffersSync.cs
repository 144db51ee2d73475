/*
 * On Start, looks up a PostProcessManager through Utils.FindObjectOfType and, if one is found,
 * hands it this GameObject's Camera.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class BuffersSync : MonoBehaviour
    {
        private PostProcessManager _postProcessManager;

        private void Start()
        {
            _postProcessManager = Utils.FindObjectOfType<PostProcessManager>();
            if (_postProcessManager != null)
            {
                _postProcessManager.AttachCameraToPostProcess(GetComponent<Camera>());
            }
        }


    }
}
