/*
 * Serializable pair of Transform references, so Unity's Inspector can assign both where this class
 * is used as a field.
 */
using UnityEngine;
using System;

[Serializable]
public class NvWateringTransformGroup
{
    public Transform mWateringTopLeft;
    public Transform mWateringBottomRight;
}
