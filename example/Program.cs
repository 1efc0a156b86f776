// The start: dotnet run --project example -- play|editor, with one line of input a frame on stdin.
using System;
using System.Collections.Generic;

if (args.Length != 1 || (args[0] != "play" && args[0] != "editor"))
{
    Console.Error.WriteLine("usage: dotnet run --project example -- play|editor < input");
    return 2;
}
if (args[0] == "play")
{
    Scenes.Play();
}
else
{
    Scenes.Editor();
}
var lines = new List<string>();
for (string line; (line = Console.In.ReadLine()) != null;)
{
    lines.Add(line);
}
try
{
    Host.Run(lines);
}
catch (ArgumentException e)
{
    Console.Error.WriteLine("bad input: " + e.Message);
    return 1;
}
Console.Write(Host.Screen());
return 0;
