using System;
using System.IO;
using System.Linq;

/// <summary>
/// The start: builds the scenes as the Unity player would and reads typed commands in place of mouse and keys.
/// Usage: dotnet run --project example -- [save folder] [--mobile]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string folder = args.FirstOrDefault(arg => arg != "--mobile");
        Host host = new Host(folder ?? Path.Combine(Environment.CurrentDirectory, "save"), args.Contains("--mobile"));
        Console.WriteLine(host.Run("show"));

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(host.Run(line));
        }
    }
}
