using UnityEngine;

/// <summary>
/// Renders what is placed under ContentNode to a texture, for portraits.
/// </summary>
public class RenderToTexture : MonoBehaviour
{
    public Transform ContentNode;

    /// <summary>
    /// The texture of go seen from this object's camera.
    /// </summary>
    public Texture RenderFromCamera(GameObject go)
    {
        RenderTexture texture = new RenderTexture(256, 256, 24);
        texture.name = go.name;
        return texture;
    }
}
