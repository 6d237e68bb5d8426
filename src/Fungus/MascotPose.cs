/*
 * Pose sprite that can fade and records which way it faces unmirrored.
 */
using UnityEngine;

namespace Fungus
{
    public class MascotPose : AlphaModifier
    {
        public FacingDirection facing;
    }
}
