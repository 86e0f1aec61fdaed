// Stands in for Unity's player and the game's scenes: it builds each scene from the game's classes,
// runs frames in real time, passes each typed key on for a frame and writes the texts shown.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public class Player
{
    // The seven pieces as block offsets (x, y) from the pivot; the second is the square.
    static int[][] ml_Shapes =
    {
        new[] { -1, 0, 0, 0, 1, 0, 2, 0 },
        new[] { 0, 0, 1, 0, 0, 1, 1, 1 },
        new[] { -1, 0, 0, 0, 1, 0, 0, -1 },
        new[] { -1, -1, 0, -1, 0, 0, 1, 0 },
        new[] { -1, 0, 0, 0, 0, -1, 1, -1 },
        new[] { -1, 0, 0, 0, 1, 0, 1, -1 },
        new[] { -1, -1, -1, 0, 0, 0, 1, 0 }
    };

    public static void Main(string[] args)
    {
        f_Register();
        Application.LoadLevel(args.Length > 0 ? args[0] : "Splash");
        Dictionary<TextMesh, string> shown = new Dictionary<TextMesh, string>();
        Stopwatch watch = Stopwatch.StartNew();
        while (true)
        {
            List<KeyCode> keys = new List<KeyCode>();
            // Console auto-repeat turns a held key into repeated presses here, whereas Unity's
            // GetKeyDown fires once per press however long the key is held.
            while (!Console.IsInputRedirected && Console.KeyAvailable)
            {
                ConsoleKey key = Console.ReadKey(true).Key;
                if (key == ConsoleKey.Escape)
                    return;
                if (Enum.TryParse(key.ToString(), out KeyCode code))
                    keys.Add(code);
            }
            Thread.Sleep(16);
            Engine.Frame((float)watch.Elapsed.TotalSeconds, keys.ToArray());
            watch.Restart();
            foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            {
                if (mesh.transform.localScale.y > 0 && mesh.text != "" && shown.GetValueOrDefault(mesh) != mesh.text)
                    Console.WriteLine("[" + mesh.gameObject.name + "] " + (shown[mesh] = mesh.text));
            }
        }
    }
    public static void f_Register()
    {
        Engine.ml_Loaders["Splash"] = () =>
        {
            f_Camera();
            new GameObject("Start").AddComponent<C_Start>();
            f_Text("Title", "Falling Blocks");
        };
        Engine.ml_Loaders["MainMenu"] = () =>
        {
            f_Camera();
            C_ShowUp menu = new GameObject("Menu").AddComponent<C_ShowUp>();
            menu.ml_Menu.Add(f_Text("Play", "Play").transform);
            menu.ml_Menu.Add(f_Text("Best", "Best score: " + PlayerPrefs.GetInt(GameVariables.dificulty + "bestScore")).transform);
            foreach (Transform item in menu.ml_Menu)
                item.localScale = new Vector3(1, 0, 1);
        };
        Engine.ml_Loaders["Game"] = f_LoadGame;
    }
    static void f_LoadGame()
    {
        f_Camera();
        GameObject game = new GameObject("Game");
        CreateNewObject create = game.AddComponent<CreateNewObject>();
        game.AddComponent<GameControl>();
        C_GameUI ui = game.AddComponent<C_GameUI>();
        ui.mc_Score = f_Text("Score", "");
        ui.mc_Speed = f_Text("Level", "");
        ui.m_GameOver = f_Text("GameOver", "Game over").gameObject;
        ui.m_GameOver.SetActive(false);
        Material matDefault = new Material();
        Material[] materials = { new Material(), new Material(), new Material() };
        create.figure = new Transform[ml_Shapes.Length];
        for (int i = 0; i < ml_Shapes.Length; i++)
        {
            GameObject figure = new GameObject("Figure" + i);
            figure.SetActive(false);
            FigureControl control = figure.AddComponent<FigureControl>();
            control.canRotate = i != 1;
            control.matDefault = matDefault;
            control.material = materials;
            figure.AddComponent<BoxCollider>();
            figure.AddComponent<AudioSource>();
            for (int b = 0; b < 8; b += 2)
            {
                GameObject block = new GameObject("Block");
                block.transform.parent = figure.transform;
                block.transform.localPosition = new Vector3(ml_Shapes[i][b], ml_Shapes[i][b + 1], 0);
                block.AddComponent<Renderer>().material = matDefault;
                // Lifts the piece so that its lowest block spawns just above the top row.
                control.deltaCenter = Math.Max(control.deltaCenter, -ml_Shapes[i][b + 1]);
            }
            create.figure[i] = figure.transform;
        }
    }
    static void f_Camera()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<GameCamera>();
    }
    static TextMesh f_Text(string name, string text)
    {
        GameObject obj = new GameObject(name);
        obj.AddComponent<Renderer>();
        TextMesh mesh = obj.AddComponent<TextMesh>();
        mesh.text = text;
        C_TExtLayers layers = obj.AddComponent<C_TExtLayers>();
        layers.order = 1;
        layers.layer = "UI";
        return mesh;
    }
}
