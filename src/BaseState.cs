/// <summary>
/// One state of a FiniteStateMachine: OnStart on entry, OnUpdate every frame while current, OnExit
/// on leaving.
/// </summary>
public abstract class BaseState
{
    public abstract void OnStart();

    public abstract void OnUpdate();

    public virtual void OnExit()
    {

    }
}
