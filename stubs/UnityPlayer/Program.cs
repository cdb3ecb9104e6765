// Stand-in for the Unity player (the host example): it does Unity's part and no more. It puts UpdateResource in the
// first scene, runs frames, and reads a person's actions line by line from standard input or from the file given:
//   click <path>          a click on the UI object at that path of the screen dump (none there: nothing is clicked)
//   type <path> <text>    types text into the input field at that path
//   tap <tag> <name>      a touch on the scene model of that tag and name (a building "FuncBuilding 7", a level
//                         mark "Level 2"), given to what takes the touches that no UI widget took
//   press <path>          puts a finger on the UI object at that path and keeps it there (release <path> lifts it)
//   key <name>            presses and lets go a key (Escape: the phone's back button; Mouse0: a touch anywhere)
//   drag <path> <dx> <dy> drags the UI object at that path by (dx, dy) and lets it go over nothing
//   wait <seconds>        lets the game run that long
//   screen                prints the text screen dump (what is on screen)
//   quit                  ends the run
//   gui <text>            presses the OnGUI button or toggle showing that text (the first one in drawing order)
// With --bench first, the first scene holds the battle effect test bench (EditorSupport.BattleController) instead,
// with five blank characters on each side as its editor window placed them (their art is missing); its screen also
// lists where the characters stand.
// With --defs <model> <role>, it reads an old model definition (OldDef.ModelInfo) and a role definition (RoleConfig) in
// their XML form (003's definition library, whose callers are the editor's model tools), prints them, and prints the
// new Model that Convertor makes of the old one (examples/knight.module, examples/knight.role).
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using OldDef;
using UnityEngine;
using ZalbeVik;

public static class Program
{
    const float FrameTime = 1f / 30f;

    // What a person sees: standard output, whatever the game does with System.Console (PlayerSys redirects it).
    static readonly TextWriter Out = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };

    public static int Main(string[] args)
    {
        if (args.Length == 3 && args[0] == "--defs")
        {
            PrintDefinitions(args[1], args[2]);
            return 0;
        }
        bool bench = args.Length > 0 && args[0] == "--bench";
        if (bench)
        {
            args = args.Length > 1 ? new[] { args[1] } : new string[0];
        }
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        // What the game itself writes to System.Console goes to the player log, as in Unity.
        Console.SetOut(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });

        if (bench)
        {
            StartBench();
        }
        else
        {
            PlayerLoop.LoadFirstScene("update", () => PlayerLoop.CreateSceneObject("UpdateResource").AddComponent<UpdateResource>());
        }
        Run(1f);
        if (Application.isWebPlayer)
        {
            // A web player (UNITY_PLATFORM=WindowsWebPlayer: the QQ web platform's build) is told its resource server
            // by the page that holds it, once UpdateResource has found no built-in one for this platform.
            Run(1f);
            GameObject.Find("UpdateResource").SendMessage("OnDomains", "resourceserver=download.example&resourcepath=gameres/branch/android/");
        }

        string line;
        while (!PlayerLoop.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Out.WriteLine("> " + line);
            string[] parts = line.Split(new[] { ' ' }, 3);
            switch (parts[0])
            {
                case "click":
                    GameObject target = NGUIScreen.Find(parts[1]);
                    if (target == null || !UICamera.Click(target))
                    {
                        Out.WriteLine("nothing to click at " + parts[1]);
                    }
                    break;
                case "tap":
                    if (parts.Length < 3 || PlayerLoop.PointAt(parts[1], parts[2]) == null || !UICamera.Click(null))
                    {
                        Out.WriteLine("nothing to tap at " + line.Substring(4));
                    }
                    break;
                case "press":
                case "release":
                    if (!UICamera.Press(NGUIScreen.Find(parts[1]), parts[0] == "press"))
                    {
                        Out.WriteLine("nothing to press at " + parts[1]);
                    }
                    break;
                case "key":
                    PlayerLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true));
                    break;
                case "type":
                    if (!UICamera.Type(NGUIScreen.Find(parts[1]), parts.Length > 2 ? parts[2] : ""))
                    {
                        Out.WriteLine("no input field at " + parts[1]);
                    }
                    break;
                case "drag":
                    string[] delta = parts.Length > 2 ? parts[2].Split(' ') : new string[0];
                    if (delta.Length != 2 || !UICamera.Drag(NGUIScreen.Find(parts[1]),
                        new Vector2(float.Parse(delta[0], CultureInfo.InvariantCulture), float.Parse(delta[1], CultureInfo.InvariantCulture)), null))
                    {
                        Out.WriteLine("nothing to drag at " + parts[1]);
                    }
                    break;
                case "wait":
                    Run(float.Parse(parts[1], CultureInfo.InvariantCulture));
                    continue;
                case "screen":
                    Out.Write(NGUIScreen.Dump());
                    if (bench)
                    {
                        foreach (GameObject go in PlayerLoop.Roots)
                        {
                            if (go.name.StartsWith("Left") || go.name.StartsWith("Right"))
                            {
                                Out.WriteLine(go.name + "  at " + go.transform.position);
                            }
                        }
                    }
                    break;
                case "gui":
                    PlayerLoop.PressGui(parts.Length > 1 ? line.Substring(4) : "");
                    break;
                case "quit":
                    return 0;
                default:
                    Out.WriteLine("unknown action: " + parts[0]);
                    break;
            }
            Run(0.2f);
        }
        return 0;
    }

    static void StartBench()
    {
        PlayerLoop.LoadFirstScene("bench", () =>
        {
            GameObject camera = PlayerLoop.CreateSceneObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            EditorSupport.BattleController.Setup();
        });
        PlayerLoop.Frame(FrameTime);
        for (int i = 1; i <= 5; i++)
        {
            EditorSupport.BattleController.Instance.SetLeftCharacter(PlayerLoop.CreateSceneObject("Left" + i), ScriptableObject.CreateInstance<ZalbeVik.Moblie.Character>());
            EditorSupport.BattleController.Instance.SetRightCharacter(PlayerLoop.CreateSceneObject("Right" + i), ScriptableObject.CreateInstance<ZalbeVik.Moblie.Character>());
        }
    }

    static void PrintDefinitions(string modelFile, string roleFile)
    {
        ModelInfo old = ModelInfo.ReadXml(modelFile);
        Out.WriteLine("model " + old.name + ": mesh " + old.meshPath + ", bones " + old.bonesInfoPath + ", layer " + old.layer
            + ", rotation " + old.rotation_ + ", sounds " + old.Attmusicpath + " " + old.Hitmusicpath + ", blade light " + old.nearDistance + " to " + old.farDistance);
        foreach (OldDef.MaterialInfo mat in old.materials)
        {
            Out.WriteLine("  material " + mat.materialPath + ": " + mat.textureInfo.Count + " textures, " + mat.transInfo.Count + " values, " + mat.colorInfo.Count + " colours");
        }
        foreach (TXeffectInfo fx in old.TXeffect)
        {
            Out.WriteLine("  effect " + fx.TXpath + " on " + fx.boneName + " at " + fx.TXposition_ + (fx.Active ? "" : " (off)"));
        }
        RoleConfig role = new RoleConfig();
        role.ReadFromResource9Z(roleFile);
        Out.WriteLine("role " + role.name + " (appearance " + role.apprid + "): bones " + role.roleBone + ", " + role.standType + ", scale " + role.scale
            + ", looks " + string.Join(" ", role.baseLook.baseLook) + ", attack " + role.normalAttack + ", casting attack " + role.castingAttackSkill);
        foreach (RoleConfigBase.AnimationData ani in role.baseAni.animations)
        {
            Out.WriteLine("  animation " + ani.index + " " + ani.name + ": " + ani.path);
        }
        Out.WriteLine("converted Model:");
        PrintFields(Convertor.ConvertModelAsset(old), "  ");
    }

    static void PrintFields(object o, string indent)
    {
        foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            Array list = f.GetValue(o) as Array;
            Out.WriteLine(indent + f.Name + (list == null ? ": " + f.GetValue(o) : " (" + list.Length + ")"));
            for (int i = 0; list != null && i < list.Length; i++)
            {
                PrintFields(list.GetValue(i), indent + "  ");
            }
        }
    }

    // Frames at the player's pace, in real time: downloads and the server answer while the game runs.
    static void Run(float seconds)
    {
        for (float t = 0f; t < seconds && !PlayerLoop.QuitRequested; t += FrameTime)
        {
            PlayerLoop.Frame(FrameTime);
            System.Threading.Thread.Sleep((int)(FrameTime * 1000));
        }
    }
}
