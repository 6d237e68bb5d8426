/*
 * Keeps ScriptableObject models of type T, loaded from Resources into a dictionary sorted by
 * alphanumeric name order. Whether each model is had is stored as a boolean in the prefs store,
 * keyed by the model name. LoadModels must run before GetModel, HasModel, SetModel or QueryModels,
 * because the dictionary stays null until then. SetModel saves the prefs store on every change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModelsStorage<T> : IModelsStorage<T> where T : ScriptableObject
{
    /// <summary>
    /// Stays null until LoadModels runs; keys are asset names, ordered by AlphanumComparatorFast,
    /// which compares digit runs as numbers.
    /// </summary>
    protected SortedDictionary<string, T> _modelsDictionary;
    /// <summary>
    /// Holds the have flags, loaded from prefs.pref in the constructor.
    /// </summary>
    protected IPrefsStorage _storage;

    public ModelsStorage(IPrefsStorage storage)
    {
        _storage = storage;
        // The prefs file is loaded at construction, so HasModel reads saved flags with no separate
        // load call.
        _storage.Load("prefs.pref");
    }

    public T GetModel(string name)
    {
        // An unknown name gives null rather than an exception.
        return _modelsDictionary.ContainsKey(name) ? _modelsDictionary[name] : null;
    }

    public bool HasModel(string name)
    {
        // True only when the model is loaded and its stored flag is true; a key that was never set
        // counts as false.
        return _modelsDictionary.ContainsKey(name) && _storage.GetBool(name, false);
    }

    public void SetModel(string name, bool have)
    {
        // Names of models that are not loaded are ignored, so no stray keys reach the prefs store.
        if (_modelsDictionary.ContainsKey(name))
        {
            _storage.SetBool(name, have);
            // Each change is written out at once.
            _storage.Save();
        }
    }


    public IEnumerable<T> QueryModels(Func<T, bool> where = null)
    {
        // A null filter returns every model; either way, results come in sorted key order and the
        // filter runs lazily during enumeration.
        return (where != null
            ? _modelsDictionary.Values.Where(where)
            : _modelsDictionary.Values);
    }

    public void LoadModels()
    {
        // For a T named Item, this gives the Resources folder Models/Items/.
        string path = string.Format("Models/{0}s/", typeof(T).Name);
        // A fresh dictionary replaces the old one, so a repeated call reloads from scratch.
        _modelsDictionary = new SortedDictionary<string, T>(AlphanumComparatorFast.GetComparator());

        foreach (var model in Resources.LoadAll<T>(path))
        {
            // When names repeat, the first loaded asset is kept and each later one is logged as an
            // error.
            if (_modelsDictionary.ContainsKey(model.name))
            {
                Debug.LogErrorFormat("Storage({0}) already contains model with name - \"{1}\"!",
                    typeof(T).Name, model.name);
            }
            else
            {
                _modelsDictionary.Add(model.name, model);
            }
        }
    }
}
