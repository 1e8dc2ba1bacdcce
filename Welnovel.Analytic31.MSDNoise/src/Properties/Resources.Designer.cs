namespace Welnovel.Analytic31.MSDNoise.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.MSDNoise.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static System.Drawing.Icon Welnovel_Analytic31_MSDNoise {
            get {
                object obj = ResourceManager.GetObject("Welnovel_Analytic31_MSDNoise", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static byte[] DefaultMSDNoise {
            get {
                object obj = ResourceManager.GetObject("DefaultMSDNoise", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string Extension_Icon {
            get {
                return ResourceManager.GetString("Extension_Icon", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentEnumerableNotEmpty_Enumerable_must_provide_at_least_one_item_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentEnumerableNotEmpty_Enumerable_must_provide_at_least_one_item" +
                        "_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentEven_Value_must_be_even_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentEven_Value_must_be_even_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentHistogramContainsNot_The_histogram_does_not_contains_the_value__0__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentHistogramContainsNot_The_histogram_does_not_contains_the_valu" +
                        "e__0__", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentInIntervalXYInclusive_Value_is_expected_to_be_between__0__and__1___including__0__and__1___ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentInIntervalXYInclusive_Value_is_expected_to_be_between__0__and" +
                        "__1___including__0__and__1___", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixIndexOutOfRange_The_matrix_indices_must_not_be_out_of_range_of_the_given_matrix_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixIndexOutOfRange_The_matrix_indices_must_not_be_out_of_ra" +
                        "nge_of_the_given_matrix_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixNotRankDeficient_Matrix_must_not_be_rank_deficient_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixNotRankDeficient_Matrix_must_not_be_rank_deficient_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixNotSingular_Matrix_must_not_be_singular_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixNotSingular_Matrix_must_not_be_singular_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixSameColumnDimension_Matrix_column_dimensions_must_agree_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixSameColumnDimension_Matrix_column_dimensions_must_agree_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixSameDimensions_Matrix_dimensions_must_agree_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixSameDimensions_Matrix_dimensions_must_agree_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixSameRowDimension_Matrix_row_dimensions_must_agree_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixSameRowDimension_Matrix_row_dimensions_must_agree_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixSingleColumn_Matrix_must_have_exactly_one_column_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixSingleColumn_Matrix_must_have_exactly_one_column_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixSingleColumnRow_Matrix_must_have_exactly_one_column_and_row__thus_have_only_one_cell_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixSingleColumnRow_Matrix_must_have_exactly_one_column_and_" +
                        "row__thus_have_only_one_cell_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixSingleRow_Matrix_must_have_exactly_one_row_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixSingleRow_Matrix_must_have_exactly_one_row_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixSquare_Matrix_must_be_square_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixSquare_Matrix_must_be_square_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixSymmetric_Matrix_must_be_symmetric_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixSymmetric_Matrix_must_be_symmetric_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentMatrixSymmetricPositiveDefinite_Matrix_must_be_symmetric_positive_definite_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentMatrixSymmetricPositiveDefinite_Matrix_must_be_symmetric_posi" +
                        "tive_definite_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentNotInfinityNaN_Value_must_neither_be_infinite_nor_NaN_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentNotInfinityNaN_Value_must_neither_be_infinite_nor_NaN_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentNotNegative_Value_must_not_be_negative__zero_is_ok__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentNotNegative_Value_must_not_be_negative__zero_is_ok__", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentNull__0__is_a_null_reference__Nothing_in_Visual_Basic__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentNull__0__is_a_null_reference__Nothing_in_Visual_Basic__", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentOdd_Value_must_be_odd_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentOdd_Value_must_be_odd_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentOutOfRangeGreater__0__must_be_greater_than__1__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentOutOfRangeGreater__0__must_be_greater_than__1__", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentOutOfRangeGreaterEqual__0__must_be_greater_than_or_equal_to__1__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentOutOfRangeGreaterEqual__0__must_be_greater_than_or_equal_to__1" +
                        "__", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentParameterSetInvalid_The_chosen_parameter_set_is_invalid__probably_some_value_is_out_of_range__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentParameterSetInvalid_The_chosen_parameter_set_is_invalid__prob" +
                        "ably_some_value_is_out_of_range__", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentParseComplexNumber_The_given_expression_does_not_represent_a_complex_number_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentParseComplexNumber_The_given_expression_does_not_represent_a_" +
                        "complex_number_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentPositive_Value_must_be_positive__and_not_zero__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentPositive_Value_must_be_positive__and_not_zero__", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentPowerOfTwo_Size_must_be_a_Power_of_Two_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentPowerOfTwo_Size_must_be_a_Power_of_Two_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentPowerOfTwoEveryDimension_Size_must_be_a_Power_of_Two_in_every_dimension_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentPowerOfTwoEveryDimension_Size_must_be_a_Power_of_Two_in_every_" +
                        "dimension_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentRangeLessEqual_The_range_between__0__and__1__must_be_less_than_or_equal_to__2__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentRangeLessEqual_The_range_between__0__and__1__must_be_less_than" +
                        "_or_equal_to__2__", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentSingleDimensionArray_Array_must_have_exactly_one_dimension__and_not_be_null__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentSingleDimensionArray_Array_must_have_exactly_one_dimension__an" +
                        "d_not_be_null__", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentTooLarge_Value_is_too_large_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentTooLarge_Value_is_too_large_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentTooLargeForIterationLimit_Value_is_too_large_for_the_current_iteration_limit_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentTooLargeForIterationLimit_Value_is_too_large_for_the_current_it" +
                        "eration_limit_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentTypeMismatch_Type_mismatch_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentTypeMismatch_Type_mismatch_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentVectorLengthsMultipleOf_Array_length_must_be_a_multiple_of__0__ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentVectorLengthsMultipleOf_Array_length_must_be_a_multiple_of__0_" +
                        "_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentVectorsSameLengths_All_vectors_must_have_the_same_dimensionality_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentVectorsSameLengths_All_vectors_must_have_the_same_dimensionalit" +
                        "y_", resourceCulture);
            }
        }
        
        public static string LocalStrings_ArgumentVectorThreeDimensional_The_vector_must_have_3_dimensions_ {
            get {
                return ResourceManager.GetString("LocalStrings_ArgumentVectorThreeDimensional_The_vector_must_have_3_dimensions_", resourceCulture);
            }
        }
        
        public static string LocalStrings_FeaturePlannedButNotImplementedYet_This_feature_is_not_implemented_yet__but_is_planned__ {
            get {
                return ResourceManager.GetString("LocalStrings_FeaturePlannedButNotImplementedYet_This_feature_is_not_implemented_yet" +
                        "__but_is_planned__", resourceCulture);
            }
        }
        
        public static string LocalStrings_InvalidLeftBoundaryCondition_Invalid_Left_Boundary_Condition_ {
            get {
                return ResourceManager.GetString("LocalStrings_InvalidLeftBoundaryCondition_Invalid_Left_Boundary_Condition_", resourceCulture);
            }
        }
        
        public static string LocalStrings_InvalidOperationAccumulatorEmpty_The_operation_could_not_be_performed_because_the_accumulator_is_empty_ {
            get {
                return ResourceManager.GetString("LocalStrings_InvalidOperationAccumulatorEmpty_The_operation_could_not_be_performed_b" +
                        "ecause_the_accumulator_is_empty_", resourceCulture);
            }
        }
        
        public static string LocalStrings_InvalidOperationHistogramEmpty_The_operation_could_not_be_performed_because_the_histogram_is_empty_ {
            get {
                return ResourceManager.GetString("LocalStrings_InvalidOperationHistogramEmpty_The_operation_could_not_be_performed_bec" +
                        "ause_the_histogram_is_empty_", resourceCulture);
            }
        }
        
        public static string LocalStrings_InvalidOperationHistogramNotEnoughPoints_Not_enough_points_in_the_distribution_ {
            get {
                return ResourceManager.GetString("LocalStrings_InvalidOperationHistogramNotEnoughPoints_Not_enough_points_in_the_distr" +
                        "ibution_", resourceCulture);
            }
        }
        
        public static string LocalStrings_InvalidOperationNoSamplesProvided_No_Samples_Provided__Preparation_Required_ {
            get {
                return ResourceManager.GetString("LocalStrings_InvalidOperationNoSamplesProvided_No_Samples_Provided__Preparation_Requ" +
                        "ired_", resourceCulture);
            }
        }
        
        public static string LocalStrings_InvalidRightBoundaryCondition_Invalid_Right_Boundary_Condition_ {
            get {
                return ResourceManager.GetString("LocalStrings_InvalidRightBoundaryCondition_Invalid_Right_Boundary_Condition_", resourceCulture);
            }
        }
        
        public static string LocalStrings_SpecialCasePlannedButNotImplementedYet_This_special_case_is_not_supported_yet__but_is_planned__ {
            get {
                return ResourceManager.GetString("LocalStrings_SpecialCasePlannedButNotImplementedYet_This_special_case_is_not_support" +
                        "ed_yet__but_is_planned__", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc__1__Анализ_МСД_данных {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc__1__Анализ_МСД_данных", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc__2__Построение_канала_массы___0__ {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc__2__Построение_канала_массы___0__", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc__4__Завершение {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc__4__Завершение", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc_МСД_данные___0___не_содержат_массу___1__ {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc_МСД_данные___0___не_содержат_массу___1__", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc_Невозможно_найти_максимум {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc_Невозможно_найти_максимум", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc_Невозможно_построить_канал_по_заданной_массе___0__ {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc_Невозможно_построить_канал_по_заданной_массе___0__", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc_Неудалось_найти_инетресующую_нас_массу_в_спектре_скана___0__ {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc_Неудалось_найти_инетресующую_нас_массу_в_спектре_скана_" +
                        "__0__", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc_Неудалось_найти_пик_на_интервале___0_____1__ {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc_Неудалось_найти_пик_на_интервале___0_____1__", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc_Построение___0___каналов_массы___1__ {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc_Построение___0___каналов_массы___1__", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ISQCalc_Расчёт_прерван {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ISQCalc_Расчёт_прерван", resourceCulture);
            }
        }
        
        public static string MSDNoiseCalculation_ToChannel_Диапазон_иона__0_F2_____1_F2_ {
            get {
                return ResourceManager.GetString("MSDNoiseCalculation_ToChannel_Диапазон_иона__0_F2_____1_F2_", resourceCulture);
            }
        }
        
        public static string MSDNoiseExtension_Group_МСД {
            get {
                return ResourceManager.GetString("MSDNoiseExtension_Group_МСД", resourceCulture);
            }
        }
        
        public static string MSDNoiseExtension_Name_МСД__Шум {
            get {
                return ResourceManager.GetString("MSDNoiseExtension_Name_МСД__Шум", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_MSDNoiseSettings_Бензофенон__колонка_15_м {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_MSDNoiseSettings_Бензофенон__колонка_15_м", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_MSDNoiseSettings_Бензофенон__колонка_30_м {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_MSDNoiseSettings_Бензофенон__колонка_30_м", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__колонка_15_м {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__колонка_15_м", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__колонка_30_м {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__колонка_30_м", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__м_з_286___колонка_15_м {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__м_з_286___колонка_15_м", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__м_з_286___колонка_30_м {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__м_з_286___колонка_30_м", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_MSDNoiseSettings_Октафторнафталин__колонка_15_м {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_MSDNoiseSettings_Октафторнафталин__колонка_15_м", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_MSDNoiseSettings_Октафторнафталин__колонка_30_м {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_MSDNoiseSettings_Октафторнафталин__колонка_30_м", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_MSDNoiseSettings_Пользовательский {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_MSDNoiseSettings_Пользовательский", resourceCulture);
            }
        }
        
        public static string MSDNoiseSettings_ReportTemplates_По_умолчанию {
            get {
                return ResourceManager.GetString("MSDNoiseSettings_ReportTemplates_По_умолчанию", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_AddScan_Data_arrays_have_different_length_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_AddScan_Data_arrays_have_different_length_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_AddScan_FirstStartMass_and_LastEndMass_mest_be_not_less_than_zero__à_FirstStartMass_less_than_LastEndMass_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_AddScan_FirstStartMass_and_LastEndMass_mest_be_not_less_than_" +
                        "zero__à_FirstStartMass_less_than_LastEndMass_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_AddScan_Mass_array_cannot_be_empty_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_AddScan_Mass_array_cannot_be_empty_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_AddScanDiapazone_Array_is_empty_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_AddScanDiapazone_Array_is_empty_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_AddScanDiapazones_Error__ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_AddScanDiapazones_Error__", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_AddScans_Mass_array_is_empty_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_AddScans_Mass_array_is_empty_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_AddScans_Scan_array_is_empty_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_AddScans_Scan_array_is_empty_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_GetIonSignalArray_Receiving_ion_signal__array_is_empty_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_GetIonSignalArray_Receiving_ion_signal__array_is_empty_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_GetSignalNoise_EndNoiseIndex_too_large_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_GetSignalNoise_EndNoiseIndex_too_large_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_GetSignalNoise_Noise_segment_indices_must_be_more_than_0_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_GetSignalNoise_Noise_segment_indices_must_be_more_than_0_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_GetSignalNoise_Not_less_than_30_scans_are_needed_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_GetSignalNoise_Not_less_than_30_scans_are_needed_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_GetSignalNoise_SNR_calculating_main_procedure_error__Error___0_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_GetSignalNoise_SNR_calculating_main_procedure_error__Error___0" +
                        "_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_GetSignalNoise_StartNoiseIndex_must_be_more_than_30_points_larger_than_EndNoiseIndex_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_GetSignalNoise_StartNoiseIndex_must_be_more_than_30_points_la" +
                        "rger_than_EndNoiseIndex_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_ProcessSignalNoise_Cannot_calculate_SNR_because_RSD_is_absent_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_ProcessSignalNoise_Cannot_calculate_SNR_because_RSD_is_absent_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_ProcessSignalNoise_It_needs_30_scans_minimum_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_ProcessSignalNoise_It_needs_30_scans_minimum_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculator_ProcessSignalNoise_RSD_caculating_error__Error___0_ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculator_ProcessSignalNoise_RSD_caculating_error__Error___0_", resourceCulture);
            }
        }
        
        public static string SignalNoiseCalculatorException_SignalNoiseCalculatorException_SignalNoiseCalculator__ {
            get {
                return ResourceManager.GetString("SignalNoiseCalculatorException_SignalNoiseCalculatorException_SignalNoiseCalculator__", resourceCulture);
            }
        }
        
        public static string SignalSmooting_Boxсar3 {
            get {
                return ResourceManager.GetString("SignalSmooting_Boxсar3", resourceCulture);
            }
        }
        
        public static string SignalSmooting_Boxсar5 {
            get {
                return ResourceManager.GetString("SignalSmooting_Boxсar5", resourceCulture);
            }
        }
        
        public static string SignalSmooting_Boxсar7 {
            get {
                return ResourceManager.GetString("SignalSmooting_Boxсar7", resourceCulture);
            }
        }
        
        public static string SignalSmooting_None {
            get {
                return ResourceManager.GetString("SignalSmooting_None", resourceCulture);
            }
        }
    }
}
