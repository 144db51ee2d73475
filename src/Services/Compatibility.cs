/*
 * A service whose compatibility check always reports the device as compatible.
 */
using Zenmetor.Device;

namespace Services
{
    public class Compatibility : Service
    {
        public Compatibility()
        {
            
        }

        public bool CheckDeviceCompatibility()
        {
            return true;
        }
    }
}
