/*
 * Highlights up to five slots: Play tints and shows the background and spark of each listed slot,
 * then starts the animation. It also attaches an AutoDestroyAfterAnim component whose mOnFinsih
 * callback leads to OnFinish, which raises eventOnFinish. A call while already playing, or with a
 * null array, does nothing.
 */
using System;

using UnityEngine;
public class TreasureRobEffect : MonoBehaviour
{
    public event System.EventHandler eventOnFinish;

    public Animation anim;

    [Serializable]
    public class SlotEffect
    {
        public MeshRenderer  bg;
        public GameObject spark;
    }
    public SlotEffect[] slots = new SlotEffect[5];
    public Color effectColor = Color.red;

    private bool isPlaying = false;

    public void Play(int[] effectPos)
    {
        if (isPlaying)
        {
            return;
        }

        if (effectPos == null)
        {
            return;
        }        

        isPlaying = true;
        
        // Reads at most five entries and skips indices outside 0 to 4, so {1, 7} lights only slot
        // 1.
        for (int i = 0; i < effectPos.Length && i < 5; ++i)
        {
            int index = effectPos[i];
            if (index >= 0 && index < 5)
            {
                slots[index].bg.material.color = effectColor;
                slots[index].bg.gameObject.SetActiveRecursively(true);
                slots[index].spark.SetActiveRecursively(true);
            }
        }

        AutoDestroyAfterAnim comp = gameObject.AddComponent<AutoDestroyAfterAnim>();
        comp.mAnim = anim;
        comp.mOnFinsih += OnFinish;

        anim.gameObject.active = true;
        anim.Play();
    }

    private void OnFinish()
    {
        // Only raised when a handler is subscribed.
        if (eventOnFinish != null)
        {
            eventOnFinish(this, EventArgs.Empty);
        }
    }
}
