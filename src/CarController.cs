/*
 * Turns player input into the motion of a physics-driven racing craft, together with its scripted
 * jumps, respawns, camera motion and engine effect. Update reads the "Turn" and "Thrust" axes once
 * per frame and smooths them into smoothInput and slide. FixedUpdate then uses those values to
 * turn the transform, accelerate the rigidbody and tilt the body model, and it steps any jump arc
 * along. The craft is sent back to a safe spot if a "kill" surface lies below it. Before
 * FixedUpdate runs, manager_game has to assign followCamera and gameManager. It also toggles
 * isLocked, which freezes driving and the camera, and isPaused, which stops input handling.
 */
using UnityEngine.UI;
using UnityEngine;

public class CarController : MonoBehaviour
{
    /// <summary>
    /// The smoothInput.x component is the turn in degrees that each physics step applies. The y
    /// component is a quickly smoothed thrust that only shapes steering, and z is a slowly smoothed
    /// thrust that drives acceleration. Each component of smoothVelocity is the SmoothDamp velocity
    /// for the matching component.
    /// </summary>
    public Vector3 axisInput,smoothInput,smoothVelocity;
    /// <summary>
    /// The slide.x value follows the turn input only while the velocity points away from the nose:
    /// the factor (1 - dot) * 100 reaches 0.5 at a dot of 0.995 and 1 at a dot of 0.99 or below.
    /// The slide.y value is its SmoothDamp velocity.
    /// </summary>
    public Vector2 slide;
    public float maxVel, totalVel, power;
    public bool isPaused, isLocked, isJump;
    /// <summary>
    /// jumpTime runs from 0 to 1 over a jump, and the height is jumpStart + jumpTop * sin(jumpTime
    /// * PI), so the arc peaks at jumpTime 0.5.
    /// </summary>
    public float jumpTop, jumpTime, jumpStart;
    public Vector3 jumpSafePos, jumpSafeRot;
    public Rigidbody rigidBody;
    public Transform body;
    public Transform fxEngine;
    public Camera followCamera;
    public Vector3 camAngle, camShake;
    public Vector3 camPos;
    public float camRot;
    public Transform cameraMount;
    public manager_game gameManager;
    public float dbgTimer;

    void Start ()
    {
        Init();
    }
    
    void Update ()
    {
        if (isPaused) return;

        // Once F11 sets dbgTimer to 1, it counts down to 0 and cannot be set again until it gets
        // there.
        if (dbgTimer == 0f)
        {
            if(Input.GetKey(KeyCode.F11)) dbgTimer = 1f;
        }
        else
        {
            dbgTimer -= Time.deltaTime;
            if (dbgTimer < 0f) dbgTimer = 0f;
        }

        if (Input.GetKey(KeyCode.R) ) Res();

        axisInput = new Vector3(Input.GetAxis("Turn"),0f,Input.GetAxis("Thrust"));
        // Reverse thrust is dropped, so holding back only releases the throttle.
        axisInput.z = Mathf.Clamp(axisInput.z,0f,1f);

        // This is the speed as a fraction of maxVel; for example, 30 against a maxVel of 60 gives
        // 0.5, and anything at or above maxVel gives 1.
        totalVel = Mathf.Clamp(rigidBody.velocity.magnitude / maxVel, 0f, 1f);

        // thruster
        smoothInput.y = Mathf.SmoothDamp(smoothInput.y, axisInput.z, ref smoothVelocity.y, 0.3f);
        // The steering target is doubled with no thrust and falls to 1x at full smoothed thrust,
        // while its rate cap drops from 12 to 5. For example, a full turn at smoothInput.y 0.5
        // targets 1.5 degrees per step.
        smoothInput.x = Mathf.SmoothDamp(smoothInput.x, axisInput.x * Mathf.Lerp(2f,1f,smoothInput.y), ref smoothVelocity.x, 0.1f, Mathf.Lerp(12f,5f,smoothInput.y));
        // A max speed of 0.2 per second means that building thrust from 0 to 1 takes at least 5
        // seconds.
        smoothInput.z = Mathf.SmoothDamp(smoothInput.z, axisInput.z, ref smoothVelocity.z, 1f, 0.2f);
        // Turning hard raises drag from 0.1 to 1.2. Since Lerp clamps its factor, any |x| of 1 or
        // more gives the full 1.2.
        rigidBody.drag = Mathf.Lerp(0.1f, 1.2f, Mathf.Abs(smoothInput.x));

        // slide
        slide.x = Mathf.SmoothDamp(slide.x, axisInput.x * Mathf.Clamp((1f - Vector3.Dot(rigidBody.velocity.normalized, transform.forward)) * 100f, 0f, 1f), ref slide.y, 0.4f, 30f);
    }

    void FixedUpdate ()
    {
        if(!isLocked)
        {
            transform.Rotate(0f, smoothInput.x, 0f, Space.Self);
            // maxVel is passed as the acceleration cap, so the same number limits both the target
            // speed through power and how quickly the craft reaches it.
            AccelerateTowards(rigidBody, transform.forward * smoothInput.z * power, maxVel);

            // rotating the body
            body.localEulerAngles = new Vector3(0f, slide.x * 2f, smoothInput.x * Mathf.Lerp(-4f,-16f,totalVel) + -20f * slide.x);

            // jumping
            if (isJump)
            { 
                // At a standstill the jump advances 1.5 per second and lasts about 0.67 s. At full
                // speed it advances 0.5 per second and lasts 2 s.
                jumpTime += Mathf.Lerp(1.5f,0.5f,totalVel) * Time.deltaTime;

                // The physics keeps x and z, but the arc overwrites y each step.
                Vector3 jPos = new Vector3(transform.position.x,jumpStart,transform.position.z);
                jPos.y += jumpTop * Mathf.Sin(jumpTime * Mathf.PI);

                // Ground is only sought after the peak, so the takeoff surface cannot end the jump
                // at once.
                if(jumpTime > 0.5f)
                {
                    RaycastHit jHit;
                    int jRayMask = 1 << 9;

                    // Ground on layer 9 within 0.6 below ends the jump at once, and the landing
                    // height becomes 0.5 above the hit point.
                    if(Physics.Raycast(transform.position, Vector3.down, out jHit, 0.6f, jRayMask))
                    {
                        jumpTime = 1f;
                        jumpStart = jHit.point.y + 0.5f;
                    }

                    if (Physics.Raycast(transform.position, Vector3.down, out jHit, 2f))
                    {
                        if(jHit.collider.tag == "kill")
                        {
                            Kill();
                            return;
                        }
                    }            
                }

                // On landing, the physics collider is restored after being made a trigger at
                // takeoff, and the shake scales with speed.
                if (jumpTime >= 1f)
                {
                    jPos.y = jumpStart;
                    jumpTime = 0f;
                    isJump = false;

                    Shake(0.9f * totalVel);

                    GetComponent<Collider>().isTrigger = false;
                }

                transform.position = jPos;
            } else 
            {
                // Outside a jump the same 2-unit downward kill check runs on every physics step.
                RaycastHit killHit;

                if(Physics.Raycast(transform.position, Vector3.down, out killHit, 2f))
                {
                    if(killHit.collider.tag == "kill")
                    {
                        Kill();
                        return;
                    }
                }
            }
            
            UpdateCamera();            
        }

        // The engine effect and speed reporting run even while the craft is locked before the
        // start.
        UpdateEngineFx();

        gameManager.CheckSpeed(rigidBody.velocity.magnitude ,maxVel*0.9f);
    }

    public void AccelerateTowards(Rigidbody body, Vector3 targetVelocity, float maxAccel)
    {
        // This is the acceleration that would reach the target in a single step. For example, a
        // target of 20, a current speed of 19 and a dt of 0.02 give 50, which is then capped at
        // maxAccel. ForceMode.Acceleration ignores mass.
        Vector3 velocityChange = (targetVelocity - body.velocity) / Time.deltaTime;

        if(velocityChange.sqrMagnitude > maxAccel * maxAccel) velocityChange = velocityChange.normalized * maxAccel;
            
        body.AddForce(velocityChange, ForceMode.Acceleration);
    }

    public void UpdateCamera()
    {
        // animate
        camAngle.x = Mathf.SmoothDamp(camAngle.x, smoothInput.x, ref camAngle.y, 0.5f);

        float camWiggle = Random.Range(-1,1) * Mathf.Abs(camAngle.x) * 0.6f * totalVel * 0f;
        // Shake phase camShake.x sets the oscillation, while camShake.y times the strength
        // camShake.z sets the amplitude.
        float camShakeX = Mathf.Cos(camShake.x * 40f) * camShake.y * camShake.z;
        float camShakeZ = Mathf.Sin(camShake.x * 20f) * camShake.y * camShake.z;

        followCamera.transform.localEulerAngles = new Vector3(camShakeX, slide.x * 2f, camAngle.x * Mathf.Lerp(-16f,-9f,totalVel) * totalVel + camWiggle + camShakeZ);

        // During a jump the camera drops by up to 1 and pulls back by up to 1 along the same sine
        // as the arc, and at speed it sits up to 1 unit further forward.
        followCamera.transform.localPosition = new Vector3(slide.x * 0.6f * 1f, Mathf.Sin(jumpTime * Mathf.PI) * -1f, Mathf.Lerp(0.5f,1f,totalVel) + Mathf.Sin(jumpTime * Mathf.PI) * 1f );

        // Both start at 1 from Shake. The phase runs out in 1 s and the amplitude in about 0.67 s,
        // after which the shake terms are 0.
        if (camShake.x > 0f) camShake.x = Timer(camShake.x,1f);
        if (camShake.y > 0f) camShake.y = Timer(camShake.y,1.5f);

        // settings
        followCamera.fieldOfView = Mathf.Lerp(77f,92f,totalVel);
    }

    public void Shake(float pwr)
    {
        // Each call restarts the shake from full phase and amplitude, whatever shake is already
        // running.
        camShake = new Vector3(1f,1f,pwr);
    }

    public void UpdateEngineFx()
    {
        // engine
        float scale = Mathf.Lerp(Mathf.Lerp(0.2f, 0.8f, totalVel), 1.2f, axisInput.z) * Random.Range(0.8f,1f);
        fxEngine.transform.localScale = new Vector3(scale,scale,scale);
    }

    private void OnCollisionEnter(Collision col)
    {
        // Only the first contact is checked. A |dot| above 0.3 means a hit mostly head-on or from
        // behind rather than a side scrape, and it costs 30 percent of the smoothed thrust.
        if (Mathf.Abs(Vector3.Dot(transform.forward, col.contacts[0].normal)) > 0.3f)
        {
            smoothInput.z *= 0.7f;
            Shake(0.5f * totalVel);
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        
        if(col.tag == "jump" && !isJump)
        {
            // Ramps only launch above 20 percent of max speed, with a peak from 4 up to 12 units
            // depending on speed.
            if (totalVel > 0.2f)
            {
                isJump = true;
                jumpTime = 0f;
                jumpStart = transform.position.y;
                jumpTop = Mathf.Lerp(4f,12f,totalVel);

                // The respawn spot is set 8 units back along the travel direction from takeoff.
                // totalVel above 0.2 guarantees that the velocity can be normalized.
                jumpSafePos = transform.position - (rigidBody.velocity.normalized * 8f);
                jumpSafeRot = transform.eulerAngles;

                // While it is a trigger, the collider no longer blocks, so geometry cannot stop
                // the scripted arc.
                GetComponent<Collider>().isTrigger = true;
            }        
        }
        else if(col.tag == "checkpoint")
        {
            // The collider tagged "checkpoint" has to carry a CheckpointTrigger, otherwise check
            // is null and reading val throws.
            CheckpointTrigger check = col.GetComponent<CheckpointTrigger>();
            gameManager.CheckPoint(check.val);
        }
    }

    public float Timer(float val, float spd)
    {
        // The value counts down by spd per second and stops at 0, never going negative.
        val -= spd * Time.deltaTime;
        if (val < 0f) val = 0f;
        return val;
    }

    public void Init()
    {
        camPos = new Vector3(0f,5f,-4.6f);
        camRot = 26f;
        // Until the first jump, Kill returns the craft to where it spawned.
        jumpSafePos = transform.position;
        jumpSafeRot = transform.eulerAngles;
    }

    public void Res()
    {
        // The reset here clears the input smoothing and any jump, then places the craft at the
        // world origin 0.5 up with no rotation, unlike Kill, which uses the saved safe pose.
        axisInput = Vector3.zero;
        smoothInput = Vector3.zero;
        smoothVelocity = Vector3.zero;

        isJump = false;
        jumpTime = 0f;

        rigidBody.velocity = Vector3.zero;
        transform.position = new Vector3(0f,0.5f,0f);
        transform.rotation = Quaternion.identity;

        GetComponent<Collider>().isTrigger = false;
    }

    public void Kill()
    {
        // Kill clears the same state as Res, and only the place it sends the craft differs.
        axisInput = Vector3.zero;
        smoothInput = Vector3.zero;
        smoothVelocity = Vector3.zero;

        isJump = false;
        jumpTime = 0f;

        rigidBody.velocity = Vector3.zero;
        // Puts the craft back at the spot saved at the last takeoff, or at its start before any.
        transform.position = jumpSafePos;
        transform.eulerAngles = jumpSafeRot;

        GetComponent<Collider>().isTrigger = false;
    }
}
