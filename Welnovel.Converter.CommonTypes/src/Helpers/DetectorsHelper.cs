/*
 * Maps a detector key, made of a group name from the assembly resources, a hyphen and a number, to
 * a fixed brace-wrapped GUID string. The static constructor fills one dictionary once, through
 * AddToDic, with 69 entries in 13 groups. Each group is numbered from 1. After that the table is
 * only read, by GetId, which upper-cases the query and returns null on any miss.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Converter.CommonTypes.Helpers
{
    public static class DetectorsHelper
    {
        #region Static, constant fields

        /// <summary>
        /// Group names come from the resources, not from literals, so each key holds whatever text
        /// the resource has. These static initializers run in order before the static constructor
        /// body, so every name is set by the time AddToDic uses it.
        /// </summary>
        private static readonly string Fid = Properties.Resources.DetectorsHelper_Fid;
        private static readonly string Npd = Properties.Resources.DetectorsHelper_Npd;
        private static readonly string Pid = Properties.Resources.DetectorsHelper_Pid;
        private static readonly string Fpd = Properties.Resources.DetectorsHelper_Fpd;
        private static readonly string Ecd = Properties.Resources.DetectorsHelper_Ecd;
        private static readonly string Tcd = Properties.Resources.DetectorsHelper_Tcd;
        private static readonly string Tcd60 = Properties.Resources.DetectorsHelper_Tcd60;
        private static readonly string Tcd20 = Properties.Resources.DetectorsHelper_Tcd20;
        private static readonly string Tcd100 = Properties.Resources.DetectorsHelper_Tcd100;
        private static readonly string Adc = Properties.Resources.DetectorsHelper_Adc;
        private static readonly string Prd = Properties.Resources.DetectorsHelper_Prd;
        private static readonly string Ccd = Properties.Resources.DetectorsHelper_Ccd;
        private static readonly string Hid = Properties.Resources.DetectorsHelper_Hid;

        /// <summary>
        /// Filled only in the static constructor and only read afterwards. Keys keep the case of
        /// the resource text, while GetId upper-cases the query, so an entry is found only when its
        /// group name has no lower-case letters.
        /// </summary>
        private static readonly Dictionary<string, string> DetectordDictionary;

        #endregion

        #region Static methods

        /// <summary>
        /// Builds the key as name, hyphen, index: a group text G with index 3 gives "G-3".
        /// Dictionary.Add throws on a repeated key, so two groups with the same resource text would
        /// make the type initializer fail and leave the whole class unusable.
        /// </summary>
        private static void AddToDic(string name, int index, string id)
        {            
            DetectordDictionary.Add(string.Format("{0}-{1}", name, index), id);
        }

        /// <summary>
        /// Returns the GUID string for a key such as "&lt;group text&gt;-2", or null when the key
        /// is null, empty or unknown. Callers must check for null; a miss does not throw.
        /// </summary>
        public static string GetId(string name)
        {
            // Null and empty are handled here because the ToUpper call below would throw on null.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            string result;
            // ToUpper uses the current culture, so a lower-case query such as "g-1" still matches
            // a stored "G-1".
            if (DetectordDictionary.TryGetValue(name.ToUpper(), out result))
            {
                return result;               
            }

            return null;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Runs once, before the first use of the class and after the static field initializers
        /// above. Each group's numbers start at 1 and run without gaps, so index 0, or one past a
        /// group's count, yields null from GetId.
        /// </summary>
        static DetectorsHelper()
        {
            DetectordDictionary = new Dictionary<string, string>();
            // Eight entries for this group. The value strings are identifiers that GetId hands
            // back unchanged.
            AddToDic(Fid, 1, "{B905DA80-03CB-11D4-ACCF-009027350D25}");
            AddToDic(Fid, 2, "{B905DA81-03CB-11D4-ACCF-009027350D25}");
            AddToDic(Fid, 3, "{65597CAB-E3E9-4022-BCF5-783AB4584AB3}");
            AddToDic(Fid, 4, "{CCB3B8EA-3A75-48BE-899B-50DED1971B90}");
            AddToDic(Fid, 5, "{7592ECCD-B076-4280-BCF2-33230CC5E258}");
            AddToDic(Fid, 6, "{79D08083-9FC1-41F5-B197-54164DCF8657}");
            AddToDic(Fid, 7, "{827A0209-9414-40EF-B853-1533E475FCE7}");
            AddToDic(Fid, 8, "{E8724EAD-2A6B-465F-9CC9-5EF178BF2614}");

            AddToDic(Npd, 1, "{B905DA82-03CB-11D4-ACCF-009027350D25}");
            AddToDic(Npd, 2, "{A2E590E4-D906-4038-9206-A602915CC662}");
            AddToDic(Npd, 3, "{50FC5CE0-212C-4394-8B2C-BCE8BBDAD71D}");
            AddToDic(Npd, 4, "{5122ADC5-1FB1-40a6-92C5-2D0DBFDD2B87}");

            AddToDic(Pid, 1, "{B905DA83-03CB-11D4-ACCF-009027350D25}");
            AddToDic(Pid, 2, "{F13FCDB1-FF3F-4b51-869E-FC9F2041A66C}");
            AddToDic(Pid, 3, "{BF0F87C7-5858-4C88-9700-510F352AAFC1}");
            AddToDic(Pid, 4, "{FA184B01-AED1-495E-87C5-0568669F9E8E}");

            AddToDic(Fpd, 1, "{0E00EC20-4D9E-11D4-ACD0-009027350D25}");
            AddToDic(Fpd, 2, "{0ED3D7CB-58D2-4E73-9DF1-0BC6292AF492}");
            AddToDic(Fpd, 3, "{479CE936-F05B-4AD2-AAB0-F270C394EAC0}");
            AddToDic(Fpd, 4, "{82BA350D-2DF0-4C01-B6FA-FF4D4ECACD06}");

            AddToDic(Ecd, 1, "{B905DA86-03CB-11D4-ACCF-009027350D25}");
            AddToDic(Ecd, 2, "{B905DA87-03CB-11D4-ACCF-009027350D25}");

            AddToDic(Tcd, 1, "{B905DA84-03CB-11D4-ACCF-009027350D25}");
            AddToDic(Tcd, 2, "{B905DA85-03CB-11D4-ACCF-009027350D25}");
            AddToDic(Tcd, 3, "{0E00EC25-4D9E-11D4-ACD0-009027350D25}");
            AddToDic(Tcd, 4, "{2FB1CEF7-B344-4C37-8885-EB0DC01AFA3B}");
            AddToDic(Tcd, 5, "{CB8AB55E-1FEC-4599-873B-D6A3E5D166A5}");
            AddToDic(Tcd, 6, "{2B35D81A-FA00-4DF4-97DE-03AF51C6DAF1}");

            // Each of these three groups holds six entries. The order of the Add calls has no
            // effect on lookups.
            AddToDic(Tcd60, 1, "{557D5BA0-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd60, 2, "{557D5BA1-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd60, 3, "{557D5BA2-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd60, 4, "{557D5BA3-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd60, 5, "{557D5BA4-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd60, 6, "{557D5BA5-63B7-11E2-BEBE-000C2961C13F}");

            AddToDic(Tcd100, 1, "{557D5BA6-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd100, 2, "{557D5BA7-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd100, 3, "{557D5BA8-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd100, 4, "{557D5BA9-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd100, 5, "{557D5BAA-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd100, 6, "{557D5BAB-63B7-11E2-BEBE-000C2961C13F}");

            AddToDic(Tcd20, 1, "{557D5BAC-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd20, 2, "{557D5BAD-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd20, 3, "{557D5BAE-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd20, 4, "{557D5BAF-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd20, 5, "{557D5BB0-63B7-11E2-BEBE-000C2961C13F}");
            AddToDic(Tcd20, 6, "{557D5BB1-63B7-11E2-BEBE-000C2961C13F}");

            // The largest group, with fifteen entries: "<group text>-15" is its last key, and
            // "-16" misses.
            AddToDic(Adc, 1, "{0E00EC21-4D9E-11D4-ACD0-009027350D25}");
            AddToDic(Adc, 2, "{0E00EC22-4D9E-11D4-ACD0-009027350D25}");
            AddToDic(Adc, 3, "{0E00EC23-4D9E-11D4-ACD0-009027350D25}");
            AddToDic(Adc, 4, "{0E00EC24-4D9E-11D4-ACD0-009027350D25}");
            AddToDic(Adc, 5, "{E41EF848-9277-42AD-8F7A-F97DE2703599}");
            AddToDic(Adc, 6, "{AA96DC10-5B7B-45A7-85A4-B90DBCA103C5}");
            AddToDic(Adc, 7, "{8CE7837C-6FCA-4774-BD08-58BC5449DE23}");
            AddToDic(Adc, 8, "{AC4E0185-9FA1-44D1-8BC3-27DC4D2978EB}");
            AddToDic(Adc, 9, "{8E005049-6B73-42CA-A0A4-CA23E2F793BE}");
            AddToDic(Adc, 10, "{CDEB8EA9-DBA0-409F-AACD-C6E5B78CEC62}");
            AddToDic(Adc, 11, "{F6AF799C-77D0-4C38-AF7E-C71FA6912B0E}");
            AddToDic(Adc, 12, "{88E1A12F-A0D1-45B4-883F-923F332F2D17}");
            AddToDic(Adc, 13, "{7225816F-9D14-4D95-B2AC-0311ADBC9A9E}");
            AddToDic(Adc, 14, "{322DFD9F-9EAF-41A3-93C1-A19AF445B570}");
            AddToDic(Adc, 15, "{68883047-5D88-47AA-BBA0-0D8E4F40466F}");

            AddToDic(Prd, 1, "{BFAB9A14-885F-45AA-87A6-B59E2CA3A44D}");
            AddToDic(Prd, 2, "{1EFCBEA8-E310-4fd9-91B6-671281852918}");

            AddToDic(Ccd, 1, "{0E00EC26-4D9E-11D4-ACD0-009027350D25}");
            AddToDic(Ccd, 2, "{943E39D2-37C9-4f8c-BAEE-EDD688F530C1}");
            AddToDic(Ccd, 3, "{6EB51326-A434-4b91-ADC7-22FD381B9DF4}");

            AddToDic(Hid, 1, "{3CD0B9B6-45CC-46C7-AFCB-0F15DDEB3F33}");
            AddToDic(Hid, 2, "{99D6293B-7BB9-4F41-8617-297D44830FB0}");
            AddToDic(Hid, 3, "{0D02D009-1C33-4af7-9883-91773079A75A}");
        }

        #endregion
    }
}
