// Stand-in for DOTween's Sequence (DG.Tweening), written for this project's scripts.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline of nested tweens and callbacks. Nested tweens run on the sequence's time and
    /// update mode, start (read their start values) when the timeline reaches them, and can no
    /// longer be controlled on their own.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Item> _items = new List<Item>();
        private float _lastPosition;

        internal Sequence()
            : base(Ease.Linear)
        {
        }

        internal void AddTween(float position, Tween tween)
        {
            tween._parent = this;
            position = Math.Max(0f, position);
            Add(new Item { Start = position, Tween = tween });
            _lastPosition = position;
            _duration = Math.Max(_duration, position + tween.Span);
        }

        internal void AddCallback(float position, TweenCallback callback)
        {
            position = Math.Max(0f, position);
            Add(new Item { Start = position, Callback = callback });
            _lastPosition = position;
            _duration = Math.Max(_duration, position);
        }

        internal void AddInterval(float interval)
        {
            _lastPosition = _duration;
            _duration += Math.Max(0f, interval);
        }

        internal float LastPosition => _lastPosition;

        // Items stay ordered by start time (insertion order among equals), which is the order
        // they are played forward and the reverse of the order they are rewound.
        private void Add(Item item)
        {
            int index = _items.Count;
            while (index > 0 && _items[index - 1].Start > item.Start)
            {
                index--;
            }

            _items.Insert(index, item);
        }

        internal override void Startup()
        {
        }

        internal override void ApplyDisplay(float from, float to, bool forward, bool callbacks)
        {
            if (_duration > 0f)
            {
                from = EaseTimeline(from);
                to = EaseTimeline(to);
            }

            Goto(from, to, forward, callbacks);

            // With every tween's target gone and no callbacks left to run, the sequence ends quietly.
            if (!_lost && _items.Count > 0 && _items.TrueForAll(item => item.Tween != null && item.Tween._lost))
            {
                _lost = true;
            }
        }

        internal override void StartNewLoop()
        {
            if (_loopType == LoopType.Restart)
            {
                Goto(_duration, 0f, false, false);
            }
        }

        private float EaseTimeline(float time)
        {
            float eased = _duration * Easing.Evaluate(_ease, time / _duration);
            return Math.Clamp(eased, 0f, _duration);
        }

        private void Goto(float from, float to, bool forward, bool callbacks)
        {
            if (forward)
            {
                for (int i = 0; i < _items.Count && IsActiveDeep; i++)
                {
                    Item item = _items[i];
                    if (item.Start > to)
                    {
                        break;
                    }

                    if (item.Tween == null)
                    {
                        if (!item.Fired)
                        {
                            item.Fired = true;
                            if (callbacks)
                            {
                                Invoke(item.Callback);
                            }
                        }
                    }
                    else if (item.End >= from)
                    {
                        item.Tween.MoveTo(Math.Min(to - item.Start, item.Tween.Span), true, callbacks);
                    }
                }

                return;
            }

            for (int i = _items.Count - 1; i >= 0 && IsActiveDeep; i--)
            {
                Item item = _items[i];
                if (item.Tween == null)
                {
                    // A callback the timeline goes back over (a loop's rewind or a yoyo) fires
                    // again when it is passed forward.
                    item.Fired &= item.Start < to;
                }
                else if (item.Start <= from && item.End >= to)
                {
                    item.Tween.MoveTo(Math.Clamp(to - item.Start, 0f, item.Tween.Span), false, false);
                }
            }
        }

        private sealed class Item
        {
            public float Start;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;

            public float End => Tween != null ? Start + Tween.Span : Start;
        }
    }
}
