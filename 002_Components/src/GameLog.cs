/*
 * Writes Unity log lines prefixed with the name of the calling class, which it finds by walking
 * the stack.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;

public static class GameLog
{
    public static void Info(string str, params object[] parameters)
    {
        UnityEngine.Debug.LogFormat(NameOfCallingClass() + " - " + str, parameters);
    }

    public static string NameOfCallingClass()
    {
        string fullName;
        Type declaringType;
        // Frame 0 is this method and frame 1 is Info, so the walk starts at Info's caller. It
        // skips frames from mscorlib.dll, and if a method has no declaring type it returns that
        // method's name.
        int skipFrames = 2;
        do
        {
            MethodBase method = new StackFrame(skipFrames, false).GetMethod();
            declaringType = method.DeclaringType;
            if (declaringType == null)
            {
                return method.Name;
            }
            skipFrames++;
            fullName = declaringType.Name;
        }
        while (declaringType.Module.Name.Equals("mscorlib.dll", StringComparison.OrdinalIgnoreCase));
        return fullName;
    }
}
