/*
 * Plays the scenes headless through Engine.Frame with fixed frame times and keys, then checks
 * block positions, GameGlass.field, the static game variables and the UI texts. f_Load queues a
 * scene and runs the frame that builds it. f_NewGame resets the shared game state and narrows
 * spawning to one piece. f_Drop moves the falling piece, sets the next one and runs frames until
 * the piece registers.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The game's state is static: the tests run one at a time in this class.
public class GameTests
{
    static CreateNewObject mCreate;
    static Transform[] mFigures;

    static GameTests()
    {
        // Fills Engine.ml_Loaders first, since a queued level is looked up by name at the end of a
        // frame.
        Player.f_Register();
    }

    static void f_Run(int frames, float deltaTime, params KeyCode[] keys)
    {
        // Keys last one frame only, so the same keys over n frames count as n presses.
        for (int i = 0; i < frames; i++)
            Engine.Frame(deltaTime, keys);
    }

    static T f_Load<T>(string level)
    {
        Application.LoadLevel(level);
        // The loader runs at the end of this frame, so none of the new behaviours has had Start
        // yet.
        Engine.Frame(0);
        return Object.FindObjectsOfType<T>()[0];
    }

    // A new game on an empty grid that picks only the given piece; returns the piece once started.
    static Transform f_NewGame(int piece)
    {
        mCreate = f_Load<CreateNewObject>("Game");
        mFigures = mCreate.figure;
        mCreate.figure = new[] { mFigures[piece] };
        GameVariables.canCreateNewObject = true;
        GameVariables.GameOver = GameVariables.GamePause = false;
        GameVariables.score = GameVariables.changeSpeedCounter = 0;
        GameVariables.gameSpeed = 2;
        // Replaces the static grid, dropping cells left by earlier tests.
        GameGlass.field = new int[10, 13];
        f_Run(2, 0);
        return C_GameUI.Instance.mc_FigControl1.transform;
    }

    // Moves the falling piece (left when moves is negative), drops it until it lands; returns the next.
    static FigureControl f_Drop(int moves, int next)
    {
        FigureControl figure = C_GameUI.Instance.mc_FigControl1;
        f_Run(Math.Abs(moves), 0, moves < 0 ? KeyCode.LeftArrow : KeyCode.RightArrow);
        // Set before the drop, so the spawn after landing uses the new piece.
        mCreate.figure = new[] { mFigures[next] };
        Engine.Frame(0, KeyCode.DownArrow);
        // At most 400 frames of 0.05 s, which is 20 s of game time.
        for (int i = 0; i < 400 && !figure.isRegistered; i++)
            Engine.Frame(0.05f);
        f_Run(2, 0);
        return C_GameUI.Instance.mc_FigControl1;
    }

    static Vector3[] f_Blocks(Transform figure)
    {
        return Enumerable.Range(0, 4).Select(i => figure.GetChild(i).position).ToArray();
    }

    static string f_Row(int y)
    {
        return string.Concat(Enumerable.Range(0, 10).Select(x => GameGlass.field[x, y]));
    }

    [Fact]
    public void SplashGivesWayToTheMenuAfterTwoSeconds()
    {
        f_Load<C_Start>("Splash");
        // Eight quarter-second frames make 2 s with the splash still up; by 2.5 s the menu must be
        // loaded.
        f_Run(8, 0.25f);
        Assert.NotEmpty(Object.FindObjectsOfType<C_Start>());
        f_Run(2, 0.25f);
        Assert.NotEmpty(Object.FindObjectsOfType<C_ShowUp>());
    }

    [Fact]
    public void SplashSetsUpTheCameraAndTheTextOrder()
    {
        // Screen.sleepTimeout is static, so it is zeroed to prove the splash sets it.
        Screen.sleepTimeout = 0;
        Camera camera = f_Load<Camera>("Splash");
        // Runs Start, which the loading frame built its objects too late for.
        Engine.Frame(0);
        Assert.Equal(10, camera.orthographicSize);
        Assert.Equal(0.5625f, camera.aspect);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Renderer renderer = Object.FindObjectsOfType<C_TExtLayers>()[0].GetComponent<Renderer>();
        Assert.Equal(1, renderer.sortingOrder);
        Assert.Equal("UI", renderer.sortingLayerName);
    }

    [Fact]
    public void MenuOpensInHalfASecondThenStops()
    {
        C_ShowUp menu = f_Load<C_ShowUp>("MainMenu");
        f_Run(7, 0.0625f);
        // Seven frames of 0.0625 s are 0.4375 s, and 0.4375 / 0.5 gives the 0.875 scale.
        Assert.Equal(0.875f, menu.ml_Menu[0].localScale.y);
        f_Run(1, 0.0625f);
        Assert.All(menu.ml_Menu, item => Assert.Equal(Vector3.one, item.localScale));
        menu.ml_Menu[0].localScale = new Vector3(1, 0.5f, 1);
        f_Run(1, 0.0625f);
        Assert.Equal(0.5f, menu.ml_Menu[0].localScale.y);
    }

    [Fact]
    public void OnePieceSpawnsAboveTheGridUntilItLands()
    {
        // Piece 2's lowest block offset is -1, so deltaCenter is 1 and the pivot spawns at 13 + 1
        // = 14.
        Assert.Equal(new Vector3(4, 14, GameVariables.zCoord), f_NewGame(2).position);
        f_Run(10, 0.1f);
        Assert.Single(Object.FindObjectsOfType<FigureControl>());
        Assert.Equal(1, GameVariables.changeSpeedCounter);
        Assert.Equal("Score: 1", C_GameUI.Instance.mc_Score.text);
    }

    [Fact]
    public void PieceFallsLandsOnTheFloorAndOnBlocks()
    {
        Transform first = f_NewGame(1);
        f_Run(1, 0.5f);
        // 0.5 s at gameSpeed 2 moves the square one cell, from 13 to 12.
        Assert.Equal(12, first.position.y);
        FigureControl second = f_Drop(0, 1);
        Assert.True(first.GetComponent<AudioSource>().isPlaying);
        Assert.All(f_Blocks(first), block => Assert.Equal(1, GameGlass.field[(int)block.x, (int)block.y]));
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("RegisteredFigure").Length);
        // One long frame must not carry the piece through the blocks below.
        f_Run(1, 10);
        Assert.True(second.isRegistered);
        // The first square fills rows 0 and 1 in columns 4 and 5, and the second fills rows 2 and
        // 3.
        Assert.Equal("0000110000", f_Row(3));
        Assert.Equal("0000000000", f_Row(4));
    }

    [Fact]
    public void ColorizeUsesThePieceMaterials()
    {
        f_NewGame(3);
        for (int i = 0; i < 4; i++)
            mFigures[3].GetChild(i).GetComponent<Renderer>().material = null;
        FigureControl figure = f_Drop(0, 3);
        Material[] materials = Enumerable.Range(0, 4).Select(i => figure.transform.GetChild(i).GetComponent<Renderer>().material).ToArray();
        Assert.Contains(materials, m => m != null);
        Assert.All(materials, m => Assert.True(m == null || m == figure.matDefault || figure.material.Contains(m)));
    }

    [Fact]
    public void ArrowsMoveOneCellNotThroughWallsOrBlocks()
    {
        Transform figure = f_NewGame(1);
        Engine.Frame(0, KeyCode.LeftArrow);
        Assert.Equal(3, figure.position.x);
        Engine.Frame(0, KeyCode.RightArrow);
        Assert.Equal(4, figure.position.x);
        f_Run(6, 0, KeyCode.LeftArrow);
        Assert.Equal(0, figure.position.x);
        // 2.5 s at gameSpeed 2 brings the square from row 13 down to 8.
        f_Run(1, 2.5f);
        GameGlass.field[2, 8] = 1;
        Engine.Frame(0, KeyCode.RightArrow);
        Assert.Equal(0, figure.position.x);
    }

    [Fact]
    public void UpArrowTurnsKicksOffWallsAndUndoesATurnThatCannotFit()
    {
        Transform figure = f_NewGame(0);
        Engine.Frame(0, KeyCode.UpArrow);
        Assert.All(f_Blocks(figure), block => Assert.Equal(4, block.x));
        f_Run(4, 0, KeyCode.LeftArrow);
        Engine.Frame(0, KeyCode.UpArrow);
        // Flat at pivot column 0, the bar would reach column -1, so it is pushed to columns 0 to
        // 3.
        Assert.Equal(new float[] { 0, 1, 2, 3 }, f_Blocks(figure).Select(b => b.x).OrderBy(x => x));
        f_Run(1, 2.5f);
        for (int x = 0; x < 10; x++)
            GameGlass.field[x, 7] = 1;
        Vector3[] before = f_Blocks(figure);
        Engine.Frame(0, KeyCode.UpArrow);
        Assert.Equal(before, f_Blocks(figure));
        figure = f_NewGame(1);
        before = f_Blocks(figure);
        Engine.Frame(0, KeyCode.UpArrow);
        // The square is built with canRotate false, so up leaves it as it was.
        Assert.Equal(before, f_Blocks(figure));
    }

    [Fact]
    public void DownArrowDropsAtGameSpeedPlusDropSpeed()
    {
        Transform figure = f_NewGame(1);
        Engine.Frame(0, KeyCode.DownArrow);
        f_Run(1, 0.25f);
        // 13 - (2 + 20) * 0.25 = 7.5.
        Assert.Equal(13 - (2 + GameVariables.dropSpeed) * 0.25f, figure.position.y);
    }

    [Fact]
    public void FullRowsClearAndTheRowsAboveDrop()
    {
        f_NewGame(0);
        f_Drop(-3, 0);
        f_Drop(3, 1);
        f_Drop(0, 1);
        // Bars at pivots 1 and 7 fill columns 0 to 3 and 6 to 9 of row 0. The square completes the
        // row, and its upper half drops to row 0.
        Assert.Equal("0000110000", f_Row(0));
        Assert.Equal("0000000000", f_Row(1));
        GameObject[] blocks = GameObject.FindGameObjectsWithTag("RegisteredFigure");
        Assert.Equal(2, blocks.Length);
        Assert.All(blocks, block => Assert.Equal(0, block.transform.position.y));
        f_NewGame(1);
        foreach (int moves in new[] { -4, -2, 0, 2, 4 })
            f_Drop(moves, 1);
        Assert.Empty(GameObject.FindGameObjectsWithTag("RegisteredFigure"));
        Assert.Equal("0000000000", f_Row(0));
    }

    [Fact]
    public void PauseStopsThePieceAndDropsPendingMoves()
    {
        Transform figure = f_NewGame(1);
        // f_Reset on the pause must drop the left press, and the paused half second leaves y at
        // 13.
        Engine.Frame(0, KeyCode.LeftArrow, KeyCode.P);
        f_Run(1, 0.5f);
        Assert.Equal(new Vector3(4, 13, -1), figure.position);
        Engine.Frame(0, KeyCode.P);
        f_Run(1, 0.5f);
        Assert.Equal(new Vector3(4, 12, -1), figure.position);
    }

    [Fact]
    public void StackReachingTheTopEndsTheGame()
    {
        f_NewGame(1);
        // Six squares fill rows 0 to 11, so the seventh has no room in 13 rows.
        for (int i = 0; i < 7; i++)
            f_Drop(0, 1);
        Assert.True(C_GameUI.Instance.m_GameOver.activeInHierarchy);
        f_Run(10, 0.5f);
        Assert.Equal(7, Object.FindObjectsOfType<FigureControl>().Length);
    }

    [Fact]
    public void BestScoreIsKeptOnlyWhenHigherAtGameOver()
    {
        string key = GameVariables.dificulty + "bestScore";
        f_NewGame(1);
        PlayerPrefs.SetInt(key, 5);
        // PlayerPrefs is a file kept between runs, so the start value 5 is set first.
        foreach (var (over, score, best) in new[] { (false, 9, 5), (true, 3, 5), (true, 9, 9) })
        {
            GameVariables.GameOver = over;
            GameVariables.score = score;
            Engine.Frame(0);
            Assert.Equal(best, PlayerPrefs.GetInt(key));
        }
    }

    [Fact]
    public void SpeedRisesAtSpawnFiftyOne()
    {
        f_NewGame(1);
        // The next spawn makes 50 and keeps speed 2; the one after makes 51 and adds deltaSpeed.
        GameVariables.changeSpeedCounter = 49;
        GameVariables.gameSpeedGui = 1;
        f_Drop(0, 1);
        Assert.Equal(2, GameVariables.gameSpeed);
        f_Drop(0, 1);
        Assert.Equal(2 + GameVariables.deltaSpeed, GameVariables.gameSpeed);
        Assert.Equal("Level: 2", C_GameUI.Instance.mc_Speed.text);
    }

    [Fact]
    public void LPrintsTheGridTopRowFirst()
    {
        f_NewGame(1);
        GameGlass.field[0, 0] = 1;
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // Debug.Log in this stub writes to Console, so the printout is caught by swapping its
        // writer.
        Engine.Frame(0, KeyCode.L);
        Console.SetOut(console);
        Assert.Contains(string.Concat(Enumerable.Repeat("0000000000\n", 12)) + "1000000000\n", output.ToString());
    }
}
