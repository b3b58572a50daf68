// Test-only: starts the app as the example does, against the server stand-in run in-process,
// drives it with the player's commands, and resets the project's static state between tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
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

    // An address where nothing listens, so a connection is refused.
    public static string RefusedUrl
    {
        get
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }
    }

    // serverUrl null: the server stand-in; otherwise that address.
    public Harness(string serverUrl = null) { Restart(serverUrl ?? ServerUrl); }

    // As a new start of the app on the same device: the data folder is kept.
    public void Restart(string serverUrl)
    {
        Global.Scripts = null;
        Global.CurrentUser = null;
        Global.IsSetup = Global.IsLoggedIn = Global.IsPremium = Global.HasInternet = false;
        ExperienceIntention.IntendedSessionName = ExperienceIntention.TargetSceneName = null;
        ExperienceIntention.VRMode = false;
        ExperienceIntention.ExperienceType = ExperienceIntention.Type.Relax;
        ExperienceIntention.ExperienceLength = ExperienceIntention.Length.Fifteen;
        App.Boot(serverUrl, DataFolder);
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

    // The scene's component of type T on the object of that name.
    public static T Find<T>(string name) where T : Component
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), c => c.gameObject.name == name);
    }

    public static string NewEmail() { return "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example"; }

    // Makes an account on the server stand-in, as another device would have.
    public static string Account(bool premium)
    {
        string email = NewEmail();
        string answer = Post("register.php", new Dictionary<string, string> { { "s_email", email }, { "s_password", "secret" } });
        string id = answer.Substring(answer.IndexOf("i_id[nv]") + 8).Split('[')[0];
        if (premium) Post("set_premium.php", new Dictionary<string, string> { { "i_id", id } });
        return email;
    }

    static string Post(string script, Dictionary<string, string> fields)
    {
        using (var client = new HttpClient())
        {
            return client.PostAsync(ServerUrl + "php/" + script, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
        }
    }

    // From start-up through the login screen to the session choice.
    public string LogIn(string email)
    {
        return Run("wait 2", "click GoToLogin", "wait 0.5", "type Login_Email " + email, "type Login_Password secret", "click Login_Submit", "wait 1.5", "show");
    }

    public void Dispose()
    {
        Player.Reset();
        if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
    }
}
