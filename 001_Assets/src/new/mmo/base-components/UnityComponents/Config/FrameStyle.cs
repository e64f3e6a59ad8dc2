/*
 * Three frame styles; STYLE_NIL is zero, so it is the default.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public enum FrameStyle
{
    STYLE_NIL,
    STYLE_NORMAL,
    STYLE_EASY
}
