using System;

/// <summary>
/// dotnet run --project example -- [--data DIR] [--server URL] [--facebook FILE] [--firebase FILE]
/// then commands on standard input (see README.md).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var options = new Host.Options();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": options.data = args[i + 1]; break;
                case "--server": options.server = args[i + 1]; break;
                case "--facebook": options.facebook = args[i + 1]; break;
                case "--firebase": options.firebase = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return;
            }
        }
        Host.Boot(options);
        Host.Run(Console.In);
    }
}
