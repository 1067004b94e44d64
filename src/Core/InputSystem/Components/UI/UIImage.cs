/*
 * Exposes the settings of a Unity UI Image as properties that read and write the wrapped Graphic
 * directly, with no state of their own. The protected predicates decide which of those properties
 * the Odin inspector shows, based on which settings the chosen image type and fill method use.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace ValroBex.Core.InputSystem.Components.UI {
	[RequireComponent(typeof(Image))]
	public class UIImage : UISceneGraphicObject<Image> {
		#region Nested

		public enum FillOriginType {
			Bottom, Right, Top, Left
		}

		#endregion

		#region Editor

		/// <summary>
		/// Every other display predicate requires a sprite, so with none set only Sprite is shown.
		/// </summary>
		protected bool _isSpriteSet => Sprite != null;

		protected bool _showFillProperties => _isSpriteSet && ImageType == Image.Type.Filled;

		/// <summary>
		/// Clockwise applies only to radial fills, so the horizontal and vertical methods hide it.
		/// </summary>
		protected bool _showClockwise => _showFillProperties && FillMethod != Image.FillMethod.Horizontal && FillMethod != Image.FillMethod.Vertical;

		protected bool _showFillCenter => _isSpriteSet && (ImageType == Image.Type.Sliced || ImageType == Image.Type.Tiled);

		protected bool _showPreserveAspect => _isSpriteSet && (ImageType == Image.Type.Simple || ImageType == Image.Type.Filled);

		/// <summary>
		/// Shown under the same condition as PreserveAspect: Simple and Filled images that have a
		/// sprite.
		/// </summary>
		[FoldoutGroup(nameof(UIImage)), ShowIf(nameof(_showPreserveAspect)), Button]
		public void SetNativeSize() => Graphic.SetNativeSize();

		#endregion

		#region Inspector

		[FoldoutGroup(nameof(UIImage)), CanBeNull, ShowInInspector, DrawWithUnity]
		public Sprite Sprite
		{
			get => Graphic.sprite;
			set => Graphic.sprite = value;
		}

		[FoldoutGroup(nameof(UIImage)), ShowInInspector(), ShowIf(nameof(_isSpriteSet))]
		public Image.Type ImageType
		{
			get { return Graphic.type; }
			set { Graphic.type = value; }
		}

		[FoldoutGroup(nameof(UIImage)), Indent, ShowInInspector(), ShowIf(nameof(_showFillProperties))]
		public Image.FillMethod FillMethod
		{
			get { return Graphic.fillMethod; }
			set { Graphic.fillMethod = value; }
		}

		[FoldoutGroup(nameof(UIImage)), Indent, ShowInInspector(), ShowIf(nameof(_showFillProperties))]
		public FillOriginType FillOrigin
		{
			// Casts by position, Bottom 0, Right 1, Top 2 and Left 3, with no range check in
			// either direction.
			get { return (FillOriginType) Graphic.fillOrigin; }
			set { Graphic.fillOrigin = (int) value; }
		}

		/// <summary>
		/// MinValue and MaxValue limit only the inspector field; the setter passes any value on to
		/// the Image.
		/// </summary>
		[FoldoutGroup(nameof(UIImage)), Indent, ShowInInspector(), MinValue(0), MaxValue(1), ShowIf(nameof(_showFillProperties))]
		public float FillAmount
		{
			get { return Graphic.fillAmount; }
			set { Graphic.fillAmount = value; }
		}

		[FoldoutGroup(nameof(UIImage)), Indent, ShowInInspector(), ShowIf(nameof(_showClockwise))]
		public bool FillClockwise
		{
			get { return Graphic.fillClockwise; }
			set { Graphic.fillClockwise = value; }
		}

		[FoldoutGroup(nameof(UIImage)), Indent, ShowInInspector(), ShowIf(nameof(_showFillCenter))]
		public bool FillCenter
		{
			get { return Graphic.fillCenter; }
			set { Graphic.fillCenter = value; }
		}

		[FoldoutGroup(nameof(UIImage)), Indent, ShowInInspector(), ShowIf(nameof(_showPreserveAspect))]
		public bool PreserveAspect
		{
			get { return Graphic.preserveAspect; }
			set { Graphic.preserveAspect = value; }
		}

		#endregion

		public UIImage() {
		}

		/// <summary>
		/// Method form of the Sprite setter.
		/// </summary>
		public void SetSprite(Sprite sprite) => Sprite = sprite;
	}
}
