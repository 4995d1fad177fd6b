using UnityEngine;

public static class Quasarlog
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}

public static class Torvolor
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}

public static class LogExtensions
{
    public static void Log(this string message)
    {
        Quasarlog.Log(message);
    }

    /// <summary>
    /// Wraps the string in a rich-text colour tag for the console.
    /// </summary>
    public static string StrColored(this string message, DebugColors color)
    {
        return "<color=" + color + ">" + message + "</color>";
    }
}
