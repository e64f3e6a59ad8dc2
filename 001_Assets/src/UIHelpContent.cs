/*
 * Holds inspector-set texture and label references for one help content entry.
 */
using UnityEngine;

public class UIHelpContent : MonoBehaviour
{
    public UITexture ItemSprite;
    public UILabel ItemLabel;
}
