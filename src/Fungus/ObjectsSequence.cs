/*
 * Serialized counter asset; each NextValue read increments first, so the first read returns one.
 */
using UnityEngine;

namespace Fungus {
  [ExecuteInEditMode]
  public class ObjectsSequence : ScriptableObject {
    [SerializeField]
    int _value;

    public int NextValue {
      get {
        _value++;
        return _value;
      }
    }
  }
}
