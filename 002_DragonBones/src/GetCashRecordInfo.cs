/*
 * Serializable record of one cash entry: day, time and amount.
 */
using System;
using UnityEngine;

[Serializable]
public class GetCashRecordInfo
{
    public string recoreDay = "";
    public string recoreTime = "";
    public float cashCount = 0;
}
