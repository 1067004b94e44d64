/*
 * Adds color control to a UIView through a required Graphic of type T. Awake caches the graphic
 * and turns off raycasting on both it and the CanvasGroup. In play mode, Start records the current
 * color as OriginalColor. ColorAnimation tweens the graphic's color with DOTween.
 */
using System;
using ValroBex.Core.InputSystem.Components.Interfaces.UI;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;


namespace ValroBex.Core.InputSystem.Components.UI
{
    [RequireComponent(typeof(Graphic))]
    public abstract class UISceneGraphicObject<T> : UIView, IColorable where T : Graphic
    {
        protected const string EDITOR_UISCENE_GROUP_NAME = "UISceneGraphicObject";
        
        #region FIELDS

        private T m_graphic;

        /// <summary>
        /// Holds the latest tween started by ColorAnimation and is overwritten on each call.
        /// </summary>
        protected Tween              _tweenColor;

        #endregion
        
        #region PROPERTIES

        public        T    Graphic         { get; protected set; }
        
        [FoldoutGroup(EDITOR_UISCENE_GROUP_NAME), ShowInInspector]
        public Color Color
        {
            get => Graphic.color;
            set => Graphic.color = value;
        }
        
        [FoldoutGroup(EDITOR_UISCENE_GROUP_NAME), ShowInInspector]
        [InlineEditor]
        public Material Material
        {
            get => Graphic.material;
            set => Graphic.material = value;
        }
        
        [Title("Original Values at Awake")]
        [FoldoutGroup(EDITOR_UISCENE_GROUP_NAME), ShowInInspector]
        [ReadOnly]
        [HideInEditorMode]
        public Color OriginalColor { get; set; }

        #endregion
        
        #region AWAKE-SETUP METHODS
        protected override void AwakeComponent(bool isEditorMode)
        {
            base.AwakeComponent(isEditorMode);
            
            Graphic = GetComponent<T>();
            // Raycasting is disabled after base Awake, but the UIView Alpha setter turns the
            // CanvasGroup's blocksRaycasts back on whenever alpha is set nonzero.
            Graphic.raycastTarget = false;
            _canvasGroup.blocksRaycasts = false; 
        }

        protected override void StartComponent(bool isEditorMode)
        {
            base.StartComponent(isEditorMode);
            
            // In edit mode the original color is not captured, so inspector edits do not become
            // the stored original.
            if (isEditorMode)
                return;
        
            //..Save original values at start..
            OriginalColor  = Color;
        }
        #endregion
        
        
        #region PUBLIC METHODS
        public Tween ColorAnimation(Color targetColor, float duration, Action completionCallback = null)
        {
            _tweenColor = Graphic.DOColor(targetColor, duration);
            // The callback is wrapped so a null completionCallback is allowed.
            _tweenColor.OnComplete(() => completionCallback?.Invoke());
            return _tweenColor;
        }
        #endregion
    }
}
