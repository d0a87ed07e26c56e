using System.Collections.Generic;

/// <summary>
/// Holds one state per key and runs the current one; a change exits the old state and starts the
/// new one.
/// </summary>
public class FiniteStateMachine<T>
{
    private readonly Dictionary<T, BaseState> _States = new Dictionary<T, BaseState>();
    private BaseState _Current;

    public T CurrentState { get; private set; }

    public void AddState(T key, BaseState state)
    {
        _States[key] = state;
    }

    public void ChangeState(T key)
    {
        _Current?.OnExit();
        _Current = _States[key];
        CurrentState = key;
        _Current.OnStart();
    }

    public void OnUpdate()
    {
        _Current?.OnUpdate();
    }
}
