using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the root GameObject of every scene on the BCSceneManager stack and keeps the scene's
/// open popup layers, the last opened on top.
/// </summary>
public class BCScene : MonoBehaviour
{
    List<BCLayer> layers = new List<BCLayer>();

    /// <summary>
    /// Puts the layer on top; a layer already registered moves to the top.
    /// </summary>
    public void AddLayer(BCLayer layer)
    {
        if (layer.ownerScene != null && layer.ownerScene != this)
            layer.ownerScene.RemoveLayer(layer);

        layers.Remove(layer);
        layers.Add(layer);
        layer.ownerScene = this;
    }

    public void RemoveLayer(BCLayer layer)
    {
        layers.Remove(layer);
    }

    /// <summary>
    /// Back: closes the top layer if its backKeyEnable is true (a layer with false keeps it open);
    /// with no layer open the scene is popped. Layers destroyed or hidden without EndLayer are
    /// dropped first.
    /// </summary>
    public void BackPressed()
    {
        layers.RemoveAll(l => l == null || !l.gameObject.activeInHierarchy);

        if (layers.Count > 0)
        {
            BCLayer top = layers[layers.Count - 1];
            if (top.backKeyEnable)
                top.EndLayer();
            return;
        }

        BCSceneManager.Instance.Action(BCSceneManager.ACTION.ACTION_POP);
    }
}
