/*
 * Serializable settings for one guide step: the dialog text, which mask, dialog and hand parts to
 * show, and the hand's scale, position and button size.
 */
using System;
using UnityEngine;

[Serializable]
public class NewbieGuideStepInfo
{
    public int stepIndex = 1;
    public string dialogContent = "";
    public bool showMask = true;
    public bool showButtonMask = true;
    public bool showDialog = true;
    public bool showHand;
    public bool showHandMask;
    public bool showHandButton;
    public Vector3 handMaskScale = Vector3.one;
    public Vector2 handPosition = Vector2.zero;
    public Vector2 handButtonSize = Vector2.one;
}
