// Stands for RAIN.Serialization.RAINSerializableClassAttribute of the RAIN AI engine: marks a class RAIN saves with its AI.
using System;

namespace RAIN.Serialization
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class RAINSerializableClassAttribute : Attribute
    {
    }
}
