/*
 * Wraps Unity's global Time.timeScale so that every write goes through one clamp to the range 0 to
 * 100.
 */
using UnityEngine;

namespace GameState
{
    public static class TimescaleController
    {
        public static float CurrentTimescale => UnityEngine.Time.timeScale;

        public static void StopTime()
        {
            SetTimescale(0.0f);
        }

        public static void StartTime()
        {
            SetTimescale(1.0f);
        }

        public static void SetTimescale(float timescale)
        {
            // Out-of-range values are clamped, e.g. -1 becomes 0.
            UnityEngine.Time.timeScale = Mathf.Clamp(timescale, 0.0f, 100.0f);
        }
    }
}
