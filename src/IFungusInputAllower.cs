/*
 * Reports whether clicks and submits are currently allowed for Fungus input.
 */
using UnityEngine;

public interface IFungusInputAllower
{
    bool IsClickAllowed { get; }
    bool IsSubmitAllowed { get; }
}
