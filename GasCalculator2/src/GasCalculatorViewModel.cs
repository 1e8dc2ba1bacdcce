/*
 * Backs the calculator window with three calculator models (simple gas flow, vapor volume and a
 * Dean switch) and with liner and solvent lists read from XML resource strings. The constructor
 * loads the lists first, because the vapor calculator starts from the first liner and solvent. It
 * then sets default inputs on each model, wires three commands to the methods below, and calls
 * Loaded on the simple calculator last, once everything exists. The view binds to the properties,
 * which raise change notifications. Its text boxes call the commands to select text, mark the
 * active Dean switch row and work out the split coefficient from a typed discharge flow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using GasCalculator2.Helpers;
using GasCalculator2.Model;
using GasCalculator2.Properties;
using Welnovel.Analytic31.CommonClasses;

namespace GasCalculator2
{
    public class GasCalculatorViewModel : BasePropertyChanged
    {
        #region Поля класса

        private PressureUnit _unitPressure;

        private SimpleGasCalculator _simpleGasCalculation;
        private VaporVolumeCalculator _vaporVolumeCalculator;
        private DeanSwitchCalculator _deanSwitchCalculator;

        /// <summary>
        /// Filled from resource XML in the constructor; an empty resource string leaves the list
        /// null, because DeserializeFromString returns default for it.
        /// </summary>
        private List<Liner> _liners;
        private List<Solvent> _solvents;

        private DeanSelectedRow _deanSelectedRow;

        #endregion

        #region Конструкторы

        public GasCalculatorViewModel()
        {
            // Must run before the VaporVolumeCalculator initializer, which reads Liners and
            // Solvents; if either list were null, FirstOrDefault there would throw
            // ArgumentNullException.
            _liners = Serializer.DeserializeFromString<List<Liner>>(Resources.Liners);
            _solvents = Serializer.DeserializeFromString<List<Solvent>>(Resources.Solvents);

            SimpleGasCalculator = new SimpleGasCalculator
                                      {
                                          ColumnLength = 30, // длина колонки, м
                                          ColumnDiameter = 0.32, // диаметр колонки, мм
                                          ColumnTemperature = 50, // температура колонки, °C
                                          OutputPressureAbs = 101.325, // пресссия выхода, кПа
                                          AmbientPressure = 101.325, // атмосферное давление, кПа
                                          RelativePressure = 50, // входное избыточное давление, кПа
                                          GasFlow = 0, // расход газа, мл/мин
                                          SpeedGas = 0, // скорость газа, см/с
                                          DeadTime = 0, // мертвое время, c
                                          SampleDivisionCoefficient = 10, // коэффициент деления образца
                                          DischargeFlow = 0, // поток сброса, мл/мин
                                          CarrierGas = CarrierGasEnum.Nitrogen,
                                          PressureSplit = false,
                                          RelativePressureIsCalculated = true
                                      };

            VaporVolumeCalculator = new VaporVolumeCalculator
                                        {
                                            VaporVolume = 0,
                                            VolumeInjectedLiquid = 1,
                                            TemperatureEvaporator = 200,
                                            PressureEvaporator = 100,
                                            AmbientPressure = 101.325,
                                            LinerVolume = 0,
                                            DensitySolvent = 0,
                                            MolarMassSolvent = 0,
                                            BoilingTemperatureSolvent = 0,
                                            Liner = Liners.FirstOrDefault(),
                                            Solvent = Solvents.FirstOrDefault()
                                        };

            DeanSwitchCalculator = new DeanSwitchCalculator
                                       {
                                           PressureInputFirstColumn = 0, // избыточное давление на входе в 1 колонку, kПа
                                           BlowPressure = 0, // избыточное давление на дросселе при обратной продувке, kПа
                                           PressureOutputSecondColumn = 101.325, // давление на выходе из 2 колонки, kПа
                                           PressureOutputCapillary = 101.325, // давление на выходе из капилляра, kПа
                                           FlowFirstColumn = 1, // поток носителя в 1 колонке, мл/мин
                                           FlowSecondColumn = 2, // поток носителя во 2 колонке, мл/мин
                                           LengthFirstColumn = 25, // длина 1 колонки, м
                                           LengthSecondColumn = 25, // длина 2 колонки, м
                                           LengthCapillary = 00, // длина капилляра, м
                                           DiameterFirstColumn = 0.25, // диаметр 1 колонки, мм
                                           DiameterSecondColumn = 0.25, // диаметр 2 колонки, мм
                                           DiameterCapillary = 0.1, // диаметр капилляра, мм
                                           AmbientPressure = 101.325, // атмосферное давление, kПа
                                           ColumnTemperature = 50, // температура колонок, °C
                                           CarrierGas = CarrierGasEnum.Nitrogen
                                       };

            // Each SelectionCommand is handed one of the methods below, which take a single object
            // argument from the view.
            DischargeFlowTextChangedCommand = new SelectionCommand(DischargeFlowTextChanged);
            HighlightTextCommand = new SelectionCommand(HighlightText);
            DeanSelectedRowChangedCommand = new SelectionCommand(DeanSelectedRowChanged);

            // Called only after all three models and the commands have been set.
            _simpleGasCalculation.Loaded();
        }

        #endregion

        #region Свойства

        public PressureUnit UnitPressure
        {
            get { return _unitPressure; }
            set
            {
                // Notifies only on a real change, so assigning the same unit again raises nothing;
                // the other setters here notify on every assignment.
                if (_unitPressure != value)
                {
                    _unitPressure = value;
                    OnPropertyChanged("UnitPressure");
                }
            }
        }

        public SimpleGasCalculator SimpleGasCalculator
        {
            get { return _simpleGasCalculation; }
            set
            {
                // Replacing the model makes the view re-read it; the command methods always work
                // on whichever instance is current.
                _simpleGasCalculation = value;
                OnPropertyChanged("SimpleGasCalculator");
            }
        }

        public VaporVolumeCalculator VaporVolumeCalculator
        {
            get { return _vaporVolumeCalculator; }
            set
            {
                _vaporVolumeCalculator = value;
                OnPropertyChanged("VaporVolumeCalculator");
            }
        }

        public DeanSwitchCalculator DeanSwitchCalculator
        {
            get { return _deanSwitchCalculator; }
            set
            {
                _deanSwitchCalculator = value;
                OnPropertyChanged("DeanSwitchCalculator");
            }
        }

        public List<Liner> Liners
        {
            get { return _liners; }
            set
            {
                _liners = value;
                OnPropertyChanged("Liners");
            }
        }

        public List<Solvent> Solvents
        {
            get { return _solvents; }
            set
            {
                _solvents = value;
                OnPropertyChanged("Solvents");
            }
        }

        public DeanSelectedRow DeanSelectedRow
        {
            get { return _deanSelectedRow; }
            set
            {
                // Set by DeanSelectedRowChanged, which assigns a row on each call, including
                // Default for unknown tags.
                _deanSelectedRow = value;
                OnPropertyChanged("DeanSelectedRow");
            }
        }

        public ICommand HighlightTextCommand { get; set; }
        /// <summary>
        /// Selects all text and then focuses the box; e.g. a box holding "0.32" gets selection 0 to
        /// 4, so typing replaces the whole value.
        /// </summary>
        public void HighlightText(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectionStart = 0;
                textBox.SelectionLength = textBox.Text.Length;
                textBox.Focus();
            }
        }

        public ICommand DeanSelectedRowChangedCommand { get; set; }
        /// <summary>
        /// Maps the text box's Tag to a Dean row by comparing it with resource strings. The length
        /// and diameter boxes of a column or of the capillary select the same row as that element's
        /// own tag, and any other tag falls to Default.
        /// </summary>
        public void DeanSelectedRowChanged(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                // Tag is compared through Equals, so it must be non-null; a string tag matches the
                // resource text by value.
                var line = textBox.Tag;

                if (line.Equals(Resources.MakeupPressure_Enum))
                    DeanSelectedRow = DeanSelectedRow.MakeupPressure;
                else if (line.Equals(Resources.InputPressure_Enum))
                    DeanSelectedRow = DeanSelectedRow.InputPressure;
                else if (line.Equals(Resources.OutputPressure1_Enum))
                    DeanSelectedRow = DeanSelectedRow.OutputPressure1;
                else if (line.Equals(Resources.OutputPressure2_Enum))
                    DeanSelectedRow = DeanSelectedRow.OutputPressure2;
                else if (line.Equals(Resources.Column1_Enum) || line.Equals(Resources.LengthColumn1) || line.Equals(Resources.DiameterColumn1))
                    DeanSelectedRow = DeanSelectedRow.Column1;
                else if (line.Equals(Resources.Column2_Enum) || line.Equals(Resources.LengthColumn2) || line.Equals(Resources.DiameterColumn2))
                    DeanSelectedRow = DeanSelectedRow.Column2;
                else if (line.Equals(Resources.Capillar_Enum) || line.Equals(Resources.LengthCapillary) || line.Equals(Resources.DiameterCapillary))
                    DeanSelectedRow = DeanSelectedRow.Capillar;
                else
                    DeanSelectedRow = DeanSelectedRow.Default;

                // Unlike HighlightText, this leaves the caret at the end of the text with nothing
                // selected.
                textBox.Focus();
                textBox.CaretIndex = textBox.Text.Length;
            }
        }

        public ICommand DischargeFlowTextChangedCommand { get; set; }
        /// <summary>
        /// Works out the split coefficient as discharge flow divided by gas flow; e.g. 20 ml/min
        /// over a gas flow of 2 ml/min gives 10.
        /// </summary>
        public void DischargeFlowTextChanged(object value)
        {
            double dischargeFlow;
            // Null input, or text that does not parse in the current culture, returns early and
            // leaves the coefficient as it was; with a "," separator, "2,5" reads as 2.5.
            if (value == null || !double.TryParse(value.ToString(), out dischargeFlow))
                return;
            // This is double division, so a GasFlow of 0 gives infinity (NaN if the discharge flow
            // is also 0) without throwing; only the coefficient is written, and DischargeFlow
            // itself is not.
            SimpleGasCalculator.SampleDivisionCoefficient = dischargeFlow / SimpleGasCalculator.GasFlow;
        }

        #endregion
    }
}
