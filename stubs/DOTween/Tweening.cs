// Small working replacement for the DOTween tween library: DOFade and DOColor on UI graphics, run over
// their duration by the engine's frame loop (out-quad ease); a duration of 0 applies at once.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tweener
    {
        internal Graphic target;
        internal Color from, to;
        internal float duration, elapsed;
        internal bool alphaOnly;

        internal bool Step(float deltaTime)
        {
            if (!target) return true;
            elapsed += deltaTime;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            Color value = Color.Lerp(from, to, 1 - (1 - t) * (1 - t));
            if (alphaOnly) { Color c = target.color; c.a = value.a; target.color = c; }
            else target.color = value;
            return t >= 1;
        }
    }

    public static class ShortcutExtensions
    {
        private static readonly List<Tweener> _running = new List<Tweener>();

        static ShortcutExtensions()
        {
            Engine.FrameTick += () => _running.RemoveAll(t => t.Step(Time.deltaTime));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            Color to = target.color;
            to.a = endValue;
            return Start(new Tweener { target = target, from = target.color, to = to, duration = duration, alphaOnly = true });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            Start(new Tweener { target = target, from = target.color, to = endValue, duration = duration });

        private static Tweener Start(Tweener tween)
        {
            // Starting a tween here first removes any running tween of the same kind (fade or
            // colour) on the same target. DOTween itself keeps earlier tweens running until they
            // are killed.
            _running.RemoveAll(t => t.target == tween.target && t.alphaOnly == tween.alphaOnly);
            if (!tween.Step(0)) _running.Add(tween);
            return tween;
        }
    }
}
