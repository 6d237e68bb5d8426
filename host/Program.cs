// The host example: builds the first scene's object holding the game's Starter, as the scene would
// hold it, and runs frames through the engine stand-in until MainScene is loaded and the Starter
// is gone.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        EngineLoop.Reset("Start");
        Debug.Echo = true;

        var root = new GameObject("Starter", typeof(RectTransform));
        root.SetActive(false);
        var bar = new GameObject("Progressbar", typeof(RectTransform));
        bar.transform.SetParent(root.transform);
        var starter = root.AddComponent<Starter>();
        starter.Alpha = root.AddComponent<CanvasGroup>();
        starter.Progressbar = bar.AddComponent<Image>();
        root.SetActive(true);

        bool reached = EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainScene" && root == null, 2000);
        Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name + " after " + Time.time.ToString("0.00") + " s");
        Console.WriteLine(reached ? "MainScene was reached and the Starter is gone." : "MainScene was not reached.");
        return reached ? 0 : 1;
    }
}
