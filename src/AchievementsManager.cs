using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achievements manager: the models from Models/Achievements and which of them the player has
/// received.
/// </summary>
public class AchievementsManager : BaseManager<AchievementsManager>
{
    /// <summary>
    /// Event (id, continue_action) - achievement received
    /// </summary>
    public static event Action<string, Action> AchievementReceived;

    ModelsStorage<Achievement> _storage;

    /// <summary>
    /// The received flags are kept in PlayerPrefs: ItemsManager's file storage writes its whole
    /// map to prefs.pref on each save, so a second map in that file would be overwritten.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        _storage = new ModelsStorage<Achievement>(new PlayerPrefsStorage());
        _storage.LoadModels();
    }

    public Achievement GetModel(string id)
    {
        return _storage.GetModel(id);
    }

    /// <param name="received">If set to <c>true</c> return only received achievements.</param>
    public IEnumerable<Achievement> GetModels(bool received = true)
    {
        return received ? _storage.QueryModels(m => _storage.HasModel(m.ID)) : _storage.QueryModels();
    }

    public bool IsReceived(string id)
    {
        return _storage.HasModel(id);
    }

    /// <summary>
    /// Marks the achievement received and raises AchievementReceived, whose handler runs the
    /// continue action. An achievement received before, or a new one nobody listens for, runs
    /// the continue action at once.
    /// </summary>
    public void Unlock(Action continueAction, string id)
    {
        Debug.Log("AchievementsManager - Unlock: " + id);
        if (!_storage.HasModel(id))
        {
            _storage.SetModel(id, true);

            if (AchievementReceived != null)
            {
                AchievementReceived(id, continueAction);
                return;
            }
        }

        if (continueAction != null)
            continueAction();
    }

    public void Lock(string[] ids)
    {
        foreach (var id in ids)
            _storage.SetModel(id, false);
    }
}
