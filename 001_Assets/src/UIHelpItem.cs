/*
 * Holds inspector-set background and title sprite references for one help item.
 */
using UnityEngine;

public class UIHelpItem : MonoBehaviour
{
    public UISprite BGSprite;
    public UISprite TitleSprite;
}
