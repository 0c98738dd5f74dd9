/*
 * Drives one NavMeshAgent creature through a state machine of idle, walk, flee, follow, chase,
 * attack and reposition. A child detector calls TargetEnter and TargetExit, which sort nearby
 * hostiles into two lists and switch states. Update then acts on the current state each frame.
 * Attacks set an attacking lock and play an animator state. FinishAttack releases the lock and
 * sets a cooldown, while RangedAttack or MeleeAttack deal the damage. Health regenerates after a
 * quiet period. Death unregisters the creature from the shared DeathManager, and OnEnable
 * re-registers and resets it for reuse. Companion instances follow the player and get their
 * managers through SetFirstDetails.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Enemy : MonoBehaviour {

    /// <summary>
    /// Coward creatures only flee, Brave ones chase and fight, and Companion ones stay near the
    /// player and fight enemies but never the player or other companions.
    /// </summary>
    public enum Types {Coward, Brave, Companion };
    public Types type = Types.Brave;

    /// <summary>
    /// Set to Active on enable and Dead on death; disabling sets Passive unless the creature died.
    /// </summary>
    public enum Mood { Passive, Active, Dead };

    private enum States { Idle, Walk, Flee, Follow, Chase, Attack, Reposition, Dead };
    private States state;

    /// <summary>
    /// braveEnemies holds every detected player, companion and non-coward enemy, and these are
    /// preferred as targets. cowardEnemies holds coward enemies, and it fills only for non-coward
    /// creatures.
    /// </summary>
    private List<Transform> braveEnemies = new List<Transform>();
    private List<Transform> cowardEnemies = new List<Transform>();

    /// <summary>
    /// rotationSpeed is the Slerp rate used when turning to face a target, and attackAngle is the
    /// largest angle in degrees at which an attack may start.
    /// </summary>
    private float IdleEndTime, IdleTimer, rotationSpeed = 20, attackAngle = 5;

    public float runSpeed, wanderRadius;
    private float walkSpeed;

    public bool canRangedAttack, canMeleeAttack;
    public GameObject projectilePrefab;
    private Projectile projectile;
    private float rangedAttackDistance;
    private bool isRangedAttack;
    private Transform rangedAttackPosition;

    private Vector3 startingPos;

    private NavMeshAgent agent;
    private Animator anim;

    private Transform currentTarget;
    /// <summary>
    /// attackDistance is melee reach toward the current target, recomputed by SetNewTarget.
    /// nextAttack is the earliest time the next attack may start.
    /// </summary>
    private float attackDistance, playerRadius, nextAttack, targetDistance;
    private bool attacking;

    public float damage, maxHealth = 100;
    private float currentHealth, healthPercentToFlee;

    /// <summary>
    /// Objects whose names appear here are never treated as hostile by TargetEnter.
    /// </summary>
    public List<string> friends = new List<string>();

    private HealthSlider healthSlider;

    private PoolManager poolManager;
    private DeathManager deathManager;
    private Transform player;
    private float height;

    private Enemy aiEnemy;
    private BaseCharacterController playerEnemy;

    private bool dead, playerDead;

    private CapsuleCollider capsule;
    private SphereCollider sphere;

    private Transform cam;
    private LayerMask ground;

    public Mood mood = Mood.Passive;

    /// <summary>
    /// attackNumber counts attacks; when it reaches attackToReposition the creature sidesteps and a
    /// new threshold is drawn.
    /// </summary>
    private int attackToReposition, attackNumber;

    private GameObject minimap;

    private AudioSource sounder;
    public AudioClip[] attackSounds, deathSounds, reactionSounds;

    private void Awake() {
        // Companions skip the tag lookup because SetFirstDetails supplies their PoolManager and
        // DeathManager.
        if (type != Types.Companion) {
            poolManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<PoolManager>();
            deathManager = poolManager.GetComponent<DeathManager>();
        }
        agent = GetComponent<NavMeshAgent>();
        height = agent.height;
        anim = GetComponent<Animator>();
        sounder = GetComponent<AudioSource>();

        capsule = GetComponent<CapsuleCollider>();
        sphere = GetComponentInChildren<SphereCollider>();

        minimap = transform.Find("Minimap").gameObject;
        // This counter-scales the minimap marker so it keeps unit size; a creature scaled by 2
        // gets a marker scale of 0.5 on x and y.
        if (transform.localScale.x != 1) {
            minimap.transform.localScale = new Vector3(1 / transform.localScale.x, 1 / transform.localScale.x, 1);
        }
            
        attackDistanceMultipler = transform.localScale.x;

        // Regeneration is 1% of max health per tick, with a floor of 1. Max health 50 gives 0.5,
        // raised to 1; max health 400 gives 4.
        regenAmount = maxHealth / 100;
        if (regenAmount < 1)
            regenAmount = 1;

        startingPos = transform.position;
        walkSpeed = runSpeed / 2;

        // Only non-cowards ever pick targets, and SetNewTarget needs the player's capsule radius
        // when the target is the player.
        if (type != Types.Coward)
            playerRadius = GameObject.FindGameObjectWithTag("Player").GetComponent<CapsuleCollider>().radius;

        if (canRangedAttack) {
            // Ranged attacks are used in a band between half and all of this distance. A
            // wanderRadius of 20 gives 16, so ranged attacks fire from 8 to 16 units.
            rangedAttackDistance = wanderRadius * 0.8f;
            // Each ranged creature owns a single projectile instance, which RangedAttack reuses
            // for every shot.
            projectile = Instantiate(projectilePrefab).GetComponent<Projectile>();

            if (!projectile.directAttack)
                rangedAttackPosition = transform.Find("Ranged");
        }

        if (type == Types.Companion) {
            player = GameObject.FindGameObjectWithTag("Player").transform;

            cam = Camera.main.transform;
            ground = 1 << LayerMask.NameToLayer("Ground");
        }
    }

    private bool runLowHealth;

    private void OnEnable() {
        // A non-companion with under 400 max health has about a one-in-five chance to become a
        // low-health fleer. Such a creature runs once health drops below a random 15–30% of max
        // health.
        runLowHealth = Random.value > 0.8f && maxHealth < 400 && type != Types.Companion;

        if (runLowHealth)
            healthPercentToFlee = Random.Range(0.15f, 0.3f);
        
        mood = Mood.Active;

        SetAttackToRepos();
        // The integer Random.Range excludes its maximum, so the counter starts between 0 and
        // attackToReposition − 2. A threshold of 4 gives a start of 0, 1 or 2, which makes the
        // first sidestep come sooner.
        attackNumber = Random.Range(0, attackToReposition - 1);

        currentHealth = maxHealth;
        if (type == Types.Companion) {
            // A companion that died before is revived. It gets a new slider carrying its stored
            // name. It is then placed on the navmesh near a point 15 units behind the camera: a
            // line is cast from 50 above to 50 below onto the Ground layer, then sampled onto the
            // mesh within 50 units.
            if (dead) {
                healthSlider = poolManager.GetPooledHealthSlider();
                healthSlider.SetFirstValue(transform, height, compName);
                healthSlider.SetSliderValue(currentHealth / maxHealth);
                healthSlider.gameObject.SetActive(true);

                Vector3 cPos = cam.position - cam.forward * 15;

                Vector3 v = cPos + new Vector3(0, 50, 0);
                Vector3 v2 = cPos - new Vector3(0, 50, 0);

                RaycastHit hit;
                if (Physics.Linecast(v, v2, out hit, ground)) {
                    NavMeshHit n;
                    if (NavMesh.SamplePosition(hit.point, out n, 50, NavMesh.AllAreas)) {
                        transform.position = n.position;
                    }
                    else
                        Debug.Log("NavMeshHitError");
                }
            }
        }
        else {
            // Non-companions always respawn at the position recorded in Awake.
            transform.position = startingPos;
        }

        attacking = false;
        dead = false;

        // This re-enables the colliders and agent that StartDeath switched off.
        capsule.enabled = true;
        sphere.enabled = true;
        agent.enabled = true;

        braveEnemies.Clear();
        cowardEnemies.Clear();

        deathManager.AddThis(this);
        minimap.SetActive(true);

        if (Random.value > 0.5f) {
            StartIdle();
        }
        else {
            StartWalk();
        }
    }

    private float attackDistanceMultipler;

    private float regenAmount, timeToStartRegen, regenTimer;

    private void Update() {
        // Dead creatures do nothing until OnEnable revives them.
        if (dead)
            return;

        // Regeneration starts 5 seconds after the last hit, which GetDamage records. It adds
        // regenAmount once per accumulated second and clamps at max health.
        if (currentHealth < maxHealth && Time.time > timeToStartRegen) {
            regenTimer += Time.deltaTime;

            if (regenTimer > 1) {
                regenTimer = 0;
                currentHealth += regenAmount;

                if (currentHealth > maxHealth)
                    currentHealth = maxHealth;

                if (healthSlider)
                    healthSlider.SetSliderValue(currentHealth / maxHealth);

                // A non-coward low-health fleer that regains health above its threshold turns
                // back. While hostiles remain, it chases the nearest one.
                if (runLowHealth && type != Types.Coward && currentHealth / maxHealth > healthPercentToFlee && state == States.Flee && HasTargetToAttack()) {
                    FindTargetAttackedMe();
                    StartChase();
                }
            }
        }

        // The leash overrides every other state: a companion farther than wanderRadius from the
        // player drops what it is doing and follows.
        if (type == Types.Companion && Vector3.Distance(transform.position, player.position) > wanderRadius && state != States.Follow) {
            StartFollow();
        }

        switch (state) {
            case States.Idle:
                IdleTimer += Time.deltaTime;

                if (IdleTimer > IdleEndTime) {
                    StartWalk();
                }
                break;

            case States.Walk:
                // Arrival means being within 2 units of the point stored by SetDestination.
                if (Vector3.Distance(transform.position, targetDestination) < 2) {
                    StartIdle();
                }

                break;

            case States.Flee:
                if (Vector3.Distance(transform.position, targetDestination) < 2) {
                    // A fleeing creature keeps running to new random points around its home while
                    // any brave hostile remains detected.
                    if (braveEnemies.Count > 0)
                        RandomDestination();
                    else
                        StartWalk();
                }

                break;
            case States.Follow:
                targetDistance = Vector3.Distance(transform.position, player.position);

                if (targetDistance > wanderRadius / 2) {
                    // Speed grows with distance so the companion catches up. At 30 units with
                    // runSpeed 6, speed is 30/5 + 6 = 12.
                    agent.speed = Vector3.Distance(transform.position, player.position) / 5 + runSpeed;
                    SetDestination(player.position);
                }
                else {
                    // Once within half the leash, the companion's home becomes the player's
                    // position. It then fights a detected hostile or idles.
                    startingPos = player.position;

                    if (HasTargetToAttack()) {
                        FindNewTarget();
                        StartChase();
                    }
                    else {
                        StartIdle();
                    }
                }
                break;

            case States.Chase:
                targetDistance = Vector3.Distance(transform.position, currentTarget.position);

                if (canRangedAttack)
                    isRangedAttack = (targetDistance < rangedAttackDistance && targetDistance > rangedAttackDistance / 2) || !canMeleeAttack;

                if (isRangedAttack) {
                    if (targetDistance > rangedAttackDistance) {
                        SetDestination(currentTarget.position);
                    }
                    else {
                        StartAttack();
                    }
                }
                else {
                    if (targetDistance > attackDistance) {
                        SetDestination(currentTarget.position);
                    }
                    else {
                        StartAttack();
                    }
                }

                break;

            case States.Attack:
                // While an attack animation plays, the rest of Update is skipped until
                // FinishAttack clears the lock.
                if (attacking)
                    return;

                // After attackToReposition attacks, the creature sidesteps before attacking again.
                if (attackNumber == attackToReposition) {
                    attackNumber = 0;
                    SetAttackToRepos();
                    StartRepos();

                    return;
                }
                
                Vector3 dir = currentTarget.position - transform.position;
                dir.y = 0;
                
                // Only the horizontal direction counts, so height differences do not block facing.
                bool lookingAt = Quaternion.Angle(transform.rotation, Quaternion.LookRotation(dir, Vector3.up)) < attackAngle;

                if (lookingAt) {
                    // State 1 was set while turning toward the target; it is reset to 0 once the
                    // creature faces it.
                    if (anim.GetInteger("State") == 1)
                        anim.SetInteger("State", 0);

                    if (Time.time > nextAttack) {
                        attacking = true;

                        attackNumber++;
                        anim.SetInteger("State", -1);

                        PlaySoundWithPitch(attackSounds[Random.Range(0, attackSounds.Length)]);

                        // The integer Random.Range excludes 3, so index is 1 or 2 and selects
                        // between two attack animator states.
                        int index = Random.Range(1, 3);
                        if (isRangedAttack) {
                            // The aim point is captured when the attack starts and used later by
                            // RangedAttack. Arcing projectiles aim at 80% of the target's height
                            // instead of its feet.
                            projectileTargetPos = currentTarget.position;

                            if (!projectile.directAttack) {
                                Vector3 v = Vector3.zero;
                                if (currentTarget.CompareTag("Player"))
                                    v = playerEnemy.GetHeight();
                                else
                                    v = aiEnemy.GetHeight();

                                projectileTargetPos += v;
                            }

                            anim.CrossFadeInFixedTime("Ranged" + index, 0.1f);
                        }
                        else {
                            anim.CrossFadeInFixedTime("Melee" + index, 0.1f);
                        }
                    }
                }
                else {
                    anim.SetInteger("State", 1);
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), rotationSpeed * Time.deltaTime);
                }

                // Between attacks, distance is rechecked. A ranged attacker that leaves its band
                // goes back to chasing. A melee attacker chases when the target is out of reach,
                // or, if it can also shoot, when the target moves beyond half the band. Chase then
                // re-picks the attack mode.
                if (!attacking) {
                    targetDistance = Vector3.Distance(transform.position, currentTarget.position);

                    if (isRangedAttack) {
                        if (targetDistance > rangedAttackDistance || targetDistance < rangedAttackDistance / 2) {
                            StartChase();
                            return;
                        }
                    }
                    else if ((!isRangedAttack && targetDistance > attackDistance) || (canRangedAttack && targetDistance > rangedAttackDistance / 2)) {
                        StartChase();
                        return;
                    }
                }
                break;

            case States.Reposition:
                // After the sidestep point is reached, Chase re-evaluates distance and attack
                // mode.
                if (Vector3.Distance(transform.position, targetDestination) < 2) {
                    StartChase();
                }
                break;
        }
    }

    private void StartIdle() {
        // Setting the destination to the current position stops the agent in place.
        SetDestination(transform.position);
        anim.SetInteger("State", 0);
        IdleTimer = 0;
        // Idle lasts a random 3 to 5 seconds before the next walk.
        IdleEndTime = Random.Range(3f, 5f);
        state = States.Idle;
    }

    private void StartWalk() {
        RandomDestination();
        agent.speed = walkSpeed;
        anim.SetInteger("State", 1);
        state = States.Walk;
    }

    private void StartFlee() {
        RandomDestination();
        agent.speed = runSpeed;
        anim.SetInteger("State", 2);
        state = States.Flee;
    }

    private void StartFollow() {
        attacking = false;

        startingPos = player.position;
        // Home is moved to the player first, so the random point lies near the player. Follow then
        // steers straight to the player while still far away.
        RandomDestination();
        agent.speed = runSpeed;
        anim.SetInteger("State", 2);
        state = States.Follow;
    }

    private void StartChase() {
        // No destination is set here; the Chase case sets one each frame.
        attacking = false;
        agent.speed = runSpeed;
        anim.SetInteger("State", 2);
        state = States.Chase;
    }

    private void StartAttack() {
        SetDestination(transform.position);
        anim.SetInteger("State", 0);
        state = States.Attack;
    }

    private void StartRepos() {
        // The creature steps sideways along its own right axis, to either side, by the ranged
        // distance or melee reach plus 1. A melee reach of 3 gives a 4-unit sidestep.
        if (Random.value > 0.5f)
            SetDestination(currentTarget.position + transform.right * (canRangedAttack ? rangedAttackDistance : attackDistance + 1));
        else
            SetDestination(currentTarget.position + transform.right * -(canRangedAttack ? rangedAttackDistance : attackDistance + 1));

        anim.SetInteger("State", 2);
        state = States.Reposition;
    }

    private void RandomDestination() {
        // The point is random within wanderRadius of home, flattened to the current height, so the
        // destination lies on a horizontal disc around home.
        Vector3 target = startingPos + Random.insideUnitSphere * wanderRadius;
        target.y = transform.position.y;
        SetDestination(target);
    }

    private void StartDeath() {
        // Unregistering first and switching off colliders and agent keeps the corpse out of
        // detection and pathing.
        deathManager.RemoveThis(this);
        dead = true;
        currentHealth = 0;
        
        anim.SetInteger("State", 4);

        capsule.enabled = false;
        sphere.enabled = false;
        agent.enabled = false;

        minimap.SetActive(false);

        if (healthSlider) {
            healthSlider.gameObject.SetActive(false);
            healthSlider = null;
        }

        mood = Mood.Dead;

        PlaySoundWithPitch(deathSounds[Random.Range(0, deathSounds.Length)]);

        // A dead companion stays visible for 60 seconds, unless CompanionStop cancels this.
        if (type == Types.Companion)
            Invoke("DisableCompanion", 60);
    }

    private void DisableCompanion() {
        // Mood is set to Passive before disabling, so OnDisable leaves it unchanged.
        mood = Mood.Passive;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// This ignores self, same-named objects and friends. A coward flees when its first brave
    /// hostile arrives. A brave creature adds every player or companion, and reacts only to the
    /// first one: it chases when healthy, or flees when a low-health fleer is under its threshold.
    /// </summary>
    public void TargetEnter(Transform obje) {
        if (playerDead)
            return;
        
        if (obje != transform && obje.transform.name != transform.name && !friends.Contains(obje.transform.name)) {
            if (obje.CompareTag("Player") || obje.CompareTag("Companion")) {
                if (type == Types.Coward) {
                    braveEnemies.Add(obje);

                    if (braveEnemies.Count == 1) {
                        StartFlee();

                        PlaySoundWithPitch(reactionSounds[Random.Range(0, reactionSounds.Length)]);
                    }
                }
                else if (type == Types.Brave) {
                    braveEnemies.Add(obje);

                    if (!runLowHealth || (runLowHealth && currentHealth / maxHealth > healthPercentToFlee)) {
                        if (braveEnemies.Count == 1) {
                            PlaySoundWithPitch(reactionSounds[Random.Range(0, reactionSounds.Length)]);

                            SetNewTarget(obje);
                            StartChase();
                        }
                    }
                    else if (runLowHealth && (currentHealth / maxHealth < healthPercentToFlee) && braveEnemies.Count == 1) {
                        PlaySoundWithPitch(reactionSounds[Random.Range(0, reactionSounds.Length)]);

                        StartFlee();
                    }
                }
            }
            else if (obje.CompareTag("Enemy")) {
                // Coward enemies are tracked only by non-cowards, so cowards never flee from
                // cowards. Brave and companion creatures take a new enemy only when they are not
                // already chasing or attacking, and companions also not while following.
                Enemy enemy = obje.GetComponent<Enemy>();

                if (enemy.type == Types.Coward) {
                    if (type != Types.Coward)
                        cowardEnemies.Add(obje);
                }
                else {
                    braveEnemies.Add(obje);
                }

                if (type == Types.Coward) {

                    if (braveEnemies.Count == 1) {
                        StartFlee();
                    }
                }
                else if (type == Types.Brave) {
                    if (state != States.Chase && state != States.Attack && (state != States.Flee || currentHealth / maxHealth > healthPercentToFlee)) {
                        SetNewTarget(obje);
                        StartChase();
                    }
                }
                else if (type == Types.Companion) {
                    if (state != States.Chase && state != States.Attack && state != States.Follow) {
                        SetNewTarget(obje);
                        StartChase();
                    }
                }
            }
        }
    }

    /// <summary>
    /// This removes the leaving object from whichever list holds it. If it was the current target,
    /// the creature switches to another hostile, or drops the target and wanders. Cowards keep
    /// fleeing until the Flee case finds no brave hostiles left.
    /// </summary>
    public void TargetExit(Transform obje) {
        if (playerDead)
            return;

        if (cowardEnemies.Contains(obje)) {
            cowardEnemies.Remove(obje);

            if (type != Types.Coward && currentTarget == obje) {
                if (HasTargetToAttack()) {
                    FindNewTarget();
                    StartChase();
                }
                else {
                    currentTarget = null;
                    StartWalk();
                }
            }
        }

        if (braveEnemies.Contains(obje)) {
            braveEnemies.Remove(obje);

            if (type != Types.Coward && currentTarget == obje) {
                if (HasTargetToAttack()) {
                    FindNewTarget();
                    StartChase();
                }
                else {
                    currentTarget = null;
                    StartWalk();
                }
            }
        }
    }

    private void RangedAttack() {

        if (dead)
            return;

        // Disabling and re-enabling reruns the projectile's OnEnable, which relaunches it and
        // restarts its lifetime timer. Arcing projectiles first move to the child "Ranged" point.
        projectile.gameObject.SetActive(false);

        if (!projectile.directAttack)
            projectile.transform.position = rangedAttackPosition.position;

        projectile.SetDetails(projectileTargetPos, GetRandomDamage(), type, transform);
        projectile.gameObject.SetActive(true);
    }

    private Vector3 projectileTargetPos;

    private void MeleeAttack() {
        if (dead)
            return;

        // Exactly one of the two references is set by SetNewTarget, so the damage goes to the
        // matching type.
        if (playerEnemy)
            playerEnemy.GetDamage(GetRandomDamage());
        else if (aiEnemy)
            aiEnemy.GetDamage(GetRandomDamage(), type, transform);
    }

    public void FinishAttack() {
        // The cooldown is a random 1 to 2 seconds after each attack ends.
        nextAttack = Time.time + 1 + Random.value;
        attacking = false;
    }

    /// <summary>
    /// This returns true only when this hit kills; hits on a dead creature do nothing and return
    /// false. The hit reaction plays only in animator states tagged "Can Hit" and not during an
    /// attack. Each hit delays regeneration by 5 seconds.
    /// </summary>
    public bool GetDamage(float amount, Types attackerType, Transform attacker) {
        bool killed = false;
        if (!dead) {
            currentHealth -= amount;
            
            poolManager.SendHitEffect(transform.position, height, healthSlider != null, amount);

            if (currentHealth <= 0) {
                // DeathManager is told whether a companion landed the killing blow.
                deathManager.ThisDead(transform, attackerType == Types.Companion, maxHealth);

                killed = true;
                StartDeath();
            }
            else {
                if (anim.GetCurrentAnimatorStateInfo(0).IsTag("Can Hit") && !attacking)
                    anim.CrossFadeInFixedTime("Hit", 0.1f);

                if (runLowHealth && currentHealth / maxHealth < healthPercentToFlee && state != States.Flee) {
                    PlaySoundWithPitch(reactionSounds[Random.Range(0, reactionSounds.Length)]);

                    StartFlee();
                }

                if (healthSlider)
                    healthSlider.SetSliderValue(currentHealth / maxHealth);

                if (state == States.Chase)
                    FindTargetAttackedMe();
            }

            // A ranged attacker hit by something other than its target switches to the nearest
            // hostile and sidesteps, resetting the attack count.
            if (!dead && !attacking && canRangedAttack && isRangedAttack && currentTarget != null && attacker != currentTarget) {
                FindTargetAttackedMe();

                attackNumber = 0;
                SetAttackToRepos();
                StartRepos();
            }

            timeToStartRegen = Time.time + 5;
            regenTimer = 0;
        }

        return killed;
    }

    private bool HasTargetToAttack() {
        return cowardEnemies.Count > 0 || braveEnemies.Count > 0;
    }

    private void FindNewTarget() {
        // Brave hostiles are preferred over cowards, and the choice is random. When both lists are
        // empty nothing changes, so callers check HasTargetToAttack first.
        if (braveEnemies.Count > 0)
            SetNewTarget(braveEnemies[Random.Range(0, braveEnemies.Count)]);
        else if (cowardEnemies.Count > 0) {
            SetNewTarget(cowardEnemies[Random.Range(0, cowardEnemies.Count)]);
        }
    }

    private void FindTargetAttackedMe() {
        // The search starts from the current target, so an empty braveEnemies list leaves the
        // target as it is. Otherwise the nearest brave hostile wins.
        Transform transFind = currentTarget;
        float shortestDistance = Mathf.Infinity;
        Vector3 position = transform.position;

        for (int i = 0; i < braveEnemies.Count; i++) {
            float dist = Vector3.Distance(braveEnemies[i].position, position);
            if (dist < shortestDistance) {
                transFind = braveEnemies[i];
                shortestDistance = dist;
            }
        }

        SetNewTarget(transFind);
    }

    private void SetNewTarget(Transform t) {
        if (currentTarget == t)
            return;

        currentTarget = t;

        if (t.CompareTag("Player")) {
            playerEnemy = t.GetComponent<BaseCharacterController>();
            aiEnemy = null;

            // Reach is both radii plus 1, scaled by this creature's size. Radii of 0.5 and 0.5 at
            // scale 1 give 2; at scale 2 they give 4. An enemy target's GetRadius already includes
            // its own scale.
            attackDistance = (agent.radius + playerRadius + 1) * attackDistanceMultipler;
        }
        else {
            aiEnemy = t.GetComponent<Enemy>();
            playerEnemy = null;

            attackDistance = (agent.radius + aiEnemy.GetRadius() + 1) * attackDistanceMultipler;
        }
    }

    private int GetRandomDamage() {
        // Damage is scaled by 0.8 to 1.2 and truncated, so a base of 10 yields 8 to 11, since 11.9
        // becomes 11.
        return (int)(damage * Random.Range(0.8f, 1.2f));
    }

    public void CompanionStop() {
        // This only applies to a dead companion: it cancels the 60-second removal and blocks
        // further target handling.
        if (dead) {
            CancelInvoke("DisableCompanion");
            playerDead = true;
        }
    }

    public void ThisEnemyDead(Transform obje) {
        if (playerDead || dead || !gameObject.activeInHierarchy)
            return;

        // When the player dies, this creature stops all fighting and wanders, and playerDead makes
        // TargetEnter and TargetExit ignore everything.
        if (obje.CompareTag("Player")) {
            playerDead = true;

            braveEnemies.Clear();
            cowardEnemies.Clear();

            StartWalk();
        }
        else {
            if (cowardEnemies.Contains(obje))
                cowardEnemies.Remove(obje);

            if (braveEnemies.Contains(obje))
                braveEnemies.Remove(obje);

            if (type != Types.Coward && currentTarget == obje) {
                attacking = false;

                if (HasTargetToAttack()) {
                    FindNewTarget();
                    StartChase();
                }
                else {
                    currentTarget = null;
                    StartWalk();
                }
            }
        }
    }

    private void SetAttackToRepos() {
        // The integer maximum is exclusive, so ranged creatures sidestep after 3 to 5 attacks and
        // melee ones after 3 to 6.
        if (canRangedAttack)
            attackToReposition = Random.Range(3, 6);
        else
            attackToReposition = Random.Range(3, 7);
    }

    public void EnableSlider() {
        // Non-companions borrow a pooled slider only while it is shown; companions keep the one
        // from SetFirstDetails.
        if (type != Types.Companion) {
            healthSlider = poolManager.GetPooledHealthSlider();
            healthSlider.SetFirstValue(transform, height, transform.name);
            healthSlider.SetSliderValue(currentHealth / maxHealth);
            healthSlider.gameObject.SetActive(true);
        }
    }

    public void DisableSlider() {
        if (type != Types.Companion) {
            healthSlider.gameObject.SetActive(false);
            healthSlider = null;
        }
    }

    private string compName;

    public void SetCompanionName(string s) {
        // The name is kept so a revived companion's new slider shows it. This needs healthSlider
        // to be set first, as SetFirstDetails does.
        compName = s;
        healthSlider.ChangeName(s);
    }

    public void SetFirstDetails(PoolManager pooler, DeathManager deather) {
        poolManager = pooler;
        deathManager = deather;
        
        // Unlike ordinary creatures, a companion gets its slider immediately and keeps it.
        healthSlider = poolManager.GetPooledHealthSlider();
        healthSlider.SetFirstValue(transform, height, transform.name);
        healthSlider.SetSliderValue(currentHealth / maxHealth);
        healthSlider.gameObject.SetActive(true);
    }

    public void SetCompanionHealth(float f, bool first) {
        maxHealth = f;

        // Only the first call resets current health and regeneration. Later calls change just the
        // maximum, so 80 of 100 becomes 80 of 200 and the slider drops to 0.4.
        if (first) {
            currentHealth = maxHealth;

            regenAmount = maxHealth / 100;
            if (regenAmount < 1)
                regenAmount = 1;
        }

        if (healthSlider)
            healthSlider.SetSliderValue(currentHealth / maxHealth);
    }
    public void SetCompanionDamage(float f) {
        damage = f;
    }

    private void OnDisable() {
        if (mood != Mood.Dead)
            mood = Mood.Passive;
    }

    public Vector3 GetHeight() {
        // The aim point is 80% of the agent's height above the pivot, which arcing projectiles add
        // to their target point.
        return new Vector3(0, height * 0.8f, 0);
    }

    public float GetRadius() {
        return agent.radius * attackDistanceMultipler;
    }

    private void PlaySoundWithPitch(AudioClip a) {
        // PlayOneShot uses the source's pitch, so each clip plays at a random 0.9 to 1.2.
        sounder.pitch = UnityEngine.Random.Range(0.9f, 1.2f);
        sounder.PlayOneShot(a);
    }

    private Vector3 targetDestination;

    private void SetDestination(Vector3 pos) {
        agent.SetDestination(pos);
        // The stored point is the agent's own destination, which may differ from the requested
        // one, so arrival checks compare against where the agent is actually heading.
        targetDestination = agent.destination;
    }
}
