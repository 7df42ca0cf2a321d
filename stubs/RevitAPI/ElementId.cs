// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        OST_Roofs = -2000035,
        OST_GenericModel = -2000151,
        OST_PipeAccessory = -2008055
    }

    public enum BuiltInParameter
    {
        ID_PARAM = -1002100
    }

    /// <summary>
    /// Compared by value. Ids of categories and parameters are their negative enum values.
    /// </summary>
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInCategory category) : this((int)category)
        {
        }

        public ElementId(BuiltInParameter parameter) : this((int)parameter)
        {
        }

        public int IntegerValue { get; }

        public static bool operator ==(ElementId a, ElementId b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        }

        public static bool operator !=(ElementId a, ElementId b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is ElementId other && other.IntegerValue == IntegerValue;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }

        public override string ToString()
        {
            return IntegerValue.ToString();
        }
    }

    /// <summary>
    /// Handed to a command by the host; the add-in never reads it.
    /// </summary>
    public class ElementSet
    {
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>
    /// The add-in imports this namespace but calls nothing in it; this class only makes the
    /// namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TransactionAttribute : System.Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }
}
