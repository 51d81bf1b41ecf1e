/*
 * DumpScriptConfig appends three build-symbol names to a local string, each followed by a space,
 * and returns nothing.
 */
using UnityEngine;

public static class SynetroBuildRuntimeSupport
{
    public static void DumpScriptConfig()
    {
        string scriptConfigInformation = string.Empty;

        scriptConfigInformation += "UNITY_ANDROID ";
        scriptConfigInformation += "IS_APPSTORE_BUILD ";
        scriptConfigInformation += "ANDROID_GOOGLE ";
    }
}
