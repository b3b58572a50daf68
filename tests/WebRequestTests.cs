/*
 * Calls WebRequest.RunRequest against the test server, a refused address, and a local
 * HttpListener, and checks how WebRequestResult sorts the answers. Data rows go to Data,
 * server-reported errors go to Errors by key, transport failures go under www_error, and image
 * answers produce a Texture.
 */
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WebRequestTests
{
    /// <summary>
    /// Each request runs in a freshly registered scene, where a SceneReloader only hosts the
    /// coroutine. The result is still null right after starting, which shows the callback arrives
    /// later, within the 0.1 s wait. Player is reset again afterwards.
    /// </summary>
    static WebRequestResult Request(string url, Dictionary<string, string> fields)
    {
        Player.Reset();
        GameObject caller = null;
        SceneManager.Register("Requests", () => caller = new GameObject("Caller", typeof(SceneReloader)));
        Player.Start("Requests");
        WebRequestResult result = null;
        caller.GetComponent<SceneReloader>().StartCoroutine(WebRequest.RunRequest(caller, url, fields, value => result = value));
        Assert.Null(result);
        Player.Wait(0.1f);
        Player.Reset();
        return result;
    }

    [Fact]
    public void ADataAnswerLandsInDataAndAUserErrorInErrors()
    {
        WebRequestResult sessions = Request(Harness.ServerUrl + "php/load_sessions.php", new Dictionary<string, string> { { "s_name", "UI" } });
        WebRequestResult login = Request(Harness.ServerUrl + "php/login.php", new Dictionary<string, string> { { "s_email", Harness.NewEmail() }, { "s_password", "x" } });

        Assert.Empty(sessions.Errors);
        Assert.Equal(9, sessions.Data.Length);
        Assert.Equal("relax_15", sessions.Data[0]["s_name"]);
        Assert.Empty(login.Data);
        // A login with an unknown email returns no data, with both a user-facing and a developer
        // error.
        Assert.True(login.Errors.ContainsKey("user_error"));
        Assert.True(login.Errors.ContainsKey("dev_error"));
    }

    [Fact]
    public void AnImageAnswerReachesTheCallerWithItsTexture()
    {
        string url = Harness.RefusedUrl;
        using (var listener = new HttpListener())
        {
            listener.Prefixes.Add(url);
            listener.Start();
            listener.GetContextAsync().ContinueWith(context =>
            {
                context.Result.Response.Headers.Add("CONTENTTYPE", "image");
                context.Result.Response.Close(new byte[] { 1 }, false);
            });

            WebRequestResult result = Request(url + "picture.png", new Dictionary<string, string>());

            Assert.True(result.Texture != null);
        }
    }

    [Fact]
    public void ARefusedConnectionIsAWwwError()
    {
        WebRequestResult result = Request(Harness.RefusedUrl + "php/check_connection.php", new Dictionary<string, string>());

        Assert.Equal("Cannot connect to destination host", result.Errors["www_error"]);
        Assert.Empty(result.Data);
    }
}
