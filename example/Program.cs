/*
 * Boots the game world, then runs each stdin line as a game console command until input ends,
 * stepping the engine loop after each.
 */
using UnityEngine;

Host.Start();
string? line;
while ((line = System.Console.ReadLine()) != null)
{
    Console.instance.TryRunCommand(line);
    EngineLoop.Step(10);
}
