using System.Collections.Generic;

namespace Welnovel.Converter.CommonTypes.Dummmies
{
    // Sections with no native source: a chromatogram or a format that lacks a section hands one of
    // these out. They read and write nothing, and their lists are empty.

    public class PassportDummy : PassportBase
    {
        /// <summary>
        /// Both directions return null: there is no native section to read or write.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult) { return null; }
        protected override object SelfFromNative(object source, object parentResult) { return null; }
        /// <summary>
        /// No format-specific passport part; the result is null, not an empty object.
        /// </summary>
        public override SpecificBase GetPassportSpecificInstance() { return null; }
        /// <summary>
        /// An empty array rather than null, so enumerating the extra items yields nothing.
        /// </summary>
        protected override IEnumerable<ListItem> GetAdditionalItems() { return new ListItem[0]; }
    }

    public class InstrumentDummy : InstrumentBase
    {
        protected override object SelfToNative(object target, object parentResult) { return null; }
        protected override object SelfFromNative(object source, object parentResult) { return null; }
        /// <summary>
        /// No specific instrument id.
        /// </summary>
        public override string GetSpecificId() { return null; }
    }

    public class ProcessingDummy : ProcessingBase
    {
        protected override object SelfToNative(object target, object parentResult) { return null; }
        protected override object SelfFromNative(object source, object parentResult) { return null; }
    }

    public class ComponentsDummy : ComponentsBase
    {
        protected override object SelfToNative(object target, object parentResult) { return null; }
        protected override object SelfFromNative(object source, object parentResult) { return null; }
        /// <summary>
        /// No element can be created for these lists.
        /// </summary>
        protected override ElementBase GetNewElement() { return null; }
        /// <summary>
        /// No sources, whatever source and parentResult are passed.
        /// </summary>
        public override IEnumerable<object> GetSources(object source, object parentResult) { return new object[0]; }
    }

    public class ChannelsDummy : ChannelsBase
    {
        protected override object SelfToNative(object target, object parentResult) { return null; }
        protected override object SelfFromNative(object source, object parentResult) { return null; }
        protected override ElementBase GetNewElement() { return null; }
        public override IEnumerable<object> GetSources(object source, object parentResult) { return new object[0]; }
    }

    public class EventsDummy : EventsBase
    {
        protected override object SelfToNative(object target, object parentResult) { return null; }
        protected override object SelfFromNative(object source, object parentResult) { return null; }
        protected override ElementBase GetNewElement() { return null; }
        public override IEnumerable<object> GetSources(object source, object parentResult) { return new object[0]; }
    }
}
