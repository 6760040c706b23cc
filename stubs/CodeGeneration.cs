// Stand-in for the framework's code generation attributes (TrackIt.Utility.CodeGeneration), which are
// not available: they only mark the component for the framework's generators.
using System;

namespace TrackIt.Utility.CodeGeneration
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentNameAttribute : Attribute
    {
        public ComponentNameAttribute(string name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentTypeAttribute : Attribute
    {
        public ComponentTypeAttribute(string type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ComponentMethodTypeAttribute : Attribute
    {
        public ComponentMethodTypeAttribute(string methodType)
        {
        }
    }
}
