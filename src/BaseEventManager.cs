using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises events of type T to the actions listening for them, in the order they subscribed. A
/// listener may stop listening while its event is being raised.
/// </summary>
public abstract class BaseEventManager<T> : MonoBehaviour
{
    private static readonly Dictionary<T, UnityEvent> events = new Dictionary<T, UnityEvent>();

    public static void StartListening(T eventName, UnityAction listener)
    {
        UnityEvent thisEvent;
        if (!events.TryGetValue(eventName, out thisEvent))
        {
            thisEvent = new UnityEvent();
            events.Add(eventName, thisEvent);
        }
        thisEvent.AddListener(listener);
    }

    public static void StopListening(T eventName, UnityAction listener)
    {
        UnityEvent thisEvent;
        if (events.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(T eventName)
    {
        UnityEvent thisEvent;
        if (events.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }

    private void OnApplicationQuit()
    {
        OnApplicationQuitCallback();
    }

    protected abstract void OnApplicationQuitCallback();
}
