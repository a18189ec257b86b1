/*
 * Runs a rabbit around a circle of radius 2.32 once run is called, lowering its angle each frame
 * from 360 toward 0, which moves it clockwise from the top. Each bear whose angle it passes in a
 * frame is judged: a bear in the air scores a point once, and a bear on the ground dies and costs
 * a life. When the angle reaches 0, it wraps around and calls nextLevel. restart puts the rabbit
 * back at the top and stops it.
 */
using UnityEngine;

public class BadRabbit : MonoBehaviour
{
    // degrees a second
    public float speed = 90f;

    private float angle;
    private bool isRunning = false;
    private float w = .64f, h = .64f;
    private float circleR = 2.0f;
    // the top of the planet; the rabbit runs from here down, as the bears are laid out
    private float START_ANGLE = 360f;
    // how far above the ground a bear is in the air
    private float jumpClearance = .01f;
    private Transform _transform;

    private LevelManager levelManager;
    private BearsCollection bearCollection;

    void Awake()
    {
        _transform = GetComponent<Transform>();
    }

    void Start()
    {
        levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        bearCollection = GameObject.Find("BearCollection").GetComponent<BearsCollection>();
    }

    void Update()
    {
        if (isRunning)
        {
            float prevAngle = angle;
            // At 90 degrees a second and the 0.02 s step, this is 1.8 degrees a frame, so one lap
            // takes 200 frames.
            angle -= speed * Time.deltaTime;
            foreach (Bear bear in bearCollection.GetComponentsInChildren<Bear>())
            {
                // The passed range excludes the old angle and includes the new one, so a bear
                // right on the boundary is reached exactly once.
                if (bear.Angle < prevAngle && bear.Angle >= angle)
                {
                    reachBear(bear);
                }
            }
            if (angle <= 0)
            {
                // Adding 360 instead of resetting keeps the overshoot: -0.6 becomes 359.4.
                angle += START_ANGLE;
                levelManager.nextLevel();
            }
            setPos();
        }
    }

    private void reachBear(Bear bear)
    {
        // The distance from the centre must be over 0.32 + 2 + 0.01 = 2.33, meaning the bear is in
        // the air.
        if (bear.transform.position.magnitude > w / 2f + circleR + jumpClearance)
        {
            if (!bear.IsGetPoints)
            {
                bear.IsGetPoints = true;
                ScoreManager.score++;
            }
        }
        else
        {
            bear.animateDie();
            levelManager.BearsKills++;
            levelManager.decrementLive();
        }
    }

    private void setPos()
    {
        // Angle 360 gives 90 degrees, the top at (0, 2.32); angle 270 gives 0 degrees, the right
        // side at (2.32, 0).
        float x = (w / 2f + circleR) * Mathf.Cos((90 - (360 - angle)) * Mathf.Deg2Rad);
        float y = (h / 2f + circleR) * Mathf.Sin((90 - (360 - angle)) * Mathf.Deg2Rad);
        _transform.position = new Vector3(x, y);
    }

    public void restart()
    {
        isRunning = false;
        angle = START_ANGLE;
        setPos();
    }

    public void run()
    {
        isRunning = true;
    }

    public float Angle
    {
        get { return angle; }
    }
}
