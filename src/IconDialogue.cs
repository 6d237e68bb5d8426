using UnityEngine;
using UnityEngine.UI;

public class IconDialogue : UIDialogueBase<IconDialogue> {
    /// <summary>
    /// The initializer fills the widgets and may assign the completion callback through ref.
    /// </summary>
    public delegate void InitDelegate(Text title, Text description, Image icon, ref System.Action callback);

    public Text Title;
    public Text Description;
    public Image Icon;

    protected System.Action _onComplete;

    /// <summary>
    /// This overload fills the fields in place and does not instantiate or push the dialogue.
    /// </summary>
    public void Open(InitDelegate init) {
        init(Title, Description, Icon, ref _onComplete);
    }

    /// <summary>
    /// Runs the completion callback once, when the initializer set one, then closes.
    /// </summary>
    public override void Close() {
        var complete = _onComplete;
        _onComplete = null;
        if (complete != null)
            complete();
        base.Close();
    }
}
