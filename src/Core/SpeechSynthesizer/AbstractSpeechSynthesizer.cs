/*
 * Base for speech synthesizers: subclasses supply Synthesize and Cancel, and the class exposes
 * settable callbacks for start, success with an AudioClip, error and cancel. The constructor fixes
 * the voice for the life of the instance.
 */
using ValroBex.Core.SpeechRecognition;
using System;
using System.Net;
using System.Net.Security;
using UnityEngine;
using UnityEngine.Networking;
using ValroBex.Foundation;

namespace ValroBex.Core.SpeechSynthesizer
{
    public abstract class AbstractSpeechSynthesizer
    {
        #region Public Fields

        public virtual Action<AbstractSpeechSynthesizer> SynthesizerDidStart { get; set; }

        public virtual Action<AbstractSpeechSynthesizer, AudioClip> SynthesizerDidFinishWithSuccess { get; set; }

        public virtual Action<AbstractSpeechSynthesizer, Error> SynthesizerDidFinishWithError { get; set; }

        public virtual Action<AbstractSpeechSynthesizer> SynthesizerDidCancel { get; set; }

        public virtual SpeechSynthesizerVoice SpeechVoice { get; }

        #endregion

        #region Public Methods 

        public AbstractSpeechSynthesizer(SpeechSynthesizerVoice voice)
        {
            // A null voice throws NullReferenceException, so the base SpeechVoice is never null
            // once an instance exists.
            if (voice == null)
            {
                throw new NullReferenceException("Speech synthesizer voice can not be null.");
            }

            // Adds a handler to the process-wide ServicePointManager on every construction; it
            // accepts a server certificate only when there are no SSL policy errors.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            SpeechVoice = voice;
        }

        public abstract void Synthesize(string textToSynthesize);

        public abstract void Cancel();

        #endregion
    }
}
