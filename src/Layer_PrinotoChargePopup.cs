/*
 * Registers itself with the current scene on enable, and after base teardown calls
 * OpenChargeInducePopup(false).
 */
using UnityEngine;
using FenbeNia;

public class Layer_PrinotoChargePopup : BCLayer {
    public void OnEnable(){
        BCSceneManager.Instance.AddLayerForCurrentScene(this);
    }

	public override void EndLayer ()
	{
		base.EndLayer ();
        PrinoToSingletonGameObject<UIFramework>.Instance.OpenChargeInducePopup(false);
    }
}
