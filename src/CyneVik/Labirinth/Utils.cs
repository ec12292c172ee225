using UnityEngine;

namespace CyneVik.Labirinth
{
    public static class Utils
    {
        public static float GetDistance2D(Vector3 a, Vector3 b)
        {
            return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        // Minutes and seconds, e.g. 1:05; with hundredths 1:05.25.
        public static string FormatTime(float seconds, bool withHundredths)
        {
            int hundredths = (int)(seconds * 100);
            string text = string.Format("{0}:{1:00}", hundredths / 6000, hundredths / 100 % 60);
            return withHundredths ? text + string.Format(".{0:00}", hundredths % 100) : text;
        }
    }
}
