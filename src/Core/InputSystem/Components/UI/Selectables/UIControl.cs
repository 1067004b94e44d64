/*
 * Turns hover and press callbacks from the XR input system into visual changes and scene events
 * for an abstract UI control. OnEnter, OnExit, OnDown and OnUp each log the event, then either run
 * TransitionForState and fire the matching interactable event, or fire the not-interactable event
 * instead. TransitionForState applies a look in one of three ways: a color tween on
 * BackgroundImage, a crossfade between BackgroundImage and a copy made on first use, or Animator
 * triggers. The IsInteractable setter reads IsOver, which OnEnter and OnExit keep up to date, to
 * pick the look when the control is enabled again.
 */
using ValroBex.Foundation.Extensions;
using ValroBex.Core.InputSystem.Components.Interfaces;
using ValroBex.Core.InputSystem.EventData;
using ValroBex.Core.InputSystem.EventSystemHandlers;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using ValroBex.Foundation;

namespace ValroBex.Core.InputSystem.Components.UI.Selectables {
	/// <summary>
	/// Invisible, must have reference to InvisibleInteractable component.
	/// </summary>
	[RequireComponent(typeof(InvisibleInteractable))]
	public abstract class UIControl : UIView, IInteractable, IHoverEventHandler, IPressEventHandler {
		#region Nested

		/// <summary>
		/// Visual states TransitionForState can apply; Default maps to the original color, the
		/// original sprite or the default trigger.
		/// </summary>
		protected enum TransitionState {
			Default,
			Enter,
			Press,
			Disable
		}

		#endregion

		#region Constants and Statics

		protected const string LOG_INPUT_SUBTYPE = "Input system";

		protected const string EDITOR_UICONTROL_GROUP_NAME = "UIControl";

		protected const string EDITOR_EVENTS = "Events";
		protected const string EDITOR_EVENTS_INTERACTABLE = "Events/Interactable";
		protected const string EDITOR_EVENTS_NOT_INTERACTABLE = "Events/Not Interactable";

		#endregion

		#region Editor

		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), ShowInInspector]
		public bool IsInteractable {
			// Reads through to the inherited canvas group, so the inspector and the input handlers
			// see the same flag.
			get { return _canvasGroup.interactable; }
			set {
				// Transitions run before the assignment because both tests compare the new value
				// with the old one read through IsInteractable; assigning first would stop either
				// branch from running. Setting the same value again changes no visuals. Example:
				// enabling while the pointer is over the control gives the hover look.
				if (value && !IsInteractable)
					TransitionForState(IsOver ? TransitionState.Enter : TransitionState.Default);
				else if (!value && IsInteractable) TransitionForState(TransitionState.Disable);

				_canvasGroup.interactable = value;
			}
		}

		/// <summary>
		/// Visibility predicates for the ShowIf attributes below; nothing reads them at run time.
		/// </summary>
		bool _showTransitionDuration => TransitionType == TransitionType.Color || TransitionType == TransitionType.Sprite;
		bool _isColorTransition => TransitionType == TransitionType.Color;
		bool _isSpriteTransition => TransitionType == TransitionType.Sprite;
		bool _isAnimationTransition => TransitionType == TransitionType.Animation;
		bool _shouldShowAnimatorWarning => _isAnimationTransition && !Animator;

		#endregion

		#region Inspector

		[CanBeNull, FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), InlineEditor]
		public UIImage BackgroundImage;
		[ShowInInspector, FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME)]
		public TransitionType TransitionType;
		[ShowInInspector, FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), ShowIf(nameof(_showTransitionDuration)) ]
		public float TransitionDuration;

		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, ShowIf(nameof(_isColorTransition))]
		public Color ColorHover = "B2B2B2FF".ColorHEX();
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, ShowIf(nameof(_isColorTransition))]
		public Color ColorPress = "7F7F7FFF".ColorHEX();
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, ShowIf(nameof(_isColorTransition))]
		public Color ColorDisable = "FFFFFF66".ColorHEX();

		/// <summary>
		/// Hidden copy of BackgroundImage, used as the layer that fades in during a sprite
		/// crossfade; created on the first sprite transition.
		/// </summary>
		private UIImage _imageAUX;
		/// <summary>
		/// Sprite restored by the Default state; captured only in AwakeComponent, so it stays null
		/// if the sprite transition or BackgroundImage was not set at awake.
		/// </summary>
		[CanBeNull] private Sprite _spriteOriginal;
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, DrawWithUnity, ShowIf(nameof(_isSpriteTransition))]
		public Sprite SpriteHover;
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, DrawWithUnity, ShowIf(nameof(_isSpriteTransition))]
		public Sprite SpritePress;
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, DrawWithUnity, ShowIf(nameof(_isSpriteTransition))]
		public Sprite SpriteDisable;

		/// <summary>
		/// Holds no data; it only shows the warning box when the animation transition has no
		/// Animator.
		/// </summary>
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), HideLabel, DisplayAsString, InfoBox(message: "In order for this type of transition to work you must assign an Animator.", infoMessageType: InfoMessageType.Warning), ShowIf(nameof(_shouldShowAnimatorWarning))]
		string warning = string.Empty;
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, ShowIf(nameof(_isAnimationTransition))]
		public Animator Animator;
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, ShowIf(nameof(_isAnimationTransition))]
		public string AnimationTriggerDefault = "Default";
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, ShowIf(nameof(_isAnimationTransition))]
		public string AnimationTriggerHover = "Hover";
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, DrawWithUnity, ShowIf(nameof(_isAnimationTransition))]
		public string AnimationTriggerPress = "Press";
		[FoldoutGroup(EDITOR_UICONTROL_GROUP_NAME), Indent, DrawWithUnity, ShowIf(nameof(_isAnimationTransition))]
		public string AnimationTriggerDisable = "Disable";

		[FoldoutGroup(EDITOR_EVENTS, Order = int.MaxValue)]
		[FoldoutGroup(EDITOR_EVENTS_INTERACTABLE, false), FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnEnter", false)]
		public SceneObjectEvent OnEnterInteractable = new SceneObjectEvent();
		[FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnExit", false)]
		public SceneObjectEvent OnExitInteractable = new SceneObjectEvent();
		[FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnDown", false)]
		public SceneObjectEvent OnDownInteractable = new SceneObjectEvent();
		[FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnUp", false)]
		public SceneObjectEvent OnUpInteractable = new SceneObjectEvent();

		[FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE, false)]
		[FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnEnter", false)]
		public SceneObjectEvent OnEnterNotInteractable;
		[FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnExit", false)]
		public SceneObjectEvent OnExitNotInteractable;
		[FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnDown", false)]
		public SceneObjectEvent OnDownNotInteractable;
		[FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnUp", false)]
		public SceneObjectEvent OnUpNotInteractable;

		#endregion

		/// <summary>
		/// Fetched in AwakeComponent outside editor mode; the RequireComponent attribute keeps the
		/// component on the object.
		/// </summary>
		protected InvisibleInteractable _invisibleInteractable;

		protected UIControl() {
		}

		protected override void AwakeComponent(bool isEditorMode) {
			base.AwakeComponent(isEditorMode);
			// Awake in edit mode stops here, so the raycast flag and the original sprite are set
			// only in play mode.
			if (isEditorMode) return;

			_invisibleInteractable = GetComponent<InvisibleInteractable>();
			// Enables raycasts on the invisible graphic so pointer events can reach this control.
			_invisibleInteractable.raycastTarget = true;

			if (TransitionType == TransitionType.Sprite && BackgroundImage) _spriteOriginal = BackgroundImage.GetComponent<UnityEngine.UI.Image>().sprite;
		}

		/// <summary>
		/// True between OnEnter and OnExit; the IsInteractable setter reads it when the control is
		/// enabled again.
		/// </summary>
		public virtual bool IsOver { get; set; }

		public virtual void OnEnter(XREventData eventData) {
			IsOver = true;
			eventData.Controller.Cursor?.DrawActive();

			DebugHelper.Log(
				$"On enter. Interactable {IsInteractable}. Event type {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}"
				, LOG_INPUT_SUBTYPE);

			// Either the interactable event or its not-interactable counterpart fires, never both,
			// and visuals change only in the interactable branch.
			if (IsInteractable) {
				TransitionForState(TransitionState.Enter);
				OnEnterInteractable.Invoke(this);
			} else
				OnEnterNotInteractable.Invoke(this);
		}

		public virtual void OnExit(XREventData eventData) {
			IsOver = false;
			eventData.Controller.Cursor?.DrawIdle();

			DebugHelper.Log(
				$"On exit. Interactable {IsInteractable}. Event type {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}"
				, LOG_INPUT_SUBTYPE);

			if (IsInteractable) {
				TransitionForState(TransitionState.Default);
				OnExitInteractable.Invoke(this);
			} else
				OnExitNotInteractable.Invoke(this);
		}


		public virtual void OnDown(XREventData eventData) {
			DebugHelper.Log(
				$"On down. Interactable {IsInteractable}. Event type {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}"
				, LOG_INPUT_SUBTYPE);

			if (IsInteractable) {
				TransitionForState(TransitionState.Press);
				OnDownInteractable.Invoke(this);
			} else
				OnDownNotInteractable.Invoke(this);
		}

		public virtual void OnUp(XREventData eventData) {
			DebugHelper.Log(
				$"On up. Interactable {IsInteractable}. Event type {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}"
				, LOG_INPUT_SUBTYPE);

			if (IsInteractable) {
				// Release applies the hover look whatever IsOver holds; a later OnExit moves it to
				// Default.
				TransitionForState(TransitionState.Enter);
				OnUpInteractable.Invoke(this);
			} else
				OnUpNotInteractable.Invoke(this);
		}

		/// <summary>
		/// Picks the look for the state from TransitionType. A missing BackgroundImage or Animator
		/// makes the sprite or animation branch do nothing, and None or any unlisted type also does
		/// nothing.
		/// </summary>
		protected virtual void TransitionForState(TransitionState state) {
			switch (TransitionType) {
				case TransitionType.Color:
					switch (state) {
						case TransitionState.Enter:
							BackgroundImage?.ColorAnimation(ColorHover, TransitionDuration);
							break;
						case TransitionState.Press:
							BackgroundImage?.ColorAnimation(ColorPress, TransitionDuration);
							break;
						case TransitionState.Disable:
							BackgroundImage?.ColorAnimation(ColorDisable, TransitionDuration);
							break;
						default:
							// Default tweens back to the color the image stores as its original.
							BackgroundImage?.ColorAnimation(BackgroundImage.OriginalColor, TransitionDuration);
							break;
					}
					break;
				case TransitionType.Sprite:
					if (!BackgroundImage) return;

					// The copy is made once, under the same parent as the background, and starts
					// fully transparent so it shows nothing until faded in.
					if (!_imageAUX) {
						_imageAUX = Instantiate(BackgroundImage, BackgroundImage?.Transform.parent);
						_imageAUX.name = "ImageAUX";
						_imageAUX.Alpha = 0f;
					}

					DebugHelper.Log($"Is fading {BackgroundImage.IsFading}", string.Empty);

					switch (state) {
						case TransitionState.Enter:
							_imageAUX.Sprite = SpriteHover;
							break;
						case TransitionState.Press:
							_imageAUX.Sprite = SpritePress;
							break;
						case TransitionState.Disable:
							_imageAUX.Sprite = SpriteDisable;
							break;
						default:
							_imageAUX.Sprite = _spriteOriginal;
							break;
					}

					// Crossfades only when the target sprite differs; a repeated state, such as
					// Enter twice, leaves both images unchanged.
					if (BackgroundImage.Sprite != _imageAUX.Sprite) {
						BackgroundImage.FadeOutAnimation(TransitionDuration);
						// When the fade ends, the background takes the new sprite and the two
						// alphas are swapped, so the background shows that sprite at the copy's
						// alpha and the copy is left ready for the next crossfade.
						_imageAUX.FadeInAnimation(TransitionDuration, () => {
							BackgroundImage.Sprite = _imageAUX.Sprite;

							float tempAlpha = BackgroundImage.Alpha;
							BackgroundImage.Alpha = _imageAUX.Alpha;
							_imageAUX.Alpha = tempAlpha;
						});
					}
					break;
				case TransitionType.Animation:
					if (!Animator) return;

					// Every trigger is reset first so that a trigger set by an earlier state and
					// not yet consumed cannot fire after the new one.
					Animator.ResetTrigger(AnimationTriggerDefault);
					Animator.ResetTrigger(AnimationTriggerPress);
					Animator.ResetTrigger(AnimationTriggerHover);
					Animator.ResetTrigger(AnimationTriggerDisable);

					switch (state) {
						case TransitionState.Enter:
							Animator.SetTrigger(AnimationTriggerHover);
							break;
						case TransitionState.Press:
							Animator.SetTrigger(AnimationTriggerPress);
							break;
						case TransitionState.Disable:
							Animator.SetTrigger(AnimationTriggerDisable);
							break;
						default:
							Animator.SetTrigger(AnimationTriggerDefault);
							break;
					}
					break;
				default:
				case TransitionType.None:
					return;
			}
		}
	}
}
