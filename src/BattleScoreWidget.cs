/*
 * Shows a score through a counting widget. A forced set jumps straight to the value. An ordinary
 * set counts from the previous score over Duration and may shake the number. _score starts at -1,
 * so the first ordinary set always animates, counting up from -1.
 */
using UnityEngine;

public class BattleScoreWidget : MonoBehaviour
{
    public CountingWidget countingWidget;

    public bool UseShake = true;
    public float ShakeIntensity = 10f;
    public float ShakeDecay = 0.02f;
    public float Duration = 0.5f;

    private Shake _shake;

    int _score = -1;

    void Start()
    {
        countingWidget.Set(0, false);
    }

    public void SetScore(int score, bool force = false)
    {
        if (force)
        {
            countingWidget.Set(score, false);
            _score = score;
        }
        else
        {
            if (UseShake)
            {
                // The Shake component is added once, on the first ordinary set, and reused
                // afterwards.
                if (_shake == null)
                    _shake = countingWidget.gameObject.AddComponent<Shake>();
            }

            // Setting the same score again does nothing, so no repeated shake or count.
            if (_score != score)
            {
                if (UseShake)
                    _shake.Begin(ShakeIntensity, ShakeDecay, Duration);

                countingWidget.BeginCounting(_score, score, Duration);
                _score = score;
            }
        }
    }
}
