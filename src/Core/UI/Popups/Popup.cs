using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;

using DG.Tweening;

using Sirenix.OdinInspector;

using System;

namespace ValroBex.Core.UI.Popups
{
    /// <summary>
    /// Base of the popups the <see cref="PopupManager"/> shows: a view with an OK button that fades out.
    /// </summary>
    public abstract class Popup : UIView
    {
        #region Constants

        protected const float FADE_ANIMATION_DURATION = 0.2f;

        private const string EDITOR_POPUP_GROUP_NAME = "Popup";

        #endregion

        #region Serialized Fields

        [FoldoutGroup(EDITOR_POPUP_GROUP_NAME)]
        public UIButton ButtonOK;

        #endregion

        #region Public Methods

        public virtual Tween FadeOutAnimation(Action completionCallback = null)
        {
            return FadeOutAnimation(FADE_ANIMATION_DURATION, completionCallback);
        }

        #endregion
    }
}
