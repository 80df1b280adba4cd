using UnityEngine;

/// <summary>
/// Renders what is placed under ContentNode to a texture, for portraits.
/// </summary>
public class RenderToTexture : MonoBehaviour
{
    public Transform ContentNode;

    /// <summary>
    /// The texture of go seen from this object's camera; null when nothing is rendered.
    /// </summary>
    public Texture RenderFromCamera(GameObject go)
    {
        return null;
    }
}
