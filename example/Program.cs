// The start: a short example host that does the engine's and the scene's part for the scripts in
// src/. It builds the level (Level.cs), reads one gamepad action or wait a line from standard input,
// runs frames and prints what happens.
using System;
using UnityEngine.SceneManagement;

var level = new Level();
SceneManager.sceneLoaded += scene =>
{
    Console.WriteLine($"scene {scene.buildIndex} is now active");
    if (scene.buildIndex == 0)
    {
        level = new Level();
    }
};
string line;
while (SceneManager.GetActiveScene().buildIndex == 0 && (line = Console.ReadLine()) != null)
{
    if (!level.Command(line))
    {
        Console.WriteLine($"can't read \"{line}\", skipped");
    }
    else if (line.Trim().StartsWith("wait") && SceneManager.GetActiveScene().buildIndex == 0)
    {
        Console.WriteLine(level.State());
    }
}
