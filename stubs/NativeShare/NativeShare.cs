// Stand-in for the NativeShare plug-in (the system share sheet): it prints what it is handed.
using System;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Console.WriteLine("share: " + mimeType + " " + filePath + (string.IsNullOrEmpty(body) ? "" : " \"" + body + "\""));
    }
}
