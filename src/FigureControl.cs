/*
 * Drives one falling piece made of child blocks over the shared grid GameGlass.field, where 1
 * marks an occupied cell and a block's cell is its rounded world position. Each Update lowers the
 * piece by speed times deltaTime through MoveDown, which looks one cell below each block, snaps
 * the piece onto the nearest support or row 0, and then calls RegisterFigure. RegisterFigure
 * writes the blocks into the grid, refreshes the glass and sets the spawn flag, or declares game
 * over if a block is still above the top row. Sideways input arrives as flags on C_GameUI.Instance
 * and is consumed each frame. Start registers the piece as C_GameUI.Instance.mc_FigControl1.
 */
using UnityEngine;

public class FigureControl : MonoBehaviour
{
    /// <summary>
    /// Gates sideways steps: a step is taken only while this is zero or below.
    /// </summary>
    private float timer;
    /// <summary>
    /// Update overwrites this every frame with gameSpeed, plus dropSpeed while fastDown is set.
    /// </summary>
    public float speed = GameVariables.gameSpeed;
    public bool canMoveLeft = true;
    public bool canMoveRight = true;

    public bool canRotate;
    public bool isRegistered;
    /// <summary>
    /// Whole-cell vertical offset that Start adds to the spawn position.
    /// </summary>
    public int deltaCenter = 0;
    public Material matDefault;
    /// <summary>
    /// Colorize draws an index from 0 to colorRarity minus 1, and any index past the end of this
    /// array falls back to matDefault.
    /// </summary>
    public Material[] material;
    public bool fastDown = false;

    void Start()
    {
        Colorize();
        transform.position = new Vector3(transform.position.x, transform.position.y + deltaCenter, transform.position.z);
        print(transform.position);
        C_GameUI.Instance.mc_FigControl1 = this;
    }
    void Colorize()
    {
        // Picks are made with replacement, so a block can be recolored twice. With colorRarity 10
        // and three materials, each pick has a 30% chance of a colored material.
        for (int i = 0; i < GameVariables.ColorDensity; i++)
        {
            int rand = Random.Range(0, transform.childCount);
            int rand2 = Random.Range(0, GameVariables.colorRarity);
            Transform child = transform.GetChild(rand);
            if (rand2 > material.Length - 1)
            {
                child.GetComponent<Renderer>().material = matDefault;
            }
            else
            {
                child.GetComponent<Renderer>().material = material[rand2];
            }
        }
    }
    void RegisterFigure()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);

            // A block above the last row cannot be stored in the grid. Returning here leaves the
            // spawn flag unset and the collider enabled, and blocks already handled in this loop
            // stay written.
            if (child.transform.position.y > GameVariables.field_height - 1)
            {
                GameVariables.GameOver = true;
                C_GameUI.Instance.f_GameOver();
                isRegistered = true;
                return;
            }
            // The grid column and row come from the rounded world position. The new tag marks the
            // block as part of the settled field.
            GameGlass.field[Mathf.RoundToInt(child.transform.position.x), Mathf.RoundToInt(child.transform.position.y)] = 1;
            child.tag = "RegisteredFigure";
        }
        isRegistered = true;
        // The spawn flag is set only after the grid is refreshed, so the next figure sees the
        // updated field.
        GameGlass.UpdateGlass();
        GameVariables.canCreateNewObject = true;

        gameObject.GetComponent<BoxCollider>().enabled = false;
    }
    bool insideGlass()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            int x, y;
            x = Mathf.RoundToInt(child.transform.position.x);
            y = Mathf.FloorToInt(child.transform.position.y);
            // Only the floor is checked for y, because pieces spawn above the top row.
            if ((x < 0 || x > GameVariables.field_width - 1) || y < 0)
            {
                return false;
            }
        }
        return true;
    }
    bool CanMoveLeft()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            int x, y;
            x = Mathf.RoundToInt(child.transform.position.x);
            y = Mathf.FloorToInt(child.transform.position.y);
            // Column 0 is the left wall.
            if (x == 0)
            {
                return false;
            }
            // Cells above the grid are not checked, and a negative y is clamped to 0 so the
            // index stays valid.
            if (y < GameVariables.field_height)
            {
                if (y < 0)
                    y = 0;

                if (GameGlass.field[x - 1, y] == 1)
                {
                    return false;
                }
            }
        }
        return true;
    }
    bool CanMoveRight()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            int x, y;
            x = Mathf.RoundToInt(child.transform.position.x);
            y = Mathf.FloorToInt(child.transform.position.y);
            // The last column, field_width minus 1, is the right wall.
            if (x == GameVariables.field_width - 1)
            {
                return false;
            }
            if (y < GameVariables.field_height)
            {
                if (y < 0)
                    y = 0;

                if (GameGlass.field[x + 1, y] == 1)
                {
                    return false;
                }
            }
        }
        return true;
    }
    bool CheckOverlap()
    {
        // Leaving the glass counts as an overlap, so Shift treats walls and settled blocks the
        // same way.
        if (!insideGlass())
        {
            return true;
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);

            // Blocks in the top row or above are not checked. Flooring y maps a block partway into
            // a cell to the lower cell, so 3.4 checks row 3.
            if (child.transform.position.y < GameVariables.field_height - 1)
            {
                if (GameGlass.field[Mathf.RoundToInt(child.transform.position.x), Mathf.FloorToInt(child.transform.position.y)] == 1)
                {
                    return true;
                }
            }
        }
        return false;
    }
    void ShiftCenter(int delta)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // Each block is first pushed by delta, then moving the parent by minus delta carries
            // the blocks back, so the pivot moves relative to its blocks and later rotations turn
            // about the new center.
            child.transform.position = new Vector3(Mathf.RoundToInt(child.transform.position.x + delta), child.transform.position.y, child.transform.position.z);
        }
        transform.position = new Vector3(Mathf.RoundToInt(transform.position.x - delta), transform.position.y, transform.position.z);
    }
    /// <summary>
    /// Tries sideways kicks after a rotation. With Shift(2, 1) it tests +1, then -1, then resets to
    /// the start and recurses with shift 2 to test +2 and -2. A success at distance 2 also moves
    /// the pivot by one.
    /// </summary>
    bool Shift(int iter, int shift)
    {
        transform.position = new Vector3(transform.position.x + shift, transform.position.y, transform.position.z);

        if (!CheckOverlap())
        {
            if (shift > 1)
            {
                ShiftCenter(shift - 1);
            }
            return true;
        }
        // Subtracting 2 times shift jumps from the +shift position straight to -shift.
        transform.position = new Vector3(transform.position.x - 2 * shift, transform.position.y, transform.position.z);

        if (!CheckOverlap())
        {
            if (shift > 1)
            {
                ShiftCenter(-shift + 1);
            }
            return true;
        }
        if (iter > 1)
        {
            // Returns the piece to the unkicked position before the wider attempt.
            transform.position = new Vector3(transform.position.x + shift, transform.position.y, transform.position.z);
            return Shift(iter - 1, shift + 1);
        }
        return false;
    }
    public void Rotate()
    {
        if (!canRotate)
        {
            return;
        }
        Vector3 pos = transform.position;
        // Rotates 90 degrees about z around the parent pivot. If no kick clears the overlap, the
        // saved position and a reverse turn restore the piece.
        transform.Rotate(new Vector3(0, 0, 90));
        if (CheckOverlap())
        {
            if (Shift(2, 1))
            {
                return;
            }
            else
            {
                transform.position = pos;
                transform.Rotate(new Vector3(0, 0, -90));
                return;
            }
        }
    }
    void MoveDown()
    {
        // A value of -1 means no occupied cell was found below that block, so the floor acts as
        // row -1.
        int[] destY = new int[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            destY[i] = -1;
        }
        float minY = GameVariables.field_height;
        int minI = 0;

        float y;
        float yMinusDelta;
        float currentDelta = (speed * Time.deltaTime);
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            y = child.transform.position.y;
            yMinusDelta = y - currentDelta;
            if (yMinusDelta < 0)
            {
                yMinusDelta = 0;
            }
            // Steps down one cell at a time until the target height is passed. With a frame step
            // under 1 this checks only the cell just below: a block at y 5.0 with a step of 0.1
            // checks row 4.
            while (y > yMinusDelta)
            {
                y = y - 1;
                if (y < 0)
                    y = 0;
                if (Mathf.RoundToInt(y) <= GameVariables.field_height - 1)
                {
                    if (GameGlass.field[Mathf.RoundToInt(child.transform.position.x), Mathf.RoundToInt(y)] == 1)
                    {
                        destY[i] = Mathf.RoundToInt(y);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            // Finds the block with the smallest gap to its support, measured as its y minus the
            // support row. On a tie the later child wins because of <=.
            if (transform.GetChild(i).transform.position.y - destY[i] <= minY)
            {
                minY = transform.GetChild(i).transform.position.y - destY[i];
                minI = i;
            }
        }

        float minus;
        // A gap minus 1 smaller than this frame's step means the block would reach or pass the top
        // of its support. For example, a block at 5.05 over a full row 4 gives 0.05, which is
        // under 0.1. The parent then moves so the block sits at destY plus 1, keeping the
        // parent-to-block offset held in minus.
        if (minY - 1 < currentDelta)
        {
            minus = transform.position.y - transform.GetChild(minI).transform.position.y;

            transform.position = new Vector3(transform.position.x, destY[minI] + 1 + minus, transform.position.z);
            GetComponent<AudioSource>().Play();
            RegisterFigure();
        }
        else if (transform.GetChild(minI).transform.position.y - currentDelta <= 0)
        {
            minus = transform.position.y - transform.GetChild(minI).transform.position.y;
            transform.position = new Vector3(transform.position.x, minus, transform.position.z);
            GetComponent<AudioSource>().Play();
            RegisterFigure();
        }
        else
        {
            // No contact this frame, so the piece simply falls by the step.
            transform.position = new Vector3(transform.position.x, transform.position.y - currentDelta, transform.position.z);
        }
    }

    void Update()
    {
        if (isRegistered)
        {
            // A landed piece eases its z toward 0 at a rate of 3 times deltaTime.
            transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, transform.position.y, 0), 3 * Time.deltaTime);
        }
        if (transform.childCount == 0)
        {
            Destroy(gameObject);
        }
        // Paused or landed pieces skip movement and input.
        if (GameVariables.GamePause || isRegistered)
            return;
        MoveDown();

        // Wall and neighbor checks run after the fall, so they use this frame's position.
        canMoveLeft = CanMoveLeft();
        canMoveRight = CanMoveRight();
        if (!isRegistered)
        {
            if (C_GameUI.Instance.moveLeft && canMoveLeft)
            {
                C_GameUI.Instance.moveLeft = false;
                if (timer <= 0)
                {
                    transform.position = new Vector3(transform.position.x - 1, transform.position.y, transform.position.z);
                    timer = 0;
                }
                timer -= GameVariables.movementSpeed * Time.deltaTime;
            }
            // A flag still set here means the move was blocked. It is dropped, and the timer is
            // reset, so a blocked press is not replayed later.
            if (C_GameUI.Instance.moveLeft)
            {
                C_GameUI.Instance.moveLeft = false;
                timer = 0;
            }
            if (C_GameUI.Instance.moveRight && canMoveRight)
            {
                if (timer <= 0)
                {
                    transform.position = new Vector3(transform.position.x + 1, transform.position.y, transform.position.z);
                    timer = 0;
                }
                timer -= GameVariables.movementSpeed * Time.deltaTime;
                C_GameUI.Instance.moveRight = false;
            }
            if (C_GameUI.Instance.moveRight)
            {
                timer = 0;
                C_GameUI.Instance.moveRight = false;
            }
            // The new speed takes effect in the next frame's MoveDown.
            if (fastDown)
            {
                speed = GameVariables.gameSpeed + GameVariables.dropSpeed;
            }
            else
                speed = GameVariables.gameSpeed;
        }
    }
    /// <summary>
    /// Discards any pending sideways input.
    /// </summary>
    public void f_Reset()
    {
        C_GameUI.Instance.moveLeft = false;
        C_GameUI.Instance.moveRight = false;
    }
}
