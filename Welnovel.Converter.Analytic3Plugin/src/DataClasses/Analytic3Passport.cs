/*
 * Copies the general passport fields between this converter object and a Chromatogram model.
 * SelfToNative writes them onto the chromatogram given as parentResult, and SelfFromNative reads
 * them back from it. GetAdditionalItems builds extra display rows from Purpose and from the root
 * chromatogram's extras. Both conversion methods cast parentResult to Chromatogram and return the
 * same object they received.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;
using System.Collections.Generic;
using System;
using System.ComponentModel;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    class Analytic3Passport : PassportBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            var chr = (Chromatogram.Model.Chromatogram)parentResult;
            chr.Name = Name;
            chr.User = Analyst;
            chr.UserInfo.Column = Column;
            // Nullable fields such as Volume, Dilution and DeadTime overwrite the model only when
            // they have a value; otherwise the chromatogram keeps what it had.
            if (Volume != null) chr.Sample.Volume = Volume.Value;
            chr.Sample.Name = Sample;
            chr.Comment = Comment.Text;
            chr.AnalyseDate = Date;
            // Analytic3PassportSpecific.SelfToNative also sets Sample.SamplingDate, so the value
            // that remains depends on which of the two runs last.
            chr.Sample.SamplingDate = Date;
            chr.Number = Number;
            chr.Purpose = (ChromatogramPurpose)Purpose;
            if (Dilution != null) chr.Sample.Dilution = Dilution.Value;
            chr.Sample.Vial = Vial;
            if (DeadTime != null) chr.ProcessIdentification.DeadTime = DeadTime.Value;
            // The Extra instance only supplies the key passed to Extras.Item, and the Value of the
            // returned entry is then assigned.
            var extra = new Extra { Key = "ChromatogramId" };
            chr.Extras.Item(extra).Value = ChromatogramId;
            extra = new Extra { Key = "ChromatogramSubNumber" };
            chr.Extras.Item(extra).Value = SubNumber;
            // Props is parsed as XML only when it is non-empty. Each parsed parameter is then
            // stored in Extras under its property name.
            if (!String.IsNullOrEmpty(Props)){
                var s = SamplePreparing.FromXml(Props);
                s.SaveToExtras(chr.Extras);
            }
            return parentResult;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            var chr = (Chromatogram.Model.Chromatogram)parentResult;
            Id = GetNewId();
            Name = chr.Name;
            Analyst = chr.User;
            Volume = chr.Sample.Volume.Value;
            Sample = chr.Sample.Name;
            Comment.Text = chr.Comment;
            Date = chr.AnalyseDate;
            Number = chr.Number;
            Purpose = (int)chr.Purpose;
            // SubNumber starts at 0 on import.
            SubNumber = 0;
            Dilution = chr.Sample.Dilution;
            Vial = chr.Sample.Vial;
            DeadTime = chr.ProcessIdentification.DeadTime;
            var extra = chr.Extras["IsCalcExecuted"];
            // A missing "IsCalcExecuted" extra counts as true. Otherwise the result is true only
            // when the stored value equals the boolean true, so a stored string "True" yields
            // false.
            IsCalcExecuted = extra == null || true.Equals(extra.Value);
            IsReject = chr.IsReject;
            Column = chr.UserInfo.Column;
            return parentResult;
        }
        public override SpecificBase GetPassportSpecificInstance()
        {
            return new Analytic3PassportSpecific();
        }
        protected override IEnumerable<ListItem> GetAdditionalItems()
        {
            // The enum's TypeDescriptor converter turns the Purpose value into its display text.
            var purp = TypeDescriptor.GetConverter((ChromatogramPurpose)Purpose).ConvertToString((ChromatogramPurpose)Purpose);
            yield return new ListItem { PropertyName = "Назначение", PropertyValue = purp };
            var chr = GetRoot(this) as Analytic3Chromatogram;
            // When the root is not an Analytic3Chromatogram, a null item is yielded before the
            // sequence ends, so consumers receive a null entry after the Purpose row.
            if (chr == null)
            {
                yield return null;
                yield break;
            }
            foreach (var extra in chr.Extras.Extras)
            {
                // Each extra's Value is turned into text with ToString.
                yield return new ListItem { PropertyName = extra.Key, PropertyValue = extra.Value.ToString() };
            }
        }
    }
}
