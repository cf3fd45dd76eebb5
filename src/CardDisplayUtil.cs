/*
 * Turns card data into display text and colours. Names for stats, rarities, target and unit types
 * go through T with a key built from the enum name. Counts and costs are read from the rarity's
 * upgrade table for a given level, and the two dictionaries hold the English stat names and one
 * colour per rarity.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CardDisplayUtil
{
    /// <summary>
    /// The English text is passed to T, with the key "STAT_" plus the upper-cased enum name, so
    /// HQDamage uses STAT_HQDAMAGE. A stat missing here throws in GetStatName.
    /// </summary>
    private static readonly Dictionary<CardStatsHandler.Stats, string> StatNames = new Dictionary<CardStatsHandler.Stats, string> {
        { CardStatsHandler.Stats.Health, "Hitpoints" },
        { CardStatsHandler.Stats.Damage, "Damage" },
        { CardStatsHandler.Stats.Radius, "Radius" },
        { CardStatsHandler.Stats.HQDamage, "Tower Damage" },
        { CardStatsHandler.Stats.DeployTime, "Deploy Time" },
        { CardStatsHandler.Stats.Speed, "Speed" },
        { CardStatsHandler.Stats.Units, "Count" },
        { CardStatsHandler.Stats.AtkSpeed, "Hit Speed" },
        { CardStatsHandler.Stats.AtkRange, "Range" },
        { CardStatsHandler.Stats.SummonLevel, "Summon Level" },
        { CardStatsHandler.Stats.SummonSpeed, "Summon Speed" },
        { CardStatsHandler.Stats.Targets, "Targets" },
        { CardStatsHandler.Stats.Dps, "Damage per Second" },
        { CardStatsHandler.Stats.Duration, "Duration" },
        { CardStatsHandler.Stats.Debuff, "Slowdown" },
        { CardStatsHandler.Stats.Boost, "Boost" },
        { CardStatsHandler.Stats.DeathDamage, "Death Damage" },
        { CardStatsHandler.Stats.SummonedUnits, "Summoned Units" },
        { CardStatsHandler.Stats.TokenGen, "Token Generation" },
        { CardStatsHandler.Stats.ChargeAttackDamage, "Charge Damage" }
    };

    /// <summary>
    /// RGB from 0 to 1, with alpha left at 1.
    /// </summary>
    private static readonly Dictionary<Rarity, Color> RarityColors = new Dictionary<Rarity, Color> {
        { Rarity.Common, new Color(0.8f, 0.8f, 0.8f) },
        { Rarity.Rare, new Color(1f, 0.6f, 0.1f) },
        { Rarity.Epic, new Color(0.7f, 0.3f, 0.9f) },
        { Rarity.Legendary, new Color(1f, 0.85f, 0.2f) },
        { Rarity.Unique, new Color(0.9f, 0.2f, 0.2f) }
    };

    // "count/required" for reaching that level; the count alone when there is no such level.
    public static string GetCardCountString(Rarity rarity, int count, int level) {
        UpgradeUtils.Upgrade upgrade;
        // For example, count 7 and a row for level 5 asking 20 cards gives "7/20".
        if (UpgradeUtils.UpgradeTables[rarity].TryGetValue(level, out upgrade)) {
            return count + "/" + upgrade.reqCards;
        }
        return count.ToString();
    }

    public static string GetCashCountString(Rarity rarity, int level) {
        UpgradeUtils.Upgrade upgrade;
        if (UpgradeUtils.UpgradeTables[rarity].TryGetValue(level, out upgrade)) {
            return upgrade.reqCash.ToString();
        }
        // With no row for that level the translated "Max" is shown.
        return "Max".T("COUNT_MAX");
    }

    public static string GetXPCount(Rarity rarity, int level) {
        UpgradeUtils.Upgrade upgrade;
        if (UpgradeUtils.UpgradeTables[rarity].TryGetValue(level, out upgrade)) {
            return upgrade.xpReward.ToString();
        }
        // With no row for that level this is empty.
        return string.Empty;
    }

    public static string GetTargetTypeName(AttackModule.TargetType type) {
        switch (type) {
        case AttackModule.TargetType.Ground:
            return "Ground".T("TARGET_GROUND");
        case AttackModule.TargetType.AirGround:
            return "Air & Ground".T("TARGET_AIR_GROUND");
        // Every type other than Ground and AirGround is shown as Buildings.
        default:
            return "Buildings".T("TARGET_BUILDINGS");
        }
    }

    public static string GetStatName(CardStatsHandler.Stats stat) {
        return StatNames[stat].T("STAT_" + stat.ToString().ToUpper());
    }

    public static string GetRarityName(Rarity rarity) {
        // The enum name is the English text, so Legendary uses key RARITY_LEGENDARY.
        return rarity.ToString().T("RARITY_" + rarity.ToString().ToUpper());
    }

    public static Color GetRarityColor(Rarity rarity) {
        return RarityColors[rarity];
    }

    public static string GetUnitDisplayTypeName(UnitDisplayType type) {
        return type.ToString().T("UNIT_TYPE_" + type.ToString().ToUpper());
    }

    // Server rarity names, any case.
    public static Rarity GetRarityFromString(string rarity) {
        // The text is trimmed and case is ignored; an unknown name throws ArgumentException.
        return (Rarity)System.Enum.Parse(typeof(Rarity), rarity.Trim(), true);
    }
}
