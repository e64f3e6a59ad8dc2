/*
 * Represents one position in a battle formation that holds a character. It shows the position
 * number, a highlight frame, a marker for the main character and a lock image, and it decides
 * which drags may land on it or swap with it. Order and SlotAvailable drive the order image and
 * the lock image. DropTest reads the current player's forming proxy to cap how many characters are
 * on the field, and ApplyChara writes the slot's index back into the held character.
 */
using UnityEngine;
using Ixdalor;

public class NvCharaFormingSlot : NvCharaSlotBase {
    /// <summary>
    /// 出击位置的序号
    /// </summary>
    public NvUIImage ImgOrder;
    /// <summary>
    /// 高亮框
    /// </summary>
    public NvUIImage ImgHighlightFrame;
    /// <summary>
    /// 人物的位置
    /// </summary>
    public int mIndex = -1;

    /// <summary>
    /// Shown by Show only when the held character is the main character.
    /// </summary>
    public NvUIImage ImgMaster;
    
    int mOrder = 1;

    /// <summary>
    /// The value is clamped to 1..5 before the sprite is set, so 7 becomes 5 and shows "five", and
    /// 0 becomes 1 and shows "one". ConvertOrderNumber's empty default is therefore never reached
    /// from here.
    /// </summary>
    public int Order
    {
        get
        {
            return mOrder;
        }
        set
        {
            mOrder = Mathf.Clamp(value,1,5);
            ImgOrder.spriteName = ConvertOrderNumber(mOrder);
        }
    }

    public NvUIImage ImgLock;
    bool mAvailable = true;
    /// <summary>
    /// True only when the flag is set and no character sits here. The setter acts only on a real
    /// change and only when ImgLock is assigned, and an occupied slot keeps its lock image hidden.
    /// </summary>
    public bool SlotAvailable
    {
        get
        {
            return mAvailable && !HasChara;
        }
        set
        {
			if(mAvailable != value)
            {
                mAvailable = value;
                if (ImgLock != null)
                {
                    if (HasChara)
                    {
                        ImgLock.setVisible(false);
                        Lock(false);
                    }
                    else
                    {
                        ImgLock.setVisible(!mAvailable);
                        Lock(true);
                    }
                }
            }
        }
    }

    protected override void InitImpl()
    {
        base.InitImpl();
        ImgOrder.setVisible(false);
		ImgHighlightFrame.setVisible(false);
        ImgMaster.setVisible(false);
        ImgLock.setVisible(false);
    }
    /// <summary>
    /// 展示高亮框
    /// </summary>
    /// <param name="flag"></param>
    public void ShowHighlightenBox(bool flag)
    {
        ImgHighlightFrame.setVisible(flag);
    }
    private string ConvertOrderNumber(int order){
        switch(order){
            case 1:
                return "one";
            case 2:
                return "two";
            case 3:
                return "three";
            case 4:
                return "four";
            case 5:
                return "five";
            default:
                return string.Empty;
        }
    }

    public override void Hide()
    {
        base.Hide();
        ImgOrder.setVisible(false);
        ImgMaster.setVisible(false);
    }

    public override void Show()
    {
        base.Show();
        ImgOrder.setVisible(true);
        if (mChara != null && mChara.IsMainChara)
        {
            ImgMaster.setVisible(true);
        }
        else {
            ImgMaster.setVisible(false);
        }
    }

    public override bool ExchangeTest(NvDraggableItemBase source)
    {
        // A swap needs an occupant, and when the drag comes from an NvCharaSlot the main character
        // may not be swapped out.
        bool result = HasChara;
        if (result && source is NvCharaSlot)
        {
                result &= !mChara.IsMainChara;
        }

        return result;
    }

    public override bool DropTest(NvDraggableItemBase source)
    {
        bool result = !HasChara && SlotAvailable;
        if (result && source is NvCharaSlot)
        {
            NvPlayer player = NvPlayerManager.getInstance().CurrentPlayer;
            NvFormingProxy fp = NvPlayerManager.getInstance().CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy;
            NvFormingProxy.FormingCharacter[] chars = fp.CharasOnField;
            // Counts the filled entries of CharasOnField. With max_battle_count 3 and two
            // characters placed the drop passes; with three placed it fails.
            int cnt = 0;
            foreach(NvFormingProxy.FormingCharacter item in chars){
                if(item != null){
                    cnt++;
                }
            }
            result &= cnt < player.max_battle_count;
        }
        return result;
    }

    public override void ApplyChara(NvFormingProxy.FormingCharacter chara)
    {
        if(chara!= null){
            // Positions are stored one-based, so mIndex 2 gives position 3.
            mChara.position = mIndex + 1;
         }
    }
}
