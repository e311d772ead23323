using System;
using System.IO;

/// <summary>
/// The start: builds the scenes as the Unity player would and reads typed commands in place of mouse and keys.
/// Usage: dotnet run --project example [save folder]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host host = new Host(args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "save"));
        Console.WriteLine(host.Run("show"));

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(host.Run(line));
        }
    }
}
