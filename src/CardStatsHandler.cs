/*
 * Builds a card's stat panel by creating one row from statPrefab under the stats container for
 * each stat. UpdateStats clears the container and picks stats by card type (spell, building or
 * unit) from components on the card's prefab. Each Add helper funnels into the AddStat overloads,
 * which look up a localized name and an icon sprite and then fill in the row's texts. The chosen
 * level is kept in a field so Boost and GetUpgradeValue scale values for that level. statPrefab,
 * stats and card must be set before UpdateStats runs.
 */
using System;
using System.Collections.Generic;
using Lockstep;
using LocalizedString;
using UnityEngine;
using UnityEngine.UI;

public class CardStatsHandler: MonoBehaviour {
    public GameObject statPrefab;
    protected GameObject stats;

    protected BasicCardInfo cardInfo;
    protected Card card;
    private int level;

    public enum Stats {
        Health, Damage, Radius, HQDamage, DeployTime, Speed,
        Units, AtkSpeed, AtkRange, SummonLevel, SummonSpeed, Targets, Dps, Duration,
        Debuff, Boost, DeathDamage, SummonedUnits, TokenGen, ChargeAttackDamage
    };
    /// <summary>
    /// Maps every Stats value to a sprite name in the UI spritesheet, and some stats share one
    /// sprite. AddStat indexes this directly, so a Stats value without an entry throws
    /// KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<Stats, string> icons = new Dictionary<Stats, string>() {
        {Stats.Health, "hitpoints"},
        {Stats.Damage, "damage"},
        {Stats.Radius, "radius"},
        {Stats.HQDamage, "damage_tower"},
        {Stats.DeployTime, "deploy_time"},
        {Stats.Speed, "speed"},
        {Stats.Units, "troop_count"},
        {Stats.SummonedUnits, "troop_count"},
        {Stats.AtkSpeed, "damage_speed"},
        {Stats.AtkRange, "damage_area"},
        {Stats.SummonLevel, "troop_level"},
        {Stats.SummonSpeed, "duration_b"},
        {Stats.Targets, "targets"},
        {Stats.Dps, "damage_dps"},
        {Stats.Duration, "duration"},
        {Stats.Debuff, "debuff"},
        {Stats.Boost, "boost"},
        {Stats.DeathDamage, "damage_death"},
        {Stats.TokenGen, "tokens"},
        {Stats.ChargeAttackDamage, "damage"}
    };

    /// <summary>
    /// A negative lvl, which is the default, uses the card's own level, while any other value
    /// overrides it.
    /// </summary>
    protected void UpdateStats(int lvl = -1) {
        // This is set before any helper runs, because Boost, GetUpgradeValue and the summon and
        // speed rows all read the field.
        level = lvl < 0 ? card.level : lvl;

        // Unity defers Destroy to the end of the frame, so the old rows stay children while the
        // new ones are added.
        foreach (Transform child in stats.transform) {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        // The checks go from most to least derived: ElectrocuteSpell is passed on as a SpeedSpell,
        // and SpeedSpell and DirtyBombSpell as AreaLastingSpell, so each is tested before its base
        // type to get its own rows.
        if (card.type == CardType.Spell) {
            Spell spell = card.GetPrefab().GetComponent<Spell>();
            if (spell is DamageSpell) {
                AddDamageSpellStats(spell as DamageSpell);
            }
            else if (spell is ElectrocuteSpell) {
                AddElectrocuteSpellStats(spell as ElectrocuteSpell);
            }
            else if (spell is SpeedSpell) {
                AddSpeedSpellStats(spell as SpeedSpell);
            }
            else if (spell is SacrificeSpell) {
                AddSacrificeSpellStats(spell as SacrificeSpell);
            }
            else if (spell is DirtyBombSpell) {
                AddDirtyBombSpellStats(spell as DirtyBombSpell);
            }
            else if (spell is AreaLastingSpell) {
                AddAreaLastingSpellStats(spell as AreaLastingSpell);
            }
            // Every spell shows air and ground targets, whatever its subtype.
            AddStat(Stats.Targets, CardDisplayUtil.GetTargetTypeName(AttackModule.TargetType.AirGround), string.Empty, true);
            AddDeployStats(card.data);
        }
        else if (card.type == CardType.Building) {
            Building building = card.GetPrefab().GetComponent<Building>();
            AddBuildingStats(building);
            AddEnergyModuleStats(building);
            // Module getters may return null, and each helper returns early on a missing module.
            AddAttackStats(building.GetAttackModule());
            AddSummonStats(building.GetSummonModule());
            AddSpeedModuleStats(building.GetSpeedModule());
            AddDeployStats(card.data);
        }
        else if (card.type == CardType.Unit) {
            Unit unit = card.GetPrefab().GetComponent<Unit>();
            AddUnitStats(unit);
            AddAttackStats(unit.GetAttackModule());
            AddChargeAttackStats(unit.GetChargeAttackModule());
            AddOnDeathStats(unit.GetOnDeathEffect());
            AddSummonStats(unit.GetSummonModule());
            AddDeployStats(card.data);
        }
    }

    private void AddDamageSpellStats(DamageSpell spell)
    {
      AddStat(Stats.Damage, FixedMath.GetString(Boost(spell.damage), 2), FixedMath.GetString(GetUpgradeValue(spell.damage), 2));
      AddStat(Stats.Radius, FixedMath.GetString(spell.radius, 0));
      // Tower damage is the boosted damage, and its per-level gain, multiplied in fixed point by
      // CrownBuilding.SPELL_DAMAGE_REDUCTION and shown with no decimals.
      AddStat(Stats.HQDamage, FixedMath.GetString(FixedMath.Mul(Boost(spell.damage), CrownBuilding.SPELL_DAMAGE_REDUCTION), 0), FixedMath.GetString(FixedMath.Mul(GetUpgradeValue(spell.damage), CrownBuilding.SPELL_DAMAGE_REDUCTION), 0));
    }

    private void AddDeployStats(CardObject data) {
        // A unit count of one is left out, so the row only appears for groups.
        if (data.numUnits > 1) {
            AddStat(Stats.Units, data.numUnits.ToString());
        }
	// The deploy time row is skipped when its integer value is zero or less.
	if(data.deployTime.ToInt() > 0)
		AddStat(Stats.DeployTime, FixedMath.GetString(data.deployTime, 0));
    }

    private void AddUnitStats(Unit unit) {
        AddHealth(unit);
        AddStat(Stats.Speed, FixedMath.GetString(unit.speed, 2));
    }

    private void AddBuildingStats(Building building) {
        AddHealth(building);
        AddStat(Stats.Duration, FixedMath.GetString(building.decayTime, 2));
    }

    private void AddHealth(MapObject obj) {
        // The health value shows no decimals, but its upgrade gain shows two.
        AddStat(Stats.Health, FixedMath.GetString(Boost(obj.GetMaxHealth()), 0), FixedMath.GetString(GetUpgradeValue(obj.GetMaxHealth()), 2));
    }

    private void AddEnergyModuleStats(Building building) {
        EnergyModule energy = building.GetEnergyModule();
        if (energy) {
            AddStat(Stats.TokenGen, StringExtension.T("{0} sec", "UNIT_TOKEN_GEN", FixedMath.GetString(energy.interval, 2)));
        }
    }

    private void AddAttackStats(AttackModule module) {
        if (!module) {
 		return;
        }

        AddStat(Stats.AtkSpeed, StringExtension.T("{0} sec", "UNIT_STATS_ATK_SPEED_VALUE", FixedMath.GetString(module.AttackRate, 2)));
        AddStat(Stats.AtkRange, FixedMath.GetString(module.attackRange, 2));
        AddStat(Stats.Damage, FixedMath.GetString(Boost(module.damage), 2), FixedMath.GetString(GetUpgradeValue(module.damage), 2));
        AddStat(Stats.Targets, CardDisplayUtil.GetTargetTypeName(module.targetType));
    }

    private void AddChargeAttackStats(ChargeAttackModule module)
    {
      if (!module) {
        return;
      }

      // Charge damage is chargedDamageMultiplier times the boosted damage. With no upgrade value
      // passed, it never shows a green gain.
      AddStat(Stats.ChargeAttackDamage, FixedMath.GetString(FixedMath.Mul(module.chargedDamageMultiplier, Boost(module.damage)), 2));

    }

    private void AddOnDeathStats(OnDeathEffect onDeath) {
        if (!onDeath) {
            return;
        }

        Stats stat = Stats.DeathDamage;
        if (onDeath is RetaliateOnDeath) {
            // The multiplier is shown as a percentage, so 0.5 reads "50%" of the killer's HP.
            AddStat(stat, StringExtension.T("{0} killer's HP", "UNIT_STATS_RETALIATE_VALUE", (((onDeath as RetaliateOnDeath).healthMultiplier.ToFormattedDouble()) * 100).ToString() + "%"));
        }
        else if (onDeath is SpawnBombOnDeath) {
            SpawnBombOnDeath bombOnDeath = onDeath as SpawnBombOnDeath;
            AddStat(stat, FixedMath.GetString(Boost(bombOnDeath.dmg), 2), FixedMath.GetString(GetUpgradeValue(bombOnDeath.dmg), 2));
        }
    }

    private void AddSpeedModuleStats(SpeedModule module) {
        if (!module) {
            return;
        }

        // The additive argument is module.buff, so a boost's upgrade shows "+" and a debuff's
        // shows "-". A boosted modifier of 1.25 shows "25%", and the upgrade is changePerLevel
        // times 100 with no "%".
        Stats stat = module.buff ? Stats.Boost : Stats.Debuff;
        AddStat(stat, (((module.GetBoostedModifier(level)).ToFormattedDouble() - 1) * 100).ToString() + "%", (module.changePerLevel.ToFormattedDouble() * 100).ToString(), module.buff);
        AddStat(Stats.Radius, module.range.ToInt().ToString());
    }

    private void AddSummonStats(SummonModule module) {
        if (!module) {
            return;
        }

        // The module's summonLevel is an offset from the card level. At card level 3 with
        // summonLevel 2, units summon at level 4, and the gain per card level is always "1".
        int summonLevel = level + module.summonLevel - 1;
        AddStat(Stats.SummonLevel, summonLevel.ToString(), "1");
        AddStat(Stats.SummonSpeed, FixedMath.GetString(module.summonInterval, 2));
        AddStat(Stats.SummonedUnits, module.amount.ToString());
    }

    private void AddAreaLastingSpellStats(AreaLastingSpell spell) {
        AddStat(Stats.Radius, spell.radius.ToInt().ToString());
        // A durationIncreasePerLevel of zero or less passes an empty upgrade string, so no gain is
        // shown.
        AddStat(Stats.Duration, FixedMath.GetString(spell.GetBoostedDuration(level), 1), spell.durationIncreasePerLevel <= 0 ? string.Empty : FixedMath.GetString(spell.durationIncreasePerLevel, 1));
    }

    private void AddElectrocuteSpellStats(ElectrocuteSpell spell) {
        AddStat(Stats.Damage, FixedMath.GetString(Boost(spell.damage), 0), FixedMath.GetString(GetUpgradeValue(spell.damage), 0));
        AddStat(Stats.HQDamage, FixedMath.GetString(FixedMath.Mul(Boost(spell.damage), CrownBuilding.SPELL_DAMAGE_REDUCTION), 0), FixedMath.GetString(FixedMath.Mul(GetUpgradeValue(spell.damage), CrownBuilding.SPELL_DAMAGE_REDUCTION), 0));
        // This adds the radius, duration and speed rows through the SpeedSpell path.
        AddSpeedSpellStats(spell);
    }

    private void AddSpeedSpellStats(SpeedSpell spell) {
        AddAreaLastingSpellStats(spell);
        Stats stat = spell.buff ? Stats.Boost : Stats.Debuff;
        // When displayStats is false, only the speed row is hidden; radius and duration are still
        // added.
        if (spell.displayStats) {
            AddStat(stat, (((spell.speedMultiplier.ToFormattedDouble()) - 1) * 100).ToString() + "%");
        }
    }

    private void AddDirtyBombSpellStats(DirtyBombSpell spell) {
        AddAreaLastingSpellStats(spell);
        AddStat(Stats.Damage, FixedMath.GetString(Boost(spell.damageOnImpact), 2), FixedMath.GetString(GetUpgradeValue(spell.damageOnImpact), 2));
        AddStat(Stats.Dps, FixedMath.GetString(Boost(spell.damagePerSecond), 2), FixedMath.GetString(GetUpgradeValue(spell.damagePerSecond), 2));
    }

    private void AddSacrificeSpellStats(SacrificeSpell spell)
    {
        AddStat(Stats.Radius, FixedMath.GetString(Boost(spell.radius), 2), FixedMath.GetString(GetUpgradeValue(spell.radius), 2));
    }

    protected virtual void AddStat(Stats stat, string value, string upgradedValue = "", bool additive = true) {
        // The first overload turns the enum into a localized name and a sprite name, then passes
        // both down the chain.
        AddStat(CardDisplayUtil.GetStatName(stat), value, icons[stat], upgradedValue, additive);
    }

    protected virtual void AddStat(string name, string value, string image = "", string upgradedValue = "", bool additive = true) {
        Sprite sprite = null;
        // An empty image name leaves the sprite null, so the row keeps whatever icon the prefab
        // already has.
        if (image != string.Empty) {
            sprite = new Spritesheet(Spritesheet.Name.UI).GetSprite(image);
        }
        AddStat(name, value, sprite, upgradedValue, additive);
    }

    protected virtual void AddStat(string name, string value, Sprite image = null, string upgradedValue = "", bool additive = true) {
        // The prefab needs children named NameText, ValueText and Icon, which are found by name.
        GameObject statNode = Instantiate(statPrefab);
        statNode.transform.SetParent(stats.transform, false);
        statNode.transform.Find("NameText").GetComponent<Text>().text = name;
        // The gain is only appended when an upgrade value is given and the card can level up. The
        // result is rich text, such as "120  <color=green>+12</color>".
        if (upgradedValue != string.Empty && card.HasNextLevel()) {
            statNode.transform.Find("ValueText").GetComponent<Text>().text = value + "  <color=green>" + (additive ? "+" : "-") + upgradedValue + "</color>";
        }
        else {
            statNode.transform.Find("ValueText").GetComponent<Text>().text = value;
        }

        if (image) {
            statNode.transform.Find("Icon").GetComponent<Image>().sprite = image;
        }
    }

    private long Boost(long stat, int lvl) {
        return MapObject.BoostByLevel(stat, lvl);
    }

    private long Boost(long stat) {
        return Boost(stat, level);
    }

    private long GetUpgradeValue(long stat) {
        return GetUpgradeValue(stat, level);
    }

    /// <summary>
    /// This level parameter hides the field. The result is the boosted value at level + 1 minus the
    /// value at the given level.
    /// </summary>
    private long GetUpgradeValue(long stat, int level) {
        return Boost(stat, level + 1) - Boost(stat, level);
    }
}
