using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Makes the enumerator a CoroutineSetuper runs.
/// </summary>
public class EnumeratorCreater
{
    private readonly Func<IEnumerator> _creater;

    public EnumeratorCreater(Func<IEnumerator> creater)
    {
        _creater = creater;
    }

    public IEnumerator Create()
    {
        return _creater();
    }
}

/// <summary>
/// Keeps one enumerator on a MonoBehaviour so it can be resumed where it stopped after the object
/// was disabled.
/// </summary>
public class CoroutineSetuper
{
    private readonly MonoBehaviour _owner;
    private IEnumerator enumerator;
    private Coroutine coroutine;

    public CoroutineSetuper(MonoBehaviour owner)
    {
        _owner = owner;
    }

    public void SetCoroutine(EnumeratorCreater creater, bool start)
    {
        StopRunning();
        enumerator = Flatten(creater.Create());
        if (start)
        {
            coroutine = _owner.StartCoroutine(enumerator);
        }
    }

    /// <summary>
    /// Runs the kept enumerator on from where it stopped, or from its start if it never ran.
    /// </summary>
    public void Continue()
    {
        if (enumerator != null)
        {
            StopRunning();
            coroutine = _owner.StartCoroutine(enumerator);
        }
    }

    public void Reset()
    {
        enumerator = null;
        StopRunning();
    }

    private void StopRunning()
    {
        if (coroutine != null)
        {
            _owner.StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    /// <summary>
    /// Steps nested enumerators itself, so a resume goes on inside the nested one that was
    /// running rather than after it.
    /// </summary>
    private static IEnumerator Flatten(IEnumerator root)
    {
        Stack<IEnumerator> stack = new Stack<IEnumerator>();
        stack.Push(root);
        while (stack.Count > 0)
        {
            IEnumerator top = stack.Peek();
            if (!top.MoveNext())
            {
                stack.Pop();
            }
            else if (top.Current is IEnumerator && !(top.Current is CustomYieldInstruction))
            {
                stack.Push((IEnumerator)top.Current);
            }
            else
            {
                yield return top.Current;
            }
        }
    }
}
