/*
 * Internal contract for upgrading an object from an old version number to a new one.
 */
using UnityEngine;

namespace Fungus
{
internal interface IUpdateable
{
    void UpdateToVersion(int oldVersion, int newVersion);
}
}
