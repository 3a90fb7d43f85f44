// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent with listeners added in code.
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

public partial class UnityEvent
{
    readonly List<UnityAction> calls = new();
    public void AddListener(UnityAction call) => calls.Add(call);
    public void RemoveAllListeners() => calls.Clear();
    public void Invoke() { foreach (var c in calls.ToArray()) c(); }
}

public partial class UnityEvent<T0>
{
    readonly List<UnityAction<T0>> calls = new();
    public void AddListener(UnityAction<T0> call) => calls.Add(call);
    public void RemoveAllListeners() => calls.Clear();
    public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
}
