/*
 * Drives a startup splash: it fades the screen through black with Fungus's CameraManager and shows
 * its own overlay. It then loads MainScene asynchronously while a spinning progress bar fades in
 * and out. Start begins the chain, each fade's callback starts the next step, and Update spins the
 * bar every frame. The object survives the scene change and destroys itself once the final fade to
 * black completes.
 */
using System.Collections;
using System.Collections.Generic;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Starter : MonoBehaviour
{
    public CanvasGroup Alpha;
    public Image Progressbar;
    public SteamManager Steam;
    public MessageLayer Messages;
    public float FadeTime = 0.5f;
    public float BarFadeTime = 0.25f;
    public float BarRotationSpeed = 700f;

    private void Awake()
    {
        // Without this the splash, along with its running LoadScene coroutine, would be destroyed
        // when MainScene replaces the current scene.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        Debug.developerConsoleVisible = true;
        Alpha.alpha = 0f;

        var purchase = StoreManager.Instance;

        GameSettings.Fullscreen = true;

        CameraManager cameraController = FungusManager.Instance.CameraManager;
        cameraController.ScreenFadeTexture = CameraManager.CreateColorTexture(Color.black, 32, 32);
        // The overlay is switched on only while the screen is fully black, so it appears without a
        // visible pop.
        cameraController.Fade(1f, FadeTime, () =>
        {
            Alpha.alpha = 1f;
            if (SayDialog.ActiveSayDialog != null)
            {
                SayDialog.ActiveSayDialog.gameObject.SetActive(false);
            }
            cameraController.Fade(0f, FadeTime, () =>
            {
                StartCoroutine(LoadScene());
            });
        });
    }

    private void Update()
    {
        // Uses scaled time: at 700 degrees per second, a 60 fps frame of about 0.0167 s turns the
        // bar roughly 11.7 degrees.
        Progressbar.transform.Rotate(Vector3.forward, Time.deltaTime * BarRotationSpeed);
    }

    private IEnumerator LoadScene()
    {
        yield return StartCoroutine(BarAlphaTo(0f, 1, BarFadeTime));
        yield return new WaitForEndOfFrame();
        AsyncOperation op = SceneManager.LoadSceneAsync("MainScene");
        op.allowSceneActivation = true;
        while (!op.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(BarAlphaTo(1, 0f, BarFadeTime));

        CameraManager cameraController = FungusManager.Instance.CameraManager;
        // The fade back in is started before Destroy, so CameraManager finishes it after this
        // object is gone.
        cameraController.Fade(1f, FadeTime, () =>
        {
            cameraController.Fade(0f, FadeTime, null);
            StopAllCoroutines();
            Destroy(gameObject);
        });
    }

    private IEnumerator BarAlphaTo(float from, float to, float duration)
    {
        // Uses real time rather than Time.time, so the fade runs even if timeScale is zero. With a
        // duration of 0.25, at 0.125 s elapsed the alpha is halfway between from and to.
        float time = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < (time + duration))
        {
            Progressbar.color = new Color(1f, 1f, 1f, Mathf.Lerp(from, to, (Time.realtimeSinceStartup - time) / duration));
            yield return null;
        }

        // Snaps to the target because the loop exits before the interpolation reaches exactly 1.
        Progressbar.color = new Color(1f, 1f, 1f, to);
    }
}
