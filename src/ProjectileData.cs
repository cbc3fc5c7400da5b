/*
 * Configures a projectile. Serialized tuning covers speed, explosion size, duration and damage
 * ratios. Runtime state (movement state, range, scale, attack description and explosion start) is
 * read and written by other code through properties. Awake resets that state and sets the Wwise
 * "Hero" switch when attackerSwitch is non-empty. InitMagicAttack needs AttackDescription to be
 * assigned after Awake, since Awake sets it to null.
 */
using UnityEngine;
using SmoothMoves;

public class ProjectileData : MonoBehaviour {
	
	[SerializeField]
	protected float speed;
	[SerializeField]
	protected bool explodesOnHit;
	[SerializeField]
	protected float explosionScale;
	[SerializeField]
	protected float explosionDuration;
	[SerializeField]
	protected float explosionAttackInterval;
	
	[SerializeField]
	protected bool allowMultipleTargets;
	
	[SerializeField]
	protected float explositionDurationPerMP;
	[SerializeField]
	protected float minExplosionDuration;
	[SerializeField]
	protected float minScale;
	[SerializeField]
	protected float maxScale;
	
	[SerializeField]
	protected float explosionOverTimeDamageRatio;
	[SerializeField]
	protected float explosionGrowthDuration;
	
	[SerializeField]
	protected float explosionFirstHitDamageRatio;
	
	[SerializeField]
	protected Vector3 initialProjectileDirection;


	
	public string attackerSwitch;
	public string onHitEvent;

	public GameObject shadowObject;

	/// <summary>
	/// Assigned by other code after Awake; InitMagicAttack writes its DamageRatio.
	/// </summary>
	protected AttackDescription attackDescription;
	protected float movementRange;
	protected float scale;
	protected ProjectileState state;
	
	/// <summary>
	/// Set and read only through ExplosionStartTime.
	/// </summary>
	protected float explosionStart;
		
	/// <summary>
	/// SetGearVisuals stores the atlas and texture name here for other code to read; nothing in
	/// this class applies them.
	/// </summary>
	protected SmoothMoves.TextureAtlas wantedAtlas;
	protected string wantedTextureName;

	public void SetGearVisuals(SmoothMoves.TextureAtlas atlas, string textureName)
	{
		wantedAtlas = atlas;
		wantedTextureName = textureName;
	}

	public SmoothMoves.TextureAtlas WantedAtlas
	{
		get { return wantedAtlas; }
	}

	public string WantedTextureName
	{
		get { return wantedTextureName; }
	}
	public Vector3 InitialProjectileDirection { get { return initialProjectileDirection; } }
	
	public float Speed {
		get {return speed;}
	}
	
	public bool ExplodesOnHit {
		get {return explodesOnHit;}
	}
	
	public float ExplosionAttackInterval {
		get {return explosionAttackInterval;}
	}

	public float ExplosionGrowthDuration {
		get {return explosionGrowthDuration;}
	}

	public bool AllowMultipleTargets {
		get {return allowMultipleTargets;}
	}
	
	public ProjectileState State{ get {return state;}  set {state = value;}}
	
	public float ExplosionScale{ get {return explosionScale;}}
	
	public float MovementRange { get {return movementRange;} set {movementRange = value;} }
	
	public float Scale { get {return scale;} set {scale = value;} }
	
	public AttackDescription AttackDescription { get {return attackDescription;} set {attackDescription = value;} }
	
	public float ExplosionStartTime { get {return explosionStart;} set {explosionStart = value;} }
	
	/// <summary>
	/// InitMagicAttack overwrites this, so the serialized duration stands only for projectiles that
	/// never get that call.
	/// </summary>
	public float ExplosionDuration { get {return explosionDuration;} set {explosionDuration = value;} }

	public float ExplositionDurationPerMP { get {return explositionDurationPerMP;} }

	public float ExplosionOverTimeDamageRatio { get {return explosionOverTimeDamageRatio;} }

	public float ExplosionFirstHitDamageRatio { get {return explosionFirstHitDamageRatio;} }

	/// <summary>
	/// Mathf.Lerp clamps chargePower to 0..1, so scale runs from minScale to maxScale; e.g. min 1,
	/// max 3 and charge 0.5 give 2. The damage ratio takes chargePower unclamped.
	/// </summary>
	public void InitMagicAttack(float chargePower, UnitStatsData unitStats) {

		scale = Mathf.Lerp(this.minScale, this.maxScale, chargePower);
		
		attackDescription.DamageRatio = chargePower;
		
		// Duration = minExplosionDuration + explositionDurationPerMP × MagicPower, e.g. 1 + 0.1 ×
		// 20 = 3.
		float activeExplosionDuration = minExplosionDuration;
		activeExplosionDuration += explositionDurationPerMP * (unitStats.MagicPower);
		this.explosionDuration = activeExplosionDuration;
	}

	protected void Awake() {

		state = ProjectileState.Moving;
		
		attackDescription = null;
		// Default range and scale for projectiles whose spawner sets neither.
		movementRange = 100;
		scale = 1;

		if (!string.IsNullOrEmpty (this.attackerSwitch)) {
			AkSoundEngine.SetSwitch ("Hero", this.attackerSwitch, this.gameObject);
		}
	}
	
	/// <summary>
	/// Editor defaults cover only speed, explodesOnHit and explosionScale; the other tuning fields
	/// start at zero.
	/// </summary>
	protected void Reset() {
		speed = 200;
		explodesOnHit = false;
		explosionScale = 2;
	}
}
