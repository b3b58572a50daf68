// Test-only: starts the app as the example does, against the server stand-in run in-process,
// drives it with the player's commands, and resets the project's static state between tests.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Harness : IDisposable
{
    static BackEnd server;

    public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));

    public static string ServerUrl
    {
        get
        {
            if (server == null) server = BackEnd.Start(0);
            return server.Url;
        }
    }

    // serverUrl null: the server stand-in; otherwise that address.
    public Harness(string serverUrl = null)
    {
        Global.Scripts = null;
        Global.CurrentUser = null;
        Global.IsSetup = Global.IsLoggedIn = Global.IsPremium = Global.HasInternet = false;
        ExperienceIntention.IntendedSessionName = ExperienceIntention.TargetSceneName = null;
        ExperienceIntention.VRMode = false;
        ExperienceIntention.ExperienceType = ExperienceIntention.Type.Relax;
        ExperienceIntention.ExperienceLength = ExperienceIntention.Length.Fifteen;
        App.Boot(serverUrl ?? ServerUrl, DataFolder);
    }

    public Harness Start(string scene)
    {
        Player.Start(scene);
        return this;
    }

    // Runs the commands in order and gives back what the last one showed.
    public string Run(params string[] commands)
    {
        string output = string.Empty;
        foreach (string command in commands) output = Player.Execute(command);
        return output;
    }

    public static string NewEmail() { return "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example"; }

    public void Dispose()
    {
        Player.Reset();
        if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
    }
}
