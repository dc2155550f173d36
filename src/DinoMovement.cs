/*
 * Drives the character it is attached to with the same input-flag scheme as CarMovement: Throttle,
 * Brake, Rotate and StopRotate set flags, Update converts them into a signed MovSpeed clamped to
 * MinSpeed..MaxSpeed, FixedUpdate moves the Rigidbody forward and LateUpdate eases yaw toward a
 * target. An Animator receives the absolute speed every frame, and Bocina and Ataque fire its
 * Rugido and Ataque triggers. There is no boost and no wheel handling.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class DinoMovement : MonoBehaviour
{
    #region PUBLIC
    public float ChangeSpeedRate = 1;
    public float MovSpeed;
    public float MaxSpeed;
    public float MinSpeed;
    private float _changeSpeedRate;
    #endregion

    #region PRIVATE
    private bool _isBraking;
    private bool _isThrottlePressed;
    private bool _isBrakePressed;




    #endregion
    
    #region PUBLIC
    public float MaxRotSpeed;
    private float _rotSpeed;

    public float rotSpeed = 250.0f;
    public float damping = 10.0f;

    public GameObject[] Cameras;
    private int cameraIndex;
    #endregion

    #region PRIVATE
    private bool _isRotating;
    private bool _isRotatingRight;
    #endregion

    #region PRIVATE
    private Rigidbody _rigidbody;
    private bool brake;
    private bool rotateSound;
    private float rotateTime;
    private float desiredRot;
    private Animator animator;


    #endregion

    #region METHODS

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        // Plays the Rugido animation and bocina sound once when the level starts.
        Bocina();
    }

    public void Bocina()
    {
        animator.SetTrigger("Rugido");
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.bocina);
    }

    public void Ataque()
    {
        animator.SetTrigger("Ataque");
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.boost);
    }

    public void SwitchCamera()
    {
        
        Cameras[cameraIndex].SetActive(false);
        cameraIndex++;
        cameraIndex %= Cameras.Length;
        Cameras[cameraIndex].SetActive(true);
    }

    public void Update()
    {
        
        // Set before the playing check, so the Speed parameter reads 0 on the frame after play
        // stops and MovSpeed is zeroed.
        animator.SetFloat("Speed", Mathf.Abs(MovSpeed));
        if (!LevelController.Instance.playing)
        {
            _isThrottlePressed = false;
            _isBrakePressed = false;
            _isRotating = false;
            
            // Zeroing speed here also stops FixedUpdate from moving the Rigidbody.
            MovSpeed = 0;

            return;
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
        

        // Unlike CarMovement the ceiling is always MaxSpeed.
        MovSpeed = Mathf.Clamp(MovSpeed, MinSpeed, MaxSpeed);
        // Example: ChangeSpeedRate 1 and MovSpeed -4 give a rate of 1.8.
        _changeSpeedRate = ChangeSpeedRate + Mathf.Abs(MovSpeed / 5);
        // Throttle mode accelerates while held and coasts down to 0; brake held drives speed into
        // reverse until MinSpeed; brake released raises speed back toward 0 and caps it there,
        // which also drops any forward speed to 0.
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
            MovSpeed = Mathf.Min(0, MovSpeed);
        }
    }

    public void FixedUpdate()
    {
        // Skips MovePosition when stopped.
        if (MovSpeed == 0) return;
        var newPosition = transform.position + transform.forward * MovSpeed * Time.fixedDeltaTime;

        _rigidbody.MovePosition(newPosition);
    }

    public void LateUpdate()
    {
        // Turning is allowed at zero speed, since 0 falls in the forward branch below.
        if (!_isRotating) return;
        if (MovSpeed >= 0)
        {
            if (_isRotatingRight)
                desiredRot += rotSpeed * Time.deltaTime;
            else
                desiredRot -= rotSpeed * Time.deltaTime;
        }
        else
        {
            // When reversing, steering is inverted.
            if (_isRotatingRight)
                desiredRot -= rotSpeed * Time.deltaTime;
            else
                desiredRot += rotSpeed * Time.deltaTime;
        }

        var desiredRotation =
            Quaternion.Euler(transform.eulerAngles.x, desiredRot, transform.eulerAngles.z);
        // Eases a damping × deltaTime share of the gap toward the target yaw each frame, keeping
        // pitch and roll.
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
        // _isBraking stays true until the next Throttle call, so after release Update returns
        // speed to 0.
        _isBraking = true;
        _isBrakePressed = pressed;
    }

    public void Rotate(bool right)
    {
        if (!LevelController.Instance.playing) return;
        DOTween.To(() => _rotSpeed, x => _rotSpeed = x, MaxRotSpeed, 2);
        _isRotating = true;
        _isRotatingRight = right;
        // Seeds the target from the current heading so each press turns from where the character
        // points.
        desiredRot = transform.eulerAngles.y;
    }

    public void StopRotate()
    {
        DOTween.To(() => _rotSpeed, x => _rotSpeed = x, 0, 2);
        _isRotating = false;
        rotateTime = 0;
        // Stops the marchatras sound only if rotateSound is set.
        if (rotateSound) SoundsManager.Instance.StopMarcha();
        rotateSound = false;
    }

    #endregion

    public void Step()
    {
        // Plays the pisadas sound at 0.7 volume.
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.pisadas, 0.7f);
    }
}
