// The console host: builds the scene named on the command line (default ClearScene) and plays
// the commands read from standard input, one a line, until the input ends or the game quits.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        // A direct start of CrazyTown or Execution names the ending the chapter before would set.
        Scenes.Ending = args.Length > 1 ? args[1] : null;
        var session = new Session(args.Length > 0 ? args[0] : "ClearScene");
        string line;
        while (!session.Ended && (line = Console.ReadLine()) != null)
        {
            session.Execute(line);
        }
    }
}
