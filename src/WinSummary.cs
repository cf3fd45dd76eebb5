/*
 * Fills the win panel after a spin, one reward at a time through AddReward, and lays it out. Each
 * reward goes to a per-type currency item, a row of safe icons, or a card container, reusing
 * objects that Clear returned to pools. After each add the layout is rebuilt. If the panel is
 * wider than its parent, card spacing is squeezed first, then every card rarity is merged into the
 * common container, then safe spacing is squeezed. LaunchRushAnimation hides the shown parts and
 * Update reveals them one per interval, then applies the godfather bonus to the cash item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class WinSummary : MonoBehaviour
{
		/// <summary>
		/// Holds the items shown for the current summary. A key can map to null when its reward
		/// type has no currency prefab.
		/// </summary>
		private Dictionary<SlotsRewardProvider.RewardType, RewardCurrencyItem> currencyItems = new Dictionary<SlotsRewardProvider.RewardType, RewardCurrencyItem> ();
		private Dictionary<SlotsRewardProvider.RewardType, RewardCardsItem> cardItems = new Dictionary<SlotsRewardProvider.RewardType, RewardCardsItem> ();
		/// <summary>
		/// Active safe icons in the order they were added. The last one is the target of
		/// GetRewardPosition.
		/// </summary>
		private List<GameObject> safeItems = new List<GameObject> ();

		private GameObject winPanel;
		private GameObject winCashItemPrefab;
		private GameObject winChipsItemPrefab;
		private GameObject winGoldenChipsItemPrefab;
		private GameObject winSafeItemPrefab;
		private GameObject winCardsPrefab;
		private GameObject winCardItemPrefab;
		private GameObject safeItemsContainer;
		private GameObject safeItemsContainerContent;
		private float safeItemsSpacing;
		/// <summary>
		/// One-slot pools. Clear fills them and CreateRewardCurrencyItem reuses them, so each
		/// currency type keeps a single object across summaries.
		/// </summary>
		private RewardCurrencyItem winCashItem;
		private RewardCurrencyItem winChipsItem;
		private RewardCurrencyItem winGoldenChipsItem;
		private List<RewardCardsItem> winCardsPool = new List<RewardCardsItem> ();
		private List<GameObject> winCardItemsPool = new List<GameObject> ();
		private List<GameObject> winSafeItemsPool = new List<GameObject> ();

		/// <summary>
		/// Once set, every card reward is counted in the CommonCard container without new icons.
		/// Only Clear resets it.
		/// </summary>
		private bool isCompactCardMode;

		private List<GameObject> rushAnimationItems = new List<GameObject> ();
		public float rushAnimationDuration = 0.5f;
		/// <summary>
		/// The interval per item is the smaller of rushAnimationDuration/count and this value. With
		/// 20 items it is 0.5/20 = 0.025. With 2 items it is 0.1, not 0.25.
		/// </summary>
		public float minRushAnimationItemTime = 0.1f;
		private int rushAnimationItem;
		private float rushAnimationTime;
		private float rushAnimationTimePerItem;
	
		void Awake ()
		{
				winPanel = transform.FindDeepChild ("Win Panel").gameObject;
				winCashItemPrefab = GSResources.Load<GameObject> ("Prefabs/UI/Slots/WinCashItem");
				winChipsItemPrefab = GSResources.Load<GameObject> ("Prefabs/UI/Slots/WinChipsItem");
				winGoldenChipsItemPrefab = GSResources.Load<GameObject> ("Prefabs/UI/Slots/WinGoldenChipsItem");
				winSafeItemPrefab = GSResources.Load<GameObject> ("Prefabs/UI/Slots/SafeItem");
				winCardsPrefab = GSResources.Load<GameObject> ("Prefabs/UI/Slots/Cards");
				winCardItemPrefab = GSResources.Load<GameObject> ("Prefabs/UI/Slots/CardItem");
				safeItemsContainer = winPanel.transform.Find ("Safes").gameObject;
				safeItemsContainerContent = safeItemsContainer.transform.Find ("Container").gameObject;
				safeItemsSpacing = safeItemsContainerContent.GetComponent<HorizontalLayoutGroup> ().spacing;
				// Update drives only the rush animation, so it stays off until LaunchRushAnimation
				// turns it on.
				enabled = false;
		}

		void Update ()
		{
				// A long frame can reveal several items. With a 0.025 interval and a 0.06 frame,
				// two appear and 0.01 carries over.
				rushAnimationTime += Time.deltaTime;
				while (rushAnimationTime > rushAnimationTimePerItem) {
						rushAnimationTime -= rushAnimationTimePerItem;
						rushAnimationItems [rushAnimationItem++].SetActive (true);
						// After the last item is revealed the bonus starts and Update stops.
						if (rushAnimationItem >= rushAnimationItems.Count) {
								LaunchGodfatherBonus ();
								enabled = false;
								break;
						}
				}
		}

		/// <summary>
		/// Only active panel children are collected. Instantiated clones carry the prefab name plus
		/// a suffix, so Contains identifies currency items. The safe container is matched by
		/// reference, and any other child is treated as a cards item with a Container and an Amount
		/// child.
		/// </summary>
		public void LaunchRushAnimation ()
		{
				rushAnimationItems.Clear ();
				for (int i = 0; i < winPanel.transform.childCount; ++i) {
						GameObject item = winPanel.transform.GetChild (i).gameObject;
						if (!item.activeSelf) {
								continue;
						}

						if (item.name.Contains (winCashItemPrefab.name) || 
							item.name.Contains (winChipsItemPrefab.name) || 
							item.name.Contains (winGoldenChipsItemPrefab.name)) {
								// Icon and amount are revealed as two separate steps.
								GameObject icon = item.transform.Find ("Icon").gameObject;
								rushAnimationItems.Add (icon);
								icon.SetActive (false);
								GameObject amount = item.transform.Find ("Amount").gameObject;
								rushAnimationItems.Add (amount);
								amount.SetActive (false);
						} else if (item == safeItemsContainer) {
								for (int j = 0; j < safeItemsContainerContent.transform.childCount; ++j) {
										GameObject safeItem = safeItemsContainerContent.transform.GetChild (j).gameObject;
										if (safeItem.activeSelf) {
												rushAnimationItems.Add (safeItem);
												safeItem.SetActive (false);
										}
								}
						} else {
								Transform container = item.transform.Find ("Container");
								for (int j = 0; j < container.childCount; ++j) {
										GameObject card = container.GetChild (j).gameObject;
										if (card.activeSelf) {
												rushAnimationItems.Add (card);
												card.SetActive (false);
										}
								}
								GameObject amount = item.transform.Find ("Amount").gameObject;
								rushAnimationItems.Add (amount);
								amount.SetActive (false);
						}
				}

				rushAnimationItem = 0;
				rushAnimationTime = 0.0f;

				// With nothing to reveal, the component stays disabled and LaunchGodfatherBonus is
				// not called.
				if (rushAnimationItems.Count > 0) {
						rushAnimationTimePerItem = Mathf.Min (rushAnimationDuration / rushAnimationItems.Count, minRushAnimationItemTime);
						enabled = true;
				}
		}		

		/// <summary>
		/// Acts only when a cash item is shown. Both flags are reset first, so the bonus appears
		/// only when the godfather id is non-empty and a state for it is known.
		/// </summary>
		public void LaunchGodfatherBonus ()
		{
			if( currencyItems.ContainsKey(SlotsRewardProvider.RewardType.Cash) )
			{
				GameObject CashItemGO = currencyItems[SlotsRewardProvider.RewardType.Cash].item;

				SlotsGodfatherBonus anim = currencyItems[SlotsRewardProvider.RewardType.Cash].item.GetComponent<SlotsGodfatherBonus>();
				SlotsGodfatherTax tax = currencyItems[SlotsRewardProvider.RewardType.Cash].item.GetComponent<SlotsGodfatherTax>();

				anim.hasGodfatherBonus = false;
				tax.hasGodfather = false;

				GodfatherUtil godfatherUtil = Singleton<GameContext>.Instance.Player.gf;
				string godfatherId =  godfatherUtil.GetGodfatherId();

				if( godfatherId != null && godfatherId.Length > 0 && Singleton<GameContext>.Instance.Network.playerStates.ContainsKey(godfatherId) )
				{
					JSONObject godfatherState = Singleton<GameContext>.Instance.Network.playerStates[godfatherId];
					
					if( godfatherState != null )
					{
						anim.hasGodfatherBonus = true;
						// Reputation is the numeric field of the state, truncated to int.
						int godfatherRep       = (int)godfatherState["reputation"].n;
						anim.godfatherBonus    = godfatherUtil.GetCashMultiplierFromRep(godfatherRep);
						anim.godfatherBonusStr = godfatherUtil.GetCashMultiplierPercentFromRep(godfatherRep);
						tax.hasGodfather = true;
						tax.amountText   = CashItemGO.transform.Find ("Amount").GetComponent<Text>();
					}
				}

				if( anim.hasGodfatherBonus )
				{
					CashItemGO.GetComponent<Animator>().enabled = true;
					// Moves the on-screen tax element to the cash item's position.
					GameObject.Find("Canvas").transform.FindDeepChild("GodfatherTax").Find("GodfatherTax").position =	CashItemGO.transform.position;
				}
			}
		}

		/// <summary>
		/// In compact mode all cards live in the CommonCard container. That container must already
		/// exist, which happens when AddReward was called for a card of that type.
		/// </summary>
		public Vector3 GetCardRewardPosition (SlotsRewardProvider.RewardType rewardType, string card)
		{
				Vector3 position = Vector3.zero;
				if (isCompactCardMode) {
						rewardType = SlotsRewardProvider.RewardType.CommonCard;
				}
				position = cardItems [rewardType].item.transform.position;
				return position;
		}

		/// <summary>
		/// Safe rewards return the last added safe, or Vector3.zero when there is none. Other
		/// rewards need their currency item to exist already.
		/// </summary>
		public Vector3 GetRewardPosition (LineReward reward)
		{
				Vector3 position = Vector3.zero;
				if (reward.IsSafeReward ()) {
						if (safeItems.Count > 0) {
								position = safeItems [safeItems.Count - 1].transform.position;
						}
				} else {
						position = currencyItems [reward.rewardType].item.transform.position;
				}
				return position;
		}

		/// <summary>
		/// Returns every shown object to its pool and hides it, leaving the panel empty for the
		/// next spin. Safe spacing goes back to the value read in Awake.
		/// </summary>
		public void Clear ()
		{
				foreach (KeyValuePair<SlotsRewardProvider.RewardType, RewardCurrencyItem> item in currencyItems) {
						if (item.Value == null) {
								continue;
						}
						item.Value.amount = 0;
						item.Value.item.SetActive (false);
						switch (item.Key) {
						case SlotsRewardProvider.RewardType.Cash:
								winCashItem = item.Value;
								break;
						case SlotsRewardProvider.RewardType.Chips:
								winChipsItem = item.Value;
								break;
						case SlotsRewardProvider.RewardType.GoldenChips:
								winGoldenChipsItem = item.Value;
								break;
						default:
								break;
						}
				}
				currencyItems.Clear ();

				foreach (KeyValuePair<SlotsRewardProvider.RewardType, RewardCardsItem> item in cardItems) {
						ClearCardItem (item.Value);
				}
				cardItems.Clear ();

				isCompactCardMode = false;

				for (int i = 0; i < safeItems.Count; ++i) {
						safeItems [i].SetActive (false);
						winSafeItemsPool.Add (safeItems [i]);
				}
				safeItems.Clear ();
				safeItemsContainer.SetActive (false);
				safeItemsContainerContent.GetComponent<HorizontalLayoutGroup> ().spacing = safeItemsSpacing;
		}

		public void AddReward (LineReward reward)
		{
				SlotsRewardProvider.RewardType rewardType = reward.rewardType;

				if (reward.IsSafeReward ()) {
						// One safe icon is added per unit of the total, so an amount of 3 adds
						// three icons.
						for (int i = 0; i < reward.GetTotalAmount(); ++i) {
								AddSafeItem (rewardType);
						}
				} else if (reward.IsCardReward ()) {
						AddCardReward (rewardType, reward.GetTotalAmount(), reward.GetCardRarity(), reward.cards);
				} else {
						if (!currencyItems.ContainsKey (rewardType)) {
								CreateRewardCurrencyItem (rewardType);
						}
						RewardCurrencyItem rewardCurrencyItem = currencyItems [rewardType];
						// A type outside cash, chips and golden chips maps to null and is skipped.
						if (rewardCurrencyItem != null) {
								rewardCurrencyItem.amount += reward.GetTotalAmount();
								rewardCurrencyItem.item.transform.Find ("Amount").GetComponent<Text> ().text = rewardCurrencyItem.amount.ToString ();
								rewardCurrencyItem.item.GetComponent<LayoutElementWidth> ().Recalculate ();
						}
				}
				// The rebuild is forced so the widths compared below reflect this reward.
				LayoutRebuilder.ForceRebuildLayoutImmediate (winPanel.GetComponent<RectTransform> ());
				if (((RectTransform)winPanel.transform.parent).rect.width < winPanel.GetComponent<RectTransform> ().rect.width) {
						// Card spacing is reduced before safe spacing. Once cards are already
						// compact, only the safes can shrink further.
						if (isCompactCardMode) {
								CompactSafes ();
						} else {
								CompactCards ();
								LayoutRebuilder.ForceRebuildLayoutImmediate (winPanel.GetComponent<RectTransform> ());
								if (((RectTransform)winPanel.transform.parent).rect.width < winPanel.GetComponent<RectTransform> ().rect.width) {
										CompactSafes ();
								}
						}
				}
		}

		/// <summary>
		/// Returns active card icons to the icon pool and restores the prefab's spacing. The icons
		/// stay parented here until AddCardItem reparents them.
		/// </summary>
		private void ClearCardItem (RewardCardsItem item)
		{
				item.amount = 0;
				item.cardsCollection.Clear ();
				item.item.SetActive (false);
				for (int j = 0; j < item.cardsContainer.transform.childCount; ++j) {
						GameObject card = item.cardsContainer.transform.GetChild (j).gameObject;
						if (card.activeSelf) {
								card.SetActive (false);
								winCardItemsPool.Add (card);
						}
				}
				item.cardsContainer.GetComponent<HorizontalLayoutGroup> ().spacing = winCardsPrefab.transform.Find ("Container").GetComponent<HorizontalLayoutGroup> ().spacing;
				winCardsPool.Add (item);
		}
	
		private RewardCurrencyItem GetWinCurrencyItem (RewardCurrencyItem poolItem, GameObject prefab)
		{
				RewardCurrencyItem item = null;
				if (poolItem != null) {
						item = poolItem;
						// Moving the reused item to the end keeps the panel in the order rewards
						// were added.
						item.item.transform.SetAsLastSibling ();
						item.item.SetActive (true);
				} else {
						GameObject go = GameObject.Instantiate (prefab, winPanel.transform, false);
						go.SetActive (true);
						item = new RewardCurrencyItem (0, go);
				}
				return item;
		}

		private void CreateRewardCurrencyItem (SlotsRewardProvider.RewardType rewardType)
		{
				RewardCurrencyItem item = null;
				switch (rewardType) {
				case SlotsRewardProvider.RewardType.Cash:
						item = GetWinCurrencyItem (winCashItem, winCashItemPrefab);
						break;
				case SlotsRewardProvider.RewardType.Chips:
						item = GetWinCurrencyItem (winChipsItem, winChipsItemPrefab);
						break;
				case SlotsRewardProvider.RewardType.GoldenChips:
						item = GetWinCurrencyItem (winGoldenChipsItem, winGoldenChipsItemPrefab);
						break;
				default:
						break;
				}
				currencyItems.Add (rewardType, item);
		}

		private void AddSafeItem (SlotsRewardProvider.RewardType rewardType)
		{
				if (!safeItemsContainer.activeSelf) {
						safeItemsContainer.SetActive (true);
						// The safe row is placed after whatever was already shown.
						safeItemsContainer.transform.SetAsLastSibling();
				}
				GameObject safeItem = null;

				Safe.Type safeType = Safe.Type.None;
				switch (rewardType) {
				case SlotsRewardProvider.RewardType.RegularSafe:
						safeType = Safe.Type.Regular;
						break;
				case SlotsRewardProvider.RewardType.ReinforcedSafe:
						safeType = Safe.Type.Reinforced;
						break;
				case SlotsRewardProvider.RewardType.TitaniumSafe:
						safeType = Safe.Type.Titanium;
						break;
				case SlotsRewardProvider.RewardType.GoldenSafe:
						safeType = Safe.Type.Golden;
						break;
				}

				// Reward types without a safe mapping keep Safe.Type.None for the icon lookup.
				Sprite icon = new Spritesheet(Spritesheet.Name.UI).GetSprite(SafeBase.Icons[safeType]); 	

				// Pooled safes are taken from the end of the list.
				if (winSafeItemsPool.Count > 0) {
						safeItem = winSafeItemsPool [winSafeItemsPool.Count - 1];
						winSafeItemsPool.RemoveAt (winSafeItemsPool.Count - 1);
						safeItem.transform.SetAsLastSibling ();
				} else {
						safeItem = GameObject.Instantiate (winSafeItemPrefab, safeItemsContainerContent.transform, false);
				}

				Transform safeIcon = safeItem.transform.Find ("SafeIcon");
				Vector2 pos = safeIcon.GetComponent<RectTransform> ().anchoredPosition;
				// Odd positions are lowered by 6. The first safe (count 0) gives (1 % 2) * -6 =
				// -6, and the second gives 0.
				pos.y = (((safeItems.Count + 1) % 2) * -6);
				safeIcon.GetComponent<RectTransform> ().anchoredPosition = pos;

				safeIcon.GetComponent<Image> ().sprite = icon;

				safeItem.SetActive (true);
				safeItemsContainer.GetComponent<LayoutElementWidth> ().Recalculate ();
				safeItems.Add (safeItem);
		}

		private void AddCardReward (SlotsRewardProvider.RewardType rewardType, int amount, Rarity rarity, Dictionary<string, int> cards)
		{
				if (isCompactCardMode) {
						rewardType = SlotsRewardProvider.RewardType.CommonCard;
				}

				if (!cardItems.ContainsKey (rewardType)) {
						CreateCardsContainer (rewardType);
				}
				UpdateCardsContainer (rewardType, amount, rarity, cards);
		}

		/// <summary>
		/// A pooled container has its amount reset here. CreateCardsContainer gives it a fresh card
		/// set.
		/// </summary>
		private RewardCardsItem GetCardsContainer ()
		{
				RewardCardsItem item = null;
				if (winCardsPool.Count > 0) {
						item = winCardsPool [winCardsPool.Count - 1];
						item.amount = 0;
						item.item.transform.SetAsLastSibling ();
						winCardsPool.RemoveAt (winCardsPool.Count - 1);
				} else {
						GameObject go = GameObject.Instantiate (winCardsPrefab, winPanel.transform, false);
						item = new RewardCardsItem (0, go);
				}	
				item.item.SetActive (true);
				return item;
		}

		private GameObject AddCardItem (Transform container)
		{
				GameObject card = null;
				if (winCardItemsPool.Count > 0) {
						card = winCardItemsPool [winCardItemsPool.Count - 1];
						card.transform.SetParent (container, false);
						winCardItemsPool.RemoveAt (winCardItemsPool.Count - 1);
				} else {
						card = GameObject.Instantiate (winCardItemPrefab, container, false);
				}	
				card.SetActive (true);
				return card;
		}

		private void CreateCardsContainer (SlotsRewardProvider.RewardType rewardType)
		{
				RewardCardsItem item = GetCardsContainer ();
				item.cardsCollection = new HashSet<string> ();
				cardItems.Add (rewardType, item);
		}

		/// <summary>
		/// In normal mode one icon is added per distinct card name, because the set rejects
		/// repeats. All of them are tinted with the passed rarity. In compact mode no icons are
		/// added, so cards is never read and may be null. The amount always accumulates.
		/// </summary>
		private void UpdateCardsContainer (SlotsRewardProvider.RewardType rewardType, int amount, Rarity rarity, Dictionary<string, int> cards)
		{
				RewardCardsItem cardsItem = cardItems [rewardType];
				if (!isCompactCardMode) {
						Player player = Singleton<GameContext>.Instance.Player;
						foreach (KeyValuePair<string, int> kvp in cards) {
								if (cardsItem.cardsCollection.Add (kvp.Key)) {
										GameObject cardItem = AddCardItem (cardsItem.cardsContainer.transform);
										cardItem.GetComponent<Image> ().color = CardDisplayUtil.GetRarityColor (rarity);
										cardItem.transform.Find ("CardIcon").GetComponent<Image> ().sprite = player.cards [kvp.Key].GetIcon ();
								}
						}
				}
				cardsItem.amount += amount;
				cardsItem.item.transform.Find ("Amount").GetComponent<Text> ().text = cardsItem.amount.ToString ();
				cardsItem.item.GetComponent<CenterChildren> ().Align ();
				cardsItem.item.GetComponent<LayoutElementWidth> ().Recalculate ();
		}

		/// <summary>
		/// Maps a card's rarity to its card reward type. A rarity outside the five listed gives
		/// None.
		/// </summary>
		private SlotsRewardProvider.RewardType GetRewardTypeByCard (string card)
		{
				SlotsRewardProvider.RewardType rewardType = SlotsRewardProvider.RewardType.None;
				Player player = Singleton<GameContext>.Instance.Player;
				switch (player.cards [card].data.rarity) {
				case Rarity.Common:
						rewardType = SlotsRewardProvider.RewardType.CommonCard;
						break;
				case Rarity.Rare:
						rewardType = SlotsRewardProvider.RewardType.RareCard;
						break;
				case Rarity.Epic:
						rewardType = SlotsRewardProvider.RewardType.EpicCard;
						break;
				case Rarity.Legendary:
						rewardType = SlotsRewardProvider.RewardType.LegendaryCard;
						break;
				case Rarity.Unique:
						rewardType = SlotsRewardProvider.RewardType.UniqueCard;
						break;
				default:
						break;
				}
				return rewardType;
		}

		private void EnableCompactCardMode ()
		{
				if (isCompactCardMode) {
						return;
				}
				SlotsRewardProvider.RewardType[] cards = new SlotsRewardProvider.RewardType[] {
						SlotsRewardProvider.RewardType.RareCard,
						SlotsRewardProvider.RewardType.EpicCard,
						SlotsRewardProvider.RewardType.LegendaryCard,
						SlotsRewardProvider.RewardType.UniqueCard
				};
				Rarity[] rarities = new Rarity[] {
						Rarity.Rare,
						Rarity.Epic,
						Rarity.Legendary,
						Rarity.Unique
				};

				// The flag is set before the merge so the AddCardReward calls below go to
				// CommonCard and skip icon creation.
				isCompactCardMode = true;

				// Holds up to three card names to show, newest first. It starts with the first
				// three common cards in set order.
				string[] commonCards = new string[3];

				if (cardItems.ContainsKey (SlotsRewardProvider.RewardType.CommonCard)) {
						int j = 0;
						foreach (string card in cardItems[SlotsRewardProvider.RewardType.CommonCard].cardsCollection) {
								commonCards [j++] = card;
								if (j == 3) {
										break;
								}
						}
				}

				for (int i = 0; i < cards.Length; ++i) {
						if (cardItems.ContainsKey (cards [i])) {
								RewardCardsItem res = cardItems [cards [i]];
								Rarity rarity = rarities [i];
								AddCardReward (SlotsRewardProvider.RewardType.CommonCard, res.amount, rarity, null);
								// Shifts right and drops the last slot. With commons A, B, C and
								// then rare R and epic E, the result is R, A, B and then E, R, A.
								for (int j = 2; j >= 1; --j) {
										commonCards [j] = commonCards [j - 1];
								}
								using (HashSet<string>.Enumerator enumerator = res.cardsCollection.GetEnumerator ()) {
										// On an empty set, Current stays null and the slot is left
										// empty.
										enumerator.MoveNext();
										commonCards [0] = enumerator.Current;
								}
								ClearCardItem (res);
								// The merged rarity's container goes back to the pool and its key
								// is dropped.
								cardItems.Remove (cards [i]);
						}
				}

				if (cardItems.ContainsKey (SlotsRewardProvider.RewardType.CommonCard)) {
						RewardCardsItem item = cardItems [SlotsRewardProvider.RewardType.CommonCard];
						// All shown icons are returned to the pool and up to three are re-added from
						// commonCards. A null slot is left empty.
						for (int i = 0; i < item.cardsContainer.transform.childCount; ++i) {
								GameObject card = item.cardsContainer.transform.GetChild (i).gameObject;
								if (card.activeSelf) {
										card.SetActive (false);
										winCardItemsPool.Add (card);
								}
						}
						Player player = Singleton<GameContext>.Instance.Player;
						for (int i = 0; i < commonCards.Length; ++i) {
								if (commonCards [i] != null) {
										GameObject cardItem = AddCardItem (item.cardsContainer.transform);
										// Unlike the normal path, each icon is tinted with its own
										// card's rarity.
										cardItem.GetComponent<Image> ().color = CardDisplayUtil.GetRarityColor (player.cards [commonCards [i]].data.rarity);
										cardItem.transform.Find ("CardIcon").GetComponent<Image> ().sprite = player.cards [commonCards [i]].GetIcon ();
								}
						}
						item.cardsContainer.GetComponent<HorizontalLayoutGroup> ().spacing = winCardsPrefab.transform.Find ("Container").GetComponent<HorizontalLayoutGroup> ().spacing;
						item.item.GetComponent<CenterChildren> ().Align ();
						item.item.GetComponent<LayoutElementWidth> ().Recalculate ();
				}
		}

		private void CompactCards ()
		{
				// Icons may overlap by at most three quarters of their minimum width.
				float minCardSpacing = -(winCardItemPrefab.GetComponent<LayoutElement>().minWidth * 0.75f);
				float diff = winPanel.GetComponent<RectTransform>().rect.width - ((RectTransform)winPanel.transform.parent).rect.width;
				int correction = 0;
				foreach (KeyValuePair<SlotsRewardProvider.RewardType, RewardCardsItem> item in cardItems) {
						// Counts the gaps across all containers. Containers of 4 and 3 icons give
						// 5, so an overflow of 50 lowers each spacing by 10.
						correction += item.Value.cardsContainer.transform.Cast<Transform> ().Count (c => c.gameObject.activeSelf) - 1;
				}
				foreach (KeyValuePair<SlotsRewardProvider.RewardType, RewardCardsItem> item in cardItems) {
						HorizontalLayoutGroup hlg = item.Value.cardsContainer.GetComponent<HorizontalLayoutGroup>();
						float newSpacing = hlg.spacing - diff / correction;
						// If squeezing would pass the limit, switching to compact mode reduces the
						// icons to at most three. The method then recurses only if the panel still
						// overflows. In that call the flag is set, so spacing is only clamped.
						if (newSpacing < minCardSpacing && !isCompactCardMode) {
								EnableCompactCardMode ();
								LayoutRebuilder.ForceRebuildLayoutImmediate (winPanel.GetComponent<RectTransform> ());
								if (((RectTransform)winPanel.transform.parent).rect.width < winPanel.GetComponent<RectTransform> ().rect.width) {
										CompactCards ();
								}
								// EnableCompactCardMode removes keys from cardItems, so this loop
								// must not continue after it.
								break;
						} else {
								hlg.spacing = Mathf.Max (newSpacing, minCardSpacing);
								item.Value.item.GetComponent<CenterChildren> ().Align ();
								item.Value.item.GetComponent<LayoutElementWidth> ().Recalculate ();
						}
				}
		}

		private void CompactSafes ()
		{
				if (safeItems.Count == 0) {
						return;
				}
				// Safes may overlap completely, down to a spacing of minus their minimum width.
				float minSafeSpacing = -(winSafeItemPrefab.GetComponent<LayoutElement>().minWidth);
				float diff = winPanel.GetComponent<RectTransform>().rect.width - ((RectTransform)winPanel.transform.parent).rect.width;				
				float oldSpacing = safeItemsContainerContent.GetComponent<HorizontalLayoutGroup> ().spacing;
				float correction = safeItems.Count - 1;
				// The overflow is spread over the gaps, so 5 safes with 40 overflow lower the
				// spacing by 10. With one safe the division gives infinity and the spacing is
				// clamped to the minimum.
				float newSpacing = Mathf.Max (oldSpacing - diff / correction, minSafeSpacing);
				safeItemsContainerContent.GetComponent<HorizontalLayoutGroup> ().spacing = newSpacing;
				safeItemsContainer.GetComponent<LayoutElementWidth> ().Recalculate ();
				LayoutRebuilder.ForceRebuildLayoutImmediate (winPanel.GetComponent<RectTransform> ());

		}
}
