/*
 * Each frame, stores the score as best when the game is over and it beats the value saved under
 * the difficulty-prefixed key, prints the grid on L, and raises the speed after 50 spawns.
 */
using UnityEngine;

public class GameControl : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (GameVariables.GameOver && PlayerPrefs.GetInt(GameVariables.dificulty + "bestScore") < GameVariables.score)
        {
            PlayerPrefs.SetInt(GameVariables.dificulty + "bestScore", GameVariables.score);
        }
        if (Input.GetKeyDown(KeyCode.L))
            GameGlass.PrintField();
        if (GameVariables.changeSpeedCounter > 50)
        {
            GameVariables.gameSpeed += GameVariables.deltaSpeed;
            GameVariables.gameSpeedGui ++;
            // Subtracting rather than zeroing keeps any excess: a count of 51 raises the speed and
            // leaves 1.
            GameVariables.changeSpeedCounter -= 50;
        }
    }
}
