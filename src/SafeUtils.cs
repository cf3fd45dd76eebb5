/*
 * Holds the static safe tables (gold per card, drop odds, unlock times, id maps, per-city prices
 * and drop tables) and the random rolls and time formatting built on them. FillPrices and
 * ParseDropTable overwrite or rebuild the shared Prices and DropTables from the game config, and
 * ParseDropTable falls back to a bundled JSON file when the config has no drop content. DropTables
 * starts empty, so the gold, card-count and minimum-card queries that index it need ParseDropTable
 * to have run first. Each drop table holds alternative content lists per type and city, whose
 * chances are turned into running sums so RollContentList can pick one with a single random value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using LocalizedString;

public static class SafeUtils {
	
	/// <summary>
	/// Gold per card for each type; GetMinMaxGoldInSafe widens it by half a gold either way and
	/// multiplies by the card count.
	/// </summary>
	public static readonly Dictionary<Safe.Type, float> GoldPerCard = new Dictionary<Safe.Type, float>{
		{ 
			Safe.Type.Skull, 7.4f 
		},
		{	Safe.Type.Regular,
			4.5f
		},
		{
			Safe.Type.Reinforced, 5.5f	
		},
		{	Safe.Type.Titanium,
			5.5f
		},
		{	Safe.Type.Golden,
			5.5f
		},
		{	Safe.Type.Emerald,
			5.5f
		},
	};
	
	/// <summary>
	/// Read by GetRandomSafeType, which tests these in DropOrder with a fresh random value each, so
	/// they are per-step odds: Titanium is reached only when Golden fails, giving it 0.999 × 0.029
	/// overall. Skull and Emerald have no entry and are never rolled there.
	/// </summary>
	public static readonly Dictionary<Safe.Type, float> DropProbabilities = new Dictionary<Safe.Type, float>{
		{	Safe.Type.Regular,
			0.75f
		},
		{	Safe.Type.Reinforced,
			0.22f
		},
		{	Safe.Type.Titanium,
			0.029f
		},
		{	Safe.Type.Golden,
			0.001f
		},
	};
	
	/// <summary>
	/// Emerald has no unlock time entry.
	/// </summary>
	public static readonly Dictionary<Safe.Type, int> UnlockTimes = new Dictionary<Safe.Type, int> {
		{	Safe.Type.Regular,
			7200
		},
		{	Safe.Type.Reinforced,
			14400
		},
		{	Safe.Type.Titanium,
			28800
		},
		{	Safe.Type.Golden,
			57600
		},
		{	Safe.Type.Skull,
			21600
		},
	};
	
	public static readonly Dictionary<string, Safe.Type> IdMap = new Dictionary<string, Safe.Type>{
		{	"safe_regular",
			Safe.Type.Regular
		},
		{	"safe_reinforced",
			Safe.Type.Reinforced
		},
		{	"safe_titanium",
			Safe.Type.Titanium
		},
		{	"safe_golden",
			Safe.Type.Golden
		},
		{	"safe_emerald", 
			Safe.Type.Emerald
		},
	};
	
	/// <summary>
	/// Translates the type codes used in server config rows; FillPrices and ParseDropTable skip
	/// rows whose code is absent here.
	/// </summary>
	public static readonly Dictionary<string, Safe.Type> ServerIdMap = new Dictionary<string, Safe.Type>{
		{	"skull",
			Safe.Type.Skull
		},
		{	"rsafe",
			Safe.Type.Regular
		},
		{	"rfsafe",
			Safe.Type.Reinforced
		},
		{	"tsafe",
			Safe.Type.Titanium
		},
		{	"gsafe",
			Safe.Type.Golden
		},
		{	"esafe", 
			Safe.Type.Emerald
		},
	};

	/// <summary>
	/// Safe prices indexed by city, with a built-in set for cities 0 to 5 that FillPrices can
	/// overwrite or extend. Types without a price, such as Regular, read as 0 through GetSafePrice.
	/// </summary>
	public static List<Dictionary<Safe.Type, int>> Prices = new List<Dictionary<Safe.Type, int>> {
		new Dictionary<Safe.Type, int> {
			{ Safe.Type.Titanium, 64 },
			{ Safe.Type.Emerald, 500 },
			{ Safe.Type.Golden,   384 }
		},
		new Dictionary<Safe.Type, int> {
			{ Safe.Type.Titanium, 64 },
			{ Safe.Type.Emerald, 500 },
			{ Safe.Type.Golden,   384 }
		},
		new Dictionary<Safe.Type, int> {
			{ Safe.Type.Titanium, 76 },
			{ Safe.Type.Emerald, 500 },
			{ Safe.Type.Golden,   480 }
		},
		new Dictionary<Safe.Type, int> {
			{ Safe.Type.Titanium, 92 },
			{ Safe.Type.Emerald, 500 },
			{ Safe.Type.Golden,   570 }
		},
		new Dictionary<Safe.Type, int> {
			{ Safe.Type.Titanium, 110 },
			{ Safe.Type.Emerald, 500 },
			{ Safe.Type.Golden,   690 }
		},
		new Dictionary<Safe.Type, int> {
			{ Safe.Type.Titanium, 132 },
			{ Safe.Type.Emerald, 500 },
			{ Safe.Type.Golden,   830 }
		}
	};
	
	public class CityDrops {
		/// <summary>
		/// Alternative content lists for one type and city; a roll picks just one of them.
		/// </summary>
		public List<SafeContentList> content = new List<SafeContentList>();
	}
	
	/// <summary>
	/// Replaced with a new dictionary by either ParseDropTable overload.
	/// </summary>
	public static Dictionary<Safe.Type, Dictionary<int, CityDrops>> DropTables = new Dictionary<Safe.Type, Dictionary<int, CityDrops>>();
	
	private static readonly List<Safe.Type> DropOrder = new List<Safe.Type>(new []{ Safe.Type.Golden, Safe.Type.Titanium, Safe.Type.Reinforced, Safe.Type.Regular });
	
	public class SafeContentList {
		public List<SafeContent> list = new List<SafeContent>();
		/// <summary>
		/// Raw probability of this list when parsed; after the running-sum pass it holds this
		/// list's chance plus that of every later list, which RollContentList compares against.
		/// </summary>
		public float chance = 1;
	}
	
	private static readonly int HARD_CODED_SKULL_NUM = 10;
	
	public struct SafeContent {
		public int amount;
		public Rarity rarity;
		/// <summary>
		/// Chance that this slot yields cards at all, tested by RollSafeContent; 1 means always.
		/// </summary>
		public float chance;
		public SafeContent(int amount, Rarity rarity, float chance) {
			this.amount = amount;
			this.rarity = rarity;
			this.chance = chance;
		}
		public override string ToString()
		{
			return string.Format("[SafeContent] [{0}x] {1}, Chance: {2}", amount, rarity.ToString(), chance);
		}
	}
	
	public static int GetSafePrice(Safe.Type type, int city) {
		// Clamps to the known cities, so a city past the end uses the last entry and a negative
		// one uses the first.
		city = Math.Max(0, Math.Min(city, Prices.Count-1));
		if (Prices[city].ContainsKey(type)) {
			return Prices[city][type];
		} else {
			return 0;
		}
	}
	
	public static void FillPrices() {
		JSONObject prices = Singleton<GameContext>.Instance.Config.GetSafePricesConfig();
		if (prices == null || prices.list == null || prices.list.Count == 0) return;
		foreach (JSONObject price in prices.list) {
			// Each row carries city, type and price as strings; a malformed number makes int.Parse
			// throw and stops the loop part-way.
			int city = int.Parse(price.GetField("city").str);
			if(!ServerIdMap.ContainsKey(price.GetField("type").str)) {
				continue;
			}
			Safe.Type type = ServerIdMap[price.GetField("type").str];
			int p = int.Parse(price.GetField("price").str);

			// Grows the list with empty price maps until the row's city index exists; cities added
			// this way price only the types given in the config.
			while (Prices.Count <= city) {
				Prices.Add(new Dictionary<Safe.Type, int>());
			}
			Prices[city][type] = p;
		}
	}
	
	public static int GetNumSkullsToUnlock() {
		return HARD_CODED_SKULL_NUM;
	}
	
	public static string GetRandomCardTypeFromRarity(Rarity rarity, int maxCity) {
		// Chooses among the player's enabled cards of the given rarity from cities up to maxCity
		// and returns that card's id.
		return Singleton<GameContext>.Instance.Player.cards.Values.Where(c => c.data.rarity == rarity && c.data.city<=maxCity && c.enabled).Random().id;
	}
	
	public static KeyValuePair<string, int> RollSafeContent(SafeContent content, int maxCity) {
		// A failed roll returns an empty id with amount 0.
		if (UnityEngine.Random.value <= content.chance) {
			return new KeyValuePair<string, int>(GetRandomCardTypeFromRarity(content.rarity, maxCity), content.amount);
		} else {
			return new KeyValuePair<string, int>(string.Empty, 0);
		}
	}
	
	/// <summary>
	/// Expects chances as running sums from the end (see RecalculateChances). Scanning from the
	/// last list, it returns the first whose sum is at least r: with sums 1.0, 0.3, 0.1, r = 0.25
	/// skips 0.1 and returns the second list, and r = 0.05 returns the last. If no sum reaches r,
	/// the first list is returned.
	/// </summary>
	public static SafeContentList RollContentList(List<SafeContentList> contentList) {
		float r = UnityEngine.Random.value;
		for (int i=contentList.Count-1; i >= 0; i--) {
			if (r <= contentList[i].chance) {
				return contentList[i];
			}
		}
		return contentList[0];
	}
	
	public static int RollSkullChips() {
		float random = UnityEngine.Random.value;
		// Odds are 5% for 6 chips, 15% for 5 and 80% for 4.
		return ( random < 0.05f ? 
				6 : 
				( random < 0.2f ? 
					5
					:
					4
				)
			);
	}
	
	public static Safe.Type GetRandomSafeType() {
		foreach (Safe.Type t in DropOrder) {
			if (UnityEngine.Random.value <= DropProbabilities[t]) {
				return t;
			} else {
				continue;
			}
		}
		// Reached only when even the 0.75 Regular test fails.
		return Safe.Type.Regular;
	}
	
	public static int GetCityCheck(Safe.Type type, int city) {
		// Clamps by the number of city entries, so it assumes city keys run from 0 with no gaps.
		return Math.Max(0, Math.Min(DropTables[type].Count-1, city));
	}
	
	/// <summary>
	/// Builds DropTables from the server content config, one row per content list; when that config
	/// is missing or empty it parses the bundled drop table instead.
	/// </summary>
	public static void ParseDropTable() {
		JSONObject contentJson = Singleton<GameContext>.Instance.Config.GetSafeContentConfig();
		if (contentJson == null || contentJson.list == null || contentJson.list.Count == 0) {
			ParseDropTable(new JSONObject(LoadResourceTextfile("Data/drop_table.json")));
			return;
		}
		DropTables = new Dictionary<Safe.Type, Dictionary<int, CityDrops>>();
		foreach (JSONObject content in contentJson.list) {
			string type = content["type"].str;
			if(!ServerIdMap.ContainsKey(type)) {
				continue;
			}
			
			Safe.Type t = ServerIdMap[type];
			
			if (!DropTables.ContainsKey(t)) {
				DropTables[t] = new Dictionary<int, CityDrops>();
			}
			
			int city = int.Parse(content["city"].str);

			if (!DropTables[t].ContainsKey(city)) {
				DropTables[t][city] = new CityDrops();
			}
			
			SafeContentList contents = new SafeContentList();
			
			// Invariant culture so a dot decimal parses the same under every device locale.
			contents.chance = float.Parse(content["chance"].str, CultureInfo.InvariantCulture);
			
			string list = content["list"].str;
			
			// Each bracketed group is amount, rarity and an optional chance: a list such as [3,
			// A][1, B, 0.5] yields 3 cards of rarity A at chance 1 and 1 card of rarity B at
			// chance 0.5.
			string pattern = @"\[(.*?)\]";
			
			foreach (Match m in Regex.Matches(list, pattern)) {
				SafeContent sc = new SafeContent();
				
				string[] cardgroup = m.Groups[1].Value.Trim().Split(',');

				sc.amount = int.Parse(cardgroup[0].Trim());			
				sc.rarity = CardDisplayUtil.GetRarityFromString(cardgroup[1].Trim());
				sc.chance = cardgroup.Length > 2 ? float.Parse(cardgroup[2].Trim(), CultureInfo.InvariantCulture) : 1;
				
				contents.list.Add(sc);
			}
			
			// Rows with the same type and city become alternative lists within one CityDrops.
			DropTables[t][city].content.Add(contents);			

		}
		// Turns the raw row chances into the running sums RollContentList needs.
		RecalculateChances();
	}

	/// <summary>
	/// Reads the bundled format: top-level keys are Safe.Type names (Enum.Parse throws on any
	/// other), each with a cities object keyed by city number that holds content lists with a
	/// chance and a list of entries, each entry an array of amount, rarity name and optional
	/// chance.
	/// </summary>
	public static void ParseDropTable(JSONObject table) {
		DropTables = new Dictionary<Safe.Type, Dictionary<int, CityDrops>>();

		foreach (string key in table.keys) {
			Safe.Type t = (Safe.Type)Enum.Parse(typeof(Safe.Type), key);
			DropTables[t] = new Dictionary<int, CityDrops>();
			Dictionary<int, CityDrops> drops = DropTables[t];

			foreach (string k in table[key]["cities"].keys) {
				int city = int.Parse(k);
				CityDrops cityDrops = new CityDrops();
				drops[city] = cityDrops;
				foreach (JSONObject cont in table[key]["cities"][k].list) {
					SafeContentList contents = new SafeContentList();
					// Keeps the default chance of 1 when the field is absent.
					cont.GetField(ref contents.chance, "chance");
					cityDrops.content.Add(contents);
					foreach (JSONObject list in cont["list"].list) {
						int n = (int)list[0].n;
						Rarity r = (Rarity)Enum.Parse(typeof(Rarity), list[1].str);
						float c = list[2] && !list[2].IsNull ? list[2].n : 1;

						contents.list.Add(new SafeContent(n, r, c));
					}
				}
				// Same running sum as RecalculateChances but without sorting, so lists stay in
				// file order.
				for (int i = cityDrops.content.Count - 1; i >= 0; --i) {
					if (i + 1 < cityDrops.content.Count) {
						cityDrops.content[i].chance += cityDrops.content[i + 1].chance;
					}
				}
			}
		}
	}
	
	public static string GetPrettyTime(int seconds) {
		TimeSpan t = TimeSpan.FromSeconds(seconds);
		if (t.Hours > 0) {
			// TimeSpan.Hours is the hour within a day, so 90000 seconds (1 day 1 hour) shows as
			// 01:00:00.
			return string.Format("{0}:{1}:{2}".T("TIME_FORMATED_H_M_S"), t.Hours.ToString("D2"), t.Minutes.ToString("D2"), t.Seconds.ToString("D2"));
		} else {
			return string.Format("{0}:{1}".T("TIME_FORMATED_M_S"), t.Minutes.ToString("D2"), t.Seconds.ToString("D2"));
		}
	}
	
	public static string GetHighestFormattedTime(int secondsRemaining) {
		// Shows only the largest non-zero unit: 5400 gives 1h and 90 gives 1m. hours is the total
		// rather than a remainder, but it is used only below one day. A negative input falls
		// through to 0s.
		int days = secondsRemaining / 86400;
		int hours = secondsRemaining / 3600;
		int minutes = (secondsRemaining % 3600)/60;
		int seconds = Mathf.Max(secondsRemaining % 60, 0);
		if (days>0) {
			return string.Format("{0}d".T("TIME_DAYS"), days);
		} else if (hours>0) {
			return string.Format("{0}h".T("TIME_HOURS"), hours);
		} else if (minutes>0) {
			return string.Format("{0}m".T("TIME_MINUTES"), minutes);
		} else {
			return string.Format("{0}s".T("TIME_SECONDS"), seconds);
		}
	}

	public static string GetFormattedTime(int secondsRemaining) {
		// Hours are not capped at a day: 3725 gives 1h 02m 05s and 90000 gives 25h 00m 00s.
		int hours = secondsRemaining / 3600;
		int minutes = (secondsRemaining % 3600)/60;
		int seconds = Mathf.Max(secondsRemaining % 60, 0);
		return string.Format("{0}h {1:D2}m {2:D2}s".T("TIME_FORMATED_H_2M_2S"), hours, minutes, seconds);
	}
	
	public static string LoadResourceTextfile(string path) {
		// The .json extension is removed before the lookup, so Data/drop_table.json is loaded as
		// Data/drop_table.
		string filePath = path.Replace(".json", string.Empty);
		TextAsset targetFile = GSResources.Load<TextAsset>(filePath);
		return targetFile.text;
	}	
	
	public static int GetNumCardsInContentList(SafeContentList list) {
		int ret = 0;
		// Counts every slot's amount, ignoring its chance.
		foreach (SafeContent c in list.list) {
			ret += c.amount;
		}
		return ret;
	}
	
	public static string GetGoldRangeString(Safe.Type type, int city) {
		KeyValuePair<int,int> minMaxValue = GetMinMaxGoldInSafe(type, city);
		return minMaxValue.Key.ToString()+" - "+minMaxValue.Value.ToString();
	}

	public static string GetGoldMinString(Safe.Type type, int city) {
		city = GetCityCheck(type, city);
		return GetMinMaxGoldInSafe(type, city).Key.ToString();
	}
	
	public static int GetNumCardsInContentList(Safe.Type type, int city) {
		city = GetCityCheck(type, city);
		// Uses the first content list, which after the server parse is the one with the highest
		// raw chance.
		return GetNumCardsInContentList(DropTables[type][city].content[0]);
	}

	public static KeyValuePair<int,int> GetMinMaxGoldInSafe(Safe.Type type, int city) {
		city = GetCityCheck(type, city);
		// Example: 10 cards in a Regular safe at 4.5 gold per card give 40 to 50.
		int numCards =  GetNumCardsInContentList(DropTables[type][city].content[0]);
		float goldPerCard = GoldPerCard[type];
		int min = Mathf.RoundToInt(numCards * (goldPerCard - 0.5f));
		int max = Mathf.RoundToInt(numCards * (goldPerCard + 0.5f));
		return new KeyValuePair<int,int>(min, max);
	}

	public static KeyValuePair<int,int> GetMinMaxGoldInSafe(Safe safe) {
		return GetMinMaxGoldInSafe(safe.type, safe.city);
	}

	/// <summary>
	/// First records, per rarity, the largest total it reaches in any content list. Then, from the
	/// highest rarity down (ordered by numeric value, the lowest never rewritten), each present
	/// rarity becomes the last list's card count minus the totals of all lower rarities minus what
	/// higher ones took. With r0 &lt; r1 &lt; r2 and lists {r0:8, r1:2} and {r0:7, r1:2, r2:1}:
	/// maxima 8, 2, 1, cc = 10, r2 = 10 - 10 = 0, r1 = 10 - 8 = 2, giving {r0:8, r1:2, r2:0}.
	/// </summary>
	public static Dictionary<Rarity, int> GetMinimumCards(Safe.Type type, int city) {
		Dictionary<Rarity, int> minCards = new Dictionary<Rarity, int>();
		List<Rarity> indexedRarities = new List<Rarity>(Enum.GetValues(typeof(Rarity)).Cast<Rarity>());
		city = GetCityCheck(type, city);
		CityDrops drops = DropTables[type][city];
		Dictionary<Rarity, int> newCards = new Dictionary<Rarity, int>();
		foreach (SafeContentList list in drops.content) {
			newCards.Clear();
			foreach (SafeContent c in list.list) {
				if (newCards.ContainsKey(c.rarity)) {
					newCards[c.rarity] += c.amount;
				}
				else {
					newCards[c.rarity] = c.amount;
				}
			}
			foreach (KeyValuePair<Rarity, int> n in newCards) {
				if (!minCards.ContainsKey(n.Key) || newCards[n.Key] > minCards[n.Key]) {
					minCards[n.Key] = n.Value;
				}
			}
		}
		// cc is the card count of the last content list only, since newCards still holds that
		// list's totals.
		int cc = 0;
		foreach(KeyValuePair<Rarity, int> n in newCards) {
			cc += n.Value;
		}
		int negative = 0;
		for(int i=indexedRarities.Count-1; i>=1; --i) {
			if (minCards.ContainsKey(indexedRarities[i])) {
				int o = 0;
				for(int j=i-1; j>=0; --j) {
					if (minCards.ContainsKey(indexedRarities[j])) {
						o += minCards[indexedRarities[j]];
					}
				}
				minCards[indexedRarities[i]] = cc - o - negative;
				negative += Math.Max(minCards[indexedRarities[i]], 0);
			}
		}
		return minCards;
	}

	/// <summary>
	/// Sorts each city's lists by descending raw chance, then adds to each the sum of all later
	/// ones. Raw 0.1, 0.7, 0.2 becomes 0.7, 0.2, 0.1 and then 1.0, 0.3, 0.1, which lets
	/// RollContentList pick each list with its raw chance.
	/// </summary>
	private static void RecalculateChances() {
		foreach(KeyValuePair<Safe.Type, Dictionary<int,CityDrops>> drop in DropTables) {
			foreach(KeyValuePair<int, CityDrops> d in drop.Value) {
				d.Value.content = d.Value.content.OrderByDescending(o => o.chance).ToList();
				for (int i = d.Value.content.Count-1;i>=0 ;--i) {
					if (i+1<d.Value.content.Count) {
						d.Value.content[i].chance += d.Value.content[i+1].chance;
					}
				}
			}
		}
	}
}
