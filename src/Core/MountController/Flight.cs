using System;
using BepInEx.Configuration;
using MagicalMounts.YAML;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MagicalMounts.Core.MountController
{
    /// <summary>
    /// Controls one ridden character in flight. It holds that character for its whole life and
    /// reads input every frame. It hands the caller a ride direction, a speed tier and climb/dive
    /// flags, writes pitch and roll onto the character's transform, and scales and restores the
    /// character's m_flyFastSpeed.
    /// </summary>
    public class Flight
    {
        private readonly Character _character;
        private readonly float _originalFlyFastSpeed;
        private float _acceleration;
        private float _airDrag;
        private readonly float _altitudeLift = 0.05f;

        private float _altitudeDrift;

        // Flight physics constants
        private float _ascendSpeed;

        // Pitch and roll configuration
        private float _bankAngleMax = 30f;
        private float _bankSpeed = 2f;

        // Boost energy system for special maneuvers
        private float _boostEnergy = 1f;
        private GameCamera _cachedGameCamera;
        private Vector3 _currentVelocity = Vector3.zero;
        private float _currentPitch;
        private float _currentRoll;
        private float _currentSpeed;
        private float _deceleration;
        private float _descendSpeed;
        private bool _flySpeedModified;
        private float _groundClearance;
        private bool _inputAscend;
        private bool _inputDescend;

        // Input state
        private bool _inputForward;
        private bool _inputLeft;
        private bool _inputRight;
        private bool _inputSprint;
        private bool _isAscending;

        // Flight state
        private bool _isDescending;
        private bool _isPowerDiving;
        private bool _isSkyPiercing;
        private Vector3 _lastPosition = Vector3.zero;
        private float _maxSpeed;

        // Speed
        private float _minAltitude;
        private float _minSpeed;
        private float _pitchAngleMax = 45f;
        private float _pitchSpeed = 2f;
        private float _pitchVelocity = 0f; // For SmoothDamp
        private float _powerDiveMultiplier;

        // Special maneuver pitches
        private float _powerDivePitch = 80f;
        private Vector3 _rideDirection;
        private float _rollVelocity = 0f; // For SmoothDamp
        private Sadle _sadle;
        private float _skyPiercerMultiplier;
        private float _skyPiercerPitch = -80f;
        private Sadle.Speed _speed;

        // Cruise power system
        private float _sprintMultiplier;

        // Tilt reset smoothing
        private float _tiltReturnSmoothTime;

        // World-space lock: Track FORWARD based on aim, then FREEZE it
        private Vector3 _smoothedForward = Vector3.forward;
        private float _yawSpeed = 2f;

        /// <summary>
        /// Fields with no initializer and no configured value stay at zero, for example
        /// _tiltReturnSmoothTime and _sprintMultiplier. With a null character the fly-fast baseline
        /// stays 0, so the sprint multiplier is never applied.
        /// </summary>
        public Flight(Character character, Sadle sadle, CreatureConfig creatureConfig, MountConfig mountConfig = null)
        {
            _character = character;
            _sadle = sadle;

            // Initialize values from creature config but allow per-mount override
            if (creatureConfig != null)
            {
                // Creature values are applied first so the mount block below can override them
                // field by field. A field that only the creature sets keeps the creature value.
                if (creatureConfig.FlightMinAltitude.HasValue) _minAltitude = creatureConfig.FlightMinAltitude.Value;
                if (creatureConfig.FlightGroundClearance.HasValue)
                    _groundClearance = creatureConfig.FlightGroundClearance.Value;
                if (creatureConfig.FlightAltitudeDrift.HasValue)
                    _altitudeDrift = creatureConfig.FlightAltitudeDrift.Value;
                if (creatureConfig.FlightAltitudeLift.HasValue)
                    _altitudeLift = creatureConfig.FlightAltitudeLift.Value;
                if (creatureConfig.FlightAscendSpeed.HasValue) _ascendSpeed = creatureConfig.FlightAscendSpeed.Value;
                if (creatureConfig.FlightDescendSpeed.HasValue)
                    _descendSpeed = creatureConfig.FlightDescendSpeed.Value;
                if (creatureConfig.FlightSprintMultiplier.HasValue)
                    _sprintMultiplier = creatureConfig.FlightSprintMultiplier.Value;
                if (creatureConfig.FlightSkyPiercerMultiplier.HasValue)
                    _skyPiercerMultiplier = creatureConfig.FlightSkyPiercerMultiplier.Value;
                if (creatureConfig.FlightPowerDiveMultiplier.HasValue)
                    _powerDiveMultiplier = creatureConfig.FlightPowerDiveMultiplier.Value;
                if (creatureConfig.FlightMaxSpeed.HasValue) _maxSpeed = creatureConfig.FlightMaxSpeed.Value;
                if (creatureConfig.FlightMinSpeed.HasValue) _minSpeed = creatureConfig.FlightMinSpeed.Value;
                if (creatureConfig.FlightAcceleration.HasValue)
                    _acceleration = creatureConfig.FlightAcceleration.Value;
                if (creatureConfig.FlightDeceleration.HasValue)
                    _deceleration = creatureConfig.FlightDeceleration.Value;
                if (creatureConfig.FlightAirDrag.HasValue) _airDrag = creatureConfig.FlightAirDrag.Value;
                if (creatureConfig.FlightBankAngleMax.HasValue) _bankAngleMax = creatureConfig.FlightBankAngleMax.Value;
                if (creatureConfig.FlightBankSpeed.HasValue) _bankSpeed = creatureConfig.FlightBankSpeed.Value;
                if (creatureConfig.FlightPitchAngleMax.HasValue)
                    _pitchAngleMax = creatureConfig.FlightPitchAngleMax.Value;
                if (creatureConfig.FlightPitchSpeed.HasValue) _pitchSpeed = creatureConfig.FlightPitchSpeed.Value;
                if (creatureConfig.FlightYawSpeed.HasValue) _yawSpeed = creatureConfig.FlightYawSpeed.Value;
                if (creatureConfig.FlightSkyPiercerPitch.HasValue)
                    _skyPiercerPitch = creatureConfig.FlightSkyPiercerPitch.Value;
                if (creatureConfig.FlightPowerDivePitch.HasValue)
                    _powerDivePitch = creatureConfig.FlightPowerDivePitch.Value;
                if (creatureConfig.TiltReturnSmoothTime.HasValue)
                    _tiltReturnSmoothTime = creatureConfig.TiltReturnSmoothTime.Value;
            }

            // Override with mount-specific settings if provided
            if (mountConfig != null)
            {
                if (mountConfig.FlightMinAltitude.HasValue) _minAltitude = mountConfig.FlightMinAltitude.Value;
                if (mountConfig.FlightGroundClearance.HasValue)
                    _groundClearance = mountConfig.FlightGroundClearance.Value;
                if (mountConfig.FlightAltitudeDrift.HasValue) _altitudeDrift = mountConfig.FlightAltitudeDrift.Value;
                if (mountConfig.FlightAltitudeLift.HasValue) _altitudeLift = mountConfig.FlightAltitudeLift.Value;
                if (mountConfig.FlightAscendSpeed.HasValue) _ascendSpeed = mountConfig.FlightAscendSpeed.Value;
                if (mountConfig.FlightDescendSpeed.HasValue) _descendSpeed = mountConfig.FlightDescendSpeed.Value;
                if (mountConfig.FlightSprintMultiplier.HasValue)
                    _sprintMultiplier = mountConfig.FlightSprintMultiplier.Value;
                if (mountConfig.FlightSkyPiercerMultiplier.HasValue)
                    _skyPiercerMultiplier = mountConfig.FlightSkyPiercerMultiplier.Value;
                if (mountConfig.FlightPowerDiveMultiplier.HasValue)
                    _powerDiveMultiplier = mountConfig.FlightPowerDiveMultiplier.Value;
                if (mountConfig.FlightMaxSpeed.HasValue) _maxSpeed = mountConfig.FlightMaxSpeed.Value;
                if (mountConfig.FlightMinSpeed.HasValue) _minSpeed = mountConfig.FlightMinSpeed.Value;
                if (mountConfig.FlightAcceleration.HasValue) _acceleration = mountConfig.FlightAcceleration.Value;
                if (mountConfig.FlightDeceleration.HasValue) _deceleration = mountConfig.FlightDeceleration.Value;
                if (mountConfig.FlightAirDrag.HasValue) _airDrag = mountConfig.FlightAirDrag.Value;
                if (mountConfig.FlightBankAngleMax.HasValue) _bankAngleMax = mountConfig.FlightBankAngleMax.Value;
                if (mountConfig.FlightBankSpeed.HasValue) _bankSpeed = mountConfig.FlightBankSpeed.Value;
                if (mountConfig.FlightPitchAngleMax.HasValue)
                    _pitchAngleMax = mountConfig.FlightPitchAngleMax.Value;
                if (mountConfig.FlightPitchSpeed.HasValue) _pitchSpeed = mountConfig.FlightPitchSpeed.Value;
                if (mountConfig.FlightYawSpeed.HasValue) _yawSpeed = mountConfig.FlightYawSpeed.Value;
                if (mountConfig.FlightSkyPiercerPitch.HasValue)
                    _skyPiercerPitch = mountConfig.FlightSkyPiercerPitch.Value;
                if (mountConfig.FlightPowerDivePitch.HasValue)
                    _powerDivePitch = mountConfig.FlightPowerDivePitch.Value;
                if (mountConfig.TiltReturnSmoothTime.HasValue)
                    _tiltReturnSmoothTime = mountConfig.TiltReturnSmoothTime.Value;
            }

            // Initialize flight state with current camera/character direction
            if (character != null)
            {
                // Seeds the heading so the first frame already has a non-zero direction before any
                // camera has been read.
                _smoothedForward = character.transform.forward;
                _lastPosition = character.transform.position;
                // Captured once, because the field is readonly. Every later scaling starts from
                // this value, so repeated sprint frames never compound.
                _originalFlyFastSpeed = character.m_flyFastSpeed;
            }
        }

        // Auto-run state (tap-based engagement)
        public static bool IsAutoRunEnabled { get; private set; }
        /// <summary>
        /// Both flags are static, so all Flight instances share them. Stop on any instance clears
        /// them for every mount.
        /// </summary>
        public static bool IsCameraUnlocked { get; private set; }

        /// <summary>
        /// Toggle auto-run mode (called on AutoRun key press)
        /// Tap once = engage, tap again = toggle camera lock
        /// </summary>
        public static void ToggleAutoRun()
        {
            // The first tap engages auto-run with the camera locked. Later taps only flip the
            // camera lock and never turn auto-run off. Turning it off takes DisableAutoRun, Stop,
            // or a Backward press in ReadInput.
            if (!IsAutoRunEnabled)
            {
                IsAutoRunEnabled = true;
                IsCameraUnlocked = false; // Start with locked camera
            }
            else
            {
                IsCameraUnlocked = !IsCameraUnlocked;
            }
        }

        /// <summary>
        /// Disable auto-run mode (called on W key, Backward, or mount dismount)
        /// </summary>
        public static void DisableAutoRun()
        {
            IsAutoRunEnabled = false;
            IsCameraUnlocked = false;
        }

        /// <summary>
        /// Update configuration at runtime
        /// </summary>
        public void UpdateConfig(CreatureConfig config)
        {
            // Only values present in the config overwrite fields. Absent values keep whatever is
            // current rather than going back to defaults. _altitudeLift is readonly, so only the
            // constructor can set it.
            if (config == null) return;

            if (config.FlightMinAltitude.HasValue) _minAltitude = config.FlightMinAltitude.Value;
            if (config.FlightGroundClearance.HasValue) _groundClearance = config.FlightGroundClearance.Value;
            if (config.FlightAscendSpeed.HasValue) _ascendSpeed = config.FlightAscendSpeed.Value;
            if (config.FlightDescendSpeed.HasValue) _descendSpeed = config.FlightDescendSpeed.Value;
            if (config.FlightSprintMultiplier.HasValue) _sprintMultiplier = config.FlightSprintMultiplier.Value;
            if (config.FlightSkyPiercerMultiplier.HasValue)
                _skyPiercerMultiplier = config.FlightSkyPiercerMultiplier.Value;
            if (config.FlightPowerDiveMultiplier.HasValue) _powerDiveMultiplier = config.FlightPowerDiveMultiplier.Value;
            if (config.FlightMaxSpeed.HasValue) _maxSpeed = config.FlightMaxSpeed.Value;
            if (config.FlightMinSpeed.HasValue) _minSpeed = config.FlightMinSpeed.Value;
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

        /// <summary>
        /// Update configuration from MountConfig (mount-specific overrides)
        /// </summary>
        public void UpdateConfig(MountConfig config)
        {
            // To reproduce the constructor's precedence, call this after the CreatureConfig
            // overload. In the reverse order the creature values win.
            if (config == null) return;

            if (config.FlightMinAltitude.HasValue) _minAltitude = config.FlightMinAltitude.Value;
            if (config.FlightGroundClearance.HasValue) _groundClearance = config.FlightGroundClearance.Value;
            if (config.FlightAscendSpeed.HasValue) _ascendSpeed = config.FlightAscendSpeed.Value;
            if (config.FlightDescendSpeed.HasValue) _descendSpeed = config.FlightDescendSpeed.Value;
            if (config.FlightSprintMultiplier.HasValue) _sprintMultiplier = config.FlightSprintMultiplier.Value;
            if (config.FlightSkyPiercerMultiplier.HasValue)
                _skyPiercerMultiplier = config.FlightSkyPiercerMultiplier.Value;
            if (config.FlightPowerDiveMultiplier.HasValue) _powerDiveMultiplier = config.FlightPowerDiveMultiplier.Value;
            if (config.FlightMaxSpeed.HasValue) _maxSpeed = config.FlightMaxSpeed.Value;
            if (config.FlightMinSpeed.HasValue) _minSpeed = config.FlightMinSpeed.Value;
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

        /// <summary>
        /// Main flight update loop - replaces vanilla physics
        /// </summary>
        public void UpdateFlight(float deltaTime, Vector3 lookDir, bool run, bool block, out Vector3 rideDir,
            out Sadle.Speed speed, out bool isAscending, out bool isDescending)
        {
            // Caps one step at 0.1 s. A 0.5 s hitch then drains at most 0.03 boost energy and
            // regenerates at most 0.02.
            deltaTime = Mathf.Min(deltaTime, 0.1f);

            // Read input
            ReadInput();

            // Get camera reference for raw space-based control (cached)
            if (_cachedGameCamera == null || _cachedGameCamera != GameCamera.instance)
                _cachedGameCamera = GameCamera.instance;
            // Without a camera the heading falls back to world forward. The steps below run in
            // order: inputs, then maneuver flags built from them, then a direction that uses those
            // flags and updates boost energy, then tilt, which reads the flags and auto-run state.
            Vector3 cameraForward = _cachedGameCamera?.transform.forward ?? Vector3.forward;

            // Detect special maneuvers
            DetectSpecialManeuvers();

            // Calculate flight direction
            CalculateFlightDirection(cameraForward, lookDir, deltaTime);

            // Apply sprint multiplier to character (if not sprinting)
            ApplySprintMultiplier();

            // Apply tilt effects
            ApplyTilt(deltaTime, cameraForward);

            // Set output values
            rideDir = _rideDirection;
            speed = _speed;
            isAscending = _isAscending;
            isDescending = _isDescending;
        }

        /// <summary>
        /// Read input from keyboard and gamepad
        /// </summary>
        private void ReadInput()
        {
            // Forward movement (W key or gamepad stick)
            _inputForward = ZInput.GetButton("Forward") || ZInput.GetJoyLeftStickY(true) < -0.1f;

            // Left/Right for banking (future feature)
            _inputLeft = ZInput.GetButton("Left") || ZInput.GetJoyLeftStickX(false) < -0.1f;
            // Stick values within ±0.1 of centre are ignored, so small stick drift does not
            // register as a turn.
            _inputRight = ZInput.GetButton("Right") || ZInput.GetJoyLeftStickX(false) > 0.1f;

            // Vertical movement - use config values instead of hardcoded keys
            var ascendKey = MagicalMounts.Registration.Config.AscendKey?.Value.MainKey ?? KeyCode.Space;
            // A null config entry falls back to Space for ascend and LeftControl for descend.
            var descendKey = MagicalMounts.Registration.Config.DescendKey?.Value.MainKey ?? KeyCode.LeftControl;

            _inputAscend = ZInput.GetKey(ascendKey, true);
            _inputDescend = ZInput.GetKey(descendKey, true);

            // Sprint (Shift key or gamepad run button)
            _inputSprint = ZInput.GetButton("Run") || ZInput.GetButton("JoyRun");

            // Disable auto-run on Backward/S key press
            if (ZInput.GetButtonDown("Backward") && IsAutoRunEnabled)
            {
                // Only the enabled flag is cleared here. IsCameraUnlocked keeps its value, but the
                // next ToggleAutoRun resets it to locked.
                IsAutoRunEnabled = false;
            }

            // In auto-run mode, force forward input and sprint
            if (IsAutoRunEnabled)
            {
                // Because auto-run forces forward and sprint, it always flies at Run. With a
                // multiplier above 1 it also gets the raised fly-fast speed, and a single vertical
                // key is then enough to start a sky-pierce or power dive.
                _inputForward = true;
                _inputSprint = true;
            }
        }

        /// <summary>
        /// Detect special maneuver input combinations
        /// </summary>
        private void DetectSpecialManeuvers()
        {
            // Sky-Piercer: W + Sprint + Space (no descend)
            _isSkyPiercing = _inputSprint && _inputForward && _inputAscend && !_inputDescend;

            // Power Dive: W + Sprint + LeftControl (no ascend)
            _isPowerDiving = _inputSprint && _inputForward && _inputDescend && !_inputAscend;
        }

        /// <summary>
        /// Calculate flight direction based on camera-aligned movement
        /// </summary>
        private void CalculateFlightDirection(Vector3 cameraForward, Vector3 lookDir, float deltaTime)
        {
            // Reset state
            _speed = Sadle.Speed.Stop;
            // _rideDirection is not normalised. Its y is forced to ±1 while the horizontal part
            // keeps its own length, so the climb angle depends on which branch ran.
            _isAscending = false;
            _isDescending = false;

            Vector3 targetDirection = Vector3.zero;

            // Calculate forward movement
            if (_inputForward)
            {
                // While the camera is unlocked the heading stays frozen at the last value, so
                // looking around does not steer.
                if (IsAutoRunEnabled && IsCameraUnlocked)
                {
                    // In auto-run with unlocked camera: lock direction to current smoothed forward
                    // This allows the player to look around while continuing in fixed direction
                    targetDirection = _smoothedForward;
                }
                else
                {
                    // Normal flight mode OR auto-run with locked camera:
                    // Continuously update smoothed forward from camera
                    Vector3 flatCameraForward = cameraForward;
                    // Dropping y means looking up or down never changes the heading. Climbing
                    // comes only from the vertical keys.
                    flatCameraForward.y = 0;
                    // When the camera looks almost straight up or down, the flattened length falls
                    // under 0.1. The previous heading is then kept instead of normalising a
                    // near-zero vector.
                    if (flatCameraForward.sqrMagnitude > 0.01f)
                    {
                        flatCameraForward.Normalize();
                        _smoothedForward = flatCameraForward;
                    }

                    targetDirection = _smoothedForward;
                }

                // Vertical input with no forward key still upgrades Stop to Walk further below.
                _speed = _inputSprint ? Sadle.Speed.Run : Sadle.Speed.Walk; // Shift = Cruise (Run)
            }

            // Apply special maneuver modifications
            if (_isSkyPiercing)
            {
                // Both maneuvers need sprint and forward held, and pressing ascend and descend
                // together gives neither. The unit horizontal heading plus y = ±1 gives a 45°
                // path, for example (0.71, 1, 0.71).
                targetDirection = _smoothedForward;
                targetDirection.y = 1f; // Force upward
                _speed = Sadle.Speed.Run;
                _isAscending = true;
            }
            else if (_isPowerDiving)
            {
                targetDirection = _smoothedForward;
                targetDirection.y = -1f; // Force downward
                _speed = Sadle.Speed.Run;
                _isDescending = true;
            }
            else
            {
                // Apply vertical input only when not in special maneuver
                if (_inputAscend)
                {
                    // If no horizontal input yet, start with smoothed forward
                    if (targetDirection.sqrMagnitude < 0.01f) targetDirection = _smoothedForward * 0.2f;
                    // With no forward input the horizontal part is 0.2, so the path is about 79°
                    // from horizontal (atan(1 / 0.2)). The mount still drifts slightly along its
                    // heading.
                    targetDirection.y = 1f;
                    _isAscending = true;
                    if (_speed == Sadle.Speed.Stop)
                        _speed = Sadle.Speed.Walk;
                }
                else if (_inputDescend)
                {
                    if (targetDirection.sqrMagnitude < 0.01f) targetDirection = _smoothedForward * 0.2f;
                    targetDirection.y = -1f;
                    _isDescending = true;
                    if (_speed == Sadle.Speed.Stop)
                        _speed = Sadle.Speed.Walk;
                }
            }

            // Update boost energy
            UpdateBoostEnergy(deltaTime);

            // No movement - idle
            if (targetDirection.sqrMagnitude < 0.001f)
            {
                // Fall back to smoothed forward or character forward
                targetDirection = _smoothedForward;
                // _smoothedForward is only ever set to unit-length vectors, so this character
                // fallback is reached only if that rule changes.
                if (targetDirection.sqrMagnitude < 0.001f)
                {
                    targetDirection = _character?.transform.forward ?? Vector3.forward;
                }

                // An idle frame returns a valid direction with NoChange instead of Stop, so the
                // caller never receives a zero direction.
                _speed = Sadle.Speed.NoChange;
            }

            // Set output
            _rideDirection = targetDirection;
        }

        /// <summary>
        /// Apply sprint multiplier to character flyFastSpeed
        /// </summary>
        private void ApplySprintMultiplier()
        {
            // A non-positive baseline means there is nothing to scale, which includes the
            // null-character case from the constructor.
            if (_character == null || _originalFlyFastSpeed <= 0) return;

            // Multipliers at or below 1 are treated as off, so 0.5 never slows the mount down. Any
            // earlier boost is undone here.
            if (_sprintMultiplier <= 1.0f)
            {
                // No multiplier - restore original if needed
                if (_flySpeedModified)
                {
                    _character.m_flyFastSpeed = _originalFlyFastSpeed;
                    _flySpeedModified = false;
                }
            }
            else if (_inputSprint && _inputForward)
            {
                // Apply multiplier when sprinting and moving forward
                _character.m_flyFastSpeed = _originalFlyFastSpeed * _sprintMultiplier;
                // For example, a baseline of 20 with a multiplier of 1.5 gives 30. The value is
                // rewritten from the baseline every sprinting frame. Sky-piercing and power-diving
                // also land here because both need sprint and forward.
                _flySpeedModified = true;
            }
            else if (_flySpeedModified)
            {
                // Restore original when not using this maneuver
                _character.m_flyFastSpeed = _originalFlyFastSpeed;
                _flySpeedModified = false;
            }
        }

        /// <summary>
        /// Update boost energy system
        /// </summary>
        private void UpdateBoostEnergy(float deltaTime)
        {
            // Consume boost energy during special maneuvers
            if (_isSkyPiercing || _isPowerDiving)
            {
                // Energy stays in [0, 1]. A full bar empties after about 3.3 s of maneuvering.
                _boostEnergy -= deltaTime * 0.3f; // Drain 30% per second
                _boostEnergy = Mathf.Max(_boostEnergy, 0f);
            }
            else
            {
                // Regenerate boost energy when not in special maneuver
                _boostEnergy += deltaTime * 0.2f; // Regenerate 20% per second
                // It refills from empty in 5 s.
                _boostEnergy = Mathf.Min(_boostEnergy, 1f);
            }
        }

        /// <summary>
        /// Apply visual tilt effects based on movement
        /// </summary>
        private void ApplyTilt(float deltaTime, Vector3 cameraForward)
        {
            if (_character == null) return;

            // Calculate target pitch and roll
            float targetPitch = 0f;
            float targetRoll = 0f;

            // Calculate current vertical velocity for smooth pitch transitions (prevents spastic spinning)
            float currentVerticalVelocity = 0f;
            // A zero _lastPosition counts as "no sample", so that frame yields zero vertical
            // velocity. A character standing exactly at the world origin is also read as no
            // sample.
            if (_lastPosition != Vector3.zero)
            {
                // The 0.001 floor prevents division by zero. For example, rising 0.2 m over 0.02 s
                // gives 10 m/s.
                currentVerticalVelocity = (_character.transform.position - _lastPosition).y / Mathf.Max(deltaTime, 0.001f);
            }
            _lastPosition = _character.transform.position;

            // Default SmoothDamp times (return to level)
            float dynamicPitchTime = _tiltReturnSmoothTime;
            float dynamicRollTime = _tiltReturnSmoothTime;

            // Pitch based on vertical movement and special maneuvers
            if (_inputForward || _isSkyPiercing || _isPowerDiving)
            {
                // No vertical movement = level pitch
                // Descending = nose down pitch (negative Y velocity)
                // Ascending = nose up pitch (positive Y velocity)
                float pitchMultiplier = 2f; // 2x velocity for responsive pitch (prevents spastic spinning)
                // For example, rising at 10 m/s gives -20°. With the default 45° limit, any climb
                // or fall faster than 22.5 m/s clamps.
                targetPitch = Mathf.Clamp(-currentVerticalVelocity * pitchMultiplier, -_pitchAngleMax, _pitchAngleMax);

                // Override with special maneuver pitches
                if (_isSkyPiercing) targetPitch = _skyPiercerPitch;
                else if (_isPowerDiving) targetPitch = _powerDivePitch;

                // Roll ONLY from player INTENT (WASD turn), not camera movement or character rotation
                float leftRightInput = 0f;

                // In auto-run with unlocked camera, no lateral input (camera detached from flight)
                if (IsAutoRunEnabled && IsCameraUnlocked)
                {
                    // With the camera detached from the flight path there is no roll at all.
                    leftRightInput = 0f;
                }
                else
                {
                    // Normal mode: detect if player is TURNING (cross product of smoothed vs. character heading)
                    Vector3 cameraHeading = cameraForward;
                    // Unity's Normalize leaves a near-zero vector at zero. Looking straight down
                    // therefore gives a cross of 0 and no roll.
                    cameraHeading.y = 0;
                    cameraHeading.Normalize();

                    Vector3 characterForward = _character.transform.forward;
                    characterForward.y = 0;
                    characterForward.Normalize();

                    // Both vectors are flat unit vectors, so y is the sine of the angle between
                    // them. It is positive when the camera heading lies to the right of the
                    // character's.
                    float cross = Vector3.Cross(characterForward, cameraHeading).y;
                    // Scaling by 3 saturates at a gap of about 19.5° (asin(1/3)). Anything wider
                    // gives full bank.
                    leftRightInput = Mathf.Clamp(cross * 3f, -1f, 1f);
                }

                // Invert: right turn (positive input) = negative roll (banks right)
                targetRoll = -leftRightInput * _bankAngleMax;

                // Use smooth times derived from pitch and bank speeds
                dynamicPitchTime = 1f / Mathf.Max(_pitchSpeed, 0.1f);
                // A speed of 2 gives a 0.5 s smooth time. The 0.1 floor caps the time at 10 s and
                // avoids dividing by zero.
                dynamicRollTime = 1f / Mathf.Max(_bankSpeed, 0.1f);
            }
            else
            {
                // Idle - tilt back to center
                targetPitch = 0f;
                targetRoll = 0f;
                // _tiltReturnSmoothTime defaults to 0. Unity's SmoothDamp raises that to a tiny
                // minimum, so an unconfigured return is almost instant.
                dynamicPitchTime = _tiltReturnSmoothTime;
                dynamicRollTime = _tiltReturnSmoothTime;
            }

            // Smooth interpolation using Unity's SmoothDamp (prevents spastic spinning)
            _currentPitch = Mathf.SmoothDamp(_currentPitch, targetPitch, ref _pitchVelocity, dynamicPitchTime);
            // This SmoothDamp overload advances with Time.deltaTime, not the clamped deltaTime
            // passed into UpdateFlight.
            _currentRoll = Mathf.SmoothDamp(_currentRoll, targetRoll, ref _rollVelocity, dynamicRollTime);

            // Apply visual rotation (preserve yaw, override pitch and roll)
            Vector3 currentEuler = _character.transform.localEulerAngles;
            float currentYaw = currentEuler.y;
            // The rotation is rebuilt from the stored pitch and roll every frame. Euler angles
            // read back from the transform only supply yaw, so they never feed back into the tilt.
            _character.transform.localRotation = Quaternion.Euler(_currentPitch, currentYaw, _currentRoll);
        }

        /// <summary>
        /// Reset pitch and roll to default
        /// </summary>
        public void ResetTilt()
        {
            _currentPitch = 0f;
            _currentRoll = 0f;
            // Also reset SmoothDamp velocities
            _pitchVelocity = 0f;
            // Zeroing the SmoothDamp velocities stops the next frame from carrying the old tilt
            // momentum past level.
            _rollVelocity = 0f;

            if (_character != null)
            {
                Vector3 currentEuler = _character.transform.localEulerAngles;
                _character.transform.localRotation =
                    Quaternion.Euler(0f, currentEuler.y, 0f);
            }
        }

        /// <summary>
        /// Get current speed in m/s
        /// </summary>
        public float GetCurrentSpeed()
        {
            // Returns 0 when there is no character or no rigid body.
            return _character?.m_body?.linearVelocity.magnitude ?? 0f;
        }

        /// <summary>
        /// Get current altitude
        /// </summary>
        public float GetAltitude()
        {
            // This is world-space Y, not height above the ground.
            return _character?.transform.position.y ?? 0f;
        }

        /// <summary>
        /// Get boost energy (0-1)
        /// </summary>
        public float GetBoostEnergy()
        {
            return _boostEnergy;
        }

        /// <summary>
        /// Check if stalling (below min altitude)
        /// </summary>
        public bool IsStalling()
        {
            return false; // Stalling mechanics disabled - flight now allows normal descent
        }

        /// <summary>
        /// Check if in sky-piercing mode
        /// </summary>
        public bool IsSkyPiercing()
        {
            return _isSkyPiercing;
        }

        /// <summary>
        /// Check if in power-diving mode
        /// </summary>
        public bool IsPowerDiving()
        {
            return _isPowerDiving;
        }

        /// <summary>
        /// Check if ascending
        /// </summary>
        public bool IsAscending()
        {
            return _isAscending;
        }

        /// <summary>
        /// Check if descending
        /// </summary>
        public bool IsDescending()
        {
            return _isDescending;
        }

        /// <summary>
        /// Get smoothed forward direction (for HUD compass)
        /// </summary>
        public Vector3 GetSmoothedForward()
        {
            return _smoothedForward;
        }

        /// <summary>
        /// Reset flight state
        /// </summary>
        public void Reset()
        {
            _currentVelocity = Vector3.zero;
            _currentSpeed = 0f;
            // Boost energy returns to full. The static auto-run flags are left alone; Stop clears
            // them.
            _boostEnergy = 1f;
            _isSkyPiercing = false;
            _isPowerDiving = false;
            _isAscending = false;
            _isDescending = false;

            // Reset smoothed forward to character's current forward
            if (_character != null)
            {
                // The heading is re-seeded from the character so a frozen auto-run heading does
                // not carry over.
                _smoothedForward = _character.transform.forward;
            }

            ResetTilt();
        }

        public void Stop()
        {
            Reset();

            // Disable auto-run on dismount/land
            IsAutoRunEnabled = false;
            // The shared static flags are cleared as well, which affects every mount.
            IsCameraUnlocked = false;
        }

        public void SetMaxSpeed(float speed)
        {
            // Zero or negative input falls back to 15.
            _maxSpeed = speed > 0 ? speed : 15f;
        }
    }
}
