/*
 * Stores the report's section list in the plugin settings as a Base64 string, builds the default
 * sections and exports sections to XML. Enum values in Parameter.Value are carried across
 * serialization as text. SaveEnums must run before every serialization to record each enum's type
 * and member name, and RestoreEnums must run after deserialization to parse them back into Value.
 * CheckOldVersions compares each stored section with its current class by reflection and replaces
 * outdated ones with fresh defaults.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Report2.Annotations;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.Chromatogram.Report2.Sections;

namespace Welnovel.Chromatogram.Report2.Process {
    public class ReportSettings : BaseSettings {
        private const string Report2SectionsString = nameof(Report2SectionsString);
        private const string Report2Version = nameof(Report2Version);
        private const string Report2LimsPassword = nameof(LimsPassword);

        public string LimsPassword {
            get => Get(Report2LimsPassword, "");
            set => Set(Report2LimsPassword, value);
        }

        public string SectionsString {
            // When nothing is stored, the default list is returned in the same enum-tagged Base64
            // form that LoadFromString expects.
            get => Get<string>(Report2SectionsString, InitSectionsString());
            set => Set<string>(Report2SectionsString, value);
        }

        public ReportSettings(string id, PluginData data, Extras settings) : base(id, data, settings) {
        }

        private static string InitSectionsString() {
            var sect = InitSections();
            SaveEnums(sect);
            return Serializer.SerializeToBase64String(sect);
        }

        /// <summary>
        /// List order is the order Render walks the sections in, so the engine and header settings
        /// come first and Lims last.
        /// </summary>
        public static ObservableCollection<SettingsSection> InitSections()
            => new ObservableCollection<SettingsSection>
            {
                ReportEngine.Default(),
                ReportHeader.Default(),
                SampleInfo.Default(),
                InstrumentInfo.Default(),
                PeaksResult.Default(),
                Calibration.Default(),
                MsSearchResult.Default(),
                MsSearchSpectrum.Default(),
                ChromatogramChart.Default(),
                UserSignature.Default(),
                Lims.Default()
            };

        public const string NewPdfPage = "CommonNewPdfPage";
        public const string HideHeader = "CommonHideHeader";
        public const string NameSpaceSections = "Welnovel.Chromatogram.Report2.Sections";

        /// <summary>
        /// Optional sections that InitSections does not include; GetSection builds a fresh default
        /// for one of these Ids and returns null for any other Id, including the standard ones.
        /// </summary>
        public static string[] SpecialSectionIds()
            => new[] {
                nameof(SpecialExplosiveDiagram),
                nameof(SpecialMVI1329),
                nameof(SpecialRetentionTemperature),
                nameof(SpecialCalcPhthalides),
                nameof(SpecialChannelPoints)
            };

        public static SettingsSection GetSection(string id) =>
            id switch {
                nameof(SpecialExplosiveDiagram) => SpecialExplosiveDiagram.Default(),
                nameof(SpecialMVI1329) => SpecialMVI1329.Default(),
                nameof(SpecialRetentionTemperature) => SpecialRetentionTemperature.Default(),
                nameof(SpecialCalcPhthalides) => SpecialCalcPhthalides.Default(),
                nameof(SpecialChannelPoints) => SpecialChannelPoints.Default(),
                _ => null
            };

        public static ObservableCollection<SettingsSection> LoadFromString(string value) {
            try {
                // An empty string yields the defaults. Any failure in deserializing or in
                // RestoreEnums, such as an enum member name that no longer parses, discards the
                // stored settings and returns fresh defaults, which already hold real enum values
                // and need no restore.
                var result = string.IsNullOrEmpty(value) ? InitSections() : Serializer.DeserializeFromBase64String<ObservableCollection<SettingsSection>>(value);
                RestoreEnums(result);
                return result;
            } catch (Exception) {
                return InitSections();
            }
        }

        public static string DefaultTemplatePath = Path.Combine(Analytic3DataPath.Templates, "ReportTemplate.html");

        public static void SaveDefaultTemplate() {
            try {
                // Writes the embedded template as UTF-8 inside the scope returned by
                // SecureUser.TryImpersonate; any failure is shown in a message box rather than
                // thrown.
                using (SecureUser.TryImpersonate())
                    File.WriteAllText(DefaultTemplatePath, Resources.ReportTemplate, Encoding.UTF8);
            } catch (Exception e) {

                MessageBox.Show(string.Format(Resources.ErrorSaveDefaultTemplate, DefaultTemplatePath, e.Message), "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public static string SaveReportSettingsToString(ObservableCollection<SettingsSection> sections) {
            SaveEnums(sections);
            return Serializer.SerializeToBase64String(sections);
        }

        public static void SaveReportSettingsToFile(string path, ObservableCollection<SettingsSection> sections) {
            try {
                var dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                // Enum text is recorded first so the XML carries the same EnumString values as the
                // Base64 form.
                SaveEnums(sections);
                Serializer.SerializeToXml(sections, path);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public static string CheckOldVersions(ObservableCollection<SettingsSection> sections) {
            try {
                var oldIds = new System.Collections.Generic.List<string>();
                // First pass: a section is outdated when a fresh instance of its class, made
                // through the parameterless constructor, reports a different Version, e.g. stored
                // 2 against class 3. Sections without a matching class or Version property are
                // kept.
                foreach (var section in sections) {
                    var type = Type.GetType(nameof(Welnovel) + "." + nameof(Chromatogram) + "." + nameof(Report2) + "." + nameof(Sections) + "." + section.Id);
                    if (type == null)
                        continue;
                    var instance = Activator.CreateInstance(type);
                    if (instance == null)
                        continue;
                    var version = type.GetProperty("Version");
                    if(version == null)
                        continue;
                    if ((int)version.GetValue(instance, null) != section.Version)
                        oldIds.Add(section.Id);
                }
                if (oldIds.Count <= 0)
                    return "";
                // Second pass: each outdated section is replaced at the same index by the result
                // of its class's Default method, so the caller's collection changes in place and
                // keeps its order.
                foreach (var id in oldIds) {
                    var type = Type.GetType(nameof(Welnovel) + "." + nameof(Chromatogram) + "." + nameof(Report2) + "." + nameof(Sections) + "." + id);
                    if (type == null)
                        continue;
                    var itemToReplace = sections.FirstOrDefault(s => s.Id == id);
                    if (itemToReplace == null)
                        continue;
                    var indexToReplace = sections.IndexOf(itemToReplace);
                    var mi = type.GetMethod("Default");
                    if (mi == null)
                        continue;
                    itemToReplace = (SettingsSection)mi.Invoke(itemToReplace, null);
                    sections[indexToReplace] = itemToReplace;
                }

                // Display names come from resources keyed by section Id, falling back to the Id;
                // any exception yields an empty string, which Run treats as up to date.
                return string.Join(", ", oldIds.Select(id => Resources.ResourceManager.GetString(id) ?? id));
            } catch {
                return "";
            }
        }


        public static void SaveEnums(ObservableCollection<SettingsSection> sections) {
            foreach (var section in sections) {
                foreach (var param in section.Parameters) {
                    var enumType = param?.Value?.GetType();
                    // An enum member such as Landscape of type A.B.Orientation is recorded as
                    // "A.B.Orientation_Landscape"; parameters whose Value is null or not an enum
                    // keep their EnumString as it was.
                    if (enumType?.BaseType?.Name == "Enum") {
                        param.EnumString = $"{enumType.FullName}_{param.Value}";
                    }
                }
            }
        }

        public static void RestoreEnums(ObservableCollection<SettingsSection> sections) {
            foreach (var section in sections) {
                foreach (var param in section.Parameters) {
                    if (string.IsNullOrEmpty(param.EnumString))
                        continue;
                    // Only the first two underscore-separated pieces are used, so the type and
                    // member names must contain no underscore. Type.GetType finds the type only in
                    // this assembly or the core library, and an unknown member name makes
                    // Enum.Parse throw.
                    var ppp = param.EnumString.Split('_');
                    if (ppp.Length < 2)
                        continue;
                    var enumT = Type.GetType(ppp[0]);
                    if (enumT == null)
                        continue;
                    param.Value = Enum.Parse(enumT, ppp[1]);
                }
            }
        }

        /// <summary>
        /// Engine and header sections keep fixed names; all other sections can be renamed.
        /// </summary>
        public static bool IsSectionNameEditable(string id) => id != nameof(ReportEngine)
                                                                && id != nameof(ReportHeader);
    }
}
