/*
 * A layer that registers with the current scene when enabled, provided a scene exists. Ending it
 * closes the favor popup if open and hides the object.
 */
using UnityEngine;
using FenbeNia;

public class PrinotoLayer : BCLayer {
	public bool destroy;
	
	public void OnEnable () {

		if( BCSceneManager.Instance.SceneCount() > 0 ) {
			BCSceneManager.Instance.AddLayerForCurrentScene( this );
		}
	}

	public override void EndLayer ()
	{
		base.EndLayer ();
		
		if( !gameObject )
			return;

		// 버프팝업 체크
		if( UIManagerBase<UIManager>.IsActiveChild("Panel_puFavor",0) ) {
			GameObject.FindObjectOfType<Scene_lobby>().ClosePuFavor( false );
		}

		gameObject.SetActive( false );
		
		// destroy chooses between closing a popup and popping UIManager's topPanel stack.
		if( destroy ) {
			UIManager.ClosePu( 1 );
		}
		else {
			if( PrinoToSingletonNewGameObject<UIManager>.Instance.topPanel.Count > 0 )
				PrinoToSingletonNewGameObject<UIManager>.Instance.topPanel.Pop();
		}
		

	}
}
