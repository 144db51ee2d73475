/*
 * A service: a state plus start-up, shutdown, update, GUI and pause hooks.
 */
namespace Services
{
    public interface IService
    {
        SrvState srvState { get; set; }

        void StartUp();
        void ShutDown();
        void Update();
        void DrawUnityGUI();
        void OnApplicationPause( bool pause );
    }
}
