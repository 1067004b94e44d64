using ValroBex.Core.Localization;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ValroBex.Core.InputSystem.Components.UI {
	[RequireComponent(typeof(Text))]
	public class UILabel : UISceneGraphicObject<Text> {
		#region Constants and Statics

		protected const string EDITOR_LABEL_GROUP_NAME = "UILabel";
		protected const string EDITOR_CHARACTER_GROUP_NAME = "UILabel/Character";
		protected const string EDITOR_Paragraph_GROUP_NAME = "UILabel/Paragraph";

		#endregion

		#region Editor
#if UNITY_EDITOR

		[FoldoutGroup(EDITOR_Paragraph_GROUP_NAME)]
		[ShowInInspector, DisplayAsString, HideLabel, InfoBox(message: "Don't forget to adjust minSize and maxSize for best fit in the Text component", infoMessageType: InfoMessageType.Warning), ShowIf(nameof(BestFit))] 
		string only_for_layout = string.Empty;

#endif
		#endregion

		#region Inspector

		[FoldoutGroup(EDITOR_LABEL_GROUP_NAME)]
		public bool IsLocalizedText;

		[FoldoutGroup(EDITOR_LABEL_GROUP_NAME), ShowIf(nameof(IsLocalizedText))]
		public string LocalizationKey = string.Empty;
		[FoldoutGroup(EDITOR_LABEL_GROUP_NAME, 1), ShowInInspector, MultiLineProperty(3)]
		public string Text
		{
			get { return Graphic.text; }
			set { Graphic.text = value; }
		}

		[FoldoutGroup(EDITOR_CHARACTER_GROUP_NAME), ShowInInspector]
		public Font Font
		{
			get { return Graphic.font; }
			set { Graphic.font = value; }
		}

		[FoldoutGroup(EDITOR_CHARACTER_GROUP_NAME), ShowInInspector]
		public FontStyle FontStyle
		{
			get { return Graphic.fontStyle; }
			set { Graphic.fontStyle = value; }
		}

		[FoldoutGroup(EDITOR_CHARACTER_GROUP_NAME), ShowInInspector]
		public int FontSize
		{
			get { return Graphic.fontSize; }
			set { Graphic.fontSize = value; }
		}

		[FoldoutGroup(EDITOR_CHARACTER_GROUP_NAME), ShowInInspector]
		public float LineSpacing
		{
			get { return Graphic.lineSpacing; }
			set { Graphic.lineSpacing = value; }
		}

		[FoldoutGroup(EDITOR_CHARACTER_GROUP_NAME), ShowInInspector]
		public bool RichText
		{
			get { return Graphic.supportRichText; }
			set { Graphic.supportRichText = value; }
		}

		// Paragraph
		[FoldoutGroup(EDITOR_Paragraph_GROUP_NAME, 1), ShowInInspector]
		public TextAnchor Alignment
		{
			get { return Graphic.alignment; }
			set { Graphic.alignment = value; }
		}

		[FoldoutGroup(EDITOR_Paragraph_GROUP_NAME), ShowInInspector]
		public bool AlignByGeometry
		{
			get { return Graphic.alignByGeometry; }
			set { Graphic.alignByGeometry = value; }
		}

		[FoldoutGroup(EDITOR_Paragraph_GROUP_NAME), ShowInInspector]
		public HorizontalWrapMode HorizontalOverflow
		{
			get { return Graphic.horizontalOverflow; }
			set { Graphic.horizontalOverflow = value; }
		}

		[FoldoutGroup(EDITOR_Paragraph_GROUP_NAME), ShowInInspector]
		public VerticalWrapMode VerticalOverflow
		{
			get { return Graphic.verticalOverflow; }
			set { Graphic.verticalOverflow = value; }
		}

		[FoldoutGroup(EDITOR_Paragraph_GROUP_NAME), ShowInInspector]
		public bool BestFit
		{
			get { return Graphic.resizeTextForBestFit; }
			set { Graphic.resizeTextForBestFit = value; }
		}

		#endregion

		protected override void AwakeComponent(bool isEditorMode) {
			base.AwakeComponent(isEditorMode);

			if (isEditorMode) return;

			if (IsLocalizedText) Text = LocalizationManager.Instance.GetLocalizationForKey(LocalizationKey);
		}

		public void SetText(string text) => Text = text;
	}
}
