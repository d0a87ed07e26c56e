// Stand-in for Unity's coroutines and yield instructions; not the real engine. Host resumes them
// once a frame, after Update; a nested IEnumerator runs to its end before its caller goes on.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private int _frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal void Tick()
        {
            if (!done && _frame != Time.frameCount) Step();
        }

        // Runs until a yield has to wait; it goes on in a later frame.
        internal void Step()
        {
            _frame = Time.frameCount;
            while (!done && _stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                if (!top.MoveNext()) { _stack.Pop(); continue; }
                // A yield instruction is an IEnumerator too: it yields null while it keeps waiting.
                if (top.Current is IEnumerator inner) { _stack.Push(inner); continue; }
                return;
            }
            done = true;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSeconds : CustomYieldInstruction
    {
        private readonly float _seconds;
        private float? _end;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
        public override bool keepWaiting => Time.time < (_end ??= Time.time + _seconds);
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _seconds;
        private float? _end;
        public WaitForSecondsRealtime(float seconds) { _seconds = seconds; }
        public override bool keepWaiting => Time.unscaledTime < (_end ??= Time.unscaledTime + _seconds);
    }

    public class WaitUntil : CustomYieldInstruction
    {
        private readonly System.Func<bool> _predicate;
        public WaitUntil(System.Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
}
