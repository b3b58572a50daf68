using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the camera from GyroTarget in gyro mode, or from single-finger drags with momentum in
/// touch mode. It does nothing while VR mode is on.
/// </summary>
public class ViewportController : MonoBehaviour {

    public Transform GyroTarget;

    public int majorColliderLayer = 15;

    [Tooltip("Whether we're operating using touch or gyro")]
    public bool TouchModeOn;

    [Tooltip("How sensitive the camera should be in touch mode"), Range(0,2)]
    public float TouchSensitivity = 0.5f;

    [HideInInspector]
    public Vector2 TouchRotation;

    [HideInInspector]
    public Vector2 TempRotation;

    [HideInInspector]
    public Vector2 GyroOffset;

    [Tooltip("The amount of damping to apply to the touch mode camera"), Range(0,1)]
    public float TouchDamping = 0.92f;
    
    [Tooltip("The amount of damping to apply to the gyro mode camera"), Range(0,1)]
    public float GyroDamping = 0.2f;
    
    private Vector2 lastAngles;
    private Vector3 firstpoint, secondpoint;

    private Vector3 velocity;

    private Camera myCam;

    void Awake()
    {
        myCam = this.GetComponent<Camera>();
        SetAngles();
    }

    void OnDisable()
    {
        // Leaving touch mode as ToggleActive does means the controller comes back in gyro mode,
        // offset to the angle the touch left, when re-enabled.
        if (TouchModeOn)
            ToggleActive();
    }

    void Update ()
    {
        if (ExperienceIntention.VRMode) return;

        //First we determine when the player is touching the screen and whether they want to return to gyromode
        bool touchingScreen = false;
        bool firstTouch = false;
        bool movingTouch = false;
        bool cancelledTouch = false;
        Vector2 touchPos = Vector2.zero;

        //Only the first touch is taken into account
        touchingScreen = Input.touchCount > 0;
        if (touchingScreen)
        {
            var touch = Input.GetTouch(0);

            firstTouch = touch.phase.Equals(TouchPhase.Began);  //Began check
            movingTouch = touch.phase.Equals(TouchPhase.Moved) || touch.phase.Equals(TouchPhase.Stationary);  //Moved or Stationary check
            cancelledTouch = touch.phase.Equals(TouchPhase.Ended) || touch.phase.Equals(TouchPhase.Canceled);  //Ended or Cancelled endpoints
            
            touchPos = touch.position;
        }
        else
        {
            firstTouch = false;
            movingTouch = false;
            cancelledTouch = false;
            touchPos = Vector2.zero;
        }
        

        if (!TouchModeOn)
        {
            // Each frame closes 20% of the remaining gap at the default GyroDamping of 0.2, so the
            // motion is smoothed but frame-rate dependent.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(GyroTarget.eulerAngles + new Vector3(GyroOffset.x,GyroOffset.y,0)), GyroDamping);

            if (touchingScreen && firstTouch)
            {
                var ray = myCam.ScreenPointToRay(touchPos);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.gameObject.layer == majorColliderLayer)
                    {
                        Debug.Log("Auto gyro toggle off");
                        Activate();
                    }
                }
            }
        }
        else
        {
            if (touchingScreen)
            {
                //Check if this is the first point of the new touch
                if (firstTouch)
                {
                    firstpoint = touchPos;

                    TempRotation.y = TouchRotation.y;
                    TempRotation.x = TouchRotation.x;
                    velocity = Vector3.zero;
                    lastAngles = new Vector2(TouchRotation.y, TouchRotation.x);
                }
                else
                {
                    secondpoint = touchPos;
                    // A swipe across the full screen turns TouchSensitivity × 180° sideways, and a
                    // full-height swipe turns TouchSensitivity × 90° vertically. For example, at
                    // 0.5 a full-width swipe turns 90°.
                    TouchRotation.y = TempRotation.y + (TouchSensitivity * ((secondpoint.x - firstpoint.x)) * 180 / Screen.width);
                    TouchRotation.x = TempRotation.x - (TouchSensitivity * ((secondpoint.y - firstpoint.y)) * 90 / Screen.height);

                    TouchRotation.y = transformAngle(TouchRotation.y);
                    TouchRotation.x = transformAngle(TouchRotation.x);
                    // The clamp keeps the camera from pitching past straight up or straight down.
                    TouchRotation.x = Mathf.Clamp(TouchRotation.x, -90, 90);
                    // Degrees per second since the last frame; x holds yaw and y holds pitch. This
                    // is used for momentum after release. The yaw step is taken the short way round,
                    // so passing ±180° does not read as a turn of nearly 360°.
                    velocity = new Vector3(Mathf.DeltaAngle(lastAngles.x, TouchRotation.y), TouchRotation.x - lastAngles.y, 0) / Time.deltaTime;
                    transform.rotation = Quaternion.Euler(TouchRotation.x, TouchRotation.y, 0); //Set my rotation to the touch delta

                    lastAngles = new Vector2(TouchRotation.y, TouchRotation.x);
                    
                }
            }
            else if(velocity.magnitude > 0.01f)
            {
                TouchRotation.y += velocity.x * Time.deltaTime;
                TouchRotation.x += velocity.y * Time.deltaTime;
                TouchRotation.y = transformAngle(TouchRotation.y);
                TouchRotation.x = transformAngle(TouchRotation.x);
                TouchRotation.x = Mathf.Clamp(TouchRotation.x, -90, 90);

                transform.rotation = Quaternion.Euler(TouchRotation.x, TouchRotation.y, 0); //Set my rotation to the touch delta
                velocity *= TouchDamping;
            }

            // Keeps the offset in step, so the gyro picks up the touch angles when touch mode is
            // left.
            GyroOffset.y = TouchRotation.y;
            GyroOffset.x = TouchRotation.x;
        }
    }

    //Manual start function - can be called from outside while we're in gyro mode to instigate touch mode and start it from here.
    public void manualStart(Vector2 pos)
    {
        firstpoint = pos;
        TempRotation.y = TouchRotation.y;
        TempRotation.x = TouchRotation.x;
        TouchModeOn = true;
    }

    public void SetAngles()
    {
        TouchRotation.y = transformAngle(transform.rotation.eulerAngles.y);
        TouchRotation.x = transformAngle(transform.rotation.eulerAngles.x);
    }

    float transformAngle(float inputAngle)
    {
        // Maps an angle into (-180, 180]. For example, 350 becomes -10. Because % keeps the sign,
        // negative inputs stay negative.
        float ang = inputAngle % (360);
        if (ang > 180)
            ang -= 360;
        return ang;
    }

    public void Activate()
    {
        StartCoroutine(activeDelay());
    }

    IEnumerator activeDelay()
    {
        SetAngles();
        firstpoint = Vector2.zero;

        // Anchors the drag at the finger that is already down, so the view does not jump when
        // touch mode starts.
        if (Input.touchCount > 0)
        {
            firstpoint = Input.GetTouch(0).position;
        }
        TempRotation.y = TouchRotation.y;
        TempRotation.x = TouchRotation.x;
        velocity = Vector3.zero;
        lastAngles = new Vector2(TouchRotation.y, TouchRotation.x);

        TouchModeOn = true;

        yield break;
    }

    public void ToggleActive()
    {
        if (TouchModeOn)
        {
            //Set gyro mode
            TouchModeOn = false;

            //Whatever the angle the touch is set to, offset the gyro to that angle
            GyroOffset = TouchRotation - new Vector2(GyroTarget.eulerAngles.x, GyroTarget.eulerAngles.y);
        }
        else
        {
            //Set touch mode
            Activate();
        }
    }
}
