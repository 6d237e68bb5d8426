/*
 * Keyed store of ScriptableObject models, with a per-name have flag, optional filtered queries and
 * a load step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IModelsStorage<T> where T : ScriptableObject
{
    T GetModel(string name);
    bool HasModel(string name);
    void SetModel(string name, bool have);

    IEnumerable<T> QueryModels(Func<T, bool> where = null);

    void LoadModels();
}
