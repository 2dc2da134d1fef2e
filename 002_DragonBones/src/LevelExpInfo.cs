/*
 * Serializable pair of a level number and its experience value.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelExpInfo
{
    public int level = 1;
    public int exp = 50;
}
