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

namespace Crosstales.BWF.Model.Enum.PurrNet.CodeGen.Serializers
{
    [global::PurrNet.Packing.GeneratedByIL]
    [global::UnityEngine.Scripting.Preserve]
    public static partial class Crosstales_BWF_Model_Enum_ManagerMask_Serializer
    {
        [global::PurrNet.Packing.RegisterPackers(-1)]
        internal static void Register_Type_Generated_PurrNet()
        {
            Packer<ManagerMask>.RegisterWriter(Write);
            DeltaPacker<ManagerMask>.RegisterWriter(WriteDelta);
            Packer<ManagerMask>.RegisterReader(Read);
            DeltaPacker<ManagerMask>.RegisterReader(ReadDelta);
        }
    }
}
