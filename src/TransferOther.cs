/*
 * Declares powers, damage sources and damage types; DamageType values are single bits, so they
 * combine into masks tested with bitwise and.
 */
using UnityEngine;
using System;

namespace Transfer
{
    public enum Power
    {
        None = 0,
        Block = 1,
        Walk = 2,
        Fly = 3,
        Spikes = 4,
        Gimmick = 5,
    };

    public enum DamageSource
    {
        Ally        = 0,
        Enemy       = 1,
        Environment = 2
    }

    public enum DamageType
    {
        Bullet  = 1,
        Bomb    = 2,
        Contact = 4,
        Arrow   = 8
    }
}
