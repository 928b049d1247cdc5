using UnityEngine;

/// <summary>
/// Takes the picture of the screen that a dress share posts.
/// </summary>
public class screenShot : MonoBehaviour
{
    /// <summary>
    /// A texture of the screen size. Nothing is drawn here, so it stays blank.
    /// </summary>
    public Texture2D takeScreenShotTexture()
    {
        return new Texture2D(Screen.width, Screen.height);
    }
}
