/*
 * Applies the sorting order and sorting layer name set in the inspector to this object's TextMesh
 * renderer, so the text draws in that 2D layer.
 */
using UnityEngine;

public class C_TExtLayers : MonoBehaviour
{
    public int order;
    public string layer;

    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<TextMesh>().GetComponent<Renderer>().sortingOrder = order;
        gameObject.GetComponent<TextMesh>().GetComponent<Renderer>().sortingLayerName = layer;
    }
}
