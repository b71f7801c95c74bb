/*
 * Registers array packing for MouthData with PackCollections, so MouthData[] values can be packed
 * by PurrNet; the class keeps no state at all.
 */
using global::PurrNet.Logging;
using global::PurrNet.Modules;
using global::PurrNet.Packing;
using global::PurrNet.Pooling;
using global::PurrNet.Prediction;
using global::PurrNet.Prediction.StateMachine;
using global::PurrNet.Prediction.Steering;
using global::PurrNet.Prediction.Voxels;
using global::PurrNet.StateMachine;
using global::PurrNet.Transports;
using Unity.Mathematics;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PurrNet.CodeGen.Serializers
{
    /// <summary>
    /// Preserve keeps Unity's code stripping from removing this class from a build.
    /// </summary>
    [global::PurrNet.Packing.GeneratedByIL]
    [global::UnityEngine.Scripting.Preserve]
    public static class MouthData_I__I__Serializer
    {
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register()
        {
            PackCollections.RegisterArray<global::MouthData>();
        }
    }
}
