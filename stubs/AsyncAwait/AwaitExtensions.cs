// Stand-in for the "async-await for Unity" plug-in (global namespace): GetAwaiter for the engine's WaitUntil,
// WaitForSeconds, WaitForEndOfFrame, WWW and AsyncOperation. As with the plug-in's coroutine, the awaiter is polled
// once per frame (EngineHost.OnFrame) and the code after `await` resumes there, on the main thread.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class AwaitExtensions
{
    public static FrameAwaiter GetAwaiter(this WaitUntil instruction) => new FrameAwaiter(() => !instruction.keepWaiting);

    public static FrameAwaiter GetAwaiter(this WaitForSeconds instruction)
    {
        float end = Time.time + instruction._seconds;
        return new FrameAwaiter(() => Time.time >= end);
    }

    public static FrameAwaiter GetAwaiter(this WaitForEndOfFrame instruction) => new FrameAwaiter(() => true);

    public static FrameAwaiter GetAwaiter(this WWW www) => new FrameAwaiter(() => www.isDone);

    public static FrameAwaiter GetAwaiter(this AsyncOperation operation) => new FrameAwaiter(() => operation.isDone);
}

public sealed class FrameAwaiter : INotifyCompletion
{
    private readonly Func<bool> _isDone;
    private Action _continuation;

    internal FrameAwaiter(Func<bool> isDone) => _isDone = isDone;

    // Never done at once: like the plug-in's coroutine, the wait goes through at least one frame.
    public bool IsCompleted => false;

    public void GetResult()
    {
    }

    public void OnCompleted(Action continuation)
    {
        _continuation = continuation;
        EngineHost.OnFrame += Poll;
    }

    private void Poll()
    {
        if (!_isDone()) return;
        EngineHost.OnFrame -= Poll;
        _continuation();
    }
}
