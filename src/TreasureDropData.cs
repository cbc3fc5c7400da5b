/*
 * Describes loot sources. TreasureDropData gets its drop list once from the scene's treasure pool
 * and raises OnDrop when looted. If the pool's gold is already adjusted, the drop is created at
 * once; otherwise the drop registers itself with the pool and starts with an empty array.
 * TreasureCategoryDescription holds one category's drop limits and rates, read from JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;


public delegate void DropHandler(TreasureDropData dropLocation);

public class TreasureDropData : MonoBehaviour
{
    public event DropHandler OnDrop;

    public bool scatterAnim = true;
    public int scatterRange = 100;

    public List<GameObject> automaticDrops = new List<GameObject>();

    [SerializeField]
    protected GameObject[] drop;
    public TreasuresCategory treasureCategory;
    public int treasureCategoryGroupID;
    private bool init = false;
    public bool destroyOnDrop = false;
    public bool showGizmo = false;

    protected int initialGeneratedGoldCount;

    public int InitialGeneratedGoldCount
    {
        get { return initialGeneratedGoldCount; }
        set { initialGeneratedGoldCount = value; }
    }

    public GameObject[] Drop
    {
        get
        {
            return drop;
        }
        set {
            drop = value;
        }
    }
    
    protected void Awake()
    {                
        // Starts at -1 until a value is assigned through InitialGeneratedGoldCount.
        initialGeneratedGoldCount = -1;
    }

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        // The flag makes Init run only once, so whichever of Start and DropLoot comes first does
        // the work and the other skips it.
        if (!init)
        {
            TreasurePoolData treasurePool = GameScene.Instance.FindTreasurePool();
            if (treasurePool.HasGoldBeenAdjusted)
            {
                drop = treasurePool.CreateTreasureDrop(this);
            }
            else
            {
                treasurePool.RegisterTreasureDrop(this);
                drop = new GameObject[0];
            }
            init = true;
        }
    }

    public void DropLoot()
    {      
        Init();
        
        // An empty drop array still raises OnDrop; only a null array or having no listeners skips
        // it.
        if (drop != null && OnDrop != null)
        {
            OnDrop(this);
        }
    }
    
    protected void OnDrawGizmos()
    {
        if (showGizmo)
        {
            Gizmos.color = new Color(1, 1, 0, 0.25f);            
            // A translucent yellow 128 by 128 box marks the spot in the editor, and the color is
            // reset to white afterwards.
            Gizmos.DrawCube(transform.position, new Vector3(128, 128, 10));
            Gizmos.color = Color.white;
        }
    }
}

[System.Serializable]
public class TreasureCategoryDescription
{
    public TreasuresCategory category;

    public int groupID;

    public int minimumSoftCurrencyDrop;
    public int maximumSoftCurrencyDrop;
    public int maximumDropPiles = 1;

    [Range(0f, 1f)]
    public float hardCurrencyDropRate = 1;
    [Range(0f, 1f)]
    public float consumableDropRate = 1;
    [Range(0f, 1f)]
    public float monsterDropRate = 1;

    public void LoadFromJSON(JSONNode node)
    {
        string name = node["name"].Value;
        // Enum.Parse throws when the name matches no TreasuresCategory member.
        category = (TreasuresCategory) Enum.Parse(typeof(TreasuresCategory),name);
        groupID = node["groupId"].AsInt;
        // Negative values become 0, but rates above 1 are not lowered; the Range attributes only
        // bound inspector edits.
        maximumDropPiles = Mathf.Max(0, node["maxDropPiles"].AsInt);
        minimumSoftCurrencyDrop = Mathf.Max(0, node["minGold"].AsInt);
        maximumSoftCurrencyDrop = Mathf.Max(0, node["maxGold"].AsInt);
        hardCurrencyDropRate = Mathf.Max(0, node["gemDropRate"].AsFloat);
        consumableDropRate = Mathf.Max(0, node["itemDropRate"].AsFloat);
        monsterDropRate = Mathf.Max(0, node["monsterDropRate"].AsFloat);
    }
}
