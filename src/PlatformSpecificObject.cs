/*
 * Both flags follow Debug.isDebugBuild, so the console is on exactly in development builds.
 */
using UnityEngine;

public static class PlatformSpecificObject
{
    public static bool IsDevBuild
    {
        get { return Debug.isDebugBuild; }
    }

    public static bool IsConsoleEnabled
    {
        get { return IsDevBuild; }
    }
}
