/*
 * Shows download progress as the localized DOWNLOADING_FILES text followed by a percentage,
 * rewriting its label each time Progress is set.
 */
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.Localization;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace ValroBex.AR.UI
{
    public class DownloadProgressView : UIView
    {
        [SerializeField] 
        [Required]
        private UILabel _progressLabel;

        /// <summary>
        /// The localization lookup is deferred until the first Progress set, and that string is
        /// reused afterwards.
        /// </summary>
        private Lazy<string> _localizedText = new Lazy<string>(() => AutoMonoSingleton<LocalizationManager>.Instance.GetLocalizationForKey("DOWNLOADING_FILES"));
        private float _progress = 0;
        public float Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                // For Progress = 42.5 the label reads the localized text, then "42.5 %"; the value
                // is printed as given, without scaling or rounding.
                _progressLabel.Text = $"{_localizedText.Value} {_progress} %";
            }
        }   
    }
}
