/*
 * Holds rarity-keyed lookup tables for cards: a fixed card-to-cash amount and, per level, the XP
 * reward and the card and cash costs of an upgrade. ParseUpgradeTable() fills the upgrade tables
 * from the game config's rows, or from a bundled JSON resource when the config is missing or
 * empty; either path replaces the whole dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public static class UpgradeUtils
{  

    public static Dictionary<Rarity, int> CardToCashConversion = 
        new Dictionary<Rarity, int> { { Rarity.Common, 5 }, { Rarity.Rare, 50 }, 
                                      { Rarity.Epic, 500 }, { Rarity.Legendary, 10000 }, 
                                      { Rarity.Unique, 25000 } };

    // Initializes the static upgradeTables dictionary.
    // Presently data is read from a hardcoded text file containing json format data.


    public static Dictionary<Rarity, Dictionary<int, Upgrade>> UpgradeTables = new Dictionary<Rarity, Dictionary<int, Upgrade>>();

    //************************************************************************************************************************        
    public class Upgrade
    {
        public int xpReward;    
        /// <summary>
        /// Costs default to 1 and the XP reward to 0 until a parsed value overwrites them.
        /// </summary>
        public int reqCards = 1;    
        public int reqCash  = 1;    
    } // public class Upgrade

    public static void ParseUpgradeTable()
    {
		JSONObject table = GameContext.Instance.Config.GetCardUpgradeConfig ();

		if (table == null || table.list == null || table.list.Count == 0) {
			ParseUpgradeTable (new JSONObject (SafeUtils.LoadResourceTextfile ("Data/upgrades.json")));
		} else {
			UpgradeTables = new Dictionary<Rarity, Dictionary<int, Upgrade>>();

			foreach( JSONObject row in table.list ){
				// Config rows carry every value as a string, so each numeric field goes through
				// int.Parse and a non-numeric value throws FormatException.
				Rarity rarity			= CardDisplayUtil.GetRarityFromString( row["type"].str );
				if (!UpgradeTables.ContainsKey (rarity))
				{
					UpgradeTables[rarity] = new Dictionary<int, Upgrade>();
				}

				int level = int.Parse( row["level"].str );
				// Repeated rarity and level pairs reuse one entry, so the last row wins.
				if (!UpgradeTables [rarity].ContainsKey (level))
				{
					UpgradeTables [rarity] [level] = new Upgrade ();
				}

				UpgradeTables [rarity] [level].xpReward = int.Parse( row["xp"].str );
				UpgradeTables [rarity] [level].reqCash  = int.Parse( row["cash"].str );
				UpgradeTables [rarity] [level].reqCards = int.Parse( row["cards"].str );
			}
		}

    }

    public static void ParseUpgradeTable(JSONObject table)
    {
		UpgradeTables = new Dictionary<Rarity, Dictionary<int, Upgrade>>();

		foreach (string rarity in table.keys)
		{
            // Fallback keys must spell a Rarity member exactly, since Enum.Parse is case-sensitive
            // here and throws on an unknown name.
            Rarity rarityEnum					= (Rarity)System.Enum.Parse( typeof(Rarity), rarity );
            UpgradeTables[rarityEnum] = new Dictionary<int, Upgrade>();
            Dictionary<int, Upgrade> upgrades 	= UpgradeTables[rarityEnum];
            foreach (string level in table[rarity].keys)
            {
				int upLevel 						= int.Parse(level);
                Upgrade upgrade 					= new Upgrade();
                upgrades[upLevel] 					= upgrade;
                // Reads the capitalised field names, unlike the lowercase config columns.
                table[rarity][level].GetField(ref upgrade.reqCards, "ReqCards" );
                table[rarity][level].GetField(ref upgrade.reqCash, "ReqCash");
                table[rarity][level].GetField(ref upgrade.xpReward, "XpReward");
            }
        }
    }

    



} // static class UpgradeUtils
