/*
 * Makes a structure clickable via a UI button on its billboard and shows the structure's localized
 * title there. When the hit box billboard spawns, the button's collider is sized from the
 * structure's 3D collider and its click is hooked; a click then sends funcName to eventReceiver
 * with this component as the argument, unless an interaction cooldown is active or the tutorial
 * has not loaded.
 */
using UnityEngine;

public class NvFunctionedStructure : MonoBehaviour
{
    public GameObject eventReceiver;
    public BoxCollider HitCollider;
    public string funcName = "OnHit";
    public string titleNameLocKey = string.Empty;
    private BoxCollider HitCollider2D;
    private void OnHitboxSpawned(NvBillboard billboard)
    { 
        NvUIButton uiButton = billboard.Entity.transform.FindChild("UIButton").GetComponent<NvUIButton>();
        uiButton.eventOnClick += OnHitBoxClicked;
        HitCollider2D = uiButton.GetComponentInChildren<BoxCollider>();
        if(HitCollider != null)
        {
            HitCollider2D.center = HitCollider.center;
            // Center and x/y size are copied, with depth set to zero; without a HitCollider the
            // button keeps its own collider size.
            HitCollider2D.size = new Vector3(HitCollider.size.x, HitCollider.size.y, 0.0f);
        }
    }

    private void OnHitBoxClicked(object sender, object context)
    {
        if(NvStructure.IsInteractCooldown)
        {
            return;
        }

        if(NvMainMenuSceneUIView.IsInteractCooldown)
        {
            return;
        }
        if (!NvTutorialManager.TUTORIAL_LOADED)
        {
            return;
        }

        if (eventReceiver != null && funcName.Length > 0)
        {
            // DontRequireReceiver means a receiver without that method is skipped without an
            // error.
            eventReceiver.SendMessage(funcName, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnBillboardSpawned(NvBillboard billboard)
    {
        NvUILabel label = billboard.m_billboardEntity.GetComponentInChildren<NvUILabel>();
        if (label != null)
        {
            // The localized title is shown after a fixed markup prefix; the label is left alone
            // when the billboard has none.
            label.text = "[ffccb6]" + ((NvLocalizationManager)Singlton.getInstance("NvLocalizationManager")).GetValue(titleNameLocKey);
        }
    }
}
