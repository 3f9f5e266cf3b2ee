/*
 * Extension methods on CardID that sort card IDs by numeric range and map between paired IDs.
 * Basic troops sit in 0–499 and their hero forms 500 higher; basic items sit in 1000–1499 and
 * their upgraded forms 500 higher. The Has/Get methods check Enum.IsDefined before adding 500, so
 * an ID without a defined partner maps to itself. The reverse getters subtract 500 based on the
 * range alone.
 */
using System;
public static class CardIDEx
{
    public static bool IsUpgradedItem(this CardID id)
    {
        return (int)id >= 1500 && (int)id < 2000;
    }
    public static bool HasUpgradedItem(this CardID id)
    {
        // Example: 1020 returns true only if CardID defines 1520. IDs of 1500 and above return
        // false because they are outside the basic item range.
        return (int)id >= 1000 && (int)id < 1500 && Enum.IsDefined(typeof(CardID),(int)id + 500);
    }
    public static CardID GetBasicItem(this CardID id)
    {
        if (!id.IsUpgradedItem())
            return id;

        // This path is reached only for IDs in 1500–1999, so the result always falls in 1000–1499.
        // The code does not check that the result is a defined CardID.
        return (CardID)((int)id-500);
    }
    public static CardID GetUpgradedItem(this CardID id)
    {
        if (id.HasUpgradedItem())
            return (CardID)((int)id + 500);
        else
            return id;
    }

    public static bool IsHeroTroop(this CardID id)
    {
        return (int)id >= 500 && (int)id < 1000;
    }
    public static bool HasHeroTroop(this CardID id)
    {
        // Works like HasUpgradedItem, but for basic troops 0–499 and partners in 500–999. Example:
        // 12 returns true only if CardID defines 512.
        return (int)id >= 0 && (int)id < 500 && Enum.IsDefined(typeof(CardID), (int)id + 500);
    }
    public static CardID GetHeroTroop(this CardID id)
    {
        if (id.HasHeroTroop())
            return (CardID)((int)id + 500);
        else
            return id;
    }
    public static CardID GetBasicTroop(this CardID id)
    {
        if (!id.IsHeroTroop())
            return id;

        return (CardID)((int)id - 500);
    }

    public static bool IsDivision(this CardID id)
    {
        return (int)id >= 2000 && (int)id < 3000;
    }
    
    public static bool IsWeather(this CardID id)
    {
        return (int)id >= 4100 && (int)id <= 4106;
    }

    public static bool IsItemTroop(this CardID id)
    {
        return id == CardID.MED_BOT || id == CardID.EX_MED_BOT || id == CardID.GUN_DRONE;
    }

    /// <summary>
    /// Returns true for IDs in any of these five inclusive ranges. The ranges cover parts of the
    /// troop, item, division and 4000-block numbering and the 3100–3147 block.
    /// </summary>
    public static bool IsDreadmire( this CardID id )
    {
        return (int)id >= 50 && (int)id <= 58
            || (int)id >= 1050 && (int)id <= 1069
            || (int)id >= 3100 && (int)id <= 3147
            || (int)id >= 4000 && (int)id <= 4002
            || (int)id >= 2050 && (int)id <= 2055;//extra division
    }
}
