/*
 * Drives a camera-relative player character: Update reads input, turns and animates it, and
 * FixedUpdate hands the stored move direction and jump state to CharacterMovement. Melee hits go
 * through a child BoxCollider. PerformDamage switches it on briefly, and attackstarted blocks new
 * swings until it switches off. Health is set through SetStats and then SetStartingHealth.
 * GetDamage drains it, and Regen refills it once a second, but each hit pauses Regen for three
 * seconds. Death cancels every pending timer and stops input handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseCharacterController : MonoBehaviour
{
	float airFriction;

	[Header("Health")]
	public Text healthText;
	public Slider healthSlider;
	float maxHealth;
	float currentHealth;
	BoxCollider damager;
	float damage;

	[Header("Sound")]
	public AudioClip[] attackSounds;
	public AudioClip[] deathSounds;
	public AudioClip collectSound;
	AudioSource sounder;

	[Header("Movement")]
	public float angularSpeed = 540f;
	public float acceleration = 30f;
	float groundFriction = 8;
	float airControl = 0.8f;
	CharacterMovement movement;

	[Header("Edits")]
	public float moveSpeed = 15;

	Transform playerCamera;
	/// <summary>
	/// Air acceleration is scaled by airControl, so 30 on the ground becomes 24 in the air.
	/// </summary>
	float Acceleration()
	{
		return movement.isGrounded ? acceleration : acceleration * airControl;
	}

	float GroundFriction()
	{
		return movement.isGrounded ? groundFriction : airFriction;
	}

	Animator animator;
	Vector3 _moveDirection;
	bool _jump;
	bool _isJumping;

	[Header("Jump")]
	public float baseJumpHeight = 2;
	bool _canJump = true;
	float extraJumpTime = 0.5f;
	float extraJumpPower = 20;
	float jumpToleranceTime = 0.15f;
	public float jumpImpulse
	{
		get
		{
			// This is the launch speed for a peak of baseJumpHeight, from v = sqrt(2gh): a height
			// of 2 with gravity 9.81 gives about 6.26.
			return Mathf.Sqrt(2 * baseJumpHeight * movement.gravity);
		}
	}

	bool jump
	{
		get
		{
			return _jump;
		}
		// Releasing the button re-arms jumping and clears the hold timer. While the button is
		// held, the timer grows each Update, so a held button cannot jump again until it is
		// released.
		set
		{
			if (_jump && !value)
			{
				_canJump = true;
				_jumpButtonHeldDownTimer = 0;
			}
			_jump = value;
			if (_jump)
			{
				_jumpButtonHeldDownTimer += Time.deltaTime;
			}
		}
	}
	float _jumpButtonHeldDownTimer;

	bool isJumping
	{
		// The getter has a side effect: it clears the jumping flag as soon as the character is
		// grounded again.
		get
		{
			if (_isJumping)
			{
				_isJumping = !movement.isGrounded;
			}
			return _isJumping;
		}
	}

	bool _updateJumpTimer;
	float _jumpTimer;

	bool attackstarted;
	bool dead;
	DeathManager deathManager;
	PoolManager poolManager;
	float height;
	CameraShake shaker;

	public GameObject damageEffect;
	RpgCamera cam;

	Vector3 moveDirection
	{
		get
		{
			return _moveDirection;
		}
		set
		{
			_moveDirection = Vector3.ClampMagnitude(value, 1);
		}
	}

	void RotateTowards(Vector3 direction)
	{
		movement.Rotate(direction, angularSpeed);
	}
	void RotateTowardsMoveDirection()
	{
		RotateTowards(moveDirection);
	}

	void Jump()
	{
		// Ground detection stays off while rising and is switched back on once vertical velocity
		// drops to about zero or below.
		if (isJumping)
		{
			movement.detectGround = movement.velocity.y < 0.0001f;
		}

		if (!_jump || !_canJump)
		{
			return;
		}
		// A press can only fire within the first 0.15 s that the button is held.
		if (_jumpButtonHeldDownTimer > jumpToleranceTime)
		{
			return;
		}

		_canJump = false;
		_isJumping = true;
		_updateJumpTimer = true;

		movement.ApplyVerticalImpulse(jumpImpulse);
		movement.detectGround = false;
	}

	void UpdateJumpTimer()
	{
		if (!_updateJumpTimer)
		{
			return;
		}

		// While the button stays held, this adds upward acceleration that falls linearly from 20
		// to 0 over 0.5 s, so at 0.25 s it is 10. Releasing the button or reaching 0.5 s ends the
		// boost and resets the timer.
		if (_jump && _jumpTimer < extraJumpTime)
		{
			float normalized = _jumpTimer / extraJumpTime;
			float impulse = Mathf.Lerp(extraJumpPower, 0, normalized);
			movement.ApplyForce(Vector3.up * impulse, ForceMode.Acceleration);
			_jumpTimer = Mathf.Min(_jumpTimer + Time.deltaTime, extraJumpTime);
		}
		else
		{
			_jumpTimer = 0;
			_updateJumpTimer = false;
		}
	}

	Vector3 CalcDesiredVelocity()
	{
		return moveDirection * moveSpeed;
	}

	void Move()
	{
		Vector3 desiredVelocity = CalcDesiredVelocity();

		movement.Move(desiredVelocity, Acceleration(), GroundFriction());

		Jump();
		UpdateJumpTimer();
	}

	void Animate()
	{

		// Speed becomes a 0 to 1 fraction of moveSpeed: 7.5 out of 15 gives 0.5, which sets the
		// camera multiplier to about 1.17.
		float forward = Mathf.InverseLerp(0, moveSpeed, movement.forwardSpeed);
		cam.distanceMultipler = forward / 3 + 1;
		animator.SetFloat("Forward", forward, 0.1f, Time.deltaTime);
		animator.SetBool("OnGround", movement.isGrounded);
	}

	void HandleInput()
	{
		// The property clamps the raw axes to length 1, so a diagonal (1, 0, 1) becomes about
		// (0.71, 0, 0.71) before it is turned into the camera's frame.
		moveDirection = new Vector3
		{
			x = SimpleInput.GetAxisRaw("Horizontal"),
			y = 0,
			z = SimpleInput.GetAxisRaw("Vertical")
		};
		jump = SimpleInput.GetButton("Jump");
		if (SimpleInput.GetButton("Attack"))
		{
			Attack();
		}
		moveDirection = moveDirection.relativeTo(playerCamera);
	}

	public void Attack()
	{
		// No new swing can start while an Attack-tagged state plays, or until DisableAttacking
		// clears attackstarted.
		if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Attack") || attackstarted)
		{
			return;
		}
		attackstarted = true;
		// The integer Range excludes 2, so this picks Attack0 or Attack1.
		int rand = Random.Range(0, 2);
		animator.CrossFade("Attack" + rand, 0.2f);
		PlaySoundWithPitch(attackSounds[Random.Range(0, attackSounds.Length)]);
	}

	public void PerformDamage()
	{
		// The hit collider stays on for 0.1 s, and then DisableAttacking turns it off and allows
		// the next attack.
		damager.enabled = true;
		Invoke("DisableAttacking", 0.1f);
	}

	void DisableAttacking()
    {
		damager.enabled = false;
		attackstarted = false;
	}

	void Start()
	{
		deathManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<DeathManager>();
		poolManager = deathManager.GetComponent<PoolManager>();
		cam = FindObjectOfType<RpgCamera>();
		movement = GetComponent<CharacterMovement>();
		animator = GetComponentInChildren<Animator>();
		// The first BoxCollider found on this object or its children serves as the hit box.
		damager = GetComponentInChildren<BoxCollider>();
		playerCamera = Camera.main.transform;
		shaker = playerCamera.GetComponent<CameraShake>();
		sounder = GetComponent<AudioSource>();
		height = GetComponent<CapsuleCollider>().height;
		movement.maxMoveSpeed = moveSpeed;
		// Regen runs every second, starting one second after Start.
		InvokeRepeating("Regen", 1, 1);
	}

	void FixedUpdate()
	{
		Move();
	}

	void Update()
	{
		if (dead)
		{
			return;
		}
		HandleInput();
		RotateTowardsMoveDirection();
		Animate();
	}

	void SetHealthDetails()
    {
		healthText.text = currentHealth + " / " + maxHealth;
		healthSlider.value = currentHealth / maxHealth;
	}
	float regenAmount;
	public void SetStats(float h, float d)
    {
		maxHealth = h;
		// Each tick restores one percent of max health, truncated and at least 1: 250 gives 2, and
		// 50 gives 1.
		regenAmount = (int)(maxHealth / 100f);
		if (regenAmount < 1)
		{
			regenAmount = 1;
		}
		damage = d;
		SetHealthDetails();
    }

	public int GetDamageamount()
    {
		// The roll is between 80% and 120% of damage and is then truncated, so damage 10 gives
		// about 8 to 12.
		return (int)(damage * Random.Range(0.8f, 1.2f));
    }

	public void SetStartingHealth()
    {
		// SetStats must run first, because the display divides by maxHealth.
		currentHealth = maxHealth;
		SetHealthDetails();
	}
	float offset = 0.5f;
	public void GetDamage(int amount)
	{
		if (dead)
		{
			return;
		}

		damageEffect.SetActive(true);

		poolManager.SendHitEffect(transform.position, height + offset, true, amount);

		currentHealth -= amount;


		// Death cancels regen, the pending re-enable and the attack timer, so nothing restores
		// health or toggles the hit box afterward. It also clamps health to 0.
		if (currentHealth <= 0)
		{
			deathManager.ThisDead(transform, false, 0);
			damager.enabled = false;
			currentHealth = 0;
			CancelInvoke("Regen");
			CancelInvoke("EnableRegen");
			CancelInvoke("DisableAttacking");
			dead = true;
			animator.SetTrigger("Dead");
			moveDirection = Vector3.zero;
			ShakeEffect(1f);
			PlaySoundWithPitch(deathSounds[Random.Range(0, deathSounds.Length)]);
		}
		else
		{
			ShakeEffect(0.2f);
			// Each hit restarts the three-second wait before regen resumes.
			CancelInvoke("EnableRegen");
			Invoke("EnableRegen", 3);
			// The hit reaction plays only in a state tagged Can Hit, when not attacking and when
			// nearly standing still.
			if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Can Hit") && !attackstarted && movement.forwardSpeed < 1)
			{
				animator.CrossFadeInFixedTime("Hit", 0.1f);
			}
		}
		SetHealthDetails();
		// This is set after both branches, so regen also stays off after death.
		canRegen = false;
	}
	bool canRegen = true;
	void EnableRegen()
    {
		canRegen = true;
    }
	void Regen()
	{
		if (canRegen)
		{
			currentHealth += regenAmount;
			if (currentHealth > maxHealth)
			{
				currentHealth = maxHealth;
			}
			SetHealthDetails();
		}
	}

	public Vector3 GetHeight()
	{
		// Returns the point at 80% of the capsule height above the pivot.
		return new Vector3(0, height * 0.8f, 0);
	}

	public void ShakeEffect(float f)
    {
		shaker.ShakeCameraNow(f);
    }

	void PlaySoundWithPitch(AudioClip a)
    {
		// The random pitch applies to the whole AudioSource, including any one-shot that is still
		// playing.
		sounder.pitch = Random.Range(0.9f, 1.2f);
		sounder.PlayOneShot(a);
	}
	//Collecting items
	void OnTriggerEnter(Collider other)
    {
		if(other.CompareTag("Collect"))
        {
			// Collect-tagged objects are hidden rather than destroyed. Each must carry a
			// Collectable, whose maxHealth is passed to the collect effect.
			other.gameObject.SetActive(false);
			deathManager.PlayCollectEffect(other.transform.position, other.GetComponent<Collectable>().maxHealth);
			PlaySoundWithPitch(collectSound);
		}
    }
}
