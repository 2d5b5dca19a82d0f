// Stand-in for UnityMainThreadDispatcher (global namespace): runs queued actions in Update on the engine's main loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher instance;
    private readonly Queue<Action> queue = new Queue<Action>();

    /// <summary>Created on first use on a DontDestroyOnLoad object, and again if that object was destroyed.</summary>
    public static UnityMainThreadDispatcher Instance()
    {
        if (instance == null)
        {
            GameObject holder = new GameObject("UnityMainThreadDispatcher");
            DontDestroyOnLoad(holder);
            instance = holder.AddComponent<UnityMainThreadDispatcher>();
        }
        return instance;
    }

    /// <summary>May be called from any thread; the action runs in the next Update.</summary>
    public void Enqueue(Action action)
    {
        lock (queue)
        {
            queue.Enqueue(action);
        }
    }

    private void Update()
    {
        // An action that throws stops this frame's run; the ones after it wait for the next Update.
        while (true)
        {
            Action action;
            lock (queue)
            {
                if (queue.Count == 0)
                {
                    return;
                }
                action = queue.Dequeue();
            }
            action();
        }
    }
}
