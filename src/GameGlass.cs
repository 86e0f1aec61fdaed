using UnityEngine;

public class GameGlass
{
    public static int[,] field = new int[GameVariables.field_width, GameVariables.field_height];

    /// <summary>
    /// Clears full rows from the top down, so rows moved down by a clear are already checked, and
    /// blocks that wait for the frame's end to be destroyed are never cleared again.
    /// </summary>
    public static void UpdateGlass()
    {
        for (int y = GameVariables.field_height - 1; y >= 0; y--)
        {
            int count = 0;
            for (int x = 0; x < GameVariables.field_width; x++)
                count += field[x, y];
            if (count == GameVariables.field_width)
                f_ClearRow(y);
        }
    }
    static void f_ClearRow(int row)
    {
        foreach (GameObject block in GameObject.FindGameObjectsWithTag("RegisteredFigure"))
        {
            Vector3 pos = block.transform.position;
            int y = Mathf.RoundToInt(pos.y);
            if (y == row)
                Object.Destroy(block);
            else if (y > row)
                block.transform.position = new Vector3(pos.x, pos.y - 1, pos.z);
        }
        for (int y = row; y < GameVariables.field_height; y++)
        {
            for (int x = 0; x < GameVariables.field_width; x++)
                field[x, y] = y + 1 < GameVariables.field_height ? field[x, y + 1] : 0;
        }
    }
    public static void PrintField()
    {
        string text = "";
        for (int y = GameVariables.field_height - 1; y >= 0; y--)
        {
            for (int x = 0; x < GameVariables.field_width; x++)
                text += field[x, y];
            text += "\n";
        }
        Debug.Log(text);
    }
}
