/*
 * Drives a player-controlled car body from keys or UI calls: Throttle, Brake, Rotate and
 * StopRotate set input flags, Update turns those flags into a signed MovSpeed each frame,
 * FixedUpdate moves the Rigidbody forward by it and LateUpdate eases the yaw toward a target
 * angle. Play is gated by LevelController.Instance.playing, and when it is false speed and inputs
 * are zeroed. Boost tweens MovSpeed above MaxSpeed for boostLast seconds while the clamp in Update
 * is widened, and a cooldown re-enables the boost button. Sounds go through
 * SoundsManager.Instance.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarMovement : MonoBehaviour
{
    #region PUBLIC
    public float ChangeSpeedRate = 1;
    public float MovSpeed;
    public float MaxSpeed;
    public float MinSpeed;
    /// <summary>
    /// Rebuilt in Update from ChangeSpeedRate plus a fifth of the current speed, so faster motion
    /// changes speed faster.
    /// </summary>
    private float _changeSpeedRate;
    #endregion

    #region PRIVATE
    private bool _isBraking;
    private bool _isThrottlePressed;
    private bool _isBrakePressed;

    public Sprite throttleSprite;
    public Sprite brakeSprite;

    public Image switcher;

    #endregion
    
    #region PUBLIC
    public float MaxRotSpeed;
    private float _rotSpeed;

    public float rotSpeed = 250.0f;
    public float damping = 10.0f;

    public GameObject[] Wheels;
    public GameObject[] AllWheels;
    public GameObject[] Cameras;
    private int cameraIndex;
    #endregion

    #region PRIVATE
    private bool _isRotating;
    private bool _isRotatingRight;
    #endregion

    #region PRIVATE
    private Rigidbody _rigidbody;
    /// <summary>
    /// Toggled by SwitchBrake; while true, Throttle routes its input to the brake flags instead of
    /// the throttle flag.
    /// </summary>
    private bool brake;
    private bool rotateSound;
    /// <summary>
    /// Seconds of continuous steering; reaching 0.5 plays the marchatras sound once per steering
    /// press.
    /// </summary>
    private float rotateTime;
    /// <summary>
    /// Target yaw in degrees, seeded from the current heading in Rotate and advanced each frame by
    /// LateUpdate.
    /// </summary>
    private float desiredRot;

    #endregion
    
    #region PUBLIC
    public bool boosting;
    public Button boostButton;
    public GameObject boostParticle;
    /// <summary>
    /// Starts equal to boostRate so the boost button is usable from the first frame; Boost resets
    /// it to 0, starting the cooldown.
    /// </summary>
    private float boostTime = 12;
    private float boostRate = 12;
    /// <summary>
    /// Peak of the boost tween; Update also uses it as the clamp ceiling while boosting so the
    /// tween is not cut back to MaxSpeed.
    /// </summary>
    private float boostSpeed = 32;
    public float boostLast = 4;

    #endregion


    #region METHODS

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        // Plays arranque, then starts motor after 2.1 seconds; LevelController.Continue repeats
        // the same pair.
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.arranque, 0.75f);
        DOVirtual.DelayedCall(2.1f, () =>
        {
            SoundsManager.Instance.PlaySound(SoundsManager.sounds.motor);
        });
    }

    public void Bocina()
    {
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.bocina, 1);
    }

    public void SwitchBrake()
    {
        // The input flags are left as they are, so the new mode only takes effect on the next
        // Throttle call.
        brake = !brake;
        
        switcher.sprite = brake ? brakeSprite : throttleSprite;
        
    }

    public void SwitchCamera()
    {
        // Boost moves whichever camera cameraIndex names when its tween completes, so switching
        // mid-boost would leave the offset on a different camera.
        if (boosting)
            return;
        Cameras[cameraIndex].SetActive(false);
        cameraIndex++;
        // Wraps the index, e.g. with 3 cameras index 2 becomes 0.
        cameraIndex %= Cameras.Length;
        Cameras[cameraIndex].SetActive(true);
    }

    public void Update()
    {
        // While not playing, inputs and speed are zeroed and nothing else runs, including wheel
        // spin and the boost cooldown.
        if (!LevelController.Instance.playing)
        {
            _isThrottlePressed = false;
            _isBrakePressed = false;
            _isRotating = false;
            MovSpeed = 0;

            return;
        }
        foreach (var wheel in AllWheels)
        {
            // Spins every wheel about its local X axis by MovSpeed degrees per frame, backward
            // when reversing.
            wheel.transform.Rotate(Vector3.right, MovSpeed, Space.Self);
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            Throttle(true);
        }
        if (Input.GetKeyUp(KeyCode.W))
        {
            Throttle(false);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            Brake(true);
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            Brake(false);
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            Rotate(false);
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            StopRotate();
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            Rotate(true);
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            StopRotate();
        }

        // Clamping happens before this frame's change, so the step added below is bounded at the
        // start of the next frame.
        MovSpeed = Mathf.Clamp(MovSpeed, MinSpeed, boosting ? boostSpeed : MaxSpeed);
        // Example: ChangeSpeedRate 1 and MovSpeed 10 give a rate of 3, so with a fixed step of
        // 0.02 s speed changes by 0.06 per frame.
        _changeSpeedRate = ChangeSpeedRate + Mathf.Abs(MovSpeed / 5);
        // Three cases: throttle mode accelerates while held and coasts down to 0 otherwise; brake
        // held pulls speed down through 0 into reverse until MinSpeed; brake released raises speed
        // back toward 0 and stops there.
        if (!_isBraking)
        {
            if (_isThrottlePressed)
                MovSpeed += Time.fixedDeltaTime * _changeSpeedRate;
            else
            {
                MovSpeed -= Time.fixedDeltaTime * _changeSpeedRate;
                MovSpeed = Mathf.Max(0, MovSpeed);
            }
        }
        else if (_isBrakePressed)
        {
            MovSpeed -= Time.fixedDeltaTime * _changeSpeedRate;
        }
        else
        {
            MovSpeed += Time.fixedDeltaTime * _changeSpeedRate;
            // This also drops any forward speed straight to 0, e.g. MovSpeed 5 with the brake
            // released becomes 0 at once.
            MovSpeed = Mathf.Min(0, MovSpeed);
        }
        
        // Only the first 0.5 s of each steering press is timed; rotateSound stays true until
        // StopRotate resets it.
        if (_isRotating && !rotateSound)
        {
            rotateTime += Time.deltaTime;
            if (rotateTime >= 0.5f)
            {
                SoundsManager.Instance.PlaySound(SoundsManager.sounds.marchatras);
                rotateSound = true;
            }
        }

        boostTime += Time.deltaTime;
        // With boostRate 12, the button unlocks 12 seconds after each Boost.
        boostButton.interactable = boostTime >= boostRate;
    }

    public void FixedUpdate()
    {
        // Skips MovePosition when stopped, so the Rigidbody is not driven while idle.
        if (MovSpeed == 0) return;
        // Moves along the car's forward axis at MovSpeed units per second; negative speed moves it
        // backward.
        var newPosition = transform.position + transform.forward * MovSpeed * Time.fixedDeltaTime;

        _rigidbody.MovePosition(newPosition);

    }

    public void LateUpdate()
    {
        // The car turns only while moving; at zero speed steering input changes nothing.
        if (MovSpeed == 0 || !_isRotating) return;
        // When reversing the steering sense is inverted, so holding right swings the heading the
        // other way.
        if (MovSpeed > 0)
        {
            if (_isRotatingRight)
                desiredRot += rotSpeed * Time.deltaTime;
            else
                desiredRot -= rotSpeed * Time.deltaTime;
        }
        else
        {
            if (_isRotatingRight)
                desiredRot -= rotSpeed * Time.deltaTime;
            else
                desiredRot += rotSpeed * Time.deltaTime;
        }

        // Keeps pitch and roll from the current rotation and replaces only yaw.
        var desiredRotation =
            Quaternion.Euler(transform.eulerAngles.x, desiredRot, transform.eulerAngles.z);
        // desiredRot moves rotSpeed × deltaTime per frame, about 4 degrees at 250 and 60 fps,
        // while the Lerp covers damping × deltaTime of the remaining gap, about a sixth with
        // damping 10.
        transform.rotation = Quaternion.Lerp(transform.rotation, desiredRotation, Time.deltaTime * damping);
    }

    public void Throttle(bool pressed)
    {
        if (!LevelController.Instance.playing) return;
        // In brake mode the throttle input acts exactly like the brake input.
        if (!brake)
        {
            _isBraking = false;
            _isThrottlePressed = pressed;
        }
        else
        {
            _isBraking = true;
            _isBrakePressed = pressed;
        }
    }

    public void Brake(bool pressed)
    {
        // _isBraking stays true until the next Throttle call, so after release Update uses the
        // branch that returns speed to 0 rather than coasting forward.
        _isBraking = true;
        _isBrakePressed = pressed;
    }

    public void Rotate(bool right)
    {
        if (!LevelController.Instance.playing) return;
        DOTween.To(() => _rotSpeed, x => _rotSpeed = x, MaxRotSpeed, 2);
        _isRotating = true;
        _isRotatingRight = right;
        // Seeds the target from the current heading so each press turns from where the car points,
        // not from a stale target.
        desiredRot = transform.eulerAngles.y;
        foreach (var t in Wheels)
        {
            // Only the steerable Wheels turn to ±35 degrees local yaw over one second; AllWheels
            // keep spinning in Update.
            t.transform.DOLocalRotate( right ? new Vector3(0,35,0) : new Vector3(0,-35,0), 1);
        }

    }

    public void StopRotate()
    {
        DOTween.To(() => _rotSpeed, x => _rotSpeed = x, 0, 2);
        _isRotating = false;
        rotateTime = 0;
        // Stops the marchatras sound only if it was started after 0.5 s of steering.
        if (rotateSound) SoundsManager.Instance.StopMarcha();
        rotateSound = false;
        foreach (var t in Wheels)
        {
            // Straightens the steerable wheels over one second.
            t.transform.DOLocalRotate(new Vector3(0,0,0), 1);
        }
    }
    
    public void Boost()
    {
        if (!LevelController.Instance.playing) return;
        boosting = true;
        boostTime = 0;
        // With boostLast 4, speed rises to boostSpeed over 2 seconds, then tweens down to MaxSpeed
        // over 2 more; boosting clears at 4 seconds, restoring the normal clamp.
        DOTween.To(() => MovSpeed, x => MovSpeed = x, boostSpeed, boostLast/2).OnComplete(() =>
        {
            DOTween.To(() => MovSpeed, x => MovSpeed = x, MaxSpeed, boostLast/2);
        });
        // Camera index 2 is left in place; any other current camera pulls back 2.5 local units and
        // returns, each leg taking half of boostLast.
        if (cameraIndex != 2)
        {
            Cameras[cameraIndex].transform.DOLocalMoveZ(Cameras[cameraIndex].transform.localPosition.z - 2.5f, boostLast/2).OnComplete(() =>
            {
                Cameras[cameraIndex].transform.DOLocalMoveZ(Cameras[cameraIndex].transform.localPosition.z + 2.5f, boostLast/2);
            });
        }
        DOVirtual.DelayedCall(boostLast, () =>
        {
            boosting = false;
        });
        
        // The particle object shows for boostLast seconds.
        boostParticle.SetActive(true);
        DOVirtual.DelayedCall(boostLast, () =>
        {
            boostParticle.SetActive(false);
        });
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.boost);
    }
    #endregion

    private void OnCollisionEnter(Collision collision)
    {
        // Hits on Floor- or Trozo-tagged objects, and any hit while boosting, leave speed
        // untouched; every other collision stops the car.
        if (collision.gameObject.tag.Equals("Floor") || collision.gameObject.tag.Equals("Trozo") || boosting)
            return;
        
        MovSpeed = 0;
    }
}
