/*
 * An enemy that homes in on Target and drains the player unless the cursor holds it. The owner
 * calls Initialize once, then UpdateGameplay with the cursor position. Contact within
 * sufferDistance slows the enemy, and a total contact time of deathTime kills it. Within
 * TentacleReach it stops moving and grows its darkness until damageTime passes killTime, which
 * sets HitPlayer and freezes further updates. Update only keeps the particles' rotation and
 * emission in step with this state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiritEnemy : MonoBehaviour
{
    [SerializeField] private Transform Target;

    [SerializeField] private Animator Animator;
    [SerializeField] private AudioSource SuckingSoul;
    [SerializeField] private AudioSource DeathSound;
    [SerializeField] private Image JackDarkness;
    [SerializeField] private Transform DarknessSource;
    [SerializeField] private ParticleSystem Particle;
    [SerializeField] private float TentacleReach = 3.0f;
    [SerializeField] private float VelocityDecelerationFactor = 0.3f;
    [SerializeField] private float VelocityDecelerationSpeed = 3f;
    [SerializeField] private float VelocityAccelerationSpeed = 3f;

    private float speed;
    private float initialSpeed;
    private Image darkness;

    private float sufferTime;

    private const float sufferDistance = 1.0f;
    private const float deathTime = 1.0f;
    private const float killTime = 5f;
    private bool tentaclesOut;
    private bool reachedJack;
    private float damageTime;
    private float speedDecelerationTime;


    public bool IsDead { get; private set; }
    public bool HitPlayer { get; private set; }
    public bool Suffering { get; private set; }


    public void Initialize(float speed)
    {
        this.initialSpeed = speed;
        this.speed = this.initialSpeed;
        // Each enemy gets its own copy of the darkness image, hidden at zero scale until the
        // tentacles reach.
        this.darkness = Instantiate(this.JackDarkness, this.JackDarkness.transform.parent, false);
        this.darkness.transform.localScale = Vector3.zero;
    }

    public void UpdateGameplay(float deltaTime, Vector2 cursorPos)
    {
        if (HitPlayer)
        {
            return;
        }

        if (IsDead)
        {
            // After death the darkness shrinks by 2 per second and is hidden once it reaches zero,
            // e.g. scale 1.2 is gone in 0.6 seconds.
            if (this.darkness.gameObject.activeSelf)
            {
                this.darkness.transform.localScale -= Vector3.one * Time.deltaTime * 2f;
                if (this.darkness.transform.localScale.x <= 0.0f)
                {
                    this.darkness.gameObject.SetActive(false);
                }
            }

            return;
        }

        // Check if we suffer or not
        if (Vector2.Distance(this.transform.position, cursorPos) < sufferDistance)
        {
            this.Suffering = true;
            // sufferTime is never reset here, so separate moments of cursor contact add up toward
            // death.
            this.sufferTime += deltaTime;

            if (this.sufferTime >= deathTime)
            {
                this.IsDead = true;
                this.Suffering = false;
                this.Animator.SetTrigger("Death");
                this.Animator.SetBool("Suffering", false);
                this.Animator.SetBool("Tentacles", false);
                this.SuckingSoul.Pause();
                this.DeathSound.Play();
                return;
            }
            else
            {
                this.Animator.SetBool("Suffering", true);
                this.Animator.SetBool("Tentacles", false);
                this.tentaclesOut = false;

                // The slowdown factor climbs toward 1; at a rate of 3 it reaches full slowdown
                // after a third of a second of contact.
                this.speedDecelerationTime += Time.deltaTime * VelocityDecelerationSpeed;
            }
        }
        else
        {
            this.Suffering = false;
            this.Animator.SetBool("Suffering", false);
            this.Animator.SetTrigger("Moving");
            this.speedDecelerationTime -= Time.deltaTime * VelocityAccelerationSpeed;
        }

        this.speedDecelerationTime = Mathf.Clamp01(this.speedDecelerationTime);
        // Eases speed between full and reduced, e.g. initialSpeed 2, factor 0.3 and time 0.5 give
        // 1.3.
        this.speed = Mathf.SmoothStep(this.initialSpeed, this.initialSpeed * VelocityDecelerationFactor, this.speedDecelerationTime);

        if (!reachedJack)
        {
            Vector3 currentPos = this.transform.position;
            Vector3 targetPos = this.Target.position;
            Vector3 direction = targetPos - currentPos;
            var distance = direction.magnitude;
            var speedScale = speed * deltaTime;
            // Moves speed times deltaTime along the unit direction to the target.
            Vector3 newPos = currentPos + direction * (speedScale / distance);
            this.transform.position = newPos;

            // Uses the distance left after this step; once within TentacleReach, reachedJack
            // latches and the enemy stops moving.
            var remainingDistance = distance - speedScale;
            if (remainingDistance <= this.TentacleReach)
            {
                this.darkness.gameObject.SetActive(true);
                this.reachedJack = true;
                this.tentaclesOut = true;
                this.Animator.SetBool("Tentacles", true);
                this.SuckingSoul.Play();
            }

            // Turns the enemy so its local up axis points at the target.
            var angle = Vector2.SignedAngle(Vector2.up, direction);
            this.transform.rotation = Quaternion.Euler(0, 0, angle);
        }
        else if(!this.Suffering)
        {
            // Re-extends the tentacles and resumes the paused sound after suffering retracted
            // them.
            if (!tentaclesOut)
            {
                tentaclesOut = true;
                this.Animator.SetBool("Tentacles", true);
                this.SuckingSoul.UnPause();
            }
            this.darkness.transform.position = this.DarknessSource.position;

            this.damageTime += Time.deltaTime;
            // Scale grows from 0.4 at the start to 2.4 at killTime, since (0.2 + 1) * 2 = 2.4.
            this.darkness.transform.localScale = Vector3.one * (0.2f + this.damageTime / killTime) * 2f;

            if (this.damageTime > killTime)
            {
                this.HitPlayer = true;
            }
        }
    }

    private void Update()
    {
        this.UpdateParticle();
    }

    private void UpdateParticle()
    {
        var particleMainModule = this.Particle.main;
        var rota = particleMainModule.startRotation;
        // Particles start with the enemy's current z rotation.
        rota.constant = this.transform.localRotation.eulerAngles.z;
        particleMainModule.startRotation = rota;
        var emissionModule = this.Particle.emission;
        var particleEmission = emissionModule.rateOverTime;

        // Particles are emitted only while the enemy is approaching and not suffering.
        if (!this.reachedJack && !this.Suffering)
        {
            particleEmission.constant = 10;
        }
        else
        {
            particleEmission.constant = 0;
        }

        emissionModule.rateOverTime = particleEmission;
    }

    public void DeathAnimationEnded()
    {
        // Destruction is delayed by deathTime, one second.
        Destroy(this.gameObject, deathTime);
    }
}
