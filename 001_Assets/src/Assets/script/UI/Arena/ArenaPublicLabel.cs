/*
 * Serializable group of three arena labels, assignable together as one field.
 */
using UnityEngine;

[System.Serializable]
public class ArenaPublicLabel
{
    public NvUILabel mLblPVPEnergyNumber;

    public NvUILabel mLblBattleMsg;

    public NvUILabel mLblNoneRival;
};
