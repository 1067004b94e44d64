/*
 * Defines a cancellable pending speech result that delivers audio or an error message.
 */
using System;
using UnityEngine;

namespace ValroBex.SpeechSynthesizing
{
    public interface ISpeechSynthesisAsyncOperation
    {
        event Action<AudioClip> OnCompleted;
        event Action<string> OnError;

        void Cancel();
    }
}
