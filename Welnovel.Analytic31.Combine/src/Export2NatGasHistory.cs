/*
 * Writes the combined calculation results into a local Firebird history database, creating the
 * database first if it is missing. Save first looks for a calibration result; when that result has
 * chromatograms and components, it replaces their injection rows, adds calibration coefficients
 * and stops. Otherwise it takes a composition result and replaces its injection row. It then adds
 * concentrations and concentration-uncertainty rules, deletes some gas-parameter uncertainty rows,
 * and writes gas parameters for the initial and corrected sets plus an optional methane number. A
 * failure message becomes a failed-step section in data's report instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FirebirdSql.Data.FirebirdClient;

using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;


namespace Welnovel.Analytic31.Combine.Calculations
{
  public class Export2NatGasHistory: DBReportBuilderBase
  {
    public const string Id = "Export2NatGasHistory";
    //------
    static private readonly string HistoryFolder = 
      System.IO.Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
        "Welnovel\\NaturalGas 2.0\\HISTORY.GDB");
    /// <summary>
    /// Static and shared across calls. Each call that gets past the database check opens a new
    /// connection into it, and the finally block closes whichever connection it holds.
    /// </summary>
    static private FbConnection _fbConnection;
    //------
    public static void Save(CombineData data)
    {
      string message = "";
      try
      {
        // The same settings are used to create the file and to connect, so a newly created
        // database gets dialect 1 and the WIN1251 character set.
        var csb = new FbConnectionStringBuilder
        {
          DataSource = "localhost",
          Database = HistoryFolder,
          UserID = "SYSDBA",
          Password = "masterkey",
          Dialect = 1,
          Charset = "WIN1251"
        };
        var errorMessage = EnsureDBExists(csb);
        if (!string.IsNullOrEmpty(errorMessage))
        {
          message = string.Format(Resources.CommonErrorCreateFile, errorMessage);
          // Returning here still runs the finally block, which reports message as a failed step.
          return;
        }
        //------
        _fbConnection = new FbConnection(csb.ConnectionString);
        _fbConnection.Open();
        //
        string calcMixture = "";
        var r = data.Results.FirstOrDefault(kv => kv.Key == "Gost31371_7_2020").Value as Gost31371Result;
        if (r != null)
        {
          calcMixture = r.CalibrationMixture;
          // A calibration result without chromatograms or components does not end the method;
          // control falls through to the composition branch.
          if (r.Chromatograms.Count() > 0 && r.Components.Count() > 0)
          {
            //
            var fbi = new FbInsertCommand(
              _fbConnection, "TBL_Injections",
              "ID",
              "Project",
              "InjectionDate",
              "Number1",
              "Number2",
              "Sample",
              "SamplingPlace",
              "ErrorType",
              "InjectionType",
              "CalibrationMixture",
              "Warnings",
              "BurnTemperature",
              "RefData");
            var fbd = new FbDeleteCommand(
              _fbConnection, "TBL_Injections",
              "ID");
            // Each chromatogram's row is deleted before it is inserted, so saving the same
            // chromatogram again replaces its injection row instead of adding a second row with
            // the same ID.
            foreach (var chromatogram in r.Chromatograms)
            {
              fbd.Execute(chromatogram.ChromatogramId);
              fbi.Insert(chromatogram.ChromatogramId,
                chromatogram.Project,
                chromatogram.InjectionDate,
                chromatogram.Number1,
                chromatogram.Number2,
                chromatogram.Sample,
                chromatogram.SamplingPlace,
                chromatogram.ErrorType,
                1, //injectionType
                calcMixture,
                chromatogram.Warnings.ToString(),
                null, //BurnTemperature
                chromatogram.RefData);
            }
            //
            var fic = new FbInsertCommand(
              _fbConnection, "TBL_Calibrations",
              "InjectionID",
              "ComponentName",
              "K1",
              "K2",
              "K3",
              "KAvg",
              "Divergence",
              "MaxDivergence");
            // Every calibration row references the result's own ChromatogramId, not the
            // per-chromatogram IDs written above.
            var injectionId = r.ChromatogramId;
            foreach (var component in r.Components)
            {
              // Only the first three K values are stored. ElementAtOrDefault gives the element
              // type's default for a position past the end instead of throwing.
              double k1 = (double)component.K.ElementAtOrDefault(0);
              double k2 = (double)component.K.ElementAtOrDefault(1);
              double k3 = (double)component.K.ElementAtOrDefault(2);
              fic.Insert(injectionId,
                component.Name,
                k1, k2, k3,
                component.KAvg,
                component.Divergence,
                component.MaxDivergence);
            }
            //
            return;
          }
        }
        // Used when no usable calibration result exists. The first entry keyed by either the GOST
        // 31369 name or the ISO 6976 name is taken, and a missing or differently typed value ends
        // Save without any message.
        var r31369 = data.Results.FirstOrDefault(kv => kv.Key == "Gost31369_2021" || kv.Key == "Iso6976_2016").Value as Gost31369Result21;
        if (r31369 == null)
        {
          return;
        }
        //
        var injectionId2 = r31369.ChromatogramId;
        //
        var fbd31369 = new FbDeleteCommand(_fbConnection, "TBL_Injections", "ID");
        fbd31369.Execute(injectionId2);
        //
        var injectionsInsert = new FbInsertCommand(
          _fbConnection, "TBL_Injections",
          "ID",
          "Project",
          "InjectionDate",
          "Number1",
          "Number2",
          "Sample",
          "SamplingPlace",
          "CalculationDate",
          "ErrorType",
          "InjectionType",
          "AirCorrectionType",
          "MethanDetectionType",
          "CalibrationMixture",
          "Warnings",
          "BurnTemperature",
          "MeasureTemperature",
          "MeasurePressure",
          "RefData");
        // ErrorType is written as 0 here. The calibration branch instead passes each
        // chromatogram's own ErrorType together with InjectionType 1.
        injectionsInsert.Insert(
          injectionId2,
          r31369.Project,
          r31369.InjectionDate,
          r31369.Number1,
          r31369.Number2,
          r31369.Sample,
          r31369.SamplingPlace,
          r31369.CalculationDate,
          0,   //ErrorType
          r31369.InjectionType,
          r31369.AirCorrectionType,
          r31369.MethanDetectionType,
          calcMixture,
          r31369.Warnings.ToString(),
          r31369.CombustionTemperature,
          r31369.MeteringTemperature,
          r31369.Pressure,
          r31369.RefData
        );
        //
        var concentrationsInsert = new FbInsertCommand(_fbConnection, "TBL_Concentrations",
          "InjectionID",
          "ComponentName",
          "ComponentToken",
          "MolarPercent",
          "VolumePercent",
          "MassPercent"
        );
        var concentrationUncertsInsert = new FbInsertCommand(_fbConnection, "TBL_ConcentrationUncerts",
          "ComponentToken",
          "ConcBoundLow",
          "ConcBoundHigh",
          "ValueCoeffMul",
          "ValueCoeffSum"
        );
        // Uncertainty rules are keyed by component token, not by injection, so each component's
        // previous rule is removed before a new one may be inserted.
        var fbd2 = new FbDeleteCommand(_fbConnection, "TBL_ConcentrationUncerts", "ComponentToken");
        foreach (var component31369 in r31369.Components)
        {
          // The token falls back to the component name when the component has no token extra.
          var ct = component31369.Extras.FirstOrDefault(e => e.Key == "Gost31371ComponentToken")?.Value ?? component31369.Name;
          concentrationsInsert.Insert(injectionId2,
            component31369.Name,
            ct,
            component31369.ConcMolar2.Value,
            component31369.ConcVolume2.Value,
            component31369.ConcMass2.Value
          );
          //
          fbd2.Execute(ct);
          // By default a rule covers the full 0 to 100 range and takes its coefficients from the
          // component's extras. A component flagged as main component instead gets the fixed range
          // 40 to 99.97 and the coefficients -0.0187 and 1.88.
          double? concBoundHigh = 100;
          double? concBoundLow = 0;
          object valueMul = component31369.Extras.FirstOrDefault(e => e.Key == "Gost31371_7_2020UkRef")?.Value ?? null;
          object valueSum = component31369.Extras.FirstOrDefault(e => e.Key == "Gost31371_7_2020UbRef")?.Value ?? null;
          if (CombineHelper.IsExtraExist(component31369.Extras, "Gost31371_7_2020MainComponent"))
          {
            concBoundHigh = 99.97;
            concBoundLow = 40;
            valueMul = -0.0187;
            valueSum = 1.88;
          }
          // If either coefficient is missing, no rule is inserted. The token's old rule has
          // already been deleted above, so the token ends up with no rule.
          if (valueMul != null && valueSum != null)
          {
            concentrationUncertsInsert.Insert(
              ct,
              concBoundLow, concBoundHigh,
              valueMul,
              valueSum
            );
          }
        }
        // Rows for these five parameter names are deleted, and this method writes no new rows to
        // that table.
        var fbdGP = new FbDeleteCommand(_fbConnection, "TBL_GasParamUncerts", "ParamName");
        var paramNames = new List<string>
          {
            "Молярная теплота сгорания низшая, кДж/моль",
            "Объемная теплота сгорания низшая, МДж/м3",
            "Молярная теплота сгорания высшая, кДж/моль",
            "Объемная теплота сгорания высшая, МДж/м3",
            "Плотность, кг/м3",
          };
        foreach (var paramName in paramNames)
        {
          fbdGP.Execute(paramName);
        }
        // Index 0 is read as the initial parameter set and index 1 as the corrected one. With
        // fewer than two sets no gas-parameter rows are written, though the deletions above have
        // already run.
        if (r31369.GasParameters.Count() < 2)
        {
          return;
        }
        //
        var gasParamsInsert = new FbInsertCommand(_fbConnection, "TBL_GasParams",
          "InjectionID",
          "ParamName",
          "IdealGas",
          "RealGas",
          "ConvergenceIdeal",
          "ConvergenceReal",
          "UncertaintyIdeal",
          "UncertaintyReal",
          "MaxUncertainty",
          "Round"
        );
        // These values go into the Round column: 2 for heat values and Wobbe numbers, 4 for
        // compressibility, molar mass and densities, and 0 for the methane number.
        int prec5 = 0;
        int prec2 = 2;
        int prec4 = 4;
        var gpInitial = r31369.GasParameters[0] as Gost31369Parameters21;
        var gpCorrected = r31369.GasParameters[1] as Gost31369Parameters21;
        // For the compressibility factor only the corrected uncertainty is filled, and
        // UncertaintyIdeal stays null. The other parameters fill both uncertainty columns.
        gasParamsInsert.Insert(
          injectionId2, "Фактор сжимаемости",
          gpInitial.CompressFactor.Value,
          gpCorrected.CompressFactor.Value,
          null,
          null,
          null,
          gpCorrected.CompressFactor.GetExDelta(),
          null,
          prec4
        );
        // The two convergence columns and MaxUncertainty are null in every gas-parameter row
        // written here.
        gasParamsInsert.Insert(
          injectionId2, "Молярная масса, г/моль",
          gpInitial.MolarMass.Value,
          gpCorrected.MolarMass.Value,
          null,
          null,
          gpInitial.MolarMass.GetExDelta(),
          gpCorrected.MolarMass.GetExDelta(),
          null,
          prec4
        );
        gasParamsInsert.Insert(
          injectionId2, "Молярная теплота сгорания высшая, кДж/моль",
          gpInitial.HighCombustionHeatMolar.Value,
          gpCorrected.HighCombustionHeatMolar.Value,
          null,
          null,
          gpInitial.HighCombustionHeatMolar.GetExDelta(),
          gpCorrected.HighCombustionHeatMolar.GetExDelta(),
          null,
          prec2
        );
        gasParamsInsert.Insert(
          injectionId2, "Молярная теплота сгорания низшая, кДж/моль",
          gpInitial.LowCombustionHeatMolar.Value,
          gpCorrected.LowCombustionHeatMolar.Value,
          null,
          null,
          gpInitial.LowCombustionHeatMolar.GetExDelta(),
          gpCorrected.LowCombustionHeatMolar.GetExDelta(),
          null,
          prec2
        );
        gasParamsInsert.Insert(
          injectionId2, "Массовая теплота сгорания высшая, МДж/кг",
          gpInitial.HighCombustionHeatMass.Value,
          gpCorrected.HighCombustionHeatMass.Value,
          null,
          null,
          gpInitial.HighCombustionHeatMass.GetExDelta(),
          gpCorrected.HighCombustionHeatMass.GetExDelta(),
          null,
          prec2
        );
        gasParamsInsert.Insert(
          injectionId2, "Массовая теплота сгорания низшая, МДж/кг",
          gpInitial.LowCombustionHeatMass.Value,
          gpCorrected.LowCombustionHeatMass.Value,
          null,
          null,
          gpInitial.LowCombustionHeatMass.GetExDelta(),
          gpCorrected.LowCombustionHeatMass.GetExDelta(),
          null,
          prec2
        );
        gasParamsInsert.Insert(
          injectionId2, "Объемная теплота сгорания высшая, МДж/м3",
          gpInitial.HighCombustionHeatVolume.Value,
          gpCorrected.HighCombustionHeatVolume.Value,
          null,
          null,
          gpInitial.HighCombustionHeatVolume.GetExDelta(),
          gpCorrected.HighCombustionHeatVolume.GetExDelta(),
          null,
          prec2
        );
        gasParamsInsert.Insert(
          injectionId2, "Объемная теплота сгорания низшая, МДж/м3",
          gpInitial.LowCombustionHeatVolume.Value,
          gpCorrected.LowCombustionHeatVolume.Value,
          null,
          null,
          gpInitial.LowCombustionHeatVolume.GetExDelta(),
          gpCorrected.LowCombustionHeatVolume.GetExDelta(),
          null,
          prec2
        );
        gasParamsInsert.Insert(
          injectionId2, "Плотность относительная",
          gpInitial.DensityRel.Value,
          gpCorrected.DensityRel.Value,
          null,
          null,
          gpInitial.DensityRel.GetExDelta(),
          gpCorrected.DensityRel.GetExDelta(),
          null,
          prec4
        );
        gasParamsInsert.Insert(
          injectionId2, "Плотность, кг/м3",
          gpInitial.DensityAbs.Value,
          gpCorrected.DensityAbs.Value,
          null,
          null,
          gpInitial.DensityAbs.GetExDelta(),
          gpCorrected.DensityAbs.GetExDelta(),
          null,
          prec4
        );
        gasParamsInsert.Insert(
          injectionId2, "Число Воббе высшее, МДж/м3",
          gpInitial.HighWobbe.Value,
          gpCorrected.HighWobbe.Value,
          null,
          null,
          gpInitial.HighWobbe.GetExDelta(),
          gpCorrected.HighWobbe.GetExDelta(),
          null,
          prec2
        );
        gasParamsInsert.Insert(
          injectionId2, "Число Воббе низшее, МДж/м3",
          gpInitial.LowWobbe.Value,
          gpCorrected.LowWobbe.Value,
          null,
          null,
          gpInitial.LowWobbe.GetExDelta(),
          gpCorrected.LowWobbe.GetExDelta(),
          null,
          prec2
        );
        //
        var methaneNumber = data.Results.FirstOrDefault(kv => kv.Key == "Gost34704_2020").Value;
        // The methane number result is written unchanged into both the ideal and real columns,
        // with an uncertainty of 1 for each. No row is written when no such result exists.
        if (methaneNumber != null)
        {
          gasParamsInsert.Insert(
            injectionId2, "Число метановое",
            methaneNumber,
            methaneNumber,
            null,
            null,
            1d,
            1d,
            null,
            prec5
          );
        }
      }
      catch (Exception ex)
      {
        // Only the message is kept, and it becomes the report text below.
        message = ex.Message;
      }
      finally
      {
        if (_fbConnection != null)
        {
          // Closing in finally releases the connection on success, on an early return and on
          // failure alike.
          _fbConnection.Close();
        }
        //
        if (!string.IsNullOrEmpty(message))
        {
          // A report section is added only when there is an error message, so a successful save
          // adds nothing to the report.
          var subSection = new ReportSubSection
          {
            Messages = new Cells
            {
              new Cell(message, CellStyle.FailedStep, "R")
            }
          };
          // The section starts a new PDF page and carries the message in a single sub-section,
          // with its name looked up from Id.
          data.ReportSections.Add(new ReportSection
          {
            Id = Id,
            Name = CombineHelper.GetName(Id),
            IsNewPdfPage = true,
            SubSections = new List<ReportSubSection>
            {
              subSection
            },
            Messages = new Cells(),
          });
        }
      }
    }
  }
}
