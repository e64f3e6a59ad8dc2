/*
 * Holds references to one property entry's sprite and label.
 */
using UnityEngine;

public class NvUnionHuntPorpertyItem : MonoBehaviour {

    public UISprite propertySprite;
    public UILabel propertyLabel;

}
