using System;

/// <summary>
/// The example program: the title scene of the game, played from commands on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Host.Run(Console.In);
    }
}
