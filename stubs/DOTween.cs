// Replacement for DOTween (DG.Tweening), which no registry serves: written from its one caller in src/.
// DOShakePosition shakes a transform within its strength, frame by frame, then puts it back and calls
// the OnComplete callback.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tweener
    {
        internal TweenCallback onComplete;

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato)
        {
            var tween = new Tweener();
            var origin = target.position;
            float start = Time.time;
            void Step()
            {
                float done = (Time.time - start) / duration;
                if (done >= 1)
                {
                    target.position = origin;
                    tween.onComplete?.Invoke();
                    return;
                }
                // vibrato swings over the duration, fading out
                float swing = (float)Math.Sin(done * vibrato * 2 * Math.PI) * (1 - done);
                // Every swing runs along strength itself, where DOTween turns each one by a random
                // angle.
                target.position = origin + new Vector3(strength.x * swing, strength.y * swing, strength.z * swing);
                EngineHost.Later(0, Step);
            }
            EngineHost.Later(0, Step);
            return tween;
        }
    }
}
