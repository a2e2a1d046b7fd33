// Stands for RAIN.Serialization.RAINElementAttribute of the RAIN AI engine: the name a custom element is listed under.
using System;

namespace RAIN.Serialization
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RAINElementAttribute : Attribute
    {
        public RAINElementAttribute(string elementName) { }
    }
}
