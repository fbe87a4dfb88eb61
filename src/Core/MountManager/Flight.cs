/*
 * Flies a mount by writing its transform directly each frame, not by letting physics move it.
 * UpdateFlight runs a fixed pipeline. Input is read, the sky-piercer (steep climb) and power-dive
 * (steep dive) flags are derived from it, and those flags pick a target velocity. The current
 * velocity eases toward that target, and the body is turned, then moved with collision and ground
 * clamping. Boost energy and animator parameters are updated last. The input flags, current
 * velocity and speed, hover anchor and smoothed heading carry state between steps and between
 * frames, so the call order inside UpdateFlight matters.
 */
using HarmonyLib;
using MagicalMounts.YAML;
using UnityEngine;

namespace MagicalMounts.Core.MountManager;

public class Flight
{
    /// <summary>
    /// Caps the per-frame step and also sets how often ground height is sampled.
    /// </summary>
    private const float GROUND_CHECK_INTERVAL = 0.1f;

    /// <summary>
    /// Shared by every instance and built once, by the first constructor that finds it still zero.
    /// </summary>
    private static int _collisionMask;

    private readonly float _acceleration;
    private readonly float _airDrag;
    private readonly float _altitudeDrift;
    /// <summary>
    /// Keeps 0.05 unless the config supplies a value; fields without an initializer stay 0 when
    /// their config entry is absent.
    /// </summary>
    private readonly float _altitudeLift = 0.05f;
    private readonly Animator _animator;
    private readonly float _ascendSpeed;
    private readonly float _bankAngleMax;
    private readonly float _bankSpeed;
    /// <summary>
    /// Replaced by the mount's capsule radius when one exists.
    /// </summary>
    private readonly float _collisionRadius = 0.5f;
    private readonly float _deceleration;
    private readonly float _descendSpeed;
    private readonly float _groundClearance;
    private readonly float _minAltitude;
    private readonly float _minSpeed;

    private readonly float _pitchAngleMax;

    private readonly float _pitchSpeed;
    private readonly float _powerDiveMultiplier;
    private readonly float _powerDivePitch;
    private readonly Rigidbody _rigidbody;
    private readonly float _skyPiercerMultiplier;
    private readonly float _skyPiercerPitch;
    private readonly Transform _transform;
    private readonly float _turnSpeed;

    private readonly float _yawSpeed;
    private bool _animatorParamsChecked;
    private bool _autoRunEnabled;

    /// <summary>
    /// Ranges from 0 to 1. It starts full and is refilled by Stop.
    /// </summary>
    private float _boostEnergy = 1f;
    private float _cachedGroundHeight;
    private bool _cameraUnlocked;
    private float _currentBankAngle;
    private float _currentPitchAngle;

    private float _currentSpeed;

    private Vector3 _currentVelocity = Vector3.zero;
    private float _groundCheckTimer;
    private bool _hasAnimatorParams;

    /// <summary>
    /// Position pinned while hovering, captured on the first frame of each hover.
    /// </summary>
    private Vector3 _hoverPosition = Vector3.zero;

    private bool _inputAscend;
    private bool _inputDescend;
    private bool _inputForward;
    private bool _inputLeft;
    private bool _inputRight;
    private bool _inputSprint;

    private bool _isHovering;
    private bool _isPowerDiving;
    private bool _isSkyPiercing;
    private float _maxSpeed;
    private float _sprintMultiplier;
    /// <summary>
    /// Horizontal heading that eases toward the camera. It drives both flight direction and the
    /// final facing.
    /// </summary>
    private Vector3 _smoothedForward = Vector3.forward;
    private float _tiltReturnSmoothTime;

    public Flight(Transform transform, Rigidbody rigidbody, Animator animator, MountConfig config)
    {
        _transform = transform;
        _rigidbody = rigidbody;
        _animator = animator;

        // Gravity off, huge damping and all axes frozen keep the physics engine from moving or
        // turning the body; only SyncRigidbody places it.
        if (_rigidbody != null)
        {
            _rigidbody.useGravity = false;
            _rigidbody.isKinematic = false;
            _rigidbody.linearDamping = 1000f;
            _rigidbody.angularDamping = 1000f;
            _rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }

        var capsule = transform.GetComponent<CapsuleCollider>();
        if (capsule != null) _collisionRadius = capsule.radius;

        if (_collisionMask == 0)
            _collisionMask = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "terrain", "blocker");

        if (config != null)
        {
            if (config.FlightMinAltitude.HasValue) _minAltitude = config.FlightMinAltitude.Value;
            if (config.FlightGroundClearance.HasValue) _groundClearance = config.FlightGroundClearance.Value;
            if (config.FlightAltitudeDrift.HasValue) _altitudeDrift = config.FlightAltitudeDrift.Value;
            if (config.FlightAltitudeLift.HasValue) _altitudeLift = config.FlightAltitudeLift.Value;
            if (config.FlightAscendSpeed.HasValue) _ascendSpeed = config.FlightAscendSpeed.Value;
            if (config.FlightDescendSpeed.HasValue) _descendSpeed = config.FlightDescendSpeed.Value;
            if (config.FlightSprintMultiplier.HasValue) _sprintMultiplier = config.FlightSprintMultiplier.Value;
            if (config.FlightSkyPiercerMultiplier.HasValue) _skyPiercerMultiplier = config.FlightSkyPiercerMultiplier.Value;
            if (config.FlightPowerDiveMultiplier.HasValue) _powerDiveMultiplier = config.FlightPowerDiveMultiplier.Value;
            if (config.FlightMaxSpeed.HasValue) _maxSpeed = config.FlightMaxSpeed.Value;
            if (config.FlightMinSpeed.HasValue) _minSpeed = config.FlightMinSpeed.Value;
            if (config.FlightTurnSpeed.HasValue) _turnSpeed = config.FlightTurnSpeed.Value;
            if (config.FlightAcceleration.HasValue) _acceleration = config.FlightAcceleration.Value;
            if (config.FlightDeceleration.HasValue) _deceleration = config.FlightDeceleration.Value;
            if (config.FlightAirDrag.HasValue) _airDrag = config.FlightAirDrag.Value;
            if (config.FlightBankAngleMax.HasValue) _bankAngleMax = config.FlightBankAngleMax.Value;
            if (config.FlightBankSpeed.HasValue) _bankSpeed = config.FlightBankSpeed.Value;
            if (config.FlightPitchAngleMax.HasValue) _pitchAngleMax = config.FlightPitchAngleMax.Value;
            if (config.FlightPitchSpeed.HasValue) _pitchSpeed = config.FlightPitchSpeed.Value;
            if (config.FlightYawSpeed.HasValue) _yawSpeed = config.FlightYawSpeed.Value;
            if (config.FlightSkyPiercerPitch.HasValue) _skyPiercerPitch = config.FlightSkyPiercerPitch.Value;
            if (config.FlightPowerDivePitch.HasValue) _powerDivePitch = config.FlightPowerDivePitch.Value;
            if (config.TiltReturnSmoothTime.HasValue) _tiltReturnSmoothTime = config.TiltReturnSmoothTime.Value;
        }

        // Seeds the heading from the current facing so the first frames do not swing toward world
        // forward.
        _smoothedForward = transform.forward;
    }

    public Vector3 CurrentVelocity => _currentVelocity;

    public void UpdateFlight(float deltaTime)
    {
        // A long frame of 0.5 s is treated as 0.1 s, so a stall cannot throw the mount far in one
        // step.
        deltaTime = Mathf.Min(deltaTime, GROUND_CHECK_INTERVAL);

        ReadInput();

        // GameCamera.instance is dereferenced here, so a camera must exist before any update.
        var cameraForward = GameCamera.instance.transform.forward;

        // The maneuver flags must be set before the target velocity is built, and physics must run
        // before rotation and movement, which read its velocity, speed and hover flag.
        DetectSpecialManeuvers();
        var targetVelocity = CalculateTargetVelocity(cameraForward, deltaTime);
        ApplyPhysics(targetVelocity, deltaTime);
        ApplyRotation(cameraForward, deltaTime);
        ApplyMovement(deltaTime);
        UpdateBoostEnergy(deltaTime);
        SyncAnimations();
    }

    private void ReadInput()
    {
        // The stick Y is read with the inverted flag set, so pushing it forward gives a value
        // below -0.1.
        _inputForward = ZInput.GetButton("Forward") || ZInput.GetJoyLeftStickY(true) < -0.1f;
        _inputLeft = ZInput.GetButton("Left") || ZInput.GetJoyLeftStickX(false) < -0.1f;
        _inputRight = ZInput.GetButton("Right") || ZInput.GetJoyLeftStickX(false) > 0.1f;
        var ascendKey = Registration.Config.AscendKey?.Value.MainKey ?? KeyCode.Space;
        var descendKey = Registration.Config.DescendKey?.Value.MainKey ?? KeyCode.LeftControl;
        _inputAscend = ZInput.GetKey(ascendKey, true);
        _inputDescend = ZInput.GetKey(descendKey, true);
        _inputSprint = ZInput.GetButton("Run") || ZInput.GetButton("JoyRun");

        var autoRunKey = Registration.Config.AutoRunKey?.Value.MainKey ?? KeyCode.R;
        // A key-down edge, not a held key. The first press turns auto-run on with the camera
        // locked, and later presses only toggle the camera lock.
        if (Input.GetKeyDown(autoRunKey))
        {
            if (!_autoRunEnabled)
            {
                _autoRunEnabled = true;
                _cameraUnlocked = false;
            }
            else
            {
                _cameraUnlocked = !_cameraUnlocked;
            }
        }

        // Holding Backward is the only way shown here to leave auto-run; it also relocks the
        // camera.
        if (ZInput.GetButton("Backward") && _autoRunEnabled)
        {
            _autoRunEnabled = false;
            _cameraUnlocked = false;
        }

        // Auto-run acts as held Forward plus Run, so it always flies at sprint speed.
        if (_autoRunEnabled)
        {
            _inputForward = true;
            _inputSprint = true;
        }
    }

    private void DetectSpecialManeuvers()
    {
        // Pressing ascend and descend together gives neither maneuver.
        _isSkyPiercing = _inputSprint && _inputForward && _inputAscend && !_inputDescend;
        _isPowerDiving = _inputSprint && _inputForward && _inputDescend && !_inputAscend;
    }

    private Vector3 CalculateTargetVelocity(Vector3 cameraForward, float deltaTime)
    {
        var ascendDescendMul = Registration.Config.AscendDescendSpeed?.Value ?? 1f;
        var targetDirection = Vector3.zero;
        float speed = 0;

        // Forward input decides between cruising along the heading and pure vertical movement.
        var isHorizontalFlight = _inputForward;
        var hasAscendDescendInput = _inputAscend || _inputDescend;

        if (_inputForward)
        {
            // With auto-run on and the camera unlocked, the heading is frozen, so the rider can
            // look around without steering.
            if (_autoRunEnabled && _cameraUnlocked)
            {
                // Free camera: maintain current heading
                targetDirection = _smoothedForward;
            }
            else
            {
                var horizontal = cameraForward;
                horizontal.y = 0f;
                // A camera looking almost straight up or down has no usable horizontal part, and
                // the heading is then left as it was.
                if (horizontal.sqrMagnitude > 0.01f)
                {
                    horizontal.Normalize();
                    // Slerp clamps its factor to 1, so turnSpeed × deltaTime of 1 or more snaps
                    // the heading to the camera at once.
                    _smoothedForward = Vector3.Slerp(_smoothedForward, horizontal, _turnSpeed * deltaTime);
                }

                // Example: heading (0,0,1), drift 0 and lift 0.05 give (0,0.05,1), about 2.9°
                // upward once normalized.
                targetDirection = _smoothedForward + Vector3.down * _altitudeDrift + Vector3.up * _altitudeLift;
            }

            // Cruise speed is _minSpeed; Run raises it to _maxSpeed.
            speed = _inputSprint ? _maxSpeed : _minSpeed;
        }

        if (_isSkyPiercing || _isPowerDiving)
        {
            var cameraHorizontal = cameraForward;
            cameraHorizontal.y = 0f;
            if (cameraHorizontal.sqrMagnitude > 0.01f)
            {
                cameraHorizontal.Normalize();
                // Maneuvers steer at a fixed rate of 3 per second, even while the auto-run camera
                // is unlocked.
                _smoothedForward =
                    Vector3.Slerp(_smoothedForward, cameraHorizontal, deltaTime * 3f);
            }

            if (_isSkyPiercing)
            {
                targetDirection = Vector3.up + _smoothedForward * 0.3f;
                // Example: maxSpeed 20, multiplier 1.5 and an ascend/descend setting of 1 give 30.
                speed = _maxSpeed * _skyPiercerMultiplier * ascendDescendMul;
            }
            else
            {
                targetDirection = Vector3.down + _smoothedForward * 0.5f;
                speed = _maxSpeed * _powerDiveMultiplier * ascendDescendMul;
            }
        }
        else if (_inputAscend)
        {
            // While moving forward, ascend only tilts the path upward at cruise speed; without
            // forward it becomes a near-vertical climb at _ascendSpeed.
            targetDirection += Vector3.up * 0.6f;
            if (!isHorizontalFlight)
            {
                targetDirection = Vector3.up + _smoothedForward * 0.2f;
                speed = _ascendSpeed;
            }
        }
        else if (_inputDescend)
        {
            targetDirection += Vector3.down * 0.6f;
            if (!isHorizontalFlight)
            {
                targetDirection = Vector3.down + _smoothedForward * 0.3f;
                speed = _descendSpeed;
            }
        }

        // No movement input gives a zero velocity, which ApplyPhysics turns into a hover.
        if (!isHorizontalFlight && !hasAscendDescendInput)
        {
            targetDirection = _smoothedForward;
            speed = 0f;
        }

        // A near-zero direction is left unnormalized so it is not inflated into an arbitrary unit
        // vector.
        if (targetDirection.sqrMagnitude > 0.01f)
        {
            targetDirection.Normalize();
        }

        return targetDirection * speed;
    }

    private void ApplyPhysics(Vector3 targetVelocity, float deltaTime)
    {
        // Below the threshold the mount halts at once instead of easing down. The hover anchor is
        // taken only on the frame hovering begins.
        if (targetVelocity.sqrMagnitude < 0.001f)
        {
            _currentVelocity = Vector3.zero;
            _currentSpeed = 0f;
            if (!_isHovering)
            {
                _hoverPosition = _transform.position;
                _isHovering = true;
            }
        }
        else
        {
            _isHovering = false;
            var accelMultiplier = _isSkyPiercing || _isPowerDiving ? 1.5f : 1.0f;
            // Acceleration applies when the target is faster than the current velocity, and
            // deceleration otherwise; maneuvers accelerate 1.5 times as hard.
            var accelRate = targetVelocity.magnitude > _currentVelocity.magnitude
                ? _acceleration * accelMultiplier
                : _deceleration;
            // Example: acceleration 2 at 0.02 s moves the velocity 4% of the way to the target
            // this frame.
            _currentVelocity = Vector3.Lerp(_currentVelocity, targetVelocity, accelRate * deltaTime);

            var dragMultiplier = _isPowerDiving ? 0.3f : 1f;
            // Example: airDrag 0.5 at 0.02 s scales velocity by 0.99. A power dive cuts that loss
            // to 30%.
            _currentVelocity *= (1f - _airDrag * dragMultiplier * deltaTime);
            _currentSpeed = _currentVelocity.magnitude;
        }
    }

    private void UpdateBoostEnergy(float deltaTime)
    {
        if (_isSkyPiercing || _isPowerDiving)
        {
            // Drains from full in about 3.3 s during a maneuver and refills from empty in 5 s
            // otherwise.
            _boostEnergy -= deltaTime * 0.3f;
            _boostEnergy = Mathf.Max(_boostEnergy, 0f);
        }
        else
        {
            _boostEnergy += deltaTime * 0.2f;
            _boostEnergy = Mathf.Min(_boostEnergy, 1f);
        }
    }

    private void ApplyRotation(Vector3 cameraForward, float deltaTime)
    {
        var velocityHorizontal = _currentVelocity;
        velocityHorizontal.y = 0f;

        // Face the direction of travel.
        if (velocityHorizontal.sqrMagnitude > 0.1f)
        {
            // Turns the body toward horizontal travel; the rotation written at the end of this
            // method replaces it whenever the heading is non-zero.
            var lookRotation = Quaternion.LookRotation(velocityHorizontal);
            _transform.rotation = Quaternion.Slerp(_transform.rotation, lookRotation, _yawSpeed * deltaTime);
        }

        // Bank into turns.
        var targetBank = 0f;
        // Banking happens only in steered forward flight above cruise speed.
        var isFreeTurning = _inputForward && _currentSpeed > _minSpeed &&
                            !(_autoRunEnabled && _cameraUnlocked);
        if (isFreeTurning)
        {
            var horizontal = _smoothedForward;
            horizontal.y = 0f;
            if (horizontal.sqrMagnitude > 0.01f) horizontal.Normalize();

            var cameraHorizontal = cameraForward;
            cameraHorizontal.y = 0f;
            if (cameraHorizontal.sqrMagnitude > 0.01f) cameraHorizontal.Normalize();

            // Example: a camera 30° to the right of the heading gives +30, so the target bank is
            // -24, within ±_bankAngleMax.
            var turnAngle = Vector3.SignedAngle(horizontal, cameraHorizontal, Vector3.up);
            targetBank = Mathf.Clamp(-turnAngle * 0.8f, -_bankAngleMax, _bankAngleMax);
        }

        _currentBankAngle = Mathf.Lerp(_currentBankAngle, targetBank, _bankSpeed * deltaTime);

        var targetPitch = 0f;
        if (_isSkyPiercing)
        {
            targetPitch = _skyPiercerPitch;
        }
        else if (_isPowerDiving)
        {
            targetPitch = _powerDivePitch;
        }
        else if (_currentSpeed > _minSpeed)
        {
            // Example: climbing at half of _maxSpeed gives -30, a nose-up pitch in Unity's X
            // rotation, clamped to ±_pitchAngleMax.
            var verticalRatio = _currentVelocity.y / _maxSpeed;
            targetPitch = Mathf.Clamp(-verticalRatio * 60f, -_pitchAngleMax, _pitchAngleMax);
        }

        _currentPitchAngle = Mathf.Lerp(_currentPitchAngle, targetPitch, _pitchSpeed * deltaTime);

        if (_smoothedForward.sqrMagnitude > 0.01f)
        {
            // The final facing is heading, then pitch, then bank, each applied in the body's local
            // frame.
            var rotation = Quaternion.LookRotation(_smoothedForward, Vector3.up);
            rotation *= Quaternion.Euler(_currentPitchAngle, 0f, 0f);
            rotation *= Quaternion.Euler(0f, 0f, _currentBankAngle);
            _transform.rotation = rotation;
        }
    }

    private void ApplyMovement(float deltaTime)
    {
        // A hover re-pins the anchor every frame, so drift cannot build up.
        if (_isHovering)
        {
            _transform.position = _hoverPosition;
            SyncRigidbody();
        }
        else
        {
            var currentPos = _transform.position;
            var moveDelta = _currentVelocity * deltaTime;
            var targetPos = currentPos + moveDelta;

            var moveMag = moveDelta.magnitude;
            if (moveMag > 0.001f)
            {
                var moveDir = moveDelta / moveMag;
                // The cast reaches one radius past the move so a surface just beyond the step
                // still counts as a hit.
                if (Physics.SphereCast(currentPos, _collisionRadius, moveDir, out var hit,
                        moveMag + _collisionRadius, _collisionMask))
                {
                    // Stops half a radius short of the hit, never past this step's move, and
                    // drops all velocity. A hit closer than that leaves the mount in place.
                    var safeDist = Mathf.Clamp(hit.distance - _collisionRadius * 0.5f, 0f, moveMag);
                    targetPos = currentPos + moveDir * safeDist;
                    _currentVelocity = Vector3.zero;
                    _currentSpeed = 0f;
                }
            }

            // Each floor clamp keeps any upward velocity but cancels downward velocity, so the
            // mount does not keep pushing into the floor.
            if (targetPos.y < _minAltitude)
            {
                targetPos.y = _minAltitude;
                _currentVelocity.y = Mathf.Max(_currentVelocity.y, 0f);
            }

            _groundCheckTimer += deltaTime;
            // Ground height is sampled about every 0.1 s, not each frame. Until the first sample,
            // the cached height is 0.
            if (_groundCheckTimer >= GROUND_CHECK_INTERVAL)
            {
                _cachedGroundHeight = ZoneSystem.instance.GetGroundHeight(targetPos);
                _groundCheckTimer = 0f;
            }

            // Ground clearance is checked after the minimum altitude, so the higher of the two
            // floors wins.
            var minFlightHeight = _cachedGroundHeight + _groundClearance;
            if (targetPos.y < minFlightHeight)
            {
                targetPos.y = minFlightHeight;
                _currentVelocity.y = Mathf.Max(_currentVelocity.y, 0f);
            }

            _transform.position = targetPos;
            SyncRigidbody();
        }
    }

    private void SyncRigidbody()
    {
        // Matches the body to the transform and zeroes its velocities, so physics adds no motion
        // of its own.
        if (_rigidbody == null) return;
        _rigidbody.position = _transform.position;
        _rigidbody.rotation = _transform.rotation;
        _rigidbody.linearVelocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
    }

    private void SyncAnimations()
    {
        if (_animator == null) return;

        // The parameter scan runs only once. If any one of the three names is found, all five
        // parameters are set, even if some are missing.
        if (!_animatorParamsChecked)
        {
            _animatorParamsChecked = true;
            foreach (var param in _animator.parameters)
                if (param.name == "flySpeed" || param.name == "speed" || param.name == "flying")
                {
                    _hasAnimatorParams = true;
                    break;
                }
        }

        if (!_hasAnimatorParams) return;

        // The first match wins: sky-piercer, dive, ascend, slow or descending, then sprint;
        // anything else plays at 1.
        var animSpeed = 1f;
        if (_isSkyPiercing)
            animSpeed = 2.0f;
        else if (_isPowerDiving)
            animSpeed = 0.2f;
        else if (_inputAscend)
            animSpeed = 1.5f;
        else if (_inputDescend || _currentSpeed < _minSpeed)
            animSpeed = 0.4f;
        else if (_inputSprint)
            animSpeed = 1.4f;

        _animator.SetFloat("flySpeed", animSpeed);
        // This is the speed as a fraction of _maxSpeed, where 1 means full sprint speed.
        _animator.SetFloat("speed", _currentSpeed / _maxSpeed);
        _animator.SetBool("flying", true);
        _animator.SetBool("ascending", _inputAscend || _isSkyPiercing);
        _animator.SetBool("descending", _inputDescend || _isPowerDiving);
    }

    public float GetCurrentSpeed()
    {
        return _currentSpeed;
    }

    public float GetAltitude()
    {
        return _transform.position.y;
    }

    public float GetBoostEnergy()
    {
        return _boostEnergy;
    }

    public bool IsStalling()
    {
        return false;
    }

    public bool IsSkyPiercing()
    {
        return _isSkyPiercing;
    }

    public bool IsPowerDiving()
    {
        return _isPowerDiving;
    }

    public void Stop()
    {
        // Auto-run and the heading are left as they were. Hovering ends, so the next hover
        // anchors where the mount is then.
        _isHovering = false;
        _currentVelocity = Vector3.zero;
        _currentSpeed = 0f;
        _currentBankAngle = 0f;
        _currentPitchAngle = 0f;
        _boostEnergy = 1f;
        _isSkyPiercing = false;
        _isPowerDiving = false;
    }

    public void SetMaxSpeed(float speed)
    {
        // A value of zero or below falls back to 10; for example, -5 becomes 10.
        _maxSpeed = speed > 0f ? speed : 10f;
    }
}
