// Stand-in for the Tapstream tracking SDK: it prints the session it is asked to create.
using System;

public static class Tapstream
{
    public class Config { }

    public static void Create(string account, string secret, Config config)
    {
        Console.WriteLine("tapstream: session for " + account);
    }
}
