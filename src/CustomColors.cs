/*
 * Holds main and shadow colour pairs for three channels named R, G and B, plus a tint and a
 * per-channel override flag. The constructor sets a channel's flag whenever its main colour is
 * non-clear, and HasOverrides reports whether any flag is set. The default instance has every
 * colour clear and no overrides. Clone returns a field-by-field copy, and the nested comparer
 * supplies equality and hashing over all fields for hashed collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomColors : ICloneable
{
    public bool overrideR, overrideG, overrideB;
    public Color mainR = Color.clear;
    public Color shadowR = Color.clear;
    public Color mainG = Color.clear;
    public Color shadowG = Color.clear;
    public Color mainB = Color.clear;
    public Color shadowB = Color.clear;
    public Color tint = Color.clear;

    public CustomColors(Color mainR, Color shadowR,
        Color mainG, Color shadowG,
        Color mainB, Color shadowB,
        bool overrideR = false, bool overrideG = false, bool overrideB = false,
        Color? tint = null)
    {
        this.shadowR = shadowR;
        this.mainR = mainR;
        this.shadowG = shadowG;
        this.mainG = mainG;
        this.shadowB = shadowB;
        this.mainB = mainB;
        // A channel is overridden when asked to or when its main colour is non-clear; shadow
        // colours don't affect the flags.
        this.overrideR = overrideR || mainR != Color.clear;
        this.overrideG = overrideG || mainG != Color.clear;
        this.overrideB = overrideB || mainB != Color.clear;
        // With no tint argument, tint keeps its Color.clear initializer.
        if (tint.HasValue)
        {
            this.tint = tint.Value;
        }
    }

    public object Clone()
    {
        // Every field is a bool or a Color struct, so the copy holds its own values and changing
        // it leaves the source untouched.
        return MemberwiseClone();
    }

    public bool HasOverrides()
    {
        return overrideR || overrideG || overrideB;
    }

    public static CustomColors GetDefaultCustomColors()
    {
        return new CustomColors(
            Color.clear, Color.clear,
            Color.clear, Color.clear,
            Color.clear, Color.clear);
    }

    public class EqualityComparer : IEqualityComparer<CustomColors>
    {
        public bool Equals(CustomColors cc1, CustomColors cc2)
        {
            // Two default instances are equal: all colours clear, all flags false.
            return cc1.mainR == cc2.mainR
                   && cc1.mainG == cc2.mainG
                   && cc1.mainB == cc2.mainB
                   && cc1.shadowR == cc2.shadowR
                   && cc1.shadowG == cc2.shadowG
                   && cc1.shadowB == cc2.shadowB
                   && cc1.overrideR == cc2.overrideR
                   && cc1.overrideG == cc2.overrideG
                   && cc1.overrideB == cc2.overrideB
                   && cc1.tint == cc2.tint;
        }

        public int GetHashCode(CustomColors cc)
        {
            // Multiplies the seven colours component-wise and hashes the product, so instances
            // that are equal under Equals always hash alike; the flags aren't included. Any clear
            // colour makes the product (0,0,0,0), as with the default instance.
            return (cc.mainR * cc.mainG * cc.mainB * cc.shadowR * cc.shadowG * cc.shadowB * cc.tint).GetHashCode();
        }
    }
}
