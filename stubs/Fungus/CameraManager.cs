// Stand-in for the Fungus framework's CameraManager: fades the screen (its alpha over time, then
// the callback) and moves the camera to a View. Nothing is drawn; FadeAlpha holds the screen fade.
using System;
using System.Collections;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Screen fades and camera views.
    /// </summary>
    public class CameraManager : MonoBehaviour
    {
        private float _fadeAlpha;
        private View _currentView;

        /// <summary>
        /// The texture the screen fades to.
        /// </summary>
        public Texture2D ScreenFadeTexture { get; set; }

        /// <summary>
        /// How far the screen is faded: 0 clear, 1 covered by ScreenFadeTexture.
        /// </summary>
        public float FadeAlpha
        {
            get { return _fadeAlpha; }
        }

        /// <summary>
        /// A plain texture of one color.
        /// </summary>
        public static Texture2D CreateColorTexture(Color color, int width, int height)
        {
            var pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }
            var texture = new Texture2D(width, height);
            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Moves the fade alpha to targetAlpha over fadeDuration seconds, then calls fadeAction.
        /// </summary>
        public virtual void Fade(float targetAlpha, float fadeDuration, Action fadeAction)
        {
            StartCoroutine(FadeInternal(targetAlpha, fadeDuration, fadeAction));
        }

        /// <summary>
        /// The view the camera was last moved to, null when none.
        /// </summary>
        public virtual View GetView()
        {
            return _currentView;
        }

        /// <summary>
        /// Fades out, puts the camera on the view, fades back in; a duration of 0 jumps at once.
        /// </summary>
        public virtual void FadeToView(Camera camera, View view, float fadeDuration)
        {
            if (fadeDuration <= 0f)
            {
                SetCameraToView(camera, view);
                return;
            }
            Fade(1f, fadeDuration / 2f, () =>
            {
                SetCameraToView(camera, view);
                Fade(0f, fadeDuration / 2f, null);
            });
        }

        private void SetCameraToView(Camera camera, View view)
        {
            _currentView = view;
            camera.transform.position = view.transform.position;
            camera.transform.rotation = view.transform.rotation;
            camera.orthographicSize = view.ViewSize;
        }

        private IEnumerator FadeInternal(float targetAlpha, float fadeDuration, Action fadeAction)
        {
            float startAlpha = _fadeAlpha;
            float timer = 0f;
            while (timer < fadeDuration)
            {
                _fadeAlpha = Mathf.Lerp(startAlpha, targetAlpha, timer / fadeDuration);
                timer += Time.deltaTime;
                yield return null;
            }
            _fadeAlpha = targetAlpha;
            if (fadeAction != null)
            {
                fadeAction();
            }
        }
    }
}
