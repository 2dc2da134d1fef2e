/*
 * Serializable state of one farmland slot, including its crop and planting time.
 */
using System;
using UnityEngine;

[Serializable]
public class FarmLandInfo
{
    public int farmlandIndex;
    public bool isLocked;
    public int cropID;
    public int cropPlantTime;
    public CropState cropState;
}
