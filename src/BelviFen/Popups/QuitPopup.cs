/*
 * Popup view that starts fully transparent at runtime and fades itself out over 0.2 seconds when
 * the cancel button is tapped.
 */
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using ValroBex.Core.InputSystem.Components.Interfaces;

namespace ValroBex.BelviFen.Popups
{
	public sealed class QuitPopup : UIView
	{
		public UIButton ButtonCancel;
		public UIButton ButtonQuit;

		/// <summary>
		/// The listener and hidden start state are set only outside editor mode.
		/// </summary>
		protected override void StartComponent(bool isEditorMode)
		{
			base.StartComponent(isEditorMode);
			if (isEditorMode)
			{
				return;
			}
			ButtonCancel.OnClickInteractable.AddListener(HandleCancelButtonTap);
			Alpha = 0;
		}

		private void HandleCancelButtonTap(IInteractable button)
		{
			FadeOutAnimation(0.2f);
		}
	}
}
