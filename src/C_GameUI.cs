/*
 * Turns key presses into game input and redraws the score and level texts every frame. Left and
 * right only raise flags, which this class never clears. Up and down act on the piece in
 * mc_FigControl1, and P flips the shared pause flag. Awake makes the newest instance reachable
 * through Instance.
 */
using UnityEngine;

public class C_GameUI : MonoBehaviour
{
    public static C_GameUI Instance;
    public FigureControl mc_FigControl1;
    public bool moveLeft;
    public bool moveRight;
    public TextMesh mc_Score;
    public TextMesh mc_Speed;
    public GameObject m_GameOver;

    void Awake()
    {
        Instance = this;
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            moveLeft = true;
        if (Input.GetKeyDown(KeyCode.RightArrow))
            moveRight = true;
        // Only the falling piece turns or drops, and not while paused.
        if (mc_FigControl1 != null && !mc_FigControl1.isRegistered && !GameVariables.GamePause)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
                mc_FigControl1.Rotate();
            if (Input.GetKeyDown(KeyCode.DownArrow))
                mc_FigControl1.fastDown = true;
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            GameVariables.GamePause = !GameVariables.GamePause;
            // Presses made before the pause don't fire after it.
            if (mc_FigControl1 != null)
                mc_FigControl1.f_Reset();
        }
        // Both texts are rewritten every frame, so a change to score or gameSpeedGui shows by the
        // next frame at the latest.
        mc_Score.text = "Score: " + GameVariables.score;
        mc_Speed.text = "Level: " + GameVariables.gameSpeedGui;
    }
    public void f_GameOver()
    {
        m_GameOver.SetActive(true);
    }
}
