// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Elements of a document, of a view (those it shows) or of an id set. Each filter narrows this
    /// collector itself and returns it; the elements are read when it is enumerated.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Func<IEnumerable<Element>> source;
        private readonly List<Func<Element, bool>> filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            source = () => document.Elements;
        }

        public FilteredElementCollector(Document document, ElementId viewId)
        {
            var view = (View)document.GetElement(viewId);
            source = () => document.Elements.Where(view.Shows);
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            if (elementIds.Count == 0)
                throw new ArgumentException("The id set is empty.", nameof(elementIds));
            source = () => elementIds.Select(document.GetElement).Where(e => e != null);
        }

        private FilteredElementCollector Narrow(Func<Element, bool> filter)
        {
            filters.Add(filter);
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category) => Narrow(e => e.Category == category);

        public FilteredElementCollector OfClass(Type type) => Narrow(type.IsInstanceOfType);

        public FilteredElementCollector WhereElementIsElementType() => Narrow(e => e is ElementType);

        public FilteredElementCollector WhereElementIsNotElementType() => Narrow(e => !(e is ElementType));

        public FilteredElementCollector WherePasses(ElementFilter filter) => Narrow(filter.Passes);

        public IList<Element> ToElements() => this.ToList();

        public ICollection<ElementId> ToElementIds() => this.Select(e => e.Id).ToList();

        public IEnumerator<Element> GetEnumerator()
        {
            return source().Where(e => filters.All(f => f(e))).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;

        public ElementCategoryFilter(BuiltInCategory category)
        {
            this.category = category;
        }

        internal override bool Passes(Element element) => element.Category == category;
    }

    public class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule rule;

        public ElementParameterFilter(FilterRule rule)
        {
            this.rule = rule;
        }

        internal override bool Passes(Element element) => rule.Passes(element);
    }

    public class FamilyInstanceFilter : ElementFilter
    {
        private readonly ElementId symbolId;

        public FamilyInstanceFilter(Document document, ElementId familySymbolId)
        {
            symbolId = familySymbolId;
        }

        internal override bool Passes(Element element) => element is FamilyInstance && element.TypeId == symbolId;
    }

    /// <summary>
    /// A rule on one parameter. ID_PARAM is the only parameter with an element id value here: the
    /// element's own id.
    /// </summary>
    public class FilterRule
    {
        internal Func<Element, bool> Passes;
    }

    public static class ParameterFilterRuleFactory
    {
        public static FilterRule CreateEqualsRule(ElementId parameter, ElementId value)
        {
            return new FilterRule { Passes = e => parameter == new ElementId(BuiltInParameter.ID_PARAM) && e.Id == value };
        }
    }
}
