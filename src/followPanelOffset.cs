using UnityEngine;

/// <summary>
/// Script that will automatically adjust the clip offset of the target panel based on the position of the object this is attached to.
/// Useful with panels that have relative anchoring and clipping inside of a UIScrollView.
/// </summary>

[ExecuteInEditMode]
public class followPanelOffset : MonoBehaviour
{
    /// <summary>
    /// Panel that we will be altering with this script
    /// </summary>

    public UIPanel targetPanel;

    void Update()
    {
        //ScrollingMenu 스크립트의 Center 함수에서 GetChild.position을 enabled중에 1프레임 늦게 받아오는 문제가 있어 업데이트문으로 추가 호출.
        Vector3 pos = targetPanel.transform.position;
        // The clip offset is the negated panel position in this object's local space, so the clip
        // area follows this object as it moves.
        targetPanel.clipOffset = -transform.InverseTransformPoint(pos);
    }

    void OnEnable()
    {
        Vector3 pos = targetPanel.transform.position;
        // This runs at once on enable so the first visible frame is aligned before Update runs.
        targetPanel.clipOffset = -transform.InverseTransformPoint(pos);

        // The target panel's active state follows this component's enabled state.
        targetPanel.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        targetPanel.gameObject.SetActive(false);
    }
}
