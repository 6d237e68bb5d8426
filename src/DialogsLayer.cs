/*
 * Keeps a rolling log of dialog lines under DialogLogRoot, with at most MaxLogs entries. The
 * static helpers forward to the DialogsLayer found through LayersManager. An entry is built in
 * order: PushLog creates a hidden text object and sets the speaker prefix, AppendLog and AddLog
 * add text, and then FlushLog shows the entry or ClearLog discards it. The layer never hides, and
 * it takes its border need from the active say dialog.
 */
using Fungus;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogsLayer : LayerBase
{
  public enum SayDialogType
  {
    Left,
    Right,
    None
  }

  List<UnityEngine.UI.Text> _dialogLogMembers = new List<UnityEngine.UI.Text>();
  UnityEngine.UI.Text _lastLogMember;
  string _lastLogText;
  string _logText = string.Empty;

  public Transform SayDialogs;
  public Transform MenuDialogs;
  public Transform DialogLogRoot;
  public UnityEngine.UI.Text DialogLogPrefab;

  public int MaxLogs = 8;

  public override VisibilityType Visibility
  {
    get
    {
      return VisibilityType.NeverHiding;
    }
  }

  public override BordersType NeedBorders
  {
    get
    {
      // With no active say dialog the borders are removed; otherwise that dialog decides.
      return SayDialog.ActiveSayDialog == null ? BordersType.Remove : SayDialog.ActiveSayDialog.NeedBorders;
    }
  }

  public bool IsLogActive
  {
    get
    {
      return DialogLogRoot.gameObject.activeInHierarchy;
    }
  }

  public static void PushDialogLog(string name)
  {
    LayersManager.GetLayer<DialogsLayer>().PushLog(string.Format("<b>{0}:</b>", name));
  }

  public static void AppendDialogLog(string text)
  {
    LayersManager.GetLayer<DialogsLayer>().AppendLog(string.Format(" {0}", text));
  }

  public static void AddDialogLog(string text)
  {
    LayersManager.GetLayer<DialogsLayer>().AddLog(string.Format(" {0}", text));
  }

  public static void ClearLastLog()
  {
    LayersManager.GetLayer<DialogsLayer>().ClearLog();
  }

  public static void FlushDialogLog()
  {
    LayersManager.GetLayer<DialogsLayer>().FlushLog();
  }

  void PushLog(string data)
  {
    // A second push without a flush or clear reuses the pending object, so only one unflushed
    // entry exists; its text restarts from data.
    if (_lastLogMember == null)
    {
      _lastLogMember = Instantiate(DialogLogPrefab);
    }

    _logText = data;

    var memberTransform = _lastLogMember.GetComponent<Transform>();
    memberTransform.SetParent(DialogLogRoot);
    memberTransform.localScale = Vector3.one;
    // It stays hidden until FlushLog fills it and shows it.
    memberTransform.gameObject.SetActive(false);
  }

  void AppendLog(string text)
  {
    if (_lastLogMember == null)
    {
      return;
    }

    _logText += text;
  }

  void AddLog(string text)
  {
    if (_lastLogMember == null)
    {
      return;
    }

    // This replaces rather than appends, so only the last AddLog before a flush is kept, and it
    // goes after the appended text.
    _lastLogText = text;
  }

  void ClearLog()
  {
    if (_lastLogMember != null)
    {
      Destroy(_lastLogMember.gameObject);
    }

    _lastLogMember = null;
    _lastLogText = null;
  }

  void FlushLog()
  {
    if (_lastLogMember == null)
    {
      return;
    }

    // whether or not need remove first log member
    while (_dialogLogMembers.Count >= MaxLogs)
    {
      var firstLog = _dialogLogMembers[0];
      Destroy(firstLog.gameObject);
      _dialogLogMembers.RemoveAt(0);
    }

    _dialogLogMembers.Add(_lastLogMember);
    _logText += _lastLogText;
    // Line breaks are removed before the text is wrapped to fit the label.
    _lastLogMember.text = OwlTextTools.WrapInsert(_logText.Replace("\n", string.Empty), _lastLogMember, false, false);
    _lastLogMember.GetComponent<Transform>().gameObject.SetActive(true);
    // Dropping the pending entry turns later Append and Add calls into no-ops until the next push.
    _lastLogMember = null;
    _lastLogText = null;
  }
}
