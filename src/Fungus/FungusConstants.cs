/*
 * Shared compile-time constants: an executing-icon fade time, the current version number and a
 * default block name.
 */
using UnityEngine;

namespace Fungus
{
    public static class FungusConstants
    {
        public const float ExecutingIconFadeTime = 0.5f;
        public const int CurrentVersion = 1;
        public const string DefaultBlockName = "New Block";
    }
}
