/*
 * Base for services: StartUp and ShutDown only set srvState to Running or Stoped, and Update,
 * DrawUnityGUI and OnApplicationPause are empty hooks. Overrides call the base method to keep
 * srvState in step.
 */
namespace Services
{
    public abstract class Service : IService
    {
        public SrvState srvState
        {
            get;
            set;
        }

        protected Service()
        {
        }

        public virtual void StartUp()
        {
            srvState = SrvState.Running;
        }

        public virtual void ShutDown()
        {
            srvState = SrvState.Stoped;
        }

        public virtual void Update()
        {
        }

        public virtual void DrawUnityGUI()
        {
        }

        public virtual void OnApplicationPause( bool pause )
        {
        }
    }
}
