/*
 * Enumerates build kinds, with None as the zero default value.
 */
using UnityEngine;

public enum BuildType
{
    None,
    Steam,
    MailRu,
}
