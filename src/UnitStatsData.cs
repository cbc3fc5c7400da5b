/*
 * Holds a combat unit's stats, filled from a character save, from monster tier stats, or from
 * inspector values. Named monsters register with the game scene in Awake and unregister in
 * OnDestroy. Health writes are capped at max health and raise OnHealthChanged with the old value.
 * Invulnerability is an expiry time compared with Time.time, and absorbed damage can only be
 * recorded inside that window.
 */
using UnityEngine;


public class UnitStatsData : BaseComponent
{
	public event UnitHealthChanged OnHealthChanged;
	
    // Unit data
	[SerializeField] protected HeroClass heroClass;
	[SerializeField] protected string monsterName;

	[SerializeField] protected float attackPower;
	[SerializeField] protected float attackSpeed;
	[SerializeField] protected float health;
	[SerializeField] protected float maxHealth;
	[SerializeField] protected float defense;
    [SerializeField] protected float criticalMultiplier;
    [SerializeField] protected float blockChance;
    [SerializeField] protected float magicPower;
    [SerializeField] protected float manaRegen;
    [SerializeField] protected float maxMana;
    protected float absorbedInvulnerabilityDamage;
	protected float invulnerabilityExpirationTime;
	protected float mana;
    protected bool deadOnStart;

    protected float timeActive;
    protected int unitLevel;

    public void InitFromCharacterSave(CharacterSaveState charState) {
        health = charState.currentHealth;
        maxHealth = charState.maxHealth;
        attackPower = charState.attack;
        defense = charState.defense;
        // A save with zero or negative health marks the unit dead from the start.
        deadOnStart = health <= 0;

        // A zero factor falls back to a 1.5x multiplier; otherwise the save stores tenths, so 25
        // becomes 2.5.
        if (charState.criticalFactor == 0.0f) {
            criticalMultiplier = 1.5f;
        } else {
            criticalMultiplier = charState.criticalFactor / 10.0f;
        }

        // The save stores a percentage; 30 becomes 0.3.
        blockChance = charState.blockChance / 100.0f;
        magicPower = charState.magicPower;

        // CombatRules averages tier + 1 over four equipment slots, counting an empty slot as 1,
        // then multiplies by 10 and adds 5; four empty slots give 15. Attack speed, mana and mana
        // regen keep their serialized values.
        unitLevel = MainEngine.CombatRules.ComputeEstimatedCharacterLevel(charState);
    }


    public void Awake() {
        unitLevel = 0;
        invulnerabilityExpirationTime = 0;
        deadOnStart = false;

        // Registration needs both a non-empty monster name and an existing game scene; OnDestroy
        // checks the same pair.
        if (!string.IsNullOrEmpty(monsterName) && GameScene.Instance != null)
        {
            GameScene.Instance.RegisterMonster(monsterName, this);
        }
    }

    public void OnDestroy() {
        if (!string.IsNullOrEmpty(monsterName) && GameScene.Instance != null)
        {
            GameScene.Instance.UnregisterMonster(monsterName, this);
        }
    }

    /// <summary>
    /// A null argument leaves every stat unchanged; otherwise health is set to the new maximum.
    /// </summary>
    public void ApplyTierStats(MonsterTierStats stats) 
    {
        if (stats != null)
        {
            health = stats.Health;
            maxHealth = stats.Health;
            attackPower = stats.Attack;
            defense = stats.Defense;

            tk2dSprite spriteHolder = GetComponent<tk2dSprite>();
            if (spriteHolder != null && !string.IsNullOrEmpty(stats.SpriteName))
            {
                spriteHolder.SetSprite(stats.SpriteName);
            }

            unitLevel = stats.Level;
        }
    }

	public string MonsterName { get { return monsterName; } }
    public int UnitLevel { get { return unitLevel; } }

	/// <summary>
	/// A new call replaces the expiry rather than extending it, and it restarts the absorbed total
	/// at zero.
	/// </summary>
	public void MakeInvulnerableFor(float duration)
	{
		absorbedInvulnerabilityDamage = 0;
		invulnerabilityExpirationTime = Time.time + duration;
	}
	
	public bool IsInvulnerable
	{ 
		get { return invulnerabilityExpirationTime > Time.time; }
	}
	
	public float AbsorbedInvulnerabilityDamage
	{
		get { return absorbedInvulnerabilityDamage; }
		// Writes outside the invulnerable window are ignored.
		set { if (IsInvulnerable) { absorbedInvulnerabilityDamage = value; } }
	}

    public bool DeadOnStart { get { return deadOnStart; } }
    public HeroClass HeroClass { get { return heroClass; } }
    public float CriticalMultiplier { get { return criticalMultiplier; } }
    public float BlockChance { get { return blockChance; } }
    public float MagicPower { get { return magicPower; } }

	public float AttackPower
	{
		get { return attackPower; } set { attackPower = value; }
	}

	public float AttackSpeed
	{
		get { return attackSpeed; } set { attackSpeed = value; }
	}

	public float ManaRegen
	{
        get { return manaRegen; } set { manaRegen = value; }
	}

	public float Mana
	{
        get { return mana; } set { mana = value; }
	}

	public float MaxMana
	{
		get { return maxMana; } set { maxMana = value; }
	}

	public float Health
	{
		get { return health; } 
		set { 
            float oldValue = health;
            // Only the upper bound is enforced; lower or negative values pass through. With max
            // 100 and health 100, setting 120 stores 100, so no event fires.
            value = Mathf.Min(value, maxHealth); 

			  if (value != health) { 
                health = value;
                if (OnHealthChanged != null) {
                    OnHealthChanged(this, oldValue);
                }
            }
		}
	}

	public float MaxHealth
	{
		// Kept at least 1; current health is not re-capped when the maximum is lowered.
		get { return maxHealth; } set { maxHealth = Mathf.Max(1, value); }
	}

	public float Defense
	{
		get { return defense; } set { defense = value; }
	}

	public bool HasFullHealth
	{	
		get { return health >= maxHealth; }
	}
	
	public float TimeActive
	{
		get { return timeActive; } set { timeActive = value; }
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor, giving these starting
	/// values.
	/// </summary>
	protected void Reset()
	{
		attackPower = 5f;
		attackSpeed = 1f;
		health = 100f;
		maxHealth = 100f;
		defense = 0f;
	}

}
