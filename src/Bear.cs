/*
 * Moves a bear out along a radius from a central circle and back when it jumps, and plays its
 * animations and sounds through the settings screen. InitPos rotates and places the bear and
 * computes its start and finish points; jump starts the motion; Update lerps outward, then back.
 * After landing isRunning stays true, so another jump only works once InitPos or the IsRunning
 * setter clears it. animateDie snaps the bear to a point closer to the circle.
 */
using UnityEngine;

public class Bear : MonoBehaviour {
	private bool isRunning = false;
	private float angle = 0;
	private Vector3 startPos;
	private float startX;
	private float startY;
	private float finalX;
	private float finalY;
	private Vector3 startPoint, finishPoint;
	
	private float startTime;
	
	private float w = .64f, h = .64f;
	private float circleR = 2.0f;
    private bool isSelected = false;
    private Transform _transform;

    private bool isGetPoints = false;
	
	private float speed = 2.0f;
	
	private enum Direction {TOP, BOTTOM, NONE};
	private Direction direction = Direction.NONE;

    private Animator bearAnimator;
    private AudioSource audioSource;
    public AudioClip[] dieSounds;
    public AudioClip[] jumpSounds;


    private SettingsScreen settings;
    
    void Awake()
    {
        _transform = GetComponent<Transform>(); 
    }
	
	void Start () {

        // The settings canvas is found by name, so it must exist when Start runs.
        settings = GameObject.Find("SettingsCanvas").GetComponent<SettingsScreen>();
        audioSource = GetComponent<AudioSource>();
        bearAnimator = GetComponentInChildren<Animator>();
    }
	
	void Update () {
		if (isRunning) {
			switch (direction) {
				case Direction.TOP :
					// Lerp clamps t to 1, so with speed 2 each leg takes 0.5 seconds.
					_transform.position = Vector3.Lerp(startPoint, finishPoint, (Time.time - startTime) * speed); 
					break;
				case Direction.BOTTOM :
					_transform.position = Vector3.Lerp(finishPoint, startPoint, (Time.time - startTime) * speed); 
					break;
			}
			if (Mathf.Abs(_transform.position.y) >= Mathf.Abs(finishPoint.y) && direction == Direction.TOP) {
				// Resetting startTime makes the return leg start from the finish point.
				startTime = Time.time;
				direction = Direction.BOTTOM;
			}
			// The wait animation is triggered only while the bear is active in the hierarchy.
			if (Mathf.Abs(_transform.position.y) <= Mathf.Abs(startPoint.y) &&  direction == Direction.BOTTOM  && gameObject.activeInHierarchy)
            { 
                direction = Direction.NONE;
                
                bearAnimator.SetTrigger("wait");
            }
		}		
	}
	
	public void jump() {
		if (!isRunning) { 
            bearAnimator.SetTrigger("jump");
            // The integer overload of Range excludes its upper bound and returns 0 or 1, so
            // jumpSounds needs at least two clips.
            int r = Random.Range(0, 2);

            settings.playSound (audioSource, jumpSounds[r]);
            
            startTime = Time.time;
			direction = Direction.TOP;
			isRunning = true;
		}		
	} 
	
	public bool IsRunning { 
		get { 
			return isRunning; 
		} 
		set { 
			isRunning = value; 
		} 
	} 

	public bool IsSelected { 
		get { 
			return isSelected; 
		} 
		set { 
			isSelected = value; 
		} 
	} 	
    
    public void InitPos(float x, float y, float angle)
    {
        startX = x;
        startY = y;
        this.angle = angle;
        _transform.rotation = Quaternion.identity;
        // This sets the rotation; the position is then overwritten on the next line.
        _transform.RotateAround(Vector3.zero, new Vector3(0, 0, 1), angle);
        _transform.position = new Vector3(x, y);
        isRunning = false;
        startPoint = _transform.position;
        // The radius is 0.32 + 2 + 1.6 = 3.92. The angle term equals angle minus 270 degrees, so
        // angle 0 gives a finish point of (0, 3.92).
        finalX = (w/2 + circleR + h*2.5f) * Mathf.Cos((90 - (360 - angle)) * Mathf.Deg2Rad);
        finalY = (h/2 + circleR + h*2.5f) * Mathf.Sin((90 - (360 - angle)) * Mathf.Deg2Rad);
        finishPoint = new Vector3(finalX, finalY); 
        isGetPoints = false;
    }

    public float Angle {
        get
        {
            return angle;
        }
        set
        {
            angle = value;
        }
    }

    public bool IsGetPoints
    {
        get
        {
            return isGetPoints;
        }
        set
        {
            isGetPoints = value;
        }
    }

    public void animateDie ()
    {
        int r = Random.Range(1, 4);
        switch (r) {
                    case 1: 
                        bearAnimator.Play("dead1"); 
                        break;
                    case 2: 
                        bearAnimator.Play("dead2");                          
                        break;
                    case 3: 
                       bearAnimator.Play("dead3");                         
                        break;
                    default:
                        bearAnimator.Play("dead1");
                        break;
                }

        // Returns 0 to 11, so dieSounds needs twelve clips.
        int r2 = Random.Range(0, 12);

        settings.playSound( audioSource, dieSounds[r2]);      

        // The radius is 0.32 + 1.6 = 1.92, so angle 0 places the bear at (0, 1.92).
        float bearFinalX = (w/2 + circleR * 0.8f) * Mathf.Cos((90 - (360 - angle)) * Mathf.Deg2Rad);
        float bearFinalY = (h/2 + circleR * 0.8f) * Mathf.Sin((90 - (360 - angle)) * Mathf.Deg2Rad);
        transform.position = new Vector3(bearFinalX, bearFinalY);
    }
}
