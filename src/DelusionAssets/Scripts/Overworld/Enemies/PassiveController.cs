/*
 * Moves a non-combat NPC with a NavMeshAgent. It patrols its points in order with a pause at each
 * one, or with no points it walks back and faces its start pose. The FollowsPlayer type begins
 * chasing once the player is seen in a view cone inside its trigger. Update drives everything each
 * frame: it sets the destination, detects arrival, starts the GoToNextPoint pause coroutine, and
 * chooses run or walk speed and stopping. The patrolPaused flag, shared with the coroutine, keeps
 * waits from stacking.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;


public class PassiveController : MonoBehaviour
{



    [Header("Assign Spawner")]
    public EnemySpawner mySpawner;


    [Header("Dread Delusion")]
    public PassiveType passiveType = PassiveType.IgnoresPlayer;
    public enum PassiveType {IgnoresPlayer, FollowsPlayer };

    public GameObject npcDialogueObj;

  

    [Header("Viewsphere Data")]
    public float combatRadius = 30f;
    public float fieldOfViewAngle = 110f;
    public float alertRadius = 15f;
    public int viewLayerMask = 1;


    [Header("Patrol")]
    public Transform[] patrolPoints;
    /// <summary>
    /// Index of the next patrol point, which wraps around the array.
    /// </summary>
    int destPoint = 0;
    public float walkMultiplier = 2;
    public float patrolPauseTime = 3;




    GameObject player;
    Transform target;

    Vector3 enemyStartPos;
    Quaternion enemyStartRotation;

    NavMeshAgent agent;


    bool followingPlayer;
    public bool playerInSight;

    float enemyWalkSpeed;
    float enemyRunSpeed;

    Animator animator;

    bool movementSlowed;
    bool movementStopped = false;
    public bool patrolPaused = false;

    /// <summary>
    /// Countdown that clears a pending patrol pause. It fires first after 30 seconds and then every
    /// 60.
    /// </summary>
    float arseKickTimer = 30f;
    IEnumerator patrolWait;

    //Audio
    AudioSource enemyAudio;
    public AudioClip audioWalk;
    public AudioClip audioAlert;
    public bool attackSoundInstant;
    public AudioClip audioAttack;
    public AudioClip audioDie;



    void Start()
    {
        // An object named DreadPlayer must exist, or the target lookup throws.
        player = GameObject.Find("DreadPlayer");
        target = player.transform;

        enemyStartPos = gameObject.transform.position;
        enemyStartRotation = transform.rotation;
        SetFollow(false);

        agent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();

        enemyRunSpeed = agent.speed;
        // The agent's inspector speed is the run speed. Example: speed 6 with walkMultiplier 2
        // walks at 3.
        enemyWalkSpeed = agent.speed / walkMultiplier;

        enemyAudio = GetComponent<AudioSource>();

        // The coroutine is stored so that Update can stop it later.
        StartCoroutine(patrolWait = GoToNextPoint());


    }

    public void SetFollow(bool isFollowing)
    {
        followingPlayer = isFollowing;
    }

    public bool ReturnHostile()
    {
        return followingPlayer;
    }

    public void TriggerAnimation()
    {
        animator.SetTrigger("activate");
    }

    private void Update()
    {

        SpeedAnimation();

        arseKickTimer -= Time.deltaTime;
        if(arseKickTimer <= 0)
        {
            // Stopping the stored wait and clearing patrolPaused lets the next arrival check start
            // a fresh wait.
            if (patrolWait != null) { StopCoroutine(patrolWait); }
            patrolPaused = false;
            arseKickTimer = 60f;
        }

        // This distance is only used to turn toward the player once within stopping distance.
        float distance = Vector3.Distance(target.position, transform.position);


        






        if (followingPlayer) //chases player
        {
            agent.SetDestination(target.position);
            if (distance <= agent.stoppingDistance)
            {
                 FaceTarget();
            }

        }
        else
        {
            // With no patrol points, the NPC keeps heading back to where it started.
            if(patrolPoints.Length == 0)
            {               
                agent.SetDestination(enemyStartPos);
            }

        }


        //My version of not needing OnArrived() abilities, as I'll use a dynamic countdown timer instead:
        if (!agent.pathPending)
        {
            // Counts as arrived once the path is computed, the remaining distance is within
            // stopping distance, and the agent has no path or has stopped moving.
            if (agent.remainingDistance <= agent.stoppingDistance)
            {
                if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f)
                {
                    if (!followingPlayer) //Player chase override
                    {
                        if (patrolPoints.Length == 0)
                        {
                            FaceDefault();
                        }

                        // A wait is not started while one is already running, so waits do not pile
                        // up.
                        if (!patrolPaused) //Cycling pause after each point
                        {
                            StartCoroutine(patrolWait = GoToNextPoint());
                        }
                    }
                      
                }
              
                    
            }

        }



        


        // A slow forces walk speed even while following.
        if (followingPlayer && !movementSlowed)
        {
            agent.speed = enemyRunSpeed;
        }
        else
        {
            agent.speed = enemyWalkSpeed;
        }
        

        if (movementStopped)
        {
            agent.isStopped = true;
        }
        else
        {
            agent.isStopped = false;
        }
    }

    void SpeedAnimation()
    {
        // Normalised speed for the blend parameter, damped over one second.
        float speedPercent = (agent.velocity.magnitude / agent.speed);
        animator.SetFloat("speed", speedPercent, 1f, Time.deltaTime);

    }



    /// <summary>
    /// Sets patrolPaused for the whole wait, then sends the agent to the next point.
    /// </summary>
    IEnumerator GoToNextPoint()
    {
        patrolPaused = true;

        yield return new WaitForSeconds(patrolPauseTime);
        patrolPaused = false;

        
        // If following began during the wait, the point is neither set nor advanced.
        if (!followingPlayer)
        {
            if (patrolPoints.Length > 0)
            {
                agent.destination = patrolPoints[destPoint].position;
                // Example: with 3 points, the order is 0, 1, 2, 0.
                destPoint = (destPoint + 1) % patrolPoints.Length;
            }

        }

    }

    public void Respawn()
    {
        // Unity's null check catches a destroyed component.
        if (this == null)
            return;
        

        followingPlayer = false;
        // Warp moves the agent at once without pathing there.
        agent.Warp(enemyStartPos);
        SetFollow(false);
    }

    public void OnDeath()
    {
        
        mySpawner.EnemyKilled(true);
    }

    public void EnemyAudioAlert()
    {
        Debug.Log("Enemy Audio - Alert!");
        enemyAudio.PlayOneShot(audioAlert);
    }

    public void EnemyAudioAttack()
    {
        enemyAudio.PlayOneShot(audioAttack);
    }

    public void EnemyAudioDie()
    {
        enemyAudio.PlayOneShot(audioDie);
    }

    void OnTriggerStay(Collider other)
    {

        if (other.gameObject == player)
        {
            playerInSight = false;
            Vector3 direction = other.transform.position - transform.position;
            float angle = Vector3.Angle(direction, transform.forward);
            // The angle is half the field of view on each side: 110 allows 55 degrees either way.
            if (angle < fieldOfViewAngle * 0.5f)
            {
                RaycastHit hit;

                // Trigger colliders are ignored, and the first solid hit on the mask must be
                // tagged Player, so walls block the view.
                if (Physics.Linecast(transform.position, player.transform.position, out hit, viewLayerMask, QueryTriggerInteraction.Ignore))
                {
                    if (hit.collider.CompareTag("Player"))
                    {
                        playerInSight = true;
                        // Once this is set, only Respawn or an outside SetFollow(false) call ends
                        // the follow.
                        if (passiveType == PassiveType.FollowsPlayer)
                        {
                            SetFollow(true);
                            
                        }
                            
                    }

                }

            }
        }




    }



    void OnTriggerExit(Collider other)
    {



        if (other.gameObject == player)
        {
            playerInSight = false;
        }
    }


    private void FaceTarget()
    {
        Vector3 direction = (target.position - transform.position).normalized;
        // The y component is dropped so the NPC turns only around the vertical axis.
        Quaternion lookRotation = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.z));
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 8f);
    }

    private void FaceDefault()
    {
        // Eases toward the start rotation each frame at the same rate FaceTarget uses.
        if (transform.rotation != enemyStartRotation)
            transform.rotation = Quaternion.Slerp(transform.rotation, enemyStartRotation, Time.deltaTime * 8f);
    }

    /// <summary>
    /// This has to be run with StartCoroutine. It forces walk speed for the given number of
    /// seconds.
    /// </summary>
    public IEnumerator SlowMovement(float time)
    {


        movementSlowed = true;
        yield return new WaitForSeconds(time);
        movementSlowed = false;

    }



    public void StopMoving()
    {
        // Takes effect through agent.isStopped in the next Update.
        movementStopped = true;
    }

    public void StartMoving()
    {
        movementStopped = false;
    }
}
