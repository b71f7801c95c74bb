using global::PurrNet.Modules;
using Unity.Mathematics;
using UnityEngine;
using Object = UnityEngine.Object;
using global::PurrNet.Logging;
using global::PurrNet.Packing;
using global::PurrNet.Pooling;
using global::PurrNet.Transports;
using global::PurrNet.StateMachine;
using global::PurrNet.Prediction;
using global::PurrNet.Prediction.StateMachine;
using global::PurrNet.Prediction.Steering;
using global::PurrNet.Prediction.Voxels;

namespace PurrNet.CodeGen.Serializers
{
    [global::PurrNet.Packing.GeneratedByIL]
    [global::UnityEngine.Scripting.Preserve]
    public static partial class RoundRunningState_PendingSpawns_Serializer
    {
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register_Type_Generated_PurrNet()
        {
            Packer<global::RoundRunningState.PendingSpawns>.RegisterWriter(Write);
            DeltaPacker<global::RoundRunningState.PendingSpawns>.RegisterWriter(WriteDelta);
            Packer<global::RoundRunningState.PendingSpawns>.RegisterReader(Read);
            DeltaPacker<global::RoundRunningState.PendingSpawns>.RegisterReader(ReadDelta);
            PurrEquality.Override<global::RoundRunningState.PendingSpawns>();
        }
    }
}
