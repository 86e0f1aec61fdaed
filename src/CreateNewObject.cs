/*
 * Each frame in which the shared spawn flag is set, spawns one random figure prefab at x 4 on the
 * top row, adds a point, counts it toward the next speed increase and clears the flag.
 */
using UnityEngine;

public class CreateNewObject : MonoBehaviour
{
    public Transform[] figure;

    void Update()
    {
        if (GameVariables.canCreateNewObject)
        {
            Instantiate(figure[Random.Range(0, figure.Length)].gameObject, new Vector3(4, GameVariables.field_height, GameVariables.zCoord), Quaternion.identity);
            GameVariables.score+=1 ;
            GameVariables.changeSpeedCounter++;
            // Clearing the flag limits spawning to one figure until a landed figure sets the flag
            // again.
            GameVariables.canCreateNewObject = false;
        }
    }
}
