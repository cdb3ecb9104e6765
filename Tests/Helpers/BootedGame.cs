using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

// The game started as play.sh starts it: the static file server over 002_Assets/src/ServerData, the game server
// stand-in with a reply script, UpdateResource in the first scene; then a person logs in. Shared by the tests
// of the jobs that run from the city.
public class BootedGame : IDisposable
{
    public static readonly string Root = FindRoot();
    readonly Process Http_;

    public BootedGame()
    {
        const string replies = "stubs/GameServer/replies/sample";
        int httpPort = FreePort();
        Http_ = Process.Start(new ProcessStartInfo("python3", "-m http.server " + httpPort + " --bind 127.0.0.1 --directory " + Path.Combine(Root, "002_Assets/src/ServerData"))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        });
        new Thread(() => Program.Main(new[] { Path.Combine(Root, replies), "9100", "9101" })) { IsBackground = true }.Start();
        WaitForPort(httpPort);
        WaitForPort(9100);

        string host = "127.0.0.1:" + httpPort;
        Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "serverlist.example=" + host + ";download.example=" + host);
        Environment.SetEnvironmentVariable("UNITY_RESOURCES", Path.Combine(Root, "002_Assets/src/Resources"));
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Root, "002_Assets/src"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));

        PlayerLoop.Reset();
        PlayerLoop.LoadFirstScene("update", () => PlayerLoop.CreateSceneObject("UpdateResource").AddComponent<UpdateResource>());
        LogIn("aria");
    }

    // A person on the login screen logs in with that account; returns when the city's HUD shows the player's name.
    public static void LogIn(string account)
    {
        RunUntil(() => NGUIScreen.Find("LoginUI/login/Enter") != null);
        UICamera.Type(NGUIScreen.Find("LoginUI/login/Account"), account);
        UICamera.Click(NGUIScreen.Find("LoginUI/login/Enter"));
        RunUntil(() => Label("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/Name") != "");
    }

    // From the city back to the login screen, as the option panel's BackLogin does it.
    public static void BackToLogin()
    {
        Click("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/PlayerButton");
        Click("MainUI/OptionPanel/EventReceiver/Main/BackLogin");
        RunUntil(() => Shown("LoginUI/login/Enter"));
    }

    public static string Label(string path)
    {
        GameObject go = NGUIScreen.Find(path);
        UILabel label = go != null ? go.GetComponent<UILabel>() : null;
        return label != null ? label.text : "";
    }

    // Runs frames (real time passes too: downloads and the server answer meanwhile) until the condition holds.
    public static void RunUntil(Func<bool> condition, float seconds = 60f)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed.TotalSeconds > seconds)
            {
                throw new TimeoutException("the game did not get there; screen:\n" + NGUIScreen.Dump());
            }
            PlayerLoop.Frame(1f / 30f);
            Thread.Sleep(2);
        }
    }

    public static void Run(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 30f)
        {
            PlayerLoop.Frame(1f / 30f);
            Thread.Sleep(2);
        }
    }

    // A person's click on the widget at that path, then the frames that follow it.
    public static void Click(string path)
    {
        Xunit.Assert.True(UICamera.Click(NGUIScreen.Find(path)), "nothing to click at " + path);
        Run(0.3f);
    }

    public static bool Shown(string path)
    {
        return NGUIScreen.Find(path) != null;
    }

    // Plays the fight as a person does: the first skill of the HUD's bar dragged whenever it shows (a hero's rage is
    // full), until the result panel's button shows.
    public static void FightToTheEnd(string resultButton)
    {
        RunUntil(() =>
        {
            GameObject skill = NGUIScreen.Find("DungeonUI/BasePanel/Bottom_Anchor/Action/Skills/1");
            if (skill != null)
            {
                UICamera.Drag(skill, new Vector2(0, 200), null);
            }
            return Shown(resultButton);
        }, 120f);
    }

    // A message of the server, handed to the game's network dispatcher as NetBase hands what it receives.
    public static void ServerSends(int id, ProtoMessage msg)
    {
        byte[] data = new byte[msg.ByteSize()];
        msg.Serialize(data, 0);
        NetMsg.ProHead head = new NetMsg.ProHead();
        head.Pid = id;
        HttpGameNetwork.OnReceivePack(new ClientEvent(null, ClientEventID.ReceivePack, head, data, data.Length));
        Run(0.1f);
    }

    public void Dispose()
    {
        try
        {
            Http_.Kill();
        }
        catch (InvalidOperationException)
        {
        }
    }

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static void WaitForPort(int port)
    {
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return;
                }
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
    }

    static string FindRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.sln")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }
}
