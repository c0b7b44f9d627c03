// The start: reads typed lines (the table in README.md) from standard input and runs them.
// Saved data (each device's "<name>.prefs") goes to the folder named by HOVERTANKS_SAVES, else the current folder.
using System;

var game = new Game(Environment.GetEnvironmentVariable("HOVERTANKS_SAVES") ?? ".", Console.Out);
string line;
while ((line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line);
    game.Run(line);
}
