/*
 * Appends a timestamped line to Debug.log in persistentDataPath, creating the file if needed.
 */
using System;
using System.IO;
using UnityEngine;

public static class WriteDebug
{
    public static void WriteLog(string message)
    {
        File.AppendAllText(Application.persistentDataPath + "/Debug.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + "\n");
    }
}
