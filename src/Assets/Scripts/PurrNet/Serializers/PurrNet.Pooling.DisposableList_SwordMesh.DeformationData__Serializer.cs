/*
 * Sets up DisposableList<SwordMesh.DeformationData> for PurrNet, first with a PurrCopy override
 * and then with PackCollections list packing. SwordMesh_State_Serializer packs its deformationData
 * field as this list type.
 */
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

namespace PurrNet.Pooling.PurrNet.CodeGen.Serializers
{
    [global::PurrNet.Packing.GeneratedByIL]
    [global::UnityEngine.Scripting.Preserve]
    public static class PurrNet_Pooling_DisposableList_1_SwordMesh_DeformationData__Serializer
    {
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register()
        {
            // Both calls name the same closed list type, so they must change together.
            PurrCopy.Override<DisposableList<global::SwordMesh.DeformationData>>();
            PackCollections.RegisterDisposableList<global::SwordMesh.DeformationData>();
        }
    }
}
