/*
 * Two choices for the skip message: Show or Hide.
 */
using UnityEngine;

namespace Fungus
{
    public enum SkipMessageDisplayType
    {
        Show,
        Hide
    }
}
