// Stand-in for LitJson's JsonIgnoreAttribute, which the served LitJson 0.19.0 lacks (its JsonMapper does not honour it).
using System;

namespace LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
