/*
 * Checks the text side of the game: credits built from a JSON asset, the dialog log, line and page
 * wrapping, and localization of texts, images and sprites. Each test builds only the templates and
 * fields its component reads, sets the active language first because wrapping, log text and
 * credits all depend on it, and then reads the texts and objects produced. The credits test pushes
 * its layer onto the layers already held by Root and follows it across timed steps until MainScene
 * loads.
 */
using System;
using System.Linq;
using Fungus;
using GalveLia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TextTests : MenuSceneTest
{
    /// <summary>
    /// A texture-less 1×1 sprite, named so assertions can tell sprites apart by identity.
    /// </summary>
    static Sprite Art(string name)
    {
        var sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// A name/post view with Name and Post text children, in the order the view's fields are
    /// expected to take them.
    /// </summary>
    static void NamePost(Transform parent)
    {
        var view = Make<NamePostView>("NamePost", parent);
        Make<Text>("Name", view.transform);
        Make<Text>("Post", view.transform);
    }

    /// <summary>
    /// A text field whose rect size drives wrapping: width sets the line breaks, height the {wc}
    /// page breaks.
    /// </summary>
    static Text Field(float width, float height)
    {
        var text = Make<Text>("Field");
        text.rectTransform.sizeDelta = new Vector2(width, height);
        return text;
    }

    /// <summary>Credits read for the active language, one view per entry, each shown for its delay, a click moves on, the end loads MainScene.</summary>
    [Fact]
    public void CreditsShowEachTitleThenLoadMainScene()
    {
        // gold is set so the end can be seen to reset it to 0.
        OwlLocalization.SetActiveLanguage("en");
        VariablesManager.Instance.SetValue("gold", 3);
        var titles = Make<TitlesLayer>("Titles", Shelf);
        titles.TitlesJson = Resources.Load<TextAsset>("titles");
        titles.Content = Make<RectTransform>("Content", titles.transform);
        var templates = Make<RectTransform>("Templates", titles.transform);
        titles.TitleTextPrefab = Make<TitleText>("Text", templates);
        titles.TitleTextPrefab.Text = Make<Text>("Line", titles.TitleTextPrefab.transform);
        titles.TitleTextPrefab.gameObject.AddComponent<CanvasAlphaShow>();
        titles.TitleMascotPrefab = Make<TitleMascot>("Mascot", templates);
        Make<Image>("Picture", titles.TitleMascotPrefab.transform);
        NamePost(titles.TitleMascotPrefab.transform);
        titles.TitleNamesPrefab = Make<TitleNames>("Names", templates);
        NamePost(titles.TitleNamesPrefab.transform);
        var owl = Art("owl");
        titles.Mascots = new[] { Art("fox"), owl };
        var ended = 0;
        titles.OnEnd = new UnityEvent();
        titles.OnEnd.AddListener(() => ended++);
        // The titles layer must be among Root's layers before LayersManager.Push can find it.
        Root.Layers = Root.Layers.Append(titles).ToArray();

        var layer = LayersManager.Push<TitlesLayer>();
        // Pushing and popping the dialogs layer on top must leave the titles layer running.
        LayersManager.Push<DialogsLayer>();
        LayersManager.Pop<DialogsLayer>();
        EngineLoop.Step();
        // The JSON gives three entries: a text line, a mascot and a list of names, one view each.
        var views = Enumerable.Range(0, 3).Select(i => layer.Content.GetChild(i).gameObject).ToArray();
        Assert.Equal(3, layer.Content.childCount);
        Assert.Equal("The End" + Environment.NewLine + "Thank you for playing", views[0].GetComponentInChildren<Text>(true).text);
        var mascot = views[1].GetComponent<TitleMascot>();
        Assert.Same(owl, mascot.Mascot.sprite);
        Assert.Equal("Owl", mascot.NamePost.Name.text);
        // Of the names view's posts, exactly one contains Anim, and it keeps its own line break.
        Assert.Equal(new[] { "Artist\nAnimator" }, views[2].GetComponentsInChildren<NamePostView>(true).Select(v => v.Post.text).Where(t => t.Contains("Anim")));
        // Only the first view starts shown.
        Assert.Equal(new[] { true, false, false }, views.Select(v => v.activeSelf));

        // The first view lasts about 3 s: at 2.9 s it is still alone, by 3.1 s the second is shown
        // while the first fades, and by 3.6 s the first is hidden.
        EngineLoop.Run(2.9f);
        Assert.True(views[0].activeSelf && !views[1].activeSelf);
        EngineLoop.Run(0.2f);
        Assert.True(views[1].activeSelf);
        Assert.True(views[0].GetComponent<CanvasGroup>().alpha < 1f);
        EngineLoop.Run(0.5f);
        Assert.False(views[0].activeSelf);
        // A click skips the rest of the mascot's delay and shows the names view at once.
        Input.ButtonsDown.Add(0);
        EngineLoop.Step();
        Assert.True(views[2].activeSelf && !views[1].activeSelf);
        Assert.Equal(new[] { "Ivan Petrov", "Anna Smirnova" }, views[2].GetComponentsInChildren<NamePostView>().Select(v => v.Name.text));
        // OnEnd has not fired 3.9 s later; it fires once, with the scene change to MainScene.
        EngineLoop.Run(3.9f);
        Assert.Equal(0, ended);
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainScene", 600));
        Assert.Equal(1, ended);
        Assert.Equal(0f, VariablesManager.Instance.GetValue("gold"));
        // The layer object is gone only after one more frame, since Unity destroys objects at the
        // end of a frame.
        EngineLoop.Step();
        Assert.True(layer == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Log entries build from the static calls, flush wrapped, at most MaxLogs kept.</summary>
    [Fact]
    public void DialogLogKeepsMaxLogsWrappedEntries()
    {
        OwlLocalization.SetActiveLanguage("ru");
        ((DialogsLayer)Root.Layers[2]).MaxLogs = 5;
        ((DialogsLayer)Root.Layers[2]).DialogLogPrefab.rectTransform.sizeDelta = new Vector2(140, 100);
        // Text appended before any PushDialogLog is dropped at flush and never shows.
        DialogsLayer.AppendDialogLog("lost");
        DialogsLayer.FlushDialogLog();
        // Push starts an entry for the speaker; appends join with spaces, and of the two
        // AddDialogLog calls only the last shows, its trailing newline dropped. The joined text is
        // wrapped to the 140-wide prefab at flush.
        DialogsLayer.PushDialogLog("Сова");
        DialogsLayer.AppendDialogLog("Мы долго");
        DialogsLayer.AppendDialogLog("шли в лес");
        DialogsLayer.AddDialogLog("забыто");
        DialogsLayer.AddDialogLog("и пели песни.\n");
        var log = LayersManager.GetLayer<DialogsLayer>().DialogLogRoot;
        // The entry object exists before the flush but stays hidden until it.
        Assert.Equal(1, log.childCount);
        var first = log.GetChild(0).GetComponent<Text>();
        Assert.False(first.gameObject.activeSelf);
        DialogsLayer.FlushDialogLog();
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal("<b>Сова:</b> Мы \nдолго шли в лес \nи пели песни.", first.text);

        DialogsLayer.PushDialogLog("Лис");
        DialogsLayer.AppendDialogLog("стёрто");
        // ClearLastLog drops the pending entry, so its text never appears.
        DialogsLayer.ClearLastLog();
        DialogsLayer.FlushDialogLog();
        // Nine flushed entries in all with MaxLogs 5: the first and da 1 to da 3 are removed,
        // leaving da 4 to da 8, five in order.
        for (var i = 1; i <= 8; i++)
        {
            DialogsLayer.PushDialogLog("Лис");
            DialogsLayer.AppendDialogLog("да " + i);
            DialogsLayer.FlushDialogLog();
        }
        EngineLoop.Step();
        // The removed entry is gone only after a frame, as Destroy is deferred.
        Assert.True(first == null);
        Assert.Equal(Enumerable.Range(4, 5).Select(i => "<b>Лис:</b> да " + i),
            Enumerable.Range(0, log.childCount).Select(i => log.GetChild(i).GetComponent<Text>().text));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>The active language's conjunctions and short sentence starts move down; {wc} pages by the rect height.</summary>
    [Fact]
    public void WrapFollowsGrammarAndPages()
    {
        OwlLocalization.SetActiveLanguage("ru");
        var wide = Field(140, 100);
        // With ru active, the break goes before the conjunction и, not after it.
        Assert.Equal("Мы долго шли в лес \nи пели песни.", OwlTextTools.WrapInsert("Мы долго шли в лес и пели песни.", wide));
        // A short sentence start after a period moves to the next line.
        Assert.Equal("Я шёл весь день. \nОн спал.", OwlTextTools.WrapInsert("Я шёл весь день. Он спал.", wide));
        // The break before the conjunction is made even when the text ends soon after it.
        Assert.Equal("Мы долго шли в лес \nи пели", OwlTextTools.WrapInsert("Мы долго шли в лес и пели", wide));
        // Height 5 fits one line, so the text is split into pages with a single {wc} mark.
        Assert.Equal("Мы долго шли по лесу {wc}и пели песни.", OwlTextTools.WcInsert("Мы долго шли по лесу и пели песни.", Field(140, 5)));
        // Height 14 gives three {wc} marks, again placed before the conjunctions and the sentence
        // start.
        Assert.Equal("Мы долго шли по лесу {wc}и пели песни. Потом {wc}мы сели у костра {wc}и ели.",
            OwlTextTools.WcInsert("Мы долго шли по лесу и пели песни. Потом мы сели у костра и ели.", Field(140, 14)));
        // A {wc} already in the text is kept; each part between marks is wrapped with \n at height
        // 28.
        Assert.Equal("Мы долго шли по лесу \nи пели песни.{wc}Потом мы сели \nу костра и ели.",
            OwlTextTools.WcInsert("Мы долго шли по лесу и пели песни.{wc}Потом мы сели у костра и ели.", Field(140, 28)));
        // A zero-width field returns the text unchanged.
        Assert.Equal("Мы долго шли в лес и пели песни.", OwlTextTools.WrapInsert("Мы долго шли в лес и пели песни.", Field(0, 100)));
        OwlLocalization.SetActiveLanguage("en");
        // With en active the same Russian text breaks after и, as и is not a conjunction for that
        // language.
        Assert.Equal("Мы долго шли в лес и \nпели песни.", OwlTextTools.WrapInsert("Мы долго шли в лес и пели песни.", wide));
        // WrapInsert also inserts {wc} when the lines outgrow height 28.
        Assert.Equal("We walked \nin the dark wood {wc}and sang. Then we \nsat by a fire.",
            OwlTextTools.WrapInsert("We walked in the dark wood and sang. Then we sat by a fire.", Field(140, 28)));
    }

    /// <summary>Texts by key for the active language; images and sprites switch through a CSV fed to Fungus Localization.</summary>
    [Fact]
    public void LocalizationSwitchesTextsImagesAndSprites()
    {
        // With no language chosen yet, the default gives the ru text; an unknown key comes back as
        // itself.
        Assert.Equal("Хорошо", OwlLocalization.GetLocalizedText("popup.help.ok"));
        Assert.Equal("no.such.key", OwlLocalization.GetLocalizedText("no.such.key"));
        OwlLocalization.SetActiveLanguage("en");
        // Setting the language is expected to store it in GameSettings.Language.
        Assert.Equal("en", GameSettings.Language);
        Assert.Equal("OK", OwlLocalization.GetLocalizedText("popup.help.ok"));

        Sprite ru = Art("ru"), en = Art("en");
        var image = Make<LocalizableImage>("Logo");
        // A new LocalizableImage is expected to deactivate its object until a language is applied.
        Assert.False(image.gameObject.activeSelf);
        image.Images[0].Sprite = ru;
        image.Images[1].Sprite = en;
        var sign = new GameObject("Sign").AddComponent<LocalizableSprite>();
        sign.Sprites[0].Sprite = ru;
        var signRenderer = sign.GetComponent<SpriteRenderer>();
        signRenderer.sprite = ru;
        var loc = new GameObject("Localization").AddComponent<Localization>();

        // The CSV goes through Fungus Localization: the EN row on UI.IMAGE.0 shows and activates
        // the image with the en sprite, and the en row on SPRITE.0 leaves the renderer null, since
        // only the ru sprite is set on the sign.
        loc.SetStandardCsv("key,description,text\nUI.IMAGE.0,logo,EN\nSPRITE.0,sign,en\n");
        Assert.True(image.gameObject.activeSelf);
        Assert.Same(en, image.GetComponent<Image>().sprite);
        Assert.Null(signRenderer.sprite);
        // An unknown language code leaves the image sprite unchanged, while ru sets the sign back
        // to its ru sprite.
        loc.SetStandardCsv("key,description,text\nUI.IMAGE.0,logo,de\nSPRITE.0,sign,ru\n");
        Assert.Same(en, image.GetComponent<Image>().sprite);
        Assert.Same(ru, signRenderer.sprite);
        // With the ru sprite removed, an empty table leaves the image active, but a row choosing
        // ru hides it.
        image.Images[0].Sprite = null;
        loc.SetStandardCsv("key,description,text\n");
        Assert.True(image.gameObject.activeSelf);
        loc.SetStandardCsv("key,description,text\nUI.IMAGE.0,logo,ru\n");
        Assert.False(image.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
