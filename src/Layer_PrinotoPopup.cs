using UnityEngine;
using FenbeNia;

public class Layer_PrinotoPopup : BCLayer {
    /// <summary>
    /// Registers on each enable so scene handling can end this layer.
    /// </summary>
    public void OnEnable(){
        BCSceneManager.Instance.AddLayerForCurrentScene(this);
    }

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
    
    /// <summary>
    /// The UIFramework popup is closed after base cleanup runs.
    /// </summary>
    public override void EndLayer()
    {
        base.EndLayer();
        PrinoToSingletonGameObject<UIFramework>.Instance.ClosePopup();
    }
}
