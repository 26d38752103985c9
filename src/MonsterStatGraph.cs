/*
 * Draws a six-axis hexagon stat chart with Vectrosity into a RenderTexture shown on a UITexture.
 * Load fills the axis labels, then draws background rings and spokes, and starts the Advance
 * coroutine. Advance first grows the basic-stat polygon out from the centre, then morphs it into
 * the full-stat polygon, and finally adds dots on the corners. All instances share one static
 * RenderTexture and are tracked in a static list, so CleanupAll can release every graph's lines,
 * line root and that texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vectrosity;
using Core;

public class MonsterStatGraph : MonoBehaviour
{
	/// <summary>
	/// Instances join this list in Start and leave it in OnDestroy, so CleanupAll reaches every
	/// live graph.
	/// </summary>
	public static List<MonsterStatGraph> _instances = new List<MonsterStatGraph>();
	
	public static void CleanupAll()
	{
		for (int i = 0; i < _instances.Count; ++i)
		{
			_instances[i].Cleanup();
		}
	}
	
	private void Start()
	{
		_instances.Add(this);
	}
	
	private void OnDestroy()
	{
		_instances.Remove(this);
	}
	
	
	private const int VertexCount = 6;
	/// <summary>
	/// A stat of MaxValue or more reaches the full radius. For example, 200 lands at half radius.
	/// </summary>
	private const float MaxValue = 400.0f;
	private const float AnimDuration = 0.25f;
	
	/// <summary>
	/// One texture is shared by every instance and sized by whichever instance creates it first.
	/// Cleanup on an instance that owns a line root destroys it for all instances.
	/// </summary>
	private static RenderTexture _rt;
	
	public Color bgColor = new Color(0, 0, 0, 0);
	public Color bgLineColor = Color.white;
	public float bgLineWidth = 2.0f;
	
	public Color statLineColor    = new Color(0.5019608f, 0.254902f, 0.8509804f);
	public float statLineWidth    = 5.0f;
	
	public Color initialStatLineColor = new Color(0.0f, 0.254902f, 0.8509804f);
	public float initialStatLineWidth = 2.0f;
	
	public Color dotColor = Color.red;
	public float dotSize = 2.0f;
	
	public MonsterStatGraphValue[] GraphValues = new MonsterStatGraphValue[VertexCount];
	public GameObject textureHolder;
	
	public bool drawBasicStat = true;
	
	private MonsterHexagonAbilities _fullAbilities;
	private MonsterHexagonAbilities _basicAbilities;
	private MonsterInfo _monsterInfo;
	
	private readonly List<VectorLine> _lines = new List<VectorLine>();
	private readonly List<VectorLine> _dots = new List<VectorLine>();
	
	private int _phase;
	
	private VectorLine _fullStatLine;
	private VectorLine _basicStatLine;
	
	private Vector2 _centerPosition;
	private float _elapsedTime;
	private bool _done;
	
	private float _textureSize;
	
	private GameObject _vectorLineRoot;
	private Camera _vectorCam;
	private bool _init;
	
	private void Init()
	{
		// Runs once until Cleanup clears _init. The texture size is read from the holder's x
		// scale.
		if (_init) return;
		_init = true;
		
		_textureSize = textureHolder.transform.localScale.x;
			
		_centerPosition = new Vector2(_textureSize / 2, _textureSize / 2);

		if (_rt == null)
		{
			_rt = new RenderTexture((int)_textureSize, (int)_textureSize, 24, RenderTextureFormat.Default);
		}

		// The vector camera renders only this object's layer into the shared texture. The line
		// root is put on the same layer.
		_vectorCam = VectorLine.SetCameraRenderTexture(_rt, bgColor, true);
		_vectorCam.cullingMask = 1 << gameObject.layer;
			
		UITexture uiTexture = textureHolder.GetComponent<UITexture>();
		uiTexture.mainTexture = _rt;
			
		_vectorLineRoot = new GameObject("VectorLineRoot");
		_vectorLineRoot.transform.position = new Vector3(300.0f, 300.0f, 300.0f);
		_vectorLineRoot.transform.localScale = Vector3.one;
		_vectorLineRoot.layer = gameObject.layer;
	}
	
	public void Load(MonsterInfo info)
	{
		Init();
		
		_elapsedTime = 0;
		_phase = 0;
		_done = false;
		
		_monsterInfo       = info;
		// All yields the full polygon and Pure yields the basic polygon, which is drawn first.
		_fullAbilities   = _monsterInfo.getHexagonAbilities(MonsterInfoApplyAndCalcType.All);
		_basicAbilities  = _monsterInfo.getHexagonAbilities(MonsterInfoApplyAndCalcType.Pure);
		
		for (int i = 0; i < VertexCount; ++i)
		{
			UILabel label      = GraphValues[i].Label;
			string propertyKey = GraphValues[i].PropertyName;
			
			object propertyValue = MonsterDescTool.GetProperty(_monsterInfo, propertyKey);
			// A property with no value is skipped and its label is left untouched. The value's
			// text must parse as an integer.
			if (propertyValue == null) continue;
			
			int value = System.Convert.ToInt32(propertyValue.ToString());
			
			label.text = value.ToString();
			
			switch (propertyKey)
			{
			// HP labels are coloured from max HP. Every other stat is graded against its maximum
			// ability value.
			case "curhp":
			case "maxhp":
				label.color = ColorPack.Instance.GetHpColor(_monsterInfo.getMaxHp());
				break;
				
			default:
				label.color = UIUtil.GetGradeColor(value, MonsterDescTool.getMaxAbility(_monsterInfo, propertyKey), label.color);
				break;
			}
		}
		
		// Old lines are destroyed before redrawing, so repeated Load calls do not pile up lines.
		VectorLine.Destroy(ref _fullStatLine);
		VectorLine.Destroy(ref _basicStatLine);
		VectorLine.Destroy(_dots);
		VectorLine.Destroy(_lines);
		_lines.Clear();
		_dots.Clear();
		
		
		// Five rings are spaced a quarter radius apart. With a 200-pixel texture they sit at 0,
		// 25, 50, 75 and 100, and the first collapses to a point.
		float maxDist = _textureSize / 2 / 4;
		for (int i = 0; i < 5; ++i)
		{
			DrawBackground(maxDist * i);
		}
		
		
		for (int i = 0; i < VertexCount; ++i)
		{
			DrawLineToCorner(i);
		}
		
		// Both stat lines start as a point at the centre and are reshaped each frame by Resize.
		Vector2[] points = new Vector2[2] 
		{
			_centerPosition,
			_centerPosition
		};
		
		
		// make line to draw status
		_fullStatLine = new VectorLine("full", points, statLineColor, null, statLineWidth);
		_fullStatLine.vectorObject.transform.parent = _vectorLineRoot.transform;
		_fullStatLine.layer = _vectorLineRoot.layer;
		_fullStatLine.depth = 1;
		
		_basicStatLine = new VectorLine("basic", points, initialStatLineColor, null, initialStatLineWidth);
		_basicStatLine.vectorObject.transform.parent = _vectorLineRoot.transform;
		_basicStatLine.layer = _vectorLineRoot.layer;
		_basicStatLine.depth = 1;
		
		// Coroutines cannot start on an inactive object, so in that case OnEnable starts the
		// animation later.
		if (gameObject.activeInHierarchy)
		{
            StopAllCoroutines();
			StartCoroutine(Advance(_monsterInfo));
		}
    }
	
	private void OnEnable()
	{
        // Re-enabling resumes from the stored phase and elapsed time unless the animation already
        // finished.
        if (_done) return;

		if (_monsterInfo != null)
		{
            StopAllCoroutines();
			StartCoroutine(Advance(_monsterInfo));
		}
	}
	
	public void Cleanup()
	{
		_init = false;
		
		VectorLine.Destroy(ref _fullStatLine);
		VectorLine.Destroy(ref _basicStatLine);
		VectorLine.Destroy(_dots);
		VectorLine.Destroy(_lines);
		_lines.Clear();
		_dots.Clear();
		
		// The shared texture is released only by an instance that still has a line root, i.e. one
		// that ran Init.
		if (_vectorLineRoot != null)
		{
			if (_rt != null)
			{
				VectorLine.SetCameraRenderTexture(null);
				
				Destroy(_rt);
				_rt = null;
			}
			
			Destroy(_vectorLineRoot);
			_vectorLineRoot = null;
		}
    }
	
	private IEnumerator Advance(MonsterInfo monsterInfo)
	{
		if (drawBasicStat == false)
		{
			// With basic stats disabled, the animation starts directly in the morph phase.
			_phase = 1;
		}
		
		// The loop ends once a newer Load replaces _monsterInfo, so a stale coroutine stops
		// drawing.
		while (monsterInfo == _monsterInfo)
		{
			_elapsedTime += Time.deltaTime;
			
			float ratio = _elapsedTime / AnimDuration;
			
			// Each phase lasts AnimDuration. Phase 0 resets the timer and moves on to phase 1.
			// Phase 1 sets _done and draws one last frame, and Lerp clamps its ratio above 1, so
			// the final shape is exact.
			if (ratio > 1.0f)
			{
				switch (_phase)
				{
				case 0: _phase = 1; ratio = 0; _elapsedTime = 0; break;
				case 1: _done = true; break;
				}
			}
			
			switch (_phase)
			{
			case 0: DrawBasicStat(ratio); break;
			case 1: DrawFullStat(ratio); break;
			}
			
			if (_done)
			{
				yield break;
			}
			
			yield return null;
		}
    }
	
	private void DrawBasicStat(float ratio)
	{
		if (drawBasicStat == false) return;
		Vector2[] points = new Vector2[7];
		
		for (int i = 0; i < VertexCount; ++i)
		{
			// Corners are placed by each entry's Index, so the six Index values must cover 0 to 5
			// for a complete polygon.
			int infoIndex = GraphValues[i].Index;
			
			float dist = GetBasicInfoRate(infoIndex) * _textureSize / 2;
			Vector2 vertex = GetVertex(infoIndex, dist);
			
			points[infoIndex] = Vector3.Lerp(_centerPosition, vertex, ratio);
		}
		
		// A Lerp at 1 returns points[0], so the seventh point closes the hexagon.
		points[6] = Vector3.Lerp(points[5], points[0], 1);
		
		_basicStatLine.Resize(points);
		_basicStatLine.Draw();
    }
	
	private void DrawFullStat(float ratio)
	{
		Vector2[] points = new Vector2[7];
		
		for (int i = 0; i < VertexCount; ++i)
		{
			int infoIndex = GraphValues[i].Index;
			
			float basicVertexDist = GetBasicInfoRate(infoIndex) * _textureSize / 2;
			float fullVertexDist = GetFullInfoRate(infoIndex) * _textureSize / 2;
			
			Vector2 basicVertex = GetVertex(infoIndex, basicVertexDist);
			Vector2 fullVertex = GetVertex(infoIndex, fullVertexDist);
			
			points[infoIndex] = Vector3.Lerp(basicVertex, fullVertex, ratio);
			
			// Corner dots are created only on the final frame, after _done is set.
			if (_done)
			{
				VectorLine dotLine = new VectorLine(
					"dot",
					new Vector2[10],
					dotColor,
					null,
					dotSize);
				dotLine.vectorObject.transform.parent = _vectorLineRoot.transform;
				dotLine.layer = _vectorLineRoot.layer;
				dotLine.MakeCircle(points[infoIndex], dotSize);
				dotLine.depth = 1;
				dotLine.Draw();
				
				_dots.Add(dotLine);
			}
		}
		
		points[6] = Vector3.Lerp(points[5], points[0], 1);
		
		_fullStatLine.Resize(points);
		_fullStatLine.Draw();
    }
	
	private void DrawBackground(float dist)
	{
		Vector2[] points = new Vector2[7];
		
		// The loop includes 6, and GetVertex wraps 6 back to corner 0, which closes each ring.
		for (int i = 0; i <= VertexCount; ++i)
		{
			points[i] = GetVertex(i, dist);
		}
		
		VectorLine vectorLine = new VectorLine(
			"background", 
			points, 
			bgLineColor, 
			null, 
			bgLineWidth);
		vectorLine.vectorObject.transform.parent = _vectorLineRoot.transform;
		vectorLine.layer = _vectorLineRoot.layer;
		vectorLine.Draw();
		_lines.Add(vectorLine);
	}
	
	private void DrawLineToCorner(int idx)
	{
		Vector2[] points = new Vector2[2];
		
		points[0] = _centerPosition;
		points[1] = GetVertex(idx, _textureSize / 2);
		
		VectorLine vectorLine = new VectorLine(
			"corner", 
			points, 
			bgLineColor, 
			null, 
			bgLineWidth);
		vectorLine.vectorObject.transform.parent = _vectorLineRoot.transform;
		vectorLine.layer = _vectorLineRoot.layer;
		vectorLine.Draw();
		_lines.Add(vectorLine);
	}
	
	private Vector2 GetVertex(int idx, float dist)
	{
		// Corner 0 points straight up (90°), and each next corner is 60° clockwise: corner 1 is at
		// 30°, corner 2 at -30°, and so on.
		float deg = 90 - (60 * (idx % VertexCount));
		
		Vector2 v = new Vector2(1f, 0f);
		v = Rotate(v, deg);
		
		Vector2 tv;
		tv.x = _centerPosition.x + v.x * dist;
		tv.y = _centerPosition.y + v.y * dist;
		
		return tv;
	}
	
	private float GetBasicInfoRate(int idx)
	{
		// Values are capped at full radius, but there is no lower bound.
		float rate = _basicAbilities.getValue(idx) / MaxValue;
		if (rate > 1.0f)
		{
			rate = 1.0f;
		}
		return rate;
	}
	
	private float GetFullInfoRate(int idx)
	{
		float rate = _fullAbilities.getValue(idx) / MaxValue;
		if (rate > 1.0f)
		{
			rate = 1.0f;
		}
		return rate;
	}
	
	/// <summary>
	/// Standard 2D rotation of a vector by deg, counter-clockwise for positive angles.
	/// </summary>
	private static Vector2 Rotate(Vector2 v, float deg)
	{	
		float angle = deg * Mathf.Deg2Rad;
		float cos = Mathf.Cos(angle);
		float sin = Mathf.Sin(angle);
		
		float tx = v.x * cos - v.y * sin;
		float ty = v.x * sin + v.y * cos;
		
		Vector2 vr;
		vr.x = tx;
		vr.y = ty;
		
		return vr;
	}
}
