using UnityEngine;

public static class DiskSpaceChecker
{
    /// <summary>
    /// Get free disk space on the iOS device (return max value for Android)
    /// </summary>
    /// <returns>Disk free space in bytes</returns>
    public static ulong GetFreeDiskSpaceInBytes()
    {
#if UNITY_IPHONE && !UNITY_EDITOR
        return IPhoneNativeBridge.GetFreeDiskSpace();
#else
        return ulong.MaxValue;
#endif
    }
}
