// Stand-in for DOTween Pro's DOTweenAnimation component: a looping local rotation swing set in the prefab.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Swings localEulerAngles back and forth between where it was when the animation (re)started and
    /// endValueV3 (the short way round), one way per duration, looping while playing. Plays from
    /// Start when autoPlay is set.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1;
        public Vector3 endValueV3;
        public bool autoPlay = true;
        public bool isPlaying;

        Vector3 from;
        Vector3 delta;
        float time;

        void Start()
        {
            if (autoPlay) DORestart();
        }

        public void DOPause() { isPlaying = false; }

        public void DORestart(bool fromHere = false)
        {
            from = transform.localEulerAngles;
            delta = new Vector3(Shortest(endValueV3.x - from.x), Shortest(endValueV3.y - from.y), Shortest(endValueV3.z - from.z));
            time = 0;
            isPlaying = true;
        }

        void Update()
        {
            if (!isPlaying || duration <= 0) return;
            time += Time.deltaTime;
            float t = time % (2 * duration) / duration;
            if (t > 1) t = 2 - t;
            transform.localEulerAngles = from + delta * t;
        }

        static float Shortest(float diff)
        {
            diff %= 360;
            return diff > 180 ? diff - 360 : diff < -180 ? diff + 360 : diff;
        }
    }
}
