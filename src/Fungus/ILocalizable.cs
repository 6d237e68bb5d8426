/*
 * Localizable items expose their standard text, a description and a string id.
 */
using UnityEngine;

namespace Fungus
{
    public interface ILocalizable
    {
        string GetStandardText();

        void SetStandardText(string standardText);

        string GetDescription();

        string GetStringId();
    }
}
