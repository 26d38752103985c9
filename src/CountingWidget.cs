/*
 * Animates a label counting from one integer to another, with an optional scale pop and sound on
 * each change. BeginCounting resets state, shows the start value and starts Advance with a fresh
 * id. An older Advance coroutine sees the id mismatch and stops, so only the latest run updates
 * the label or sets IsDone. Advance waits delay seconds and then either interpolates every frame
 * over the duration, when interval is 0 or less, or steps by a fixed amount every interval
 * seconds. Either way it finishes on the end value.
 */
using UnityEngine;
using System.Collections;

public class CountingWidget : MonoBehaviour
{
    public enum CountingType
    {
        Point,
        Etc,
    }

    public CountingType type;
    public UILabel labelNumber;
    public float interval;
    public bool useSign = true;
    public float poppingEffectScale = 1f;
    public float delay = 0.5f;

    int _startNumber;
    int _endNumber;
    float _duration;
    bool _isDone;
    int _curNumber = -1;
    int _id;
    Vector3 _initialScale;

    public bool IsDone
    {
        get { return _isDone; }
    }

    // 
    // mono behaviour interfaces
    // 
    void Awake()
    {
        _initialScale = labelNumber.transform.localScale;
    }

    public void BeginCounting(int start, int end, float duration)
    {
        _startNumber = start;
        // int.MinValue makes sure the equality check in Set never skips the first value shown.
        _curNumber = int.MinValue;
        _endNumber = end;
        _duration = duration;
        _isDone = false;
        Set(start);

        // Incrementing _id invalidates any Advance coroutine that is still running.
        StartCoroutine(Advance(++_id));
    }

    public void Set(int val, bool playEffect = false)
    {
        // Repeated values return early, so per-frame interpolation pops and plays sound only when
        // the shown integer changes.
        if (_curNumber == val)
        {
            return;
        }

        if (useSign)
        {
            if (val > 0)
            {
                // With useSign, positive values get a "+" and zero or negative values print
                // unchanged. For example, 5 becomes "+5" and -3 stays "-3".
                labelNumber.text = string.Format("+{0}", val);
            }
            else
            {
                labelNumber.text = string.Format("{0}", val);
            }
        }
        else
        {
            labelNumber.text = string.Format("{0}", val);
        }

        if (playEffect)
        {
            if (poppingEffectScale != 1f)
            {
                // Jumps to the enlarged scale, then tweens back to the scale captured in Awake
                // over 0.03 seconds.
                labelNumber.transform.localScale = _initialScale * poppingEffectScale;
                TweenScale.Begin(labelNumber.gameObject, 0.03f, _initialScale);
            }

            if (type == CountingType.Point)
            {
                UISoundPack.Instance.PlaySound(UISoundType.PointUp);
            }
        }
        _curNumber = val;
    }

    IEnumerator Advance(int id)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        if (_id != id)
        {
            yield break;
        }

        // When start equals end, the value is shown at once and IsDone follows after a quarter of
        // the duration.
        if (_endNumber - _startNumber == 0)
        {
            Set(_endNumber);
            yield return new WaitForSeconds(_duration * 0.25f);
            if (_id == id)
            {
                _isDone = true;
            }
            yield break;
        }

        if (interval <= 0f)
        {
            float elapsed = 0f;
            while (_id == id)
            {
                float ratio = elapsed / _duration;

                if (ratio >= 1f)
                {
                    Set(_endNumber);
                    break;
                }

                // Linear interpolation, truncated toward zero. For example, counting 0 to 100 at
                // ratio 0.456 shows 45.
                int current = (int)(_startNumber + (_endNumber - _startNumber) * ratio);

                Set(current, true);

                elapsed += Time.deltaTime;

                yield return null;
            }
        }
        else
        {
            int delta = _endNumber - _startNumber;
            // Spreads the delta over duration/interval ticks, moving at least one unit toward the
            // end. For example, delta 100, interval 0.1 and duration 2 give 5 per tick.
            int incVal = (int)(delta * interval / _duration);
            if (delta > 0)
            {
                incVal = Mathf.Max(incVal, 1);
            }
            else
            {
                incVal = Mathf.Min(incVal, -1);
            }

            int inced = 0;
            while (_id == id)
            {
                if ((delta > 0 && inced >= delta) || (delta < 0 && inced <= delta))
                {
                    Set(_endNumber);
                    break;
                }

                inced += incVal;
                int current = _startNumber + inced;
                // Clamps a last step that overshoots to the end value.
                if ((delta > 0 && current > _endNumber) || (delta < 0 && current < _endNumber))
                {
                    current = _endNumber;
                }

                Set(current, true);
                yield return new WaitForSeconds(interval);
            }
        }
        if (_id == id)
        {
            _isDone = true;
        }
    }
}
