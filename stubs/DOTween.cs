// Stand-in for DOTween (DG.Tweening): a small working replacement, called members only.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal bool started;
        internal bool complete;

        internal Tween()
        {
            DOTweenComponent.Add(this);
        }

        public void Kill()
        {
            complete = true;
            DOTweenComponent.Remove(this);
        }

        // Runs dt seconds; returns the time left over once complete (0 while still running).
        internal virtual float Advance(float dt)
        {
            complete = true;
            return dt;
        }
    }

    public class Tweener : Tween
    {
        internal enum Kind { Position, LocalPosition, Scale }

        private Transform target;
        private Kind kind;
        private Vector3 from;
        private Vector3 to;
        private float duration;
        private float elapsed;

        internal Tweener(Transform target, Kind kind, Vector3 to, float duration)
        {
            this.target = target;
            this.kind = kind;
            this.to = to;
            this.duration = duration;
        }

        internal override float Advance(float dt)
        {
            if (complete) return dt;
            if (target == null)
            {
                complete = true;
                return dt;
            }
            if (!started)
            {
                started = true;
                from = Get();
            }
            elapsed += dt;
            if (elapsed >= duration)
            {
                Set(to);
                complete = true;
                return elapsed - duration;
            }
            // Moves at a steady rate; DOTween's default ease is OutQuad, which slows towards the
            // end.
            Set(Vector3.LerpUnclamped(from, to, elapsed / duration));
            return 0f;
        }

        private Vector3 Get()
        {
            if (kind == Kind.Position) return target.position;
            if (kind == Kind.LocalPosition) return target.localPosition;
            return target.localScale;
        }

        private void Set(Vector3 v)
        {
            if (kind == Kind.Position) target.position = v;
            else if (kind == Kind.LocalPosition) target.localPosition = v;
            else target.localScale = v;
        }
    }

    public class Sequence : Tween
    {
        private class Part
        {
            public Tween tween;
            public TweenCallback callback;
            public float wait;
        }

        private List<Part> parts = new List<Part>();
        private int index;
        private float delay;

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            DOTweenComponent.Remove(t);
            Part p = new Part();
            p.tween = t;
            parts.Add(p);
            return this;
        }

        public Sequence AppendInterval(float seconds)
        {
            Part p = new Part();
            p.wait = seconds;
            parts.Add(p);
            return this;
        }

        public Sequence AppendCallback(TweenCallback cb)
        {
            Part p = new Part();
            p.callback = cb;
            parts.Add(p);
            return this;
        }

        public Sequence SetDelay(float seconds)
        {
            delay = seconds;
            return this;
        }

        internal override float Advance(float dt)
        {
            if (complete) return dt;
            started = true;
            if (delay > 0f)
            {
                if (dt < delay)
                {
                    delay -= dt;
                    return 0f;
                }
                dt -= delay;
                delay = 0f;
            }
            while (index < parts.Count)
            {
                Part p = parts[index];
                if (p.tween != null)
                {
                    dt = p.tween.Advance(dt);
                    if (!p.tween.complete) return 0f;
                    index++;
                }
                else if (p.callback != null)
                {
                    index++;
                    p.callback();
                }
                else
                {
                    if (dt < p.wait)
                    {
                        p.wait -= dt;
                        return 0f;
                    }
                    dt -= p.wait;
                    p.wait = 0f;
                    index++;
                }
            }
            complete = true;
            return dt;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 to, float duration)
        {
            return new Tweener(target, Tweener.Kind.Position, to, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 to, float duration)
        {
            return new Tweener(target, Tweener.Kind.LocalPosition, to, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 to, float duration)
        {
            return new Tweener(target, Tweener.Kind.Scale, to, duration);
        }
    }

    // The hidden driver: one per scene, on a GameObject named "[DOTween]".
    public class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent driver;
        private static List<Tween> playing = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (driver == null || driver.gameObject == null)
            {
                playing.Clear();
                // A plain object here; DOTween's own driver is kept across scene loads with
                // DontDestroyOnLoad.
                GameObject go = new GameObject("[DOTween]");
                driver = go.AddComponent<DOTweenComponent>();
            }
            playing.Add(t);
        }

        internal static void Remove(Tween t)
        {
            playing.Remove(t);
        }

        private void Update()
        {
            if (this != driver) return;
            float dt = Time.deltaTime;
            List<Tween> copy = new List<Tween>(playing);
            foreach (Tween t in copy)
            {
                if (!playing.Contains(t)) continue;
                t.Advance(dt);
                if (t.complete) playing.Remove(t);
            }
        }
    }
}
