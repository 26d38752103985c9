/*
 * Drives a battle camera that, in each LateUpdate, either flies freely under keyboard and mouse
 * input or follows a point taken from the combatants and sits at a rotated quarter-view offset
 * from that point. Follow picks the point. In Manual mode it is a touch-dragged virtual target;
 * otherwise it is a focused object, or the filtered centre of living combatants, recomputed every
 * 0.25 seconds. UpdateQuarterViewCamera then turns that point into a position and a look-at, and
 * Cinematic mode sizes the view from how spread out the combatants are. A close-view target, when
 * set, replaces this placement with an orbit around one combatant. Touches select combatants
 * through BattleScene, and last-hit calls move the focus and change the time scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleCamera : MonoBehaviour
{
	private const float DefaultManualModeZoomRate = 0.1f;

	/// <summary>
	/// Cached singleton, filled lazily by Instance.
	/// </summary>
	static BattleCamera _instance = null;

	/// <summary>
	/// Returns the cached instance if there is one, else the first BattleCamera found in the scene,
	/// else a new component added to the main camera's GameObject. The last step needs Camera.main
	/// to exist.
	/// </summary>
	public static BattleCamera Instance
	{
		get
		{
			if (_instance != null)
				return _instance;

			_instance = (BattleCamera)FindObjectOfType(typeof(BattleCamera));
			if (_instance != null)
				return _instance;

			_instance = Camera.main.gameObject.AddComponent<BattleCamera>();
			return _instance;
		}
	}

	/// <summary>
	/// None is the value of _overrideMode when no override is active, so GetCurrentMode falls back
	/// to Mode.
	/// </summary>
	public enum CameraModeType
	{
		Cinematic = 0,
		Manual = 1,
		Free = 2,
		None = 3,
	}

	/// <summary>
	/// Height and horizontal distance of the camera from its follow point, and the yaw in degrees
	/// given to MathHelper.RotateVector. The smoothing times are used only by the Cinematic
	/// branch's SmoothDamp calls.
	/// </summary>
	[Serializable]
	public class QuarterViewConfig
	{
		public float CameraSmoothTime = 0.1f;
		public float CameraTargetSmoothTime = 0.1f;

		public float QuarterViewHeight = 20;
		public int QuarterViewAngle = -223;
		public float QuarterViewDist = 30;
	}

	/// <summary>
	/// Fraction removed from both quarter-view distance and height. UpdateManualMode clamps it to
	/// 0..0.8, so with rate 0.1 a distance of 30 becomes 27.
	/// </summary>
	private float _zoomRate = DefaultManualModeZoomRate;

	/// <summary>
	/// A value of (-1,-1,-1) in these two vectors means no previous frame, so
	/// UpdateQuarterViewCamera snaps to the new value instead of interpolating.
	/// </summary>
	private Vector3 _lastQuarterViewOffset = new Vector3(-1, -1, -1);
	private Vector3 _prevCameraPos = new Vector3(-1, -1, -1);
	/// <summary>
	/// -1 means unset: UpdateCinematicMode takes the first computed height and distance as they
	/// are, then lerps toward later values.
	/// </summary>
	private float _prevCimenaticCameraHeight = -1, _prevCinematicCameraDist = -1;

	public Camera HudCamera;

	public QuarterViewConfig BaseConfig;

	public ManualModeConfig ManualConfig;
	/// <summary>
	/// Move speed is interpolated between MinMoveSpeed and MaxMoveSpeed by the current view scale.
	/// MinMoveAmt and MaxMoveAmt bound the accumulated virtual-target offset on x and z.
	/// </summary>
	[Serializable]
	public class ManualModeConfig
	{
		public Vector3 MinMoveSpeed;
		public Vector3 MaxMoveSpeed;
		public Vector3 MinMoveAmt;
		public Vector3 MaxMoveAmt;
		public float TouchMinPinchSpeed = 1;
		public float TouchVarianceInDistances = 2;
		public float MaxMoveOffset = 10;
		public float PositionInterpolationSpeed = 2f;
		public float OffsetInterpolationSpeed = 5f;
	}

	public CinematicModeConfig CinematicConfig;
	/// <summary>
	/// Distance and height are the combatant spread times DistFator and HightFactor. The
	/// interpolation speeds replace the Manual ones while Cinematic is current.
	/// </summary>
	[Serializable]
	public class CinematicModeConfig
	{
		public float DistFator = 2.5f;    // 전체 캐릭터가 포함될 수 있는 범위 (카메라 거리)
		public float HightFactor = 0.8f;    // 전체 캐릭터가 포함될 수 있는 범위(카메라 높)

		public float ViewAngleRotateSpeed = 10f;
		public float ViewAngleRotateRange = 45f;	// 왼오 몇도 회전
		public Vector2 ViewAngleRotateTerm = new Vector2(5, 10);	// 랜덤 회전 주기

		public float WobbleAmt = 0.1f;

		public float PositionInterpolationSpeed = 2f;
		public float OffsetInterpolationSpeed = 5f;

		public float FocusDuration = 1.5f;
		public float FocusRatio = 0.8f;

		public float LastHitTimeScale_Melee = 0.05f;
		public float LastHitTimeScale_Range = 0.5f;

		public float CameraTargetY = 1f;

		public float MinSpreadDist = 2f;
	}

	public FreeModeConfig FreeConfig;
	/// <summary>
	/// Fly holds the settings for roaming with nothing selected; Movie holds the settings for
	/// orbiting a selected combatant.
	/// </summary>
	[Serializable]
	public class FreeModeConfig
	{
		public FlyConfig Fly;
		[Serializable]
		public class FlyConfig
		{
			public float MainSpeed = 100; //regular speed
			public float CamSens = 0.25f; //How sensitive it with mouse
			public float OutOfScreenSens = 50.0f;
			public float RotateSmoothTime = 1.0f;
			public float MoveSmoothTime = 1.0f;
		}

		public MovieConfig Movie;
		[Serializable]
		public class MovieConfig
		{
			public float YMinLimit;
			public float Distance = 10f;
			public float SmoothTime = 0.3f;
			public float YMaxLimit = 80f;
			public float XSpeed = 250f;
			public float YSpeed = 120f;
			public float TargetOffsetY = 0.5f;
			public float ZoomSmoothTime = 1.0f;
			public float ZoomSens = 10.0f;
		}
		public float MoveSpeedMultiplier = 2f;
	}

	public CloseViewModeConfig CloseViewConfig;
	/// <summary>
	/// InitialAngle is indexed by a target's teamFlag; x is the starting yaw and y the starting
	/// pitch of the orbit.
	/// </summary>
	[Serializable]
	public class CloseViewModeConfig
	{
		public float YMinLimit;
		public float SmoothTime = 0.3f;
		public float YMaxLimit = 80f;
		public float XSpeed = 250f;
		public float YSpeed = 120f;
		public float TargetOffsetY = 1f;
		public float ZoomSmoothTime = 1.0f;
		public float ZoomSens = 10.0f;
		public float MinDistance = 1;
		public float MaxDistance = 20;
		public Vector2[] InitialAngle;
	}

	/// <summary>
	/// Orbit state for close view. X and Y are the desired yaw and pitch, and the Smooth fields are
	/// their damped values. Distance is the desired zoom, with -1 meaning not yet set. LastTeamFlag
	/// is the team whose initial angle was last applied, with -1 meaning none.
	/// </summary>
	[Serializable]
	private class CloseViewContext
	{
		public float Y = 25;
		public float X;
		public float YSmooth = 25;
		public float XSmooth;
		public float XVelocity;
		public float YVelocity;
		public Vector3 PosSmooth;
		public float Zoom;
		public float ZoomVelocity;
		public float Distance = -1;
		public int LastTeamFlag = -1;

		public Combatant Target;
	}

	public CameraModeType Mode;
	CameraModeType _overrideMode = CameraModeType.None;
	/// <summary>
	/// Reading returns Free whenever Mode is Free, so no override can replace Free mode. Setting
	/// Manual restores the default zoom, setting Cinematic clears it, and other values keep it.
	/// Every set re-centres the virtual target.
	/// </summary>
	public CameraModeType OverrideMode
	{
		get { return Mode == CameraModeType.Free ? Mode : _overrideMode; }
		set
		{
			switch (value)
			{
				case CameraModeType.Manual: _zoomRate = DefaultManualModeZoomRate; break;
				case CameraModeType.Cinematic: _zoomRate = 0; break;
			}
			ResetVirtualTarget();
			_overrideMode = value;
		}
	}

	/// <summary>
	/// Velocity state carried between frames for the Cinematic SmoothDamp calls.
	/// </summary>
	Vector3 _cameraVelocity;
	Vector3 _cameraTargetVelocity;
	Transform _cachedTransform;
	Vector3 _followTarget;
	/// <summary>
	/// Combatant under the current single touch; in Free mode a non-null value switches to orbiting
	/// it.
	/// </summary>
	Combatant _touchingTarget;
	float _touchElapsedTime;

	Transform _audioListener;

	public bool EnableTouchCombatant = true;

	GrayscaleEffect _grayscale;
	GrayscaleTransition _grayscaleTransition;
	/// <summary>
	/// Any running transition object is destroyed first, so only one runs at a time. The new
	/// transition runs as a coroutine on its own GameObject, so destroying that object also stops
	/// the coroutine.
	/// </summary>
	public void ToggleGrayscale(bool onoff, float delay, float strength = 0f)
	{
		// replace current transition.
		// destroy it when inactive.
		if (_grayscaleTransition)
		{
			GameObject.Destroy(_grayscaleTransition.gameObject);
			_grayscaleTransition = null;
		}

		if (Mode == CameraModeType.Free)
			return;

		_grayscaleTransition = new GameObject("GrayscaleTransition").AddComponent<GrayscaleTransition>();
		_grayscaleTransition.StartCoroutine(_grayscaleTransition.Transition(_grayscale, onoff, delay, strength));
	}

	/// <summary>
	/// Largest horizontal distance of a counted combatant from the unshifted centre, at least 1.
	/// Follow sets it and UpdateCinematicMode reads it.
	/// </summary>
	float _spreadDist;

	/// <summary>
	/// When set, Follow counts only combatants for which it returns true. ResetVirtualTarget passes
	/// null and counts them all.
	/// </summary>
	public delegate bool FilterType(Combatant val);
	[HideInInspector]
	public FilterType Filter;

	[HideInInspector]
	public bool EnableCinematicRotate = true;
	[HideInInspector]
	public bool EnableCinematicWobble = true;
	[HideInInspector]
	public float InterpolationRatio = 1;
	/// <summary>
	/// Cinematic sway state: direction flag, current offset in degrees added to _viewAngle, and the
	/// countdown before the next sweep.
	/// </summary>
	bool _viewAngleRotateDir;
	float _viewAngleDelta;
	float _viewAngle;
	float _viewAngleRotateTerm;
	float _elapsedTime;
	[HideInInspector]
	public float CinematicCameraDistRatio = 1;
	[HideInInspector]
	public float CinematicCameraHeightRatio = 1;
	Vector3 _cameraTargetPos;
	float _distanceFromTarget;
	/// <summary>
	/// Uses _cameraTargetPos, which is set at the end of the previous quarter-view update, so it
	/// lags one frame.
	/// </summary>
	public float DistanceFromTarget
	{
		get
		{
			_distanceFromTarget = Vector3.Distance(_cachedTransform.position, _cameraTargetPos);
			return _distanceFromTarget;
		}
	}
	/// <summary>
	/// An active override wins over Mode.
	/// </summary>
	public CameraModeType GetCurrentMode()
	{
		if (OverrideMode != CameraModeType.None)
			return OverrideMode;

		return Mode;
	}

	/// <summary>
	/// True between StartLastHit and the next OnHit; while set, FocusTarget is ignored and sway
	/// keeps sweeping.
	/// </summary>
	bool _lastHitStarted;
	GameObject _focusTarget;
	/// <summary>
	/// Incremented on each FocusTarget call, so only the newest coroutine clears the focus.
	/// </summary>
	int _focusId;

	/// <summary>
	/// Remaining time before Follow recomputes the combatant centre; setting it postpones the next
	/// recompute.
	/// </summary>
	public float FollowDelay
	{
		set { _followDelay = value; }
	}
	float _followDelay;

	Vector3 _flyModeRotateVelocity = Vector3.zero;
	Vector3 _flyModeMoveVelocity = Vector3.zero;
	bool _flyModeRotating = false;
	/// <summary>
	/// Only read after the first frame of a right-button drag, which overwrites it first.
	/// </summary>
	Vector3 _flyModeLastMouse = new Vector3(255, 255, 255);

	/// <summary>
	/// Every mode other than Cinematic uses the Manual value, scaled by InterpolationRatio; for
	/// example, 2 × 0.5 gives 1.
	/// </summary>
	float PositionInterplationSpeed
	{
		get
		{
			var speed = (GetCurrentMode() == CameraModeType.Cinematic ? CinematicConfig.PositionInterpolationSpeed : ManualConfig.PositionInterpolationSpeed);
			speed *= InterpolationRatio;
			return speed;
		}
	}

	float OffsetInterpolationSpeed
	{
		get
		{
			var speed = (GetCurrentMode() == CameraModeType.Cinematic ? CinematicConfig.OffsetInterpolationSpeed : ManualConfig.OffsetInterpolationSpeed);
			speed *= InterpolationRatio;
			return speed;
		}
	}

	/// <summary>
	/// Free-mode orbit state: desired and damped yaw and pitch, their damping velocities, the orbit
	/// centre and the damped zoom.
	/// </summary>
	float _movieX, _movieY;
	float _movieXSmooth, _movieYSmooth;
	float _movieXVelocity, _movieYVelocity;
	Vector3 _moviePosSmooth;

	float _movieZoom;
	float _movieZoomVelocity;

	CloseViewContext _closeViewContext;
	/// <summary>
	/// A target from a different team than the last one resets both desired and smoothed angles to
	/// InitialAngle[teamFlag], so the camera snaps. A target from the same team keeps the current
	/// angles. InitialAngle needs an entry for each teamFlag used. Setting null ends close view but
	/// keeps the context.
	/// </summary>
	public Combatant CloseViewTarget
	{
		set
		{
			if (_closeViewContext == null)
				_closeViewContext = new CloseViewContext();

			_closeViewContext.Target = value;

			if (_closeViewContext.Target != null)
			{
				if (_closeViewContext.LastTeamFlag != _closeViewContext.Target.teamFlag)
				{
					_closeViewContext.X = CloseViewConfig.InitialAngle[_closeViewContext.Target.teamFlag].x;
					_closeViewContext.XSmooth = CloseViewConfig.InitialAngle[_closeViewContext.Target.teamFlag].x;
					_closeViewContext.Y = CloseViewConfig.InitialAngle[_closeViewContext.Target.teamFlag].y;
					_closeViewContext.YSmooth = CloseViewConfig.InitialAngle[_closeViewContext.Target.teamFlag].y;
				}

				_closeViewContext.LastTeamFlag = _closeViewContext.Target.teamFlag;
			}
		}
	}

	/// <summary>
	/// Point moved by Manual-mode drags; Follow reads its position in Manual mode.
	/// </summary>
	Transform _virtualTarget;

	Vector3 _virtualTargetBasePosition;
	Vector3 _virtualTargetTotalMove;

	/// <summary>
	/// Caches the transform and creates the listener and virtual target before ResetVirtualTarget,
	/// which reads both.
	/// </summary>
	void Start()
	{
		if (_audioListener == null)
		{
			_audioListener = new GameObject("AudioListener").transform;
			_audioListener.gameObject.AddComponent<AudioListener>();
		}

		_grayscale = GetComponent<GrayscaleEffect>();
		_cachedTransform = transform;
		_viewAngle = BaseConfig.QuarterViewAngle;

		if (_virtualTarget == null)
			_virtualTarget = new GameObject("VirtualTarget").transform;

		ResetVirtualTarget();
		LoadCameraModeConfig();
	}

	/// <summary>
	/// Replay mode forces Cinematic whatever the saved choice is; otherwise the saved enum name is
	/// parsed. Any exception is swallowed, including a missing scene or an unparsable name, and
	/// Mode then stays as it was.
	/// </summary>
	public void LoadCameraModeConfig()
	{
		try
		{
			if (BattleScene.Instance.param != null)
			{
				if (BattleScene.Instance.param.replayMode)
				{
					Mode = CameraModeType.Cinematic;
					return;
				}
			}

			var config = LocalSaveData.GetString("CameraMode");
			if (!string.IsNullOrEmpty(config))
				Mode = (CameraModeType)Enum.Parse(typeof(CameraModeType), config);
		}
		catch (Exception) { }
	}

	/// <summary>
	/// Restores the base angle, draws a new random sway wait, clears the smoothing sentinels so the
	/// next frame snaps, and lets Follow recompute at once.
	/// </summary>
	public void Reset()
	{
		EnableFollow = true;
		_viewAngle = BaseConfig.QuarterViewAngle;
		_viewAngleDelta = 0;
		_viewAngleRotateDir = false;
		_viewAngleRotateTerm = UnityEngine.Random.Range(CinematicConfig.ViewAngleRotateTerm.x, CinematicConfig.ViewAngleRotateTerm.y);

		_prevCameraPos = new Vector3(-1, -1, -1);
		_lastQuarterViewOffset = new Vector3(-1, -1, -1);

		_followDelay = 0;
		ResetVirtualTarget();
	}

	/// <summary>
	/// Places the virtual target at the centre of all living combatants, unfiltered, aligns it with
	/// the camera, and clears accumulated drag so later drags are measured from here.
	/// </summary>
	void ResetVirtualTarget()
	{
		if (_virtualTarget == null)
			return;

		float spreadDist = 0;
		_virtualTarget.position = CalculateCenterPosition(null, ref spreadDist);
		_virtualTarget.rotation = _cachedTransform.rotation;
		_virtualTargetTotalMove = Vector3.zero;
		_virtualTargetBasePosition = _virtualTarget.position;
	}

	bool _enableFollow = true;

	public bool EnableFollow
	{
		private get { return _enableFollow; }
		set { _enableFollow = value; }
	}

	/// <summary>
	/// LateUpdate runs after every Update, so the camera sees this frame's combatant positions.
	/// </summary>
	void LateUpdate()
	{
		_elapsedTime += Time.deltaTime;

		if (GetCurrentMode() == CameraModeType.Free)
			UpdateFreeMode();
		else
		{
			Follow();
			UpdateQuarterViewCamera();
		}
	}

	/// <summary>
	/// Returns zero while the UI has a selected or hovered object. With exactly two touches and at
	/// least one moving, it compares the current finger separation with the separation one frame
	/// back; the result is positive when the fingers spread. Both branches return the same value,
	/// so only the two speed checks decide. For example, a separation going from 200 to 180 px
	/// returns -20 × deltaTime × 0.1.
	/// </summary>
	float GetZoomAmount()
	{
		if (UICamera.selectedObject != null || UICamera.hoveredObject != null)
			return 0;

		// Check for and only implement two finger zooming if two touches exist.  Can be interpreted differently (such as with swiping).
		if (Input.touchCount == 2 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
		{
			// Set the two fingers and get the vector by subtracting them.
			Vector2 TouchZero = Input.GetTouch(0).position - Input.GetTouch(1).position;

			// Determine the distance by using the distance formula.
			Vector2 PrevTouchDelta = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
			float deltaMagnitudeDiff = TouchZero.magnitude - PrevTouchDelta.magnitude;

			// Finger speeds in pixels per second, compared with TouchMinPinchSpeed.
			var speed0 = Input.GetTouch(0).deltaPosition.magnitude / Input.GetTouch(0).deltaTime;
			var speed1 = Input.GetTouch(1).deltaPosition.magnitude / Input.GetTouch(1).deltaTime;

			// The camera should only zoom if the touches are moving away from or toward each other.
			if (deltaMagnitudeDiff + ManualConfig.TouchVarianceInDistances <= 1 &&
				speed0 > ManualConfig.TouchMinPinchSpeed && speed1 > ManualConfig.TouchMinPinchSpeed)
				return deltaMagnitudeDiff * Time.deltaTime * 0.1f;
			else if (deltaMagnitudeDiff + ManualConfig.TouchVarianceInDistances > 1 &&
				speed0 > ManualConfig.TouchMinPinchSpeed && speed1 > ManualConfig.TouchMinPinchSpeed)
				return deltaMagnitudeDiff * Time.deltaTime * 0.1f;
			else
				return 0;
		}

		return 0;
	}

	/// <summary>
	/// Fills moveAmt and returns true only for one moving touch in Manual mode, outside close view
	/// and the UI. View scale is DistanceFromTarget / QuarterViewDist, capped at 1, so speed
	/// shrinks as the camera zooms in. With Min 1, Max 3 and half distance, speed is 2.
	/// </summary>
	bool ProcessManualMove(ref Vector3 moveAmt)
	{
		if (_closeViewContext != null && _closeViewContext.Target != null)
			return false;

		if (GetCurrentMode() != CameraModeType.Manual)
			return false;

		if (UICamera.selectedObject != null || UICamera.hoveredObject != null)
			return false;

		var currentViewScale = DistanceFromTarget / BaseConfig.QuarterViewDist;
		if (currentViewScale >= 1)
			currentViewScale = 1.0f;

		var diff = ManualConfig.MaxMoveSpeed - ManualConfig.MinMoveSpeed;
		var moveSpeed = ManualConfig.MinMoveSpeed + (diff * currentViewScale);

		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				var touchMove = Input.touches[0].deltaPosition * Time.deltaTime;
				touchMove.x *= moveSpeed.x;
				touchMove.y *= moveSpeed.y;
				// 카메라를 회전시킨게 아니므로 그래도 갖다붙인다;
				touchMove.x *= -1;
				touchMove.y *= -1;
				if (touchMove.magnitude > 0)
				{
					// Screen y goes into local z, so Translate moves along the camera's forward
					// direction.
					moveAmt.x = touchMove.x;
					moveAmt.z = touchMove.y;
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Clamps the accumulated offset per axis, then rebuilds the position from the base each time,
	/// so offsets never compound. Translate works in the camera-aligned local frame, which includes
	/// pitch, so Follow drops the resulting y.
	/// </summary>
	void UpdateManualMode(ref bool skipTouchMonster)
	{
		Vector3 moveAmt = Vector3.zero;
		var move = ProcessManualMove(ref moveAmt);
		if (move)
		{
			skipTouchMonster = true;

			_virtualTargetTotalMove.x = Mathf.Clamp(
				_virtualTargetTotalMove.x + moveAmt.x,
				ManualConfig.MinMoveAmt.x,
				ManualConfig.MaxMoveAmt.x);
			_virtualTargetTotalMove.z = Mathf.Clamp(
				_virtualTargetTotalMove.z + moveAmt.z,
				ManualConfig.MinMoveAmt.z,
				ManualConfig.MaxMoveAmt.z);

			_virtualTarget.position = _virtualTargetBasePosition;
			_virtualTarget.rotation = _cachedTransform.rotation;
			_virtualTarget.Translate(_virtualTargetTotalMove);
		}
		var zoom = GetZoomAmount();
		if (zoom != 0)
		{
			skipTouchMonster = true;
			_zoomRate += zoom;
			// At the 0.8 limit, distance and height are 20% of their base values.
			_zoomRate = Mathf.Clamp(_zoomRate, 0, 0.8f);
		}

		// Manual mode keeps the camera at the base angle with no sway.
		_viewAngleDelta = 0;
	}

	/// <summary>
	/// Height and distance grow with spread. With spread 4 and the defaults, height is 3.2 and
	/// distance 10. A focus target multiplies both by FocusRatio instead of the public ratios. Each
	/// result is lerped from last frame's value by 2 × deltaTime.
	/// </summary>
	void UpdateCinematicMode(ref float cameraHeight, ref float cameraDist)
	{
		_zoomRate = 0;

		var dist = _spreadDist;
		// The floor keeps the view from collapsing when combatants bunch together.
		if (dist < CinematicConfig.MinSpreadDist)
			dist = CinematicConfig.MinSpreadDist;

		cameraHeight = dist * CinematicConfig.HightFactor;
		cameraDist = dist * CinematicConfig.DistFator;

		if (_focusTarget != null)
		{
			cameraDist = cameraDist * CinematicConfig.FocusRatio;
			cameraHeight = cameraHeight * CinematicConfig.FocusRatio;
		}
		else
		{
			if (CinematicCameraDistRatio > 0)
				cameraDist = cameraDist * CinematicCameraDistRatio;

			if (CinematicCameraHeightRatio > 0)
				cameraHeight = cameraHeight * CinematicCameraHeightRatio;
		}

		if (_prevCimenaticCameraHeight == -1)
			_prevCimenaticCameraHeight = cameraHeight;
		else
		{
			cameraHeight = Mathf.Lerp(_prevCimenaticCameraHeight, cameraHeight, Time.deltaTime * 2f);
			_prevCimenaticCameraHeight = cameraHeight;
		}

		if (_prevCinematicCameraDist == -1)
			_prevCinematicCameraDist = cameraDist;
		else
		{
			cameraDist = Mathf.Lerp(_prevCinematicCameraDist, cameraDist, Time.deltaTime * 2f);
			_prevCinematicCameraDist = cameraDist;
		}

		if (EnableCinematicWobble)
		{
			var wobbleAmt = CinematicConfig.WobbleAmt;
			// Below spread 10 the amplitude shrinks linearly; spread 5 halves 0.1 to 0.05.
			if (dist < 10)
				wobbleAmt *= dist / 10.0f;

			cameraHeight = cameraHeight + (float)Math.Sin(_elapsedTime) * wobbleAmt;
		}

		if (EnableCinematicRotate)
		{
			_viewAngleRotateTerm -= Time.deltaTime;
			// Once the countdown expires, or during a last hit, the angle sweeps at
			// ViewAngleRotateSpeed degrees per second. Crossing ±ViewAngleRotateRange flips the
			// direction and starts a new random wait, during which the angle holds.
			if (_viewAngleRotateTerm <= 0 || _lastHitStarted)
			{
				_viewAngleDelta += Time.deltaTime * (_viewAngleRotateDir ? CinematicConfig.ViewAngleRotateSpeed : -CinematicConfig.ViewAngleRotateSpeed);
				if (_viewAngleDelta > CinematicConfig.ViewAngleRotateRange)
				{
					_viewAngleRotateDir = false;
					_viewAngleRotateTerm = UnityEngine.Random.Range(
						CinematicConfig.ViewAngleRotateTerm.x,
						CinematicConfig.ViewAngleRotateTerm.y);
				}
				else if (_viewAngleDelta < -CinematicConfig.ViewAngleRotateRange)
				{
					_viewAngleRotateDir = true;
					_viewAngleRotateTerm = UnityEngine.Random.Range(
						CinematicConfig.ViewAngleRotateTerm.x,
						CinematicConfig.ViewAngleRotateTerm.y);
				}
			}
		}
	}

	/// <summary>
	/// Each frame runs the mode step, smooths the follow point, builds and smooths the rotated
	/// offset, then places the camera, either in orbit around the close-view target or at offset
	/// plus point, and records the look-at point.
	/// </summary>
	void UpdateQuarterViewCamera()
	{
		bool skipTouchMonster = false;
		float cameraHeight = BaseConfig.QuarterViewHeight;
		float cameraDist = BaseConfig.QuarterViewDist;

		switch (GetCurrentMode())
		{
			case CameraModeType.Manual:
				UpdateManualMode(ref skipTouchMonster);
				break;
			case CameraModeType.Cinematic:
				UpdateCinematicMode(ref cameraHeight, ref cameraDist);
				break;
		}

		var posInterpSpeed = PositionInterplationSpeed;
		var offInterpSpeed = OffsetInterpolationSpeed;

		Vector3 posSmooth;
		if (_prevCameraPos.x == -1 && _prevCameraPos.y == -1 && _prevCameraPos.z == -1)
			posSmooth = _followTarget;
		else
		{
			// The positions are slerped as vectors from the world origin, at posInterpSpeed ×
			// deltaTime per frame.
			posSmooth = Vector3.Slerp(_prevCameraPos, _followTarget, Time.deltaTime * posInterpSpeed);
		}
		_prevCameraPos = posSmooth;
		var posOrigin = posSmooth;

		// With distance 30, zoom 0.1 and height 20, the offset is 27 along x, rotated by the angle
		// plus sway, with y 18.
		var quarterViewDist = cameraDist * (1 - _zoomRate);
		Vector3 quarterViewOffset = new Vector3(quarterViewDist, 0, 0);
		quarterViewOffset = MathHelper.RotateVector(quarterViewOffset, _viewAngle + _viewAngleDelta);
		quarterViewOffset.y = cameraHeight * (1 - _zoomRate);

		Vector3 lastQuarterViewOffset;
		if (_lastQuarterViewOffset.x == -1 && _lastQuarterViewOffset.y == -1 && _lastQuarterViewOffset.z == -1)
			lastQuarterViewOffset = quarterViewOffset;
		else
		{
			lastQuarterViewOffset = Vector3.Slerp(_lastQuarterViewOffset, quarterViewOffset, Time.deltaTime * offInterpSpeed);
		}

		_lastQuarterViewOffset = lastQuarterViewOffset;

		posSmooth += lastQuarterViewOffset;

		var cameraPos = Vector3.zero;
		var cameraTarget = Vector3.zero;
		// Close view overrides the placement every mode step computed above.
		if (_closeViewContext != null && _closeViewContext.Target != null)
		{
			float deltaX = 0, deltaY = 0;

			// A pinch takes priority; drag rotation is read only when there is no pinch.
			var zoomAmount = GetZoomAmount();
			if (zoomAmount == 0)
			{
				if (Input.GetMouseButton(1))
				{
					deltaX = Input.GetAxis("Mouse X");
					deltaY = Input.GetAxis("Mouse Y");
				}

				// A touch overwrites mouse deltas when both are present.
				if (Input.touchCount > 0)
				{
					var touch = Input.touches[0];

					deltaX = touch.deltaPosition.x * 0.5f;
					deltaY = touch.deltaPosition.y * 0.5f;
				}
			}

			var deltaZoom = zoomAmount * CloseViewConfig.ZoomSens;

			if (_closeViewContext.Distance == -1)
				_closeViewContext.Distance = (CloseViewConfig.MaxDistance - CloseViewConfig.MinDistance) / 2;
			_closeViewContext.Distance += -deltaZoom;
			_closeViewContext.Distance = Mathf.Clamp(_closeViewContext.Distance, CloseViewConfig.MinDistance, CloseViewConfig.MaxDistance);
			_closeViewContext.Zoom = Mathf.SmoothDamp(_closeViewContext.Zoom, _closeViewContext.Distance, ref _closeViewContext.ZoomVelocity, 0.1f);
			var distDiff = _closeViewContext.Zoom - _closeViewContext.Distance;
			// Rotation input is applied only when Zoom is not above Distance, so zooming in blocks
			// orbiting until it arrives, while zooming out does not.
			if (distDiff < 0.001f)
			{
				_closeViewContext.X += deltaX * CloseViewConfig.XSpeed * 0.02f;
				_closeViewContext.Y -= deltaY * CloseViewConfig.YSpeed * 0.02f;
				_closeViewContext.Y = MathHelper.ClampAngle(_closeViewContext.Y, CloseViewConfig.YMinLimit, CloseViewConfig.YMaxLimit);

				_closeViewContext.XSmooth = Mathf.SmoothDamp(_closeViewContext.XSmooth, _closeViewContext.X, ref _closeViewContext.XVelocity, 0.1f);
				_closeViewContext.YSmooth = Mathf.SmoothDamp(_closeViewContext.YSmooth, _closeViewContext.Y, ref _closeViewContext.YVelocity, 0.1f);
				_closeViewContext.YSmooth = MathHelper.ClampAngle(_closeViewContext.YSmooth, CloseViewConfig.YMinLimit, CloseViewConfig.YMaxLimit);
			}

			var rotation = Quaternion.Euler(_closeViewContext.YSmooth, _closeViewContext.XSmooth, 0);
			_closeViewContext.PosSmooth = _closeViewContext.Target.cachedTransform.position;
			_closeViewContext.PosSmooth.y += CloseViewConfig.TargetOffsetY;
			_cachedTransform.rotation = rotation;
			// Sits Zoom units behind the raised target along the rotated back axis.
			_cachedTransform.position = rotation * new Vector3(0.0f, 0.0f, -_closeViewContext.Zoom) + _closeViewContext.PosSmooth;

			_audioListener.position = _closeViewContext.Target.cachedTransform.position;
			_cameraTargetPos = _closeViewContext.Target.cachedTransform.position;

			ProcessTouch();
		}
		else
		{
			switch (GetCurrentMode())
			{
				case CameraModeType.Manual:
					cameraPos = posSmooth;
					cameraTarget = posOrigin;
					break;
				case CameraModeType.Cinematic:
					posOrigin.y = CinematicConfig.CameraTargetY;
					// Only the Cinematic position is damped; Manual places the camera directly.
					cameraPos = Vector3.SmoothDamp(_cachedTransform.position, posSmooth, ref _cameraVelocity, BaseConfig.CameraSmoothTime);
					// SmoothDamp from posOrigin to itself yields posOrigin, so the look-at is the
					// follow point at height CameraTargetY.
					cameraTarget = Vector3.SmoothDamp(posOrigin, posOrigin, ref _cameraTargetVelocity, BaseConfig.CameraTargetSmoothTime);
					break;
			}
			_cachedTransform.position = cameraPos;
			_cachedTransform.LookAt(cameraTarget);

			// A drag or pinch consumed this frame's touch, so no selection is tried.
			if (!skipTouchMonster)
				ProcessTouch();

			// Camera target position should be defined.
			_audioListener.position = cameraTarget;
			_cameraTargetPos = cameraTarget;
		}
	}

	/// <summary>
	/// Works only in Cinematic mode outside a last hit. A null target clears the focus at once;
	/// otherwise the focus lasts FocusDuration.
	/// </summary>
	public void FocusTarget(GameObject target)
	{
		if (GetCurrentMode() != CameraModeType.Cinematic)
			return;

		if (_lastHitStarted)
			return;

		if (target == null)
		{
			_focusTarget = null;
			return;
		}

		StartCoroutine(FocusTarget_Internal(target, ++_focusId, CinematicConfig.FocusDuration));
	}

	/// <summary>
	/// A later call increments _focusId, so this coroutine then leaves the newer focus in place.
	/// </summary>
	IEnumerator FocusTarget_Internal(GameObject target, int followId, float duration)
	{
		_focusTarget = target;
		yield return new WaitForSeconds(duration);

		if (followId == _focusId)
			_focusTarget = null;
	}

	/// <summary>
	/// Slows time to the melee or ranged scale and focuses the attacker. OnFireProjectile and OnHit
	/// then move the focus, and OnHit restores time scale 1. Ranged hits also play the last-hit
	/// sound and set a music volume rate for its length.
	/// </summary>
	public void StartLastHit(Combatant attacker, bool isMelee)
	{
		// In replay mode just prevent camera from focusing victims.
		// To do this, simply except last hit checking.
		if (BattleScene.Instance.param.replayMode || BattleScene.Instance.param.battleType == Core.BattleType.Survival)
			return;

		if (GetCurrentMode() != CameraModeType.Cinematic)
			return;

		_lastHitStarted = true;
		_focusTarget = attacker.gameObject;
		BattleScene.Instance.SetTimeScale(isMelee ? CinematicConfig.LastHitTimeScale_Melee : CinematicConfig.LastHitTimeScale_Range);

		if (!isMelee)
		{
			SoundPlayer.Instance.PlaySfx(BattleSoundTable.Instance.lastHit, 1, 0);
			SoundPlayer.Instance.SetMusicVolumeRate(DefaultManualModeZoomRate, BattleSoundTable.Instance.lastHit.length);
		}
	}

	/// <summary>
	/// Ends the last hit; the victim stays focused until something clears _focusTarget.
	/// </summary>
	public void OnHit(Combatant target)
	{
		if (!_lastHitStarted)
			return;

		_focusTarget = target.gameObject;
		BattleScene.Instance.SetTimeScale(1);
		_lastHitStarted = false;
	}

	public void OnFireProjectile(GameObject projectile)
	{
		if (!_lastHitStarted)
			return;

		_focusTarget = projectile;
	}

	/// <summary>
	/// Precedence: Manual follows the virtual target; otherwise a focus object; otherwise the
	/// filtered centre. The centre is recomputed at most every 0.25 s, and its spread feeds
	/// UpdateCinematicMode.
	/// </summary>
	void Follow()
	{
		if (!EnableFollow) return;

		if (GetCurrentMode() == CameraModeType.Manual)
		{
			_followTarget = _virtualTarget.position;
			_followTarget.y = 0;
			return;
		}

		// With no combatants, the previous follow point is kept.
		if (BattleScene.Instance.combatants == null || BattleScene.Instance.combatants.Count == 0)
			return;

		if (_focusTarget != null)
		{
			_followTarget = _focusTarget.transform.position;
			return;
		}

		_followDelay -= Time.deltaTime;
		if (_followDelay > 0f)
			return;
		_followDelay = 0.25f;

		_followTarget = Vector3.zero;
		_spreadDist = 0;

		_followTarget = CalculateCenterPosition(Filter, ref _spreadDist);
	}

	/// <summary>
	/// In Cinematic outside close view, the combatant under a single touch is selected every frame.
	/// Otherwise Began records the target, and Moved or Canceled drops it. Holding Stationary on
	/// the same target selects it each time 0.1 s accumulates. The switch has no Ended case, so a
	/// release falls through and selects the target recorded at Began.
	/// </summary>
	bool ProcessTouch()
	{
		if (!EnableTouchCombatant)
			return false;

		if (UICamera.selectedObject != null || UICamera.hoveredObject != null)
			return false;

		if (UITouch.HasAnyExclusive())
			return false;

		if (Input.touchCount != 1)
		{
			_touchingTarget = null;
			_touchElapsedTime = 0;

			return false;
		}

		var touchTarget = GetTouchingTarget();

		// Close View Mode에서는 빠른 터치가 불가능하다;
		if (GetCurrentMode() == CameraModeType.Cinematic && (_closeViewContext == null || _closeViewContext.Target == null))
			_touchingTarget = touchTarget;
		else
		{
			switch (Input.GetTouch(0).phase)
			{
				case TouchPhase.Began:
					_touchingTarget = touchTarget;	// 애가 null이면 해당되는 자와 만나지 못한 것;
					_touchElapsedTime = 0;
					return true;
				case TouchPhase.Stationary:
					if (_touchingTarget != touchTarget)
					{
						_touchingTarget = null;
						_touchElapsedTime = 0;
						return false;
					}
					_touchElapsedTime += Time.deltaTime;
					if (_touchElapsedTime < DefaultManualModeZoomRate)
						return true;
					break;
				case TouchPhase.Moved:
				case TouchPhase.Canceled:
					_touchingTarget = null;
					_touchElapsedTime = 0; return false;
			}
		}

		if (_touchingTarget != null)
		{
			BattleScene.Instance.Select(_touchingTarget);
		}

		_touchElapsedTime = 0;
		return true;
	}

	public void ResetTouchingTarget()
	{
		_touchingTarget = null;
		_touchElapsedTime = 0;
	}

	/// <summary>
	/// Among colliders on the pointer ray whose parent has a Combatant, picks the one whose pivot
	/// is closest to the pointer on screen, not the nearest hit along the ray.
	/// </summary>
	Combatant GetTouchingTarget()
	{
		Vector3 mousePos = AspectUtility.mousePosition;

		var rays = Physics.RaycastAll(camera.ScreenPointToRay(mousePos), Mathf.Infinity);
		if (rays.Length == 0)
			return null;

		var minDist = 9999999f;
		Combatant minTarget = null;
		for (var i = 0; i < rays.Length; i++)
		{
			var ray = rays[i];
			if (ray.collider == null) continue;

			var target = ray.collider.transform.parent.GetComponent<Combatant>();
			if (target == null) continue;

			var diff = camera.WorldToScreenPoint(target.transform.position);
			var dist = (mousePos - diff).magnitude;
			if (dist < minDist)
			{
				minDist = dist;
				minTarget = target;
			}
		}
		return minTarget;
	}

	/// <summary>
	/// An unchecked box means Cinematic. The choice is saved under the key LoadCameraModeConfig
	/// reads.
	/// </summary>
	void ChangeCameraMode(GameObject obj)
	{
		if (!obj.GetComponent<UICheckbox>().isChecked)
			Mode = CameraModeType.Cinematic;
		else
			Mode = CameraModeType.Manual;

		LocalSaveData.SetString("CameraMode", Mode.ToString());
		ResetVirtualTarget();
	}

	/// <summary>
	/// With nothing selected, WASD and right-drag fly the camera. After a touch selects a
	/// combatant, right-drag orbits it instead.
	/// </summary>
	void UpdateFreeMode()
	{
		ProcessTouch();

		// 아직 뭔가 선택되지 않았으면, 난 프리 뷰로 움직이고 있어요
		if (_touchingTarget == null)
		{
			var freeModeConfig = FreeConfig.Fly;
			// Translate applies the full move in local space, then SmoothDamp pulls the position
			// back toward the old one, so only a damped part lands each frame.
			Vector3 pos = GetFlyModeBaseInput() * freeModeConfig.MainSpeed;
			var currentPos = _cachedTransform.position;
			_cachedTransform.Translate(pos);
			var newPos = _cachedTransform.position;

			pos = Vector3.SmoothDamp(currentPos, newPos, ref _flyModeMoveVelocity, freeModeConfig.MoveSmoothTime);
			_cachedTransform.position = pos;

			if (Input.GetMouseButton(1))
			{
				Vector3 mouse = AspectUtility.mousePosition;
				Vector3 screenHalf = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
				Vector3 delta = mouse - screenHalf;

				// capture cursor
				if (mouse.x <= 0 || mouse.x >= Screen.width || mouse.y <= 0 || mouse.y >= Screen.height)
					mouse += delta.normalized * freeModeConfig.OutOfScreenSens;

				Vector3 diff = Vector3.zero;
				// The first drag frame uses a zero difference, so a stale last position causes no
				// jump.
				if (_flyModeRotating)
					diff = mouse - _flyModeLastMouse;
				else
					_flyModeRotating = true;

				diff = new Vector3(-diff.y * freeModeConfig.CamSens, diff.x * freeModeConfig.CamSens, 0);
				diff = new Vector3(_cachedTransform.eulerAngles.x + diff.x, _cachedTransform.eulerAngles.y + diff.y, 0);
				var rotation = Vector3.SmoothDamp(_cachedTransform.eulerAngles, diff, ref _flyModeRotateVelocity, freeModeConfig.RotateSmoothTime);
				rotation.z = 0;
				_cachedTransform.eulerAngles = rotation;

				_flyModeLastMouse = AspectUtility.mousePosition;
			}
			else
			{
				_flyModeRotating = false;
			}
		}
		// 선택 후에는 무비 카메라 모드
		else
		{
			// The orbit updates only while the right button is held. Scrolling writes into
			// FreeConfig.Movie.Distance, so the change carries over to later targets.
			if (Input.GetMouseButton(1))
			{
				_movieX += Input.GetAxis("Mouse X") * FreeConfig.Movie.XSpeed * 0.02f;
				_movieY -= Input.GetAxis("Mouse Y") * FreeConfig.Movie.YSpeed * 0.02f;

				_movieXSmooth = Mathf.SmoothDamp(_movieXSmooth, _movieX, ref _movieXVelocity, FreeConfig.Movie.SmoothTime);
				_movieYSmooth = Mathf.SmoothDamp(_movieYSmooth, _movieY, ref _movieYVelocity, FreeConfig.Movie.SmoothTime);
				_movieYSmooth = MathHelper.ClampAngle(_movieYSmooth, FreeConfig.Movie.YMinLimit, FreeConfig.Movie.YMaxLimit);

				var rotation = Quaternion.Euler(_movieYSmooth, _movieXSmooth, 0);
				_moviePosSmooth = _touchingTarget.cachedTransform.position;
				_moviePosSmooth.y += FreeConfig.Movie.TargetOffsetY;

				var delta = -(Input.GetAxis("Mouse ScrollWheel") * FreeConfig.Movie.ZoomSens);
				FreeConfig.Movie.Distance += delta;

				_movieZoom = Mathf.SmoothDamp(_movieZoom, FreeConfig.Movie.Distance, ref _movieZoomVelocity, FreeConfig.Movie.ZoomSmoothTime);

				_cachedTransform.rotation = rotation;
				_cachedTransform.position = rotation * new Vector3(0.0f, 0.0f, -_movieZoom) + _moviePosSmooth;
			}
		}
	}

	/// <summary>
	/// Opposing keys cancel; a diagonal has length √2 and so moves faster.
	/// </summary>
	static Vector3 GetFlyModeBaseInput()
	{
		Vector3 v = new Vector3();
		if (Input.GetKey(KeyCode.W))
			v += new Vector3(0, 0, 1);
		if (Input.GetKey(KeyCode.S))
			v += new Vector3(0, 0, -1);
		if (Input.GetKey(KeyCode.A))
			v += new Vector3(-1, 0, 0);
		if (Input.GetKey(KeyCode.D))
			v += new Vector3(1, 0, 0);

		return v;
	}

	/// <summary>
	/// Shows the current follow point in the editor.
	/// </summary>
	void OnDrawGizmos()
	{
		var color = Gizmos.color;
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(_followTarget, 0.5f);
		Gizmos.color = color;
	}

	class Spread
	{
		public Vector3 Pos;
		public float Dist;
	}

	/// <summary>
	/// Averages living, filtered combatant positions and flattens the result to y 0. It then nudges
	/// the result toward the farthest combatant by half the gap between the two largest distances.
	/// For combatants at x = 0, 2 and 10, the mean is 4 and the distances are 6, 4 and 2, so the
	/// centre moves 1 toward x = 10, giving 5, and spreadDist is 6.
	/// </summary>
	static Vector3 CalculateCenterPosition(FilterType filter, ref float spreadDist)
	{
		if (BattleScene.Instance.combatants == null)
		{
			return Vector3.zero;
		}

		Vector3 center = Vector3.zero;
		var count = 0;
		foreach (var target in BattleScene.Instance.combatants.Values)
		{
			if (target.didDead) continue;
			if (filter != null && !filter(target))
				continue;

			center += target.cachedTransform.position;
			count++;
		}
		// With nothing counted, the centre stays at zero, the list is empty and spreadDist is left
		// unchanged.
		if (count > 0)
		{
			center /= count;
			center.y = 0;
		}

		var spreads = new List<Spread>();
		foreach (var target in BattleScene.Instance.combatants.Values)
		{
			if (target.didDead) continue;
			if (filter != null && !filter(target))
				continue;

			Vector3 auraPos = target.cachedTransform.position;
			auraPos.y = 0;
			var delta = center - auraPos;
			var dist = delta.magnitude;

			spreads.Add(new Spread { Dist = dist, Pos = auraPos });
		}

		// Sorted by descending distance, so index 0 is the farthest.
		spreads.Sort((a, b) =>
			{
				if (a.Dist > b.Dist)
					return -1;
				else if (a.Dist < b.Dist)
					return 1;
				else
					return 0;
			});

		// The shift needs at least three entries.
		if (spreads.Count > 2)
		{
			var maxDist = spreads[0].Dist;
			var mediumDist = spreads[1].Dist;
			var direction = spreads[0].Pos - center;
			center += direction.normalized * ((maxDist - mediumDist) / 2.0f);
		}
		if (spreads.Count > 0)
		{
			spreadDist = spreads[0].Dist;
			// Floors the spread at 1 so later scaling never reaches zero.
			if (spreadDist <= 1.0f)
				spreadDist = 1.0f;
		}

		return center;
	}
}
