using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spreads the level's treasure over its sources (every TreasureDropData: chests, crates,
/// monsters). The configured gold is split over the sources in proportion to a roll in each
/// source's DropStore range (category and group) and cut into at most its maxDropPiles piles;
/// gems and items go to sources by their drop rates, up to the level's maximums. A monster keeps
/// loot only by its monsterDropRate. The loot waits inactive until its source drops it, then is
/// scattered; picked coins and gems are counted in LevelStatsData.
/// </summary>
public class TreasurePoolData : BaseComponent
{
	public GameObject coinPilePrefab;
	public GameObject gemPrefab;
	public GameObject[] itemPrefabs = new GameObject[0];
	public float scatterDuration = 0.4f;

	protected List<TreasureDropData> pendingDrops = new List<TreasureDropData>();
	protected Dictionary<PickableData, int> coinPiles = new Dictionary<PickableData, int>();
	protected List<PickableData> gems = new List<PickableData>();
	protected int gemsLeft;
	protected int itemsLeft;
	protected bool hasGoldBeenAdjusted;
	protected Sequence scatterSequence = new Sequence(SequenceTimeSource.GameTime);

	/// <summary>True once the level's gold has been spread (SpreadTreasure).</summary>
	public bool HasGoldBeenAdjusted
	{
		get { return hasGoldBeenAdjusted; }
	}

	/// <summary>A source known before the spread waits for its share.</summary>
	public void RegisterTreasureDrop(TreasureDropData drop)
	{
		if (!pendingDrops.Contains(drop))
		{
			pendingDrops.Add(drop);
		}
		drop.OnDrop -= OnTreasureDropped;
		drop.OnDrop += OnTreasureDropped;
	}

	/// <summary>
	/// The contents of a source that appears after the spread: no gold (it is all placed), gems
	/// and items from what is left, and its automatic drops.
	/// </summary>
	public GameObject[] CreateTreasureDrop(TreasureDropData drop)
	{
		drop.OnDrop -= OnTreasureDropped;
		drop.OnDrop += OnTreasureDropped;
		drop.InitialGeneratedGoldCount = 0;
		return BuildDrop(drop, 0, KeepsLoot(drop));
	}

	/// <summary>
	/// Spreads the level's gold, gems and items over the registered sources still in the level.
	/// The gold placed always adds up to the configured total when there is a source.
	/// </summary>
	public void SpreadTreasure(LevelConfiguration configuration)
	{
		int totalGold = configuration != null ? configuration.TotalGoldDrop : 0;
		gemsLeft = configuration != null ? configuration.MaxGemDrop : 0;
		itemsLeft = configuration != null ? configuration.MaxItemDrop : 0;

		List<TreasureDropData> sources = pendingDrops.FindAll(drop => drop != null);
		pendingDrops.Clear();
		// Shuffled, so the gem and item caps do not always favour the same sources.
		for (int i = sources.Count - 1; i > 0; --i)
		{
			int j = Random.Range(0, i + 1);
			TreasureDropData swap = sources[i];
			sources[i] = sources[j];
			sources[j] = swap;
		}

		bool[] keepsLoot = new bool[sources.Count];
		int[] weights = new int[sources.Count];
		long totalWeight = 0;
		for (int i = 0; i < sources.Count; ++i)
		{
			TreasureCategoryDescription description = GetDescription(sources[i]);
			keepsLoot[i] = KeepsLoot(sources[i]);
			if (keepsLoot[i])
			{
				weights[i] = description != null ? Random.Range(description.minimumSoftCurrencyDrop, description.maximumSoftCurrencyDrop + 1) : 1;
				totalWeight += weights[i];
			}
		}
		if (totalWeight == 0)
		{
			// No roll gave anything: the gold is shared evenly.
			for (int i = 0; i < sources.Count; ++i)
			{
				weights[i] = 1;
				keepsLoot[i] = true;
			}
			totalWeight = sources.Count;
		}

		int[] gold = new int[sources.Count];
		int placed = 0;
		for (int i = 0; i < sources.Count; ++i)
		{
			gold[i] = (int)(totalGold * (long)weights[i] / totalWeight);
			placed += gold[i];
		}
		// The rounding remainder goes one coin at a time to the sources that have a share.
		for (int i = 0; placed < totalGold && sources.Count > 0; i = (i + 1) % sources.Count)
		{
			if (weights[i] > 0)
			{
				++gold[i];
				++placed;
			}
		}

		for (int i = 0; i < sources.Count; ++i)
		{
			sources[i].InitialGeneratedGoldCount = gold[i];
			sources[i].Drop = BuildDrop(sources[i], gold[i], keepsLoot[i]);
		}
		hasGoldBeenAdjusted = true;
	}

	protected void Update()
	{
		scatterSequence.Update();
	}

	protected TreasureCategoryDescription GetDescription(TreasureDropData drop)
	{
		return MainEngine.Drops.GetDescription(drop.treasureCategory, drop.treasureCategoryGroupID);
	}

	protected bool KeepsLoot(TreasureDropData drop)
	{
		TreasureCategoryDescription description = GetDescription(drop);
		return description == null || !drop.HasComponent<UnitStatsData>() || Random.value < description.monsterDropRate;
	}

	protected GameObject[] BuildDrop(TreasureDropData drop, int gold, bool keepsLoot)
	{
		TreasureCategoryDescription description = GetDescription(drop);
		List<GameObject> contents = new List<GameObject>();
		if (keepsLoot)
		{
			int piles = Mathf.Min(gold, Mathf.Max(1, description != null ? description.maximumDropPiles : 1));
			for (int pile = 0; pile < piles; ++pile)
			{
				PickableData coins = CreateLoot(coinPilePrefab, drop, contents);
				if (coins != null)
				{
					coinPiles[coins] = gold / piles + (pile < gold % piles ? 1 : 0);
					coins.OnPicked += OnLootPicked;
				}
			}
			if (description != null && gemsLeft > 0 && Random.value < description.hardCurrencyDropRate)
			{
				--gemsLeft;
				PickableData gem = CreateLoot(gemPrefab, drop, contents);
				if (gem != null)
				{
					gems.Add(gem);
					gem.OnPicked += OnLootPicked;
				}
			}
			if (description != null && itemsLeft > 0 && itemPrefabs.Length > 0 && Random.value < description.consumableDropRate)
			{
				--itemsLeft;
				CreateLoot(itemPrefabs[Random.Range(0, itemPrefabs.Length)], drop, contents);
			}
		}
		foreach (GameObject automaticDrop in drop.automaticDrops)
		{
			CreateLoot(automaticDrop, drop, contents);
		}
		return contents.ToArray();
	}

	// The loot is made now and kept inactive under the pool until its source drops it.
	protected PickableData CreateLoot(GameObject prefab, TreasureDropData drop, List<GameObject> contents)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject loot = (GameObject)Instantiate(prefab);
		loot.SetActive(false);
		loot.transform.parent = LocalTransform;
		loot.transform.SetPosition2D(drop.transform.position);
		contents.Add(loot);
		return loot.GetComponent<PickableData>();
	}

	protected void OnTreasureDropped(TreasureDropData drop)
	{
		Vector2 origin = drop.transform.position;
		foreach (GameObject loot in drop.Drop)
		{
			if (loot == null)
			{
				continue;
			}
			loot.transform.SetPosition2D(origin);
			loot.SetActive(true);
			PickableData pickable = loot.GetComponent<PickableData>();
			if (pickable != null)
			{
				pickable.Drop(drop.scatterAnim, drop.scatterRange);
				if (drop.scatterAnim)
				{
					// Picking stays off (PickableData.Drop) until the loot has landed.
					Vector2 landing = origin + Random.insideUnitCircle * drop.scatterRange;
					scatterSequence.AddAction(Actions.MoveToTimed(loot.transform, landing, scatterDuration).Then(Actions.UpdateOnce(() => {
						if (pickable != null)
						{
							pickable.pickEnabled = true;
						}
					})));
				}
			}
		}
		// Emptied, so a source dropping twice (a crate hit again) gives its loot once.
		drop.Drop = new GameObject[0];
		if (drop.destroyOnDrop)
		{
			Destroy(drop.gameObject);
		}
	}

	protected void OnLootPicked(PickableData pickable)
	{
		LevelStatsData stats = GameScene.Instance.FindLevelStatsData();
		int coins;
		if (coinPiles.TryGetValue(pickable, out coins))
		{
			coinPiles.Remove(pickable);
			stats.LogEvent(GameplayEventInt.CoinsCollected, coins);
			if (LocalScene != null && LocalScene.FloatingText != null)
			{
				LocalScene.FloatingText.SpawnText(pickable.transform.position, "+" + coins, Fonts.SmallFont, Color.yellow, Vector2.up, 5f, 1.5f);
			}
		}
		else if (gems.Remove(pickable))
		{
			stats.LogEvent(GameplayEventInt.GemsCollected);
		}
		AkSoundEngine.PostEvent("Play_Collect_Generic", pickable.gameObject);
		Destroy(pickable.gameObject);
	}
}
