/*
 * Shows a price on one or two labels and sets the icon and first label's offset by item state.
 */
using UnityEngine;

public class UI_PriceTag : MonoBehaviour {
    public GameObject img;
    public UILabel[] lbl;
    // Use this for initialization
    void Start () {
	
	}
	// Update is called once per frame
	void Update () {
	
	}


    /// <summary>
    /// Buyable shows img and puts the label 31 units from its left anchor. Wearable, wearing and
    /// holding hide img and use 5. Any other state leaves both as they were.
    /// </summary>
    public void UpdateUI(Enums.ItemState state, string price, string priceOriginal = null) {
        switch (state) {
            case Enums.ItemState.buyable:
                img.SetActive(true);
                lbl[0].leftAnchor.absolute = 31;
                break;
            case Enums.ItemState.wearable:
            case Enums.ItemState.wearing:
            case Enums.ItemState.holding:
                img.SetActive(false);
                lbl[0].leftAnchor.absolute = 5;
                break;

        }
        lbl[0].text = price;

        // The second label is only written when an original price is given; otherwise it keeps its
        // earlier text.
        if (priceOriginal != null) lbl[1].text = priceOriginal;
    }
}
