using System;
using System.IO;

/// <summary>
/// The start: `dotnet run --project player -- DATA_DIR` builds and loads the game scene with
/// DATA_DIR as the data folder, then runs the commands read from standard input, one a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project player -- DATA_DIR < commands");
            return 2;
        }
        Driver driver = new Driver(Path.GetFullPath(args[0]));
        string line;
        while (!driver.Quit && (line = Console.In.ReadLine()) != null)
        {
            driver.Command(line);
        }
        return 0;
    }
}
