using System.Collections;
using UnityEngine;

/// <summary>
/// Runs several coroutines side by side on one behaviour and waits until all of them are done.
/// </summary>
public class CoroutineJoin
{
    readonly MonoBehaviour Owner_;
    int Running_;

    public CoroutineJoin(MonoBehaviour owner)
    {
        Owner_ = owner;
    }

    public void StartSubtask(IEnumerator task)
    {
        Running_++;
        Owner_.StartCoroutine(RunSubtask(task));
    }

    IEnumerator RunSubtask(IEnumerator task)
    {
        yield return Owner_.StartCoroutine(task);
        Running_--;
    }

    public Coroutine WaitForAll()
    {
        return Owner_.StartCoroutine(Wait());
    }

    IEnumerator Wait()
    {
        while (Running_ > 0)
        {
            yield return null;
        }
    }
}
