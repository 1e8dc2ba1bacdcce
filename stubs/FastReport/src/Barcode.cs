// Stand-in for FastReport .NET's barcodes: the barcode object keeps its symbology and text.
namespace FastReport.Barcode
{
    public abstract class BarcodeBase
    {
        public string Name { get { return GetType().Name; } }
    }

    public abstract class Barcode2DBase : BarcodeBase { }

    public class BarcodeQR : Barcode2DBase
    {
        public bool QuietZone { get; set; } = true;
    }

    public class BarcodeAztec : Barcode2DBase { }
    public class BarcodeDatamatrix : Barcode2DBase { }
    public class BarcodePDF417 : Barcode2DBase { }
    public class Barcode128 : BarcodeBase { }
    public class Barcode39 : BarcodeBase { }
    public class BarcodeEAN13 : BarcodeBase { }

    public class BarcodeObject : ReportComponentBase
    {
        public BarcodeBase Barcode { get; set; } = new Barcode128();
        public string Text { get; set; }
        public bool ShowText { get; set; } = true;
        public bool AutoSize { get; set; } = true;
    }
}
