/*
 * Shows a sequence of titles. When the layer comes up, it parses the entries for the active
 * language from a JSON asset, builds one hidden child view per entry under Content, then runs a
 * coroutine that shows them one at a time, waiting each entry's delay. The index of a child in
 * Content matches the index into Models, so views must be rebuilt whenever Models changes. When
 * AllowManual is set, a left click advances at once. After the last entry, it clears variables,
 * asks the LoadingLayer for MainScene, pops itself and invokes OnEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalveLia;
using UnityEngine;
using UnityEngine.Events;

public class TitlesLayer : LayerBase
{
    /// <summary>
    /// Index of the title now shown, with -1 for none yet; it indexes both Models and the children
    /// of Content.
    /// </summary>
    public  int Index = -1;

    /// <summary>
    /// When true, a left mouse click advances to the next title.
    /// </summary>
    public  bool AllowManual = true;

    public RectTransform Templates;
    /// <summary>
    /// Parent of the built title views; their child order follows Models order.
    /// </summary>
    public RectTransform Content;

    /// <summary>
    /// JSON source that must hold an object with a titles array, as read by LoadTitleModels.
    /// </summary>
    public TextAsset TitlesJson;

    /// <summary>
    /// Templates for each title kind; unset ones are taken from the children at OnFloatUp.
    /// </summary>
    public TitleMascot TitleMascotPrefab;
    public TitleNames TitleNamesPrefab;
    public TitleText TitleTextPrefab;

    /// <summary>
    /// Filled from TitlesJson at OnFloatUp, replacing any values set in the inspector.
    /// </summary>
    public List<TitleModel> Models;

    /// <summary>
    /// Sprites matched by name against each Mascot entry's mascot field.
    /// </summary>
    public Sprite[] Mascots;

    [Space(20)]
    public UnityEvent OnEnd;

    /// <summary>
    /// Running show coroutine, kept so StartShow can stop it before starting another.
    /// </summary>
    Coroutine _showCoroutine;

    #region protected

    public override bool DestroyOnLoad { get { return true; } }
    public override BordersType NeedBorders { get { return BordersType.None; } }
    public override HidingType Hiding { get { return HidingType.HideAll; } }
    public override VisibilityType Visibility { get { return VisibilityType.NeverHiding; } }

    /// <summary>
    /// Runs when the layer comes up: it resolves and hides the templates, loads Models, builds the
    /// views, then starts just before the first title. LoadTitleModels must come before
    /// LoadTitlesView, because the views are built from Models.
    /// </summary>
    internal override void OnFloatUp()
    {
        base.OnFloatUp();

        if (TitleMascotPrefab == null)
            TitleMascotPrefab = GetComponentInChildren<TitleMascot>();

        if (TitleNamesPrefab == null)
            TitleNamesPrefab = GetComponentInChildren<TitleNames>();

        if (TitleTextPrefab == null)
            TitleTextPrefab = GetComponentInChildren<TitleText>();

        // The templates stay inactive; each clone is also deactivated, and only ShowTitle
        // activates one.
        TitleMascotPrefab.gameObject.SetActive(false);
        TitleNamesPrefab.gameObject.SetActive(false);
        TitleTextPrefab.gameObject.SetActive(false);

        LoadTitleModels();
        LoadTitlesView();

        // Reset so the first ShowNextTitle call shows entry 0.
        Index = -1;
        StartShow();
    }
    #endregion
    #region MonoBehaviour

    void Update()
    {
        // Each click restarts the coroutine, which advances at once and starts the new title's
        // delay from zero.
        if (Input.GetMouseButtonDown(0) && AllowManual)
            StartShow();
    }
    #endregion

    public void StartShow()
    {
        // Stopping first keeps a single sequence running, so two coroutines never advance Index at
        // once.
        if (_showCoroutine != null)
            StopCoroutine(_showCoroutine);
        _showCoroutine = StartCoroutine(ShowCoroutine());
    }

    /// <summary>
    /// Shows the next title, waits its Delay and repeats until ShowNextTitle reports the end, then
    /// pops this layer and fires OnEnd. With three models it shows 0, waits, shows 1, waits, shows
    /// 2, waits, then ends with title 2 still visible.
    /// </summary>
    public IEnumerator ShowCoroutine()
    {
        while (ShowNextTitle())
        {
            // ShowNextTitle has just advanced Index, so this waits the delay of the title now
            // shown.
            yield return new WaitForSeconds(Models[Index].Delay);
        }

        LayersManager.Pop(this);

        if (OnEnd != null)
        {
            OnEnd.Invoke();
        }
    }

    /// <summary>
    /// Advances one step: it hides the current title, increments Index and shows the new one. It
    /// returns false once Index is on the last model, after clearing variables and starting the
    /// MainScene load. With no models, -1 &gt;= -1 already holds, so it ends at once.
    /// </summary>
    public bool ShowNextTitle()
    {
        if (Index >= Models.Count - 1)
        {
            Debug.Log("Titles Ended!");
            VariablesManager.Clear();
            LayersManager.GetLayer<LoadingLayer>().Instantiate("MainScene");

            return false;
        }

        // There is nothing to hide before the first title.
        if (Index > -1)
            HideTitle(Index);

        Index++;
        ShowTitle(Index);

        return true;
    }

    public void ShowTitle(int showIndex)
    {
        GetTitle(showIndex).SetActive(true);
    }

    /// <summary>
    /// Hides the title at the current Index: it fades out through CanvasAlphaShow and deactivates
    /// when the fade completes, or deactivates at once when that component is absent.
    /// </summary>
    public void HideTitle(int showIndex)
    {
        var anim = GetTitle(Index).GetComponent<CanvasAlphaShow>();

        if (anim != null)
        {
            anim.StartAlphaProcedure(CanvasAlphaShow.AlphaAction.Hide, c => c.gameObject.SetActive(false));
        }
        else
        {
            GetTitle(Index).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Child index equals model index, because LoadTitlesView adds one child per model, in order.
    /// </summary>
    public GameObject GetTitle(int index)
    {
        return Content.GetChild(index).gameObject;
    }

    #region Load Views

    /// <summary>
    /// Rebuilds the views from Models: it clears Content, then clones the template matching each
    /// entry's Type, parents the clone under Content and leaves it inactive.
    /// </summary>
    public void LoadTitlesView()
    {
        RemoveTitlesView();

        foreach (var model in Models)
        {
            switch (model.Type)
            {
                case TitleType.Mascot:
                    var tm = Instantiate(TitleMascotPrefab);
                    // Passing false keeps the template's local position, rotation and scale inside
                    // Content.
                    tm.transform.SetParent(Content, false);
                    tm.gameObject.SetActive(false);

                    // Null when no sprite has that name; Set receives it as is.
                    var mascot = Mascots.FirstOrDefault(s => s.name == model.MascotName);

                    // Mascot titles use only the first text line, so the entry needs at least one.
                    tm.Set(mascot, NamePostData.Create(model.Text[0]));
                    break;
                case TitleType.Names:
                    var tn = Instantiate(TitleNamesPrefab);
                    tn.transform.SetParent(Content, false);
                    tn.gameObject.SetActive(false);

                    // Names titles pass every text line.
                    tn.Set(NamePostData.CreateArray(model.Text));
                    break;
                case TitleType.Text:
                    var tt = Instantiate(TitleTextPrefab);
                    tt.transform.SetParent(Content, false);
                    tt.gameObject.SetActive(false);

                    // Text titles use only the first line, so the entry needs at least one.
                    tt.Set(model.Text[0]);
                    break;
            }
        }
    }

    public void RemoveTitlesView()
    {
        // ToList takes a snapshot first, because each detach changes Content's child list during
        // the loop.
        foreach (Transform child in Content.Cast<Transform>().ToList())
        {
            // Every old view leaves Content at once, so the new views take indices from 0 while
            // Destroy waits for the end of the frame.
            child.SetParent(null, false);

            // In play mode DestroyObject removes the object later in the frame; outside play mode
            // DestroyImmediate removes it now.
            if (Application.isPlaying)
                DestroyObject(child.gameObject);
            else
                DestroyImmediate(child.gameObject);
        }
    }

    #endregion

    #region Json
    
    /// <summary>
    /// Parses TitlesJson into Models. The expected shape is an object whose titles array holds
    /// entries with type, an optional mascot, a text object mapping languages to arrays of lines,
    /// and delay. On a missing asset or a wrong root, it logs an error and leaves Models unchanged.
    /// </summary>
    public void LoadTitleModels()
    {
        if (TitlesJson == null)
        {
            Debug.LogError("Titles JSON is not defined!");
            return;
        }

        var jsonValue = PNetJson.JSONValue.Parse(TitlesJson.text);

        if (jsonValue.Type != PNetJson.JSONValueType.Object || !jsonValue.Obj.ContainsKey("titles"))
        {
            Debug.LogError("Invalid JSON file!");
            return;
        }

        var modelsJson = jsonValue["titles"].Array;
        // Text is looked up with the active language as the key, so every entry needs lines for
        // that language.
        var lang = OwlLocalization.ActiveLanguage;
        // Type is matched by name ignoring case, so text and TEXT both give TitleType.Text; a
        // missing mascot becomes an empty string.
        Models = modelsJson
            .Select(
                modelJson => new TitleModel()
                {
                    Type = (TitleType)Enum.Parse(typeof(TitleType), ((string)modelJson["type"]), true),
                    MascotName = (modelJson.Obj.ContainsKey("mascot")) ? modelJson["mascot"].Str : string.Empty,
                    Text = modelJson["text"][lang].Array.Select(t => t.Str).ToArray(),
                    Delay = (float)modelJson["delay"],
                }).ToList();
    }
}
#endregion
