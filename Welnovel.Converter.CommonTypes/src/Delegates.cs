namespace Welnovel.Converter.CommonTypes
{
    /// <summary>Work of a Worker; setting isCancelled stops it.</summary>
    public delegate void WorkerWork(object sender, ref bool isCancelled);

    /// <summary>Asked between chromatograms whether the user cancelled.</summary>
    public delegate bool IsCanceled();

    /// <summary>Raised when an element has been read from its native source.</summary>
    public delegate void FromNativeLoadedEventHandler(object loadingResult);

    /// <summary>Raised when an element has been written to its native target.</summary>
    public delegate void ToNativeSavedDelegate(object target, object savingResult);
}
