namespace Welnovel.Analytic31.Combine.Calculations {
    using System.Collections.Generic;

    /// <summary> Фракция перегонки. </summary>
    public abstract class DistCommonFraction {
        #region Constructors (1) 

        /// <summary>
        /// Creates new instance of <c>Welnovel.Analytic31.Combine.Calculations.DistCommonFraction</c> class.
        /// </summary>
        /// <param name="name">Name of this fraction.</param>
        /// <param name="chromUid">Chromatogram id of this fraction.</param>
        public DistCommonFraction(string name, string chromUid) {
            // Name and ChromatogramUid are assigned only here, because they have no setters.
            Name = name;
            ChromatogramUid = chromUid;
            // Slices starts as an empty list, so HasSlices and CalculateConcentrations work on a
            // fraction that has just been created.
            Slices = new List<DistSlice>();
            UndetectedConcentration = 0;
        }

        #endregion Constructors 

        #region Properties (8) 

        /// <summary>
        /// Gets name of this fraction.
        /// </summary>
        public string Name { get;}

        /// <summary>
        /// Gets chromatogram id of this fraction.
        /// </summary>
        public string ChromatogramUid { get; }

        /// <summary>
        /// Gets or sets so-called "Qf temperature".
        /// </summary>
        public double Temperature { get; set; }

        /// <summary>
        /// Gets or sets <c>List<DistSlice></c>.
        /// </summary>
        public List<DistSlice> Slices { get; set; }

        /// <summary>
        /// Общий ненормализованный состав, рассчитанный только от пиков нормаль и изо-парафинов.
        /// </summary>
        public double AbsoluteConcentration { get; set; }

        /// <summary>
        /// Общее ненормализованное содержимое парафинов, рассчитанные только из пиков нормаль и изо-парафинов.
        /// </summary>
        public double AbsoluteParaffinConcentration { get; set; }

        /// <summary>
        /// Общее нормализованное содержимое парафинов, рассчитанные из всех пиков фракции.
        /// </summary>
        public double NormalizedParaffinConcentration { get; set; }

        /// <summary>
        /// Общий нормализованный состав, рассчитанный от всех пиков фракции.
        /// </summary>
        public double NormalizedConcentration { get; set; }

        /// <summary>
        /// This share is added directly into CommonConcentration. It starts at zero, so it has no
        /// effect until a caller sets it.
        /// </summary>
        public double UndetectedConcentration { get; set; }

        /// <summary>
        /// This total is the two non-paraffin sums plus the undetected share. The paraffin sums are
        /// kept apart in ParaffinConcentration.
        /// </summary>
        public double CommonConcentration {
            get { return NormalizedConcentration + AbsoluteConcentration + UndetectedConcentration; }
        }

        public double ParaffinConcentration {
            get { return NormalizedParaffinConcentration + AbsoluteParaffinConcentration; }
        }

        /// <summary>
        /// This value is derived from the two totals above, so it changes whenever any of the five
        /// concentration properties changes. Example: normalized 5, absolute 3 and undetected 0
        /// give a common total of 8; paraffin sums of 0 and 2 give 2; the result is 6.
        /// </summary>
        public double NonParaffinConcentration {
            get { return CommonConcentration - ParaffinConcentration; }
        }

        /// <summary>
        /// Gets 'true' when this fraction have slices.
        /// </summary>
        public bool HasSlices {
            // This throws if Slices has been set to null through its public setter.
            get { return Slices.Count > 0; }
        }

        /// <summary>
        /// NaN marks a value that has not been calculated yet. Callers should test with
        /// double.IsNaN, because a comparison with == is always false for NaN.
        /// </summary>
        public double K1 { get; set; } = double.NaN;

        public double Mr { get; set; } = double.NaN;

        #endregion Properties

        #region Methods (1)

        #region Public Methods (1) 

        /// <summary>
        /// Splits the slices of a fraction into four sums, using two flags on each slice: absolute
        /// or normalized, and paraffin or not. Each slice adds its Concentration to exactly one
        /// sum. All four outputs start at zero, so a fraction with no slices gives zeros. The
        /// method only returns the sums and does not write them to the fraction; the caller has to
        /// assign them to the matching properties. Example: slices (absolute, paraffin, 2),
        /// (absolute, other, 3) and (normalized, other, 5) give absoluteParaffin 2, absolute 3,
        /// normalized 5 and normalizedParaffin 0.
        /// </summary>
        public static void CalculateConcentrations(
            DistCommonFraction fraction, out double absoluteConcentration, out double absoluteParaffinConcentration, out double normalizedConcentration, out double normalizedParaffinConcentration
        ) {
            absoluteConcentration = 0;
            absoluteParaffinConcentration = 0;
            normalizedConcentration = 0;
            normalizedParaffinConcentration = 0;
            // Slices must not be null here. The constructor sets them to an empty list, but the
            // property setter is public and can replace it, including with null.
            foreach (var s in fraction.Slices)
                if (s.IsAbsolute) {
                    // For an absolute slice, the paraffin flag picks the sum, so
                    // absoluteConcentration collects only the absolute slices that are not
                    // paraffins.
                    if (s.IsParaffin)
                        absoluteParaffinConcentration += s.Concentration;
                    else
                        absoluteConcentration += s.Concentration;
                }
                else {
                    // The same split applies to normalized slices, so normalizedConcentration
                    // likewise excludes paraffin slices.
                    if (s.IsParaffin)
                        normalizedParaffinConcentration += s.Concentration;
                    else
                        normalizedConcentration += s.Concentration;
                }
        }

        #endregion Public Methods

        #endregion Methods
    }
}
