using UnityEngine;

/// <summary>
/// A pooled ball. It is thrown from far off on an arc that comes down through the hoop's plane,
/// scores when it passes through the ring and misses once it falls below the floor; either way it
/// is free in the pool again.
/// </summary>
public class BallController : MonoBehaviour
{
    public bool dead = true;
    public bool fuckedUp;

    public ParticleSystem smoke;
    public ParticleSystem hardSmoke;
    public ParticleSystem fire;

    public Color defaultFlashColor;
    public Color fireFlashColor;
    public bool useGradientFlashColor;
    public Gradient gradientFlashColor;
    public Vector3 idleRotation;

    const float START_X = 12f;
    const float START_Y = 1f;
    const float FLIGHT_TIME = 1.6f;
    const float FLOOR = -3f;
    const float RING_RADIUS = 0.9f;
    const float PERFECT_RADIUS = 0.3f;

    float prevY;

    void Start()
    {
        // Pool copies wait hidden until they are thrown.
        if (dead)
        {
            gameObject.SetActive(false);
        }
    }

    public void Spawn(GameController.GameComboState state)
    {
        SpawnAtZ(state, Random.Range(-4f, 4f));
    }

    /// <summary>
    /// The ball crosses x = 0 at the hoop's height after FLIGHT_TIME, on its way down, in lane z.
    /// </summary>
    public void SpawnAtZ(GameController.GameComboState state, float z)
    {
        dead = false;
        gameObject.SetActive(true);

        transform.position = new Vector3(START_X, START_Y, z);
        prevY = START_Y;

        float g = -Physics.gravity.y;
        GetComponent<Rigidbody>().velocity = new Vector3(-START_X / FLIGHT_TIME, (g * FLIGHT_TIME * FLIGHT_TIME / 2 - START_Y) / FLIGHT_TIME, 0);

        SetBallState(state);

        GameController.instance.soundController.Play(SoundController.Sounds.THROW, 0.6f);
    }

    void Update()
    {
        if (dead || fuckedUp)
            return;

        Vector3 pos = transform.position;
        Vector3 hoop = GameController.instance.player.transform.position;

        if (prevY >= hoop.y && pos.y < hoop.y)
        {
            float distance = Mathf.Sqrt((pos.x - hoop.x) * (pos.x - hoop.x) + (pos.z - hoop.z) * (pos.z - hoop.z));
            if (distance < RING_RADIUS)
            {
                GameController.instance.Score(distance < PERFECT_RADIUS);
                GameController.instance.player.RegisterNetCollider(GetComponent<SphereCollider>());
                Free();
                return;
            }
        }

        prevY = pos.y;

        if (pos.y < FLOOR)
        {
            GameController.instance.Miss(pos);
            Free();
        }
    }

    void Free()
    {
        dead = true;
        gameObject.SetActive(false);
    }

    public void SetBallState(GameController.GameComboState state)
    {
        ResetEffects();

        if (state == GameController.GameComboState.SMOKE)
            smoke.Play();

        if (state == GameController.GameComboState.HARD_SMOKE)
            hardSmoke.Play();

        if (state == GameController.GameComboState.FIRE)
            fire.Play();
    }

    public void ResetEffects()
    {
        smoke.Stop();
        hardSmoke.Stop();
        fire.Stop();
    }
}
