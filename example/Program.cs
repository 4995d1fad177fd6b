using System;

/// <summary>
/// The start: builds the scene and plays the game from commands typed one a line. The screen is
/// printed to standard output, the game's log to standard error.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Session session = new Session();
        Console.WriteLine(session.Screen());
        Console.WriteLine(Session.Usage);

        while (true)
        {
            Console.Write("> ");
            string line = Console.ReadLine();
            if (line == null)
                break;
            string printed = session.Run(line);
            if (printed == null)
                break;
            Console.WriteLine(printed);
        }
    }
}
