using DG.Tweening;
using ValroBex.Core.InputSystem.Components.Interfaces;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using UnityEngine;
using ValroBex.Core.Permissions;
using ValroBex.Foundation;

namespace ValroBex.AR.UI
{
    public class ScreenshotPreviewManager : MonoBehaviour
    {
        public UIImage ScreenshotImage;
        public UIButton BackgroundButton;
        public UIButton CloseButton;
        public UIButton SaveButton;
        public UIImage SaveButtonImage;
        public UIButton ShareButton;
        public UIImage ShareButtonImage;
        public CanvasGroup ScreenshotCanvas;
        public CanvasGroup UIScreenCanvas;
        public UIImage SuccessImage;

        private Texture2D _screenImage;
        private Tween _tweenTutorial;

        private void Start()
        {
            SetupCloseButton();
            SetupShareImageButton();
            SetupSaveImageButton();
        }

        public async void TakeSS()
        {
            UIScreenCanvas.alpha = 0;
            SaveButton.enabled = true;
            CloseButton.Alpha = 1;

            await new WaitForEndOfFrame();
            _screenImage = new Texture2D(Screen.width, Screen.height);
            _screenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            _screenImage.Apply();

            ScreenshotImage.transform.localPosition = new Vector3(0, 100);
            ScreenshotImage.Sprite = Sprite.Create(_screenImage, new Rect(0, 0, _screenImage.width, _screenImage.height), new Vector2(0, 0));
            ScreenshotCanvas.alpha = 1;
            BackgroundButton.Alpha = 1;
            BackgroundButton.BackgroundImage.Color = Color.white;
            ScreenshotImage.ScaleLocal = new Vector3(1, 1, 1);
            BackgroundButton.FadeAnimation(0.6f, 0.4f, () =>
            {
                BackgroundButton.BackgroundImage.ColorAnimation(Color.black, 0.3f);
                var scale = ScreenshotImage.ScaleAnimation(new Vector3(0.8f, 0.8f, 0.8f), 0.5f, () =>
                {
                    SaveButton.FadeInAnimation(0.2f);
                    ShareButton.FadeInAnimation(0.2f);
                });
                scale.SetEase(Ease.Linear);
            });
        }

        private void SetupCloseButton()
        {
            CloseButton.Alpha = 0;
            BackgroundButton.Alpha = 0;
            CloseButton.OnClickInteractable.AddListener(ClosePreview);
            BackgroundButton.OnClickInteractable.AddListener(ClosePreview);
        }

        private void SetupShareImageButton()
        {
            ShareButton.Alpha = 0;
            string shareIconPath = "UI/ScreenshotShare/share_icon_Apple";
#if UNITY_ANDROID
            shareIconPath = "UI/ScreenshotShare/share_icon_Google";
#endif
            ShareButtonImage.Sprite = Resources.Load<Sprite>(shareIconPath);
            ShareButton.OnClickInteractable.AddListener((IInteractable button) =>
            {
                NativeShare.ShareImage(_screenImage);
            });
        }

        private void SetupSaveImageButton()
        {
            SaveButton.Alpha = 0;
            string saveIconPath = "UI/ScreenshotShare/save_icon_Apple";
#if UNITY_ANDROID
            saveIconPath = "UI/ScreenshotShare/save_icon_Google";
#endif
            SaveButtonImage.Sprite = Resources.Load<Sprite>(saveIconPath);
            SaveButton.OnClickInteractable.AddListener((IInteractable button) =>
            {
                DebugHelper.Log("SAve pressed");
                if(!PermissionHelper.IsPermissionGranted(PermissionType.WriteExternalStorage))
                {
                    DebugHelper.Log("No permission");
                    PermissionHelper.RequestPermission(PermissionType.WriteExternalStorage, (isGranted) =>
                    {
                        DebugHelper.Log("permission requested");
                        if(isGranted)
                        {
                            NativeShare.SaveImage(_screenImage);
                            showSuccessImage();
                        }
                    });
                }
                else
                {
                    NativeShare.SaveImage(_screenImage);
                    showSuccessImage();
                }
            });
        }

        private void ClosePreview(IInteractable button)
        {
            ScreenshotCanvas.alpha = 0;
            UIScreenCanvas.alpha = 1;
            ShareButton.Alpha = 0;
            SaveButton.Alpha = 0;
            CloseButton.Alpha = 0;
            BackgroundButton.Alpha = 0;

            Destroy(ScreenshotImage.Sprite);
            Destroy(_screenImage);
        }

        private void SetupTutorialSequence()
        {

            var path = new Vector3[]
            {
                new Vector3(0,100),
                new Vector3(-50, 150),
                new Vector3(0, 200),
                new Vector3(50, 150),
                new Vector3(0, 100),
            };

            _tweenTutorial = ScreenshotImage.Transform.DOLocalPath(path, 10f, PathType.CatmullRom, PathMode.Full3D).SetLoops(-1).SetEase(Ease.Linear);
            _tweenTutorial.Pause();
        }

        void showSuccessImage()
        {
            SuccessImage.ScaleAnimation(new Vector3(1.2f, 1.2f), 0.5f);
            SuccessImage.FadeInAnimation(0.5f, () =>
            {
                SuccessImage.ScaleAnimation(Vector3.one, 0.5f);
                SuccessImage.FadeOutAnimation(0.5f);
                SaveButton.FadeAnimation(0.5f, 0.5f);
                SaveButton.enabled = false;
            });
        }
    }
}
