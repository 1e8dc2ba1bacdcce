// Stand-in for the NIST MS Search wrapper nistmsclp (namespace NISTMSCL): the data blocks that
// SEARCH_IO reads and fills, with the fields the callers use.
namespace NISTMSCL
{
    public enum MSSEARCH_TYPE
    {
        NISTMS_INITIALIZE_ALL,
        NISTMS_PRESEARCH,
        NISTMS_SEARCH,
        NISTMS_FULLSEARCH,
        NISTMS_INTERPRET,
        NISTMS_DISPLAY_LIBRARY_SPEC,
        NISTMS_CASNO_TO_SPEC_LOC,
        NISTMS_NAME_TO_NAME_INFO,
        NISTMS_INSTALLED_VERSION
    }

    public class MASS_SPECTRUM
    {
        public uint[] mass;
        public uint[] abund;
        public uint num_peaks;
    }

    public class HIT_LIST
    {
        public int[] spec_locs;
        public uint max_spec_locs;
        public int max_hits_desired;
        public uint num_hits_found;
        public int[] sim_num;
        public int[] rev_sim_num;
        public int[] hit_prob;
        public int[] casnos;
        public string lib_names;
        public uint lib_names_len;
        public int max_one_lib_name_len;
        public int[] stru_pos;
    }

    public class SRCH_CONTROLS
    {
        public int search_mode;
        public int impure;
        public int min_mass;
        public int max_mass;
        public int min_abund;
        public int user_mw;
    }

    public class CONSTRAINTS
    {
        public uint mw_min;
        public uint mw_max;
    }

    /// <summary>
    /// Structure drawing data: lines, circles and strings in fixed 254-slot buffers.
    /// </summary>
    public class STDATA
    {
        public int[] xl = new int[254];
        public int[] yl = new int[254];
        public int num_line_points;
        public int num_points;
        public sbyte[] bond_type = new sbyte[254];
        public int[] xc = new int[254];
        public int[] yc = new int[254];
        public int num_circs;
        public int[] xs = new int[254];
        public int[] ys = new int[254];
        public int num_strs;
        public int radpix;
        public sbyte[] str_point = new sbyte[254];
        public char[,] str = new char[254, 6];

        public STDATA(int count)
        {
        }
    }

    public class INTERP_MS_CLI
    {
        public int[] mw_est;

        public INTERP_MS_CLI(int count)
        {
            mw_est = new int[count];
        }
    }

    public class INC_NAME_INFO
    {
        public string name_key;
    }

    public class AUX_DATA
    {
        public string synonyms;
        public string contributor;
        public int synonyms_len;
        public int contributor_len;
        public int[] rep_locs;
        public int num_rep_locs;
        public string formula;
        public uint mw;
        public int casno;
        public int specno;
        public uint ident;
        public int other_dbs;
    }
}
