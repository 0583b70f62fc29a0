/*
 * Starts a local game server unless GAME_SERVER_URL names one, then builds and loads scene 0
 * against that address. Console lines then go to Commands until quit, an engine quit request or
 * end of input.
 */
using System;
using UnityEngine;

// The start: the engine host's part (the game server unless GAME_SERVER_URL is set, scene 0, the typed commands).
public static class Program
{
    public static void Main()
    {
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        GameServer.Server server = string.IsNullOrEmpty(url) ? GameServer.Server.Start(0) : null;
        if (server != null) url = server.Url;
        SceneSetup.Install(url);
        EngineHost.LoadScene(0);
        var commands = new Commands();
        string line;
        while (!commands.Quit && !EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // An exception from one command is printed, with the inner exception's message when
            // there is one, and the loop goes on.
            try
            {
                string output = commands.Run(line);
                if (output != "") Console.WriteLine(output);
            }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
        server?.Stop();
    }
}
