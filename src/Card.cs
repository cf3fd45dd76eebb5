/*
 * A player's copy of a card: its level, owned count and flags, with the definition in data.
 * Upgrade rules come from the rarity's table, keyed by the level to be reached, so each check
 * looks up level + 1. Upgrading changes the player's cash and xp, and both upgrading and the first
 * unlock record achievement progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class Card
{
    public string id;
    public int level = 1;
    public int count;
    public bool isNew;
    public bool unlocked;
    public bool enabled = true;
    public CardObject data;

    public Card(string id, CardObject data)
    {
        this.id = id;
        this.data = data;
    }

    public CardType type
    {
        get { return data.type; }
    }

    public string GetName()
    {
        return data.title;
    }

    public long GetSummonCost()
    {
        return data.summonCost;
    }

    public GameObject GetPrefab()
    {
        return GSResources.Load<GameObject>("Prefabs/Cards/" + id);
    }

    public Sprite GetIcon()
    {
        return data.icon;
    }

    // The table's row for reaching that level; null when there is none.
    public UpgradeUtils.Upgrade GetUpgrade(int level)
    {
        UpgradeUtils.Upgrade upgrade;
        // The indexer throws if the rarity has no table; a level missing from the table leaves
        // upgrade null.
        UpgradeUtils.UpgradeTables[data.rarity].TryGetValue(level, out upgrade);
        return upgrade;
    }

    // Cards needed for the next level; 0 at max level.
    public int GetUpgCount()
    {
        UpgradeUtils.Upgrade upgrade = GetUpgrade(level + 1);
        return upgrade == null ? 0 : upgrade.reqCards;
    }

    public bool HasNextLevel()
    {
        return GetUpgrade(level + 1) != null;
    }

    public bool CanUpgrade(bool checkCash)
    {
        UpgradeUtils.Upgrade upgrade = GetUpgrade(level + 1);
        // For example, at level 3 with 8 cards, where the row for level 4 asks 10, this returns
        // false.
        if (upgrade == null || count < upgrade.reqCards)
        {
            return false;
        }
        // With checkCash false only the card count is checked.
        return !checkCash || Singleton<GameContext>.Instance.Player.HaveCash(upgrade.reqCash);
    }

    public void Upgrade()
    {
        // Call only when a next level exists; with none, upgrade is null and the next lines throw.
        UpgradeUtils.Upgrade upgrade = GetUpgrade(level + 1);
        Player player = Singleton<GameContext>.Instance.Player;
        count -= upgrade.reqCards;
        // Cash is taken as a negative add.
        player.AddCash(-upgrade.reqCash);
        level++;
        player.AddXp(upgrade.xpReward);
        ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.CardUpgrade, new CardCollectionProgressValue(this));
    }

    public void AddCards(int n)
    {
        count += n;
        // Only the first cards unlock the card, mark it new and record collection progress.
        if (!unlocked)
        {
            unlocked = true;
            isNew = true;
            ViceAchievements.Instance.RecordProgress(ViceAchievements.Type.CardCollection, new CardCollectionProgressValue(this));
        }
    }
}
