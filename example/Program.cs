using System;

/// <summary>
/// Plays the engine's part: builds the scene, then runs the commands typed on standard input, one a
/// line, until the input ends or the game quits. The optional argument is the save folder.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host host = new Host(args.Length > 0 ? args[0] : null);
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            string error = host.Run(line);
            if (error != null) Console.WriteLine(error);
        }
    }
}
