// A small working replacement for DOTween (namespace DG.Tweening), with only what src/ calls. A tween
// moves a value linearly, over its duration, from what it is when the tween starts to the end value;
// a sequence plays its tweens one after another and calls its callbacks at their times.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration, elapsed;
        internal bool finished;

        /// <summary>
        /// Shows what the tween reaches this many seconds after its start.
        /// </summary>
        internal abstract void Goto(float time);
    }

    public class Tweener : Tween
    {
        readonly Func<float[]> get;
        readonly Action<float[]> set;
        readonly float[] end;
        float[] from;

        internal Tweener(Func<float[]> get, Action<float[]> set, float duration, params float[] end)
        {
            (this.get, this.set, this.duration, this.end) = (get, set, duration, end);
            DOTween.playing.Add(this);
        }

        internal override void Goto(float time)
        {
            from ??= get();
            // Progress here is always linear, unlike DOTween, whose tweens use OutQuad easing by
            // default.
            float t = duration > 0 ? Math.Min(1, time / duration) : 1;
            set(from.Select((f, i) => f + (end[i] - f) * t).ToArray());
            finished = t >= 1;
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> tweens = new List<Tween>();
        readonly List<(float at, Action callback)> callbacks = new List<(float, Action)>();

        public Sequence Append(Tween tween)
        {
            DOTween.playing.Remove(tween);
            tweens.Add(tween);
            duration += tween.duration;
            return this;
        }

        public Sequence InsertCallback(float atPosition, Action callback)
        {
            callbacks.Add((atPosition, callback));
            return this;
        }

        internal override void Goto(float time)
        {
            float start = 0;
            foreach (var tween in tweens)
            {
                if (time < start)
                {
                    break;
                }
                if (!tween.finished)
                {
                    tween.Goto(time - start);
                }
                start += tween.duration;
            }
            foreach (var call in callbacks.Where(c => c.at <= time).ToList())
            {
                callbacks.Remove(call);
                call.callback();
            }
            finished = time >= duration && callbacks.Count == 0;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> playing = new List<Tween>();

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            playing.Add(sequence);
            return sequence;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in playing.ToList())
            {
                tween.Goto(tween.elapsed += deltaTime);
                if (tween.finished)
                {
                    playing.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            new Tweener(() => new[] { target.color.r, target.color.g, target.color.b, target.color.a },
                v => target.color = new Color(v[0], v[1], v[2], v[3]), duration, endValue.r, endValue.g, endValue.b, endValue.a);

        public static Tweener DOFade(this Material target, float endValue, float duration) =>
            new Tweener(() => new[] { target.color.a }, v => target.color = target.color with { a = v[0] }, duration, endValue);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            new Tweener(() => new[] { target.localScale.x }, v => target.localScale = target.localScale with { x = v[0] }, duration, endValue);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            new Tweener(() => new[] { target.localScale.y }, v => target.localScale = target.localScale with { y = v[0] }, duration, endValue);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(() => new[] { target.position.x, target.position.y, target.position.z },
                v => target.position = new Vector3(v[0], v[1], v[2]), duration, endValue.x, endValue.y, endValue.z);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            new Tweener(() => new[] { target.orthographicSize }, v => target.orthographicSize = v[0], duration, endValue);
    }
}
