using UnityEngine;

/// <summary>
/// A popup layer of a scene. It is registered with the current scene while shown, so that Back
/// closes the topmost layer first.
/// </summary>
public class BCLayer : MonoBehaviour
{
    /// <summary>
    /// False keeps Back from closing this layer.
    /// </summary>
    public bool backKeyEnable = true;

    /// <summary>
    /// The scene this layer is registered with, or null.
    /// </summary>
    internal BCScene ownerScene;

    /// <summary>
    /// Unregisters the layer from its scene. Hiding or destroying the popup is left to the
    /// overrides, which call this first.
    /// </summary>
    public virtual void EndLayer()
    {
        if (ownerScene != null)
            ownerScene.RemoveLayer(this);

        ownerScene = null;
    }
}
