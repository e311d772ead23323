/*
 * The name, sprites, price and combat numbers of one tower type.
 */
using System;
using UnityEngine;

[Serializable]
public struct TowerStats
{
    public string Name;
    public Sprite Icon;
    public Sprite[] Sprites;
    public int Price;
    public int Damage;
    public int BulletSpeed;
    public float Firerate;
    public float Range;
    public float TimeDelay;
    public float Potency;
}
