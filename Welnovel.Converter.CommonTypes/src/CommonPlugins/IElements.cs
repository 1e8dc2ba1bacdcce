namespace Welnovel.Converter.CommonTypes
{
    // MEF contracts under which a format's element classes export themselves.
    public interface IPassport { }
    public interface ISpecific { }
    public interface IInstrument { }
    public interface IComponents { }
    public interface IPeaks { }
    public interface IPeak { }
}
