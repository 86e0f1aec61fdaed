/*
 * At start, grows every menu transform's vertical scale toward 1 in a coroutine, at 2 units per
 * second, so a menu scaled flat on y opens in half a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class C_ShowUp : MonoBehaviour
{
    public List<Transform> ml_Menu = new List<Transform>();
    // Use this for initialization
    void Start()
    {
        StartCoroutine(c_MainMenuScale(true));
    }

    IEnumerator c_MainMenuScale(bool isScale)
    {
        Vector3 dest = isScale ? Vector3.one : new Vector3(1, 0, 1);

        // The loop watches only the second entry, so the list needs at least two transforms, and
        // every entry is assumed to share that entry's starting scale.
        while (ml_Menu[1].localScale.y != dest.y)
        {
            for (int i = 0; i < ml_Menu.Count; i++)
            {
                ml_Menu[i].localScale = Vector3.MoveTowards(ml_Menu[i].localScale, dest, Time.deltaTime * 2);

            }
            yield return null;
        }
    }
}
