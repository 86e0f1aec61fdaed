/*
 * Waits two seconds after the scene starts, then loads the scene named MainMenu.
 */
using UnityEngine;

public class C_Start : MonoBehaviour
{

    void Start()
    {
        Invoke("f_Next", 2);
    }
    void f_Next()
    {
        Application.LoadLevel("MainMenu");
    }
}
