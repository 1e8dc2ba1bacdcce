/*
 * Runs searches in a native mass-spectral library search interface and converts the results for
 * the application, with every request going through the single shared SEARCH_IO instance _pio,
 * whose fields carry both inputs and outputs. Changing LibrarySettings invalidates the cached
 * search setup, and a Path change re-runs InitEx to probe the installation and rediscover library
 * folders. SetupSearch must fill the controls and hit list on _pio before Find runs a presearch or
 * search and filters the hits. FindAll repeats Find over many peaks. Other methods reuse _pio for
 * library spectra, structure pictures, auxiliary data and retention-index lookups, and
 * ExportToMSSearch hands a spectrum to an external program through files. Because all methods read
 * and write the same _pio fields, the order of calls matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using NISTMSCL;
using Graphics = System.Drawing.Graphics;
using BasePropertyChanged = Welnovel.Analytic31.CommonClasses.BasePropertyChanged;
using Process = System.Diagnostics.Process;

namespace Welnovel.Analytic31.NIST.Classes
{
	public class NISTDataBase : INotifyPropertyChanged
	{
		/// <summary>
		/// Minimum number of milliseconds between two progress callbacks in FindAll.
		/// </summary>
		public static long TimeProgress = 300;
		/// <summary>
		/// Bit OR-ed into search_mode for fast presearch; Find masks it off again to recover the
		/// plain search type.
		/// </summary>
		private const int SearchModePresearchFast = 0x20000;
		/// <summary>
		/// Search mode used only by the presearch step of EstimateMWSearch.
		/// </summary>
		private const int SearchModeEstimateMW = 0x53;
		private bool _riOpened;
		private DrawThrowDll _drawThrowDll;
		private NISTError _lastError;
		/// <summary>
		/// Cached result of SetupSearch; any LibrarySettings property change clears it, so the next
		/// SetupSearch rebuilds the controls.
		/// </summary>
		private bool _isSetupedSearch;
		/// <summary>
		/// Set by the first OpenRI attempt, whether or not it succeeds, so OpenRI does not retry
		/// until CloseRI resets it.
		/// </summary>
		private bool _riTryOpened;
		private readonly NISTSearchSettings _searchSettings = new NISTSearchSettings();
		private readonly SEARCH_IO _pio = new SEARCH_IO();

		public NISTDataBase(NistLibrarySettings settings)
		{
			// A null settings object is replaced by defaults, so LibrarySettings is never null
			// afterwards.
			LibrarySettings = settings ?? new NistLibrarySettings();
			LibrarySettings.PropertyChanged += (sender, args) =>
				{
					// Any settings change makes the prepared controls and hit list stale; only a
					// Path change also rediscovers the libraries.
					_isSetupedSearch = false;
					if (args.PropertyName == "Path")
					{
						InitEx();
					}
				};
			NistLibrarySettings.Init(LibrarySettings);
		}

		public NistLibrarySettings LibrarySettings { get; private set; }

		public NISTSearchSettings SearchSettings
		{
			get { return _searchSettings; }
		}

		public DrawThrowDll DrawThrowDll
		{
			get
			{
				// Created lazily on first access and then reused.
				if (_drawThrowDll == null)
				{
					_drawThrowDll = new DrawThrowDll();
				}
				return _drawThrowDll;
			}
		}

		public NISTError LastError
		{
			get { return _lastError; }
			private set
			{
				// Notifies only on an actual change, so repeated identical error codes raise
				// PropertyChanged once.
				if (value == _lastError)
				{
					return;
				}
				_lastError = value;
				OnPropertyChanged("LastError");
			}
		}

		/// <summary>
		/// Runs one native operation and copies its error code into LastError; it returns true only
		/// for NISTError.None, so warning codes return false even where callers such as Find still
		/// accept them.
		/// </summary>
		private bool Search(MSSEARCH_TYPE mssearchType)
		{
			_pio.nistms_search(mssearchType);
			LastError = (NISTError) _pio.error_code;
			return LastError == NISTError.None;
		}

		public bool SetupSearch()
		{
			// Returns at once while the cached setup is still valid; otherwise it fails when no
			// library is checked.
			if (_isSetupedSearch)
			{
				return true;
			}

			if (!SetupLibraries())
			{
				return false;
			}

			var searchSettings = SearchSettings;
			var librarySettings = LibrarySettings;

			if (!librarySettings.UseRI)
			{
				// RI is closed when disabled so that re-enabling it makes GetRIInfo open it again
				// through OpenRI.
				CloseRI();
			}

			// With the defaults this is 6000 spectrum locations with presearch and 400 without.
			uint maxSpecLocs = (uint) (librarySettings.HavePresearch ? (int) searchSettings.SpecLocs : searchSettings.MaxNoPresearchHit);

			HIT_LIST hitList = new HIT_LIST
			{
				spec_locs = new int[maxSpecLocs],
				max_spec_locs = maxSpecLocs
			};

			var maxHits = librarySettings.HavePresearch ? searchSettings.MaxPresearchHit : searchSettings.MaxNoPresearchHit;

			hitList.max_hits_desired = maxHits;

			hitList.sim_num = new int[maxHits];
			hitList.rev_sim_num = new int[maxHits];
			hitList.hit_prob = new int[maxHits];
			// The name buffer holds one fixed-width slot per hit, e.g. 200 × 100 = 20000
			// characters; Find recomputes this before each search.
			hitList.lib_names_len = (uint) (searchSettings.MaxNameLength*searchSettings.MaxPresearchHit);
			hitList.max_one_lib_name_len = searchSettings.MaxNameLength;

			SRCH_CONTROLS srchControls = new SRCH_CONTROLS
			{
				search_mode = (int)librarySettings.SearchType
			};

			if (librarySettings.PresearchType == NISTPresearchType.Fast)
			{
				srchControls.search_mode |= SearchModePresearchFast;
			}

			srchControls.min_mass = -1;
			srchControls.max_mass = -1;
			srchControls.min_abund = 1;

			_pio.cntls = srchControls;
			_pio.hit_list = hitList;

			// Both bounds are set to the same value, so only an exact molecular mass passes, e.g.
			// PresearchMass 128 gives mw_min = mw_max = 128.
			if (librarySettings.PresearchType == NISTPresearchType.MolecularMass)
			{
				_pio.constraints = new NISTMSCL.CONSTRAINTS
					{
						mw_min = (uint) librarySettings.PresearchMass,
						mw_max = (uint) librarySettings.PresearchMass
					};
			}
			else
			{
				_pio.constraints = null;
			}

			_pio.callback = null;

			_isSetupedSearch = true;
			return _isSetupedSearch;
		}

		/// <summary>
		/// Searches one spectrum given as parallel mass (x) and abundance (y) arrays, whose peak
		/// count is x.Length. The restrictions are used as named in the settings: Probability is
		/// checked against hit_prob, Match against sim_num and RMatch against rev_sim_num.
		/// IsSucceded stays unset on every early return.
		/// </summary>
		public NISTFoundResult Find(uint[] x, uint[] y)
		{
			var sourceResult = new NISTFoundResult();
			var searchSettings = SearchSettings;
			var librarySettings = LibrarySettings;
			var probabilityRestriction = librarySettings.Match;
			var rProbabilityRestriction = librarySettings.RMatch;
			var matchRestriction = librarySettings.Probability;
			var countMatchesRestriction = librarySettings.CountMatches;

			var hitList = _pio.hit_list;
			var srch_controls = _pio.cntls;

			_pio.userms = new MASS_SPECTRUM
			{
				mass = x,
				abund = y,
				num_peaks = (uint) x.Length
			};

			var search_type = (NISTSearchType)(_pio.cntls.search_mode & ~SearchModePresearchFast);

			// These search types need an estimated molecular weight. EstimateMWSearch overwrites
			// _pio.cntls and _pio.hit_list, so the saved objects are put back in both branches.
			// When no estimate is found, the result is returned unsucceeded.
			if (search_type == NISTSearchType.LossNeutral || search_type == NISTSearchType.Hybrid)
			{
				int mw;
				if (EstimateMWSearch(out mw))
				{
					srch_controls.user_mw = mw;
					_pio.cntls = srch_controls;
					_pio.hit_list = hitList;
				}
				else
				{
					_pio.cntls = srch_controls;
					_pio.hit_list = hitList;
					return sourceResult;
				}
			}
			else
			{
				_pio.cntls.user_mw = 0;
			}

			var len = searchSettings.MaxNameLength;
			hitList.lib_names_len = (uint) (len*(librarySettings.HavePresearch
			                                     ? searchSettings.MaxPresearchHit
			                                     : searchSettings.MaxNoPresearchHit));

			// With presearch enabled, the first pass is the presearch. Too-many-hits and
			// spec-locs-too-small warnings are tolerated there, and the full search still runs.
			Search(librarySettings.HavePresearch ? MSSEARCH_TYPE.NISTMS_PRESEARCH : MSSEARCH_TYPE.NISTMS_SEARCH);

			if (LastError != NISTError.None && LastError != NISTError.WRN_TOO_MANY_HITS &&
			    LastError != NISTError.MAX_SPEC_LOCS_TOO_SMALL)
			{
				return sourceResult;
			}

			if (librarySettings.HavePresearch)
			{
				hitList.lib_names_len = (uint) (len*searchSettings.MaxPresearchHit);
				Search(MSSEARCH_TYPE.NISTMS_FULLSEARCH);
			}

			// After the final search, any error code, warnings included, ends the search with no
			// components.
			if (LastError != NISTError.None)
			{
				return sourceResult;
			}

			var libNames = hitList.lib_names;
			var numHitsFound = hitList.num_hits_found;

			try
			{
				for (int i = 0; i < numHitsFound; i++)
				{
					// Names are packed in lib_names at a fixed stride of len characters, so with
					// len 200 hit 3 begins at character 600.
					var start = i*len;
					var probability = hitList.hit_prob[i];
					// A zero probability ends the scan, so later hits are ignored.
					if (probability == 0)
					{
						break;
					}
					// The raw value is scaled by 0.01 before the restriction check, e.g. 8734
					// becomes 87.34.
					var floatProbability = probability*0.01;
					if (FailRestrictions(matchRestriction, floatProbability))
					{
						continue;
					}

					var simNum = hitList.sim_num[i];
					if (FailRestrictions(probabilityRestriction, simNum))
					{
						continue;
					}

					var revSimNum = hitList.rev_sim_num[i];
					if (FailRestrictions(rProbabilityRestriction, revSimNum))
					{
						continue;
					}

					// A name ends at the first '\0' at or after its slot start. A result of -1 (no
					// terminator found), or 0 for the first slot, skips the hit.
					var endName = libNames.IndexOf('\0', start);

					if (endName <= 0)
					{
						continue;
					}

					var comp = new Welnovel.A4MSD.SearchResult.Common.NISTComponent
						{
							Probability = floatProbability,
							SimNum = simNum,
							RevSimNum = revSimNum,
							Name = new Welnovel.A4MSD.SearchResult.Common.NISTName
								{
									Name = libNames.Substring(start, endName - start)
								},
							Library = GetLibraryByNum(SEARCH_IO.LIB_NUM(ref hitList.spec_locs[i])),
							ID = hitList.spec_locs[i]
						};
					sourceResult.Components.Add(comp);
					// With CountMatches on, the scan stops once that many hits have been accepted,
					// e.g. a Value of 5 keeps the first five hits that pass.
					if (countMatchesRestriction.IsOn && countMatchesRestriction.Value <= sourceResult.Components.Count)
					{
						break;
					}
				}
			}
			catch (Exception e)
			{
				// Errors while reading hits are logged, and the hits collected so far are still
				// returned as succeeded.
				StaticLog.Log(e, false);
			}

			sourceResult.IsSucceded = true;
			return sourceResult;
		}

		/// <summary>
		/// Estimates a molecular weight in three native steps. A presearch fills up to 6000
		/// locations; a full search keeps up to 100 hits with similarity values only; an
		/// interpretation then fills mw_est, whose first entry is returned. It leaves _pio.cntls
		/// null and _pio.hit_list replaced, which Find restores. It returns false on any error or
		/// when no hits were found.
		/// </summary>
		private bool EstimateMWSearch(out int calcMW)
		{
			calcMW = 0;
			var hitlist = new HIT_LIST();
			var numCntls = new SRCH_CONTROLS();
			var specLocs = new int[6000];
			var simNum = new int[100];
			var interpMs = new INTERP_MS_CLI(4);
			int numFound = 0;

			numCntls.search_mode = SearchModeEstimateMW;
			numCntls.impure = 0;
			numCntls.min_mass = 1;
			numCntls.max_mass = 2000;
			numCntls.min_abund = 1;
			_pio.cntls = numCntls;
			_pio.hit_list = hitlist;
			_pio.hit_list.spec_locs = specLocs;
			_pio.hit_list.max_spec_locs = 6000;
			Search(MSSEARCH_TYPE.NISTMS_PRESEARCH);

			numFound = (int) hitlist.num_hits_found;
			_pio.callback = null;

			// A too-many-hits warning from the presearch still allows the full search.
			if (LastError == NISTError.None || LastError == NISTError.WRN_TOO_MANY_HITS)
			{
				_pio.hit_list.max_hits_desired = 100;
				_pio.hit_list.sim_num = simNum;
				_pio.hit_list.rev_sim_num = null;
				_pio.hit_list.hit_prob = null;
				_pio.hit_list.casnos = null;
				hitlist.lib_names = null;
				hitlist.lib_names_len = 0;
				hitlist.max_one_lib_name_len = 0;
				hitlist.stru_pos = null;

				Search(MSSEARCH_TYPE.NISTMS_FULLSEARCH);
				_pio.callback = null;

				if (LastError == NISTError.None)
				{
					// spec_locs is cut to 100 entries, the same count as max_hits_desired.
					Array.Resize(ref specLocs, 100);
					_pio.hit_list.spec_locs = specLocs;

					_pio.interp_ms = interpMs;
					_pio.cntls = null;
					Search(MSSEARCH_TYPE.NISTMS_INTERPRET);

					if (LastError == NISTError.None)
					{
						numFound = (int) hitlist.num_hits_found;
						calcMW = _pio.interp_ms.mw_est[0];
					}
				}
			}
			// Cleared so the interpretation block is not left on _pio for later requests.
			_pio.interp_ms = null;
			return LastError == NISTError.None && numFound != 0;
		}

		private bool FailRestrictions(Restriction<double> restriction, double value)
		{
			// A value equal to the threshold passes, e.g. with Value 70, a value of 69 fails and
			// 70 passes; a restriction that is off never fails.
			return restriction.IsOn && value < restriction.Value;
		}

		public void FindAll(List<Triangle> triangles, Func<bool> cancel,
			Action<double> progress)
		{
			// Reports 0 first. Afterwards it reports at most once per TimeProgress milliseconds,
			// as the index of the triangle just processed divided by the count, e.g. 0.4 after the
			// fifth of ten.
			if (progress != null)
			{
				progress.Invoke(0);
			}
			int i = 0;
			int count = triangles.Count;

			var sw = new Stopwatch();
			sw.Start();
			var prevTick = sw.ElapsedMilliseconds;
			foreach (var triangle in triangles)
			{
				// Cancellation is checked before each triangle, so a Find already running
				// completes first.
				if (cancel.Invoke())
				{
					return;
				}
				var result = Find(triangle.Masses, triangle.Abound);
				// A failed search keeps the triangle's previous Components.
				if (result.IsSucceded)
				{
					triangle.Components = result.Components;
				}

				var curTick = sw.ElapsedMilliseconds;
				if ((curTick - prevTick) > TimeProgress)
				{
					prevTick = curTick;
					if (progress != null)
					{
						progress.Invoke(i/(double) count);
					}
				}
				i++;
			}
		}

		/// <summary>
		/// Structure data is cached in component.Tag. The first call fetches the library entry by
		/// ID into a one-entry STDATA and 800-peak buffers and leaves those fields set on _pio. A
		/// failed fetch caches nothing.
		/// </summary>
		private bool GetTagSTDATA(Welnovel.A4MSD.SearchResult.Common.NISTComponent component, out TagSTDATA result)
		{
			if (component.Tag != null)
			{
				result = (TagSTDATA) component.Tag;
				return true;
			}

			_pio.input_spec_loc = component.ID;
			_pio.stdata = new STDATA(1);
			_pio.libms = new MASS_SPECTRUM
				{
					mass = new uint[800],
					abund = new uint[800]
				};

			if (!Search(MSSEARCH_TYPE.NISTMS_DISPLAY_LIBRARY_SPEC))
			{
				result = new TagSTDATA();
				return false;
			}

			result = NISTCommon.ConvertToTagStdata(_pio.stdata);
			component.Tag = result;
			return true;
		}

		public NISTPicture GetPicture(Welnovel.A4MSD.SearchResult.Common.NISTComponent component)
		{
			var picture = new NISTPicture();

			TagSTDATA stdata;
			if (!GetTagSTDATA(component, out stdata))
			{
				return picture;
			}

			var drawer = DrawThrowDll;
			// The fixed 620×350 bitmap is a drawing surface. FindStructSize measures the
			// structure, CreateStructPicture draws it and may adjust the size, and the final
			// bitmap copies only that area.
			var stdBmp = new Bitmap(620, 350);
			var stdBmpGfx = Graphics.FromImage(stdBmp);

			int width;
			int height;

			drawer.FindStructSize(stdBmpGfx, stdata, out width, out height);

			if (width > 0 && height > 0)
			{
				drawer.CreateStructPicture(stdBmpGfx, stdata, ref width, ref height);
			}

			if (width > 0 && height > 0)
			{
				var bmp = new Bitmap(width, height, stdBmpGfx);
				var bmpGfx = Graphics.FromImage(bmp);
				bmpGfx.DrawImage(stdBmp, 0, 0);
				picture.Bitmap = bmp;

				picture.IsSucceded = true;
			}
			// Reached only after the structure data was found, and resets the fields GetTagSTDATA
			// set.
			_pio.input_spec_loc = 0;
			_pio.stdata = null;
			_pio.libms = null;
			return picture;
		}

		public NISTAdvancedInfo GetAdvancedInfo(Welnovel.A4MSD.SearchResult.Common.NISTComponent component)
		{
			var info = new NISTAdvancedInfo();
			_pio.libms = new MASS_SPECTRUM
				{
					mass = new uint[800],
					abund = new uint[800]
				};
			// Output buffers sized for up to 4500 synonym characters, 2048 contributor characters
			// and 10 replicate locations.
			_pio.aux_data = new AUX_DATA
				{
					synonyms = "",
					contributor = "",
					synonyms_len = 4500,
					contributor_len = 2048,
					rep_locs = new int[10],
					num_rep_locs = 10
				};
			_pio.stdata = new STDATA(1);
			_pio.string_in = null;

			_pio.input_spec_loc = component.ID;

			if (!Search(MSSEARCH_TYPE.NISTMS_DISPLAY_LIBRARY_SPEC))
			{
				return info;
			}
			var auxData = _pio.aux_data;
			info.Formula = auxData.formula;
			info.Contributor = auxData.contributor;
			info.MolecularMass = auxData.mw;
			info.CasNo = auxData.casno;
			info.NistNo = auxData.specno;
			info.IDNo = auxData.ident;
			info.LargestPeaks = GetLargestPeaks(_pio.libms, 10);

			var str = auxData.synonyms;

			if (string.IsNullOrEmpty(str))
			{
				info.Synonyms = new string[0];
			}
			else
			{
				// Synonyms arrive '\0'-separated. Entries starting with "$:" and two digits are
				// tagged data stored in TagInfo under that code, minus the four-character prefix,
				// e.g. "$:05abc" gives TagInfo[5] = "abc". Codes 28 and 18 are dropped, and all
				// other entries become synonyms.
				var strs = str.Split(new[]
					{
						'\0'
					});
				var rez = new List<string>();
				foreach (var item in strs)
				{
					if (string.IsNullOrEmpty(item))
					{
						continue;
					}

					var m = Regex.Match(item, @"^\$:(?<code>\d\d)");
					if (m.Success)
					{
						var code = int.Parse(m.Groups[1].Value);
						if (code == 28 || code == 18)
						{
							continue;
						}
						info.TagInfo[code] = item.Substring(4);
					}
					else
					{
						rez.Add(item);
					}
				}
				info.Synonyms = rez.ToArray();
			}
			info.OtherLibs = auxData.other_dbs;
			TagSTDATA stdata;
			// If the lookup fails, GetRIInfo receives a fresh TagSTDATA.
			GetTagSTDATA(component, out stdata);
			info.RiInfo = GetRIInfo(stdata, info.CasNo, info.NistNo);
			return info;
		}

		/// <summary>
		/// Picks the count most abundant peaks by repeated linear scans, skipping indices already
		/// taken. The count is limited by num_peaks and both array lengths. On ties the earlier
		/// index wins because the comparison is strict, e.g. abundances 5, 9, 9, 2 with count 2
		/// pick index 1 and then index 2.
		/// </summary>
		public static List<PointD> GetLargestPeaks(MASS_SPECTRUM ms, int count)
		{
			var largestPeaks = new List<PointD>();
			if (ms == null)
			{
				return largestPeaks;
			}
			if (ms.mass == null || ms.abund == null)
			{
				return largestPeaks;
			}
			var vcount = (int) Math.Min(ms.num_peaks, count);
			vcount = Math.Min(vcount, Math.Min(ms.mass.Length, ms.abund.Length));
			var usedIndex = new List<int>(vcount);
			while (largestPeaks.Count < vcount)
			{
				int curMaxIndex = -1;
				for (int i = 0; i < ms.num_peaks; i++)
				{
					if (usedIndex.Contains(i))
					{
						continue;
					}
					if (curMaxIndex < 0)
					{
						curMaxIndex = i;
						continue;
					}
					if (ms.abund[i] > ms.abund[curMaxIndex])
					{
						curMaxIndex = i;
					}
				}
				usedIndex.Add(curMaxIndex);
				largestPeaks.Add(new PointD(ms.mass[curMaxIndex], ms.abund[curMaxIndex]));
			}
			return largestPeaks;
		}

		/// <summary>
		/// Swaps in a one-slot hit list for the CAS lookup and writes the outcome to the console.
		/// The finally block restores the previous hit list, so a prepared search keeps working.
		/// </summary>
		public void FindNistIdByCas(string casId)
		{
			var prevHitList = _pio.hit_list;
			try
			{
				_pio.string_in = casId;
				_pio.hit_list = new HIT_LIST()
				{
					spec_locs = new int[1],
					max_spec_locs = 1
				};

				if (Search(MSSEARCH_TYPE.NISTMS_CASNO_TO_SPEC_LOC))
				{
					Console.WriteLine(_pio);
				}
				else
				{
					Console.WriteLine("lastError {0}", LastError);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
			finally
			{
				_pio.hit_list = prevHitList;
			}
		}

		/// <summary>
		/// Returns the 800-slot buffers as filled by the native call, without a peak count. On
		/// failure, the requested location and buffer stay set on _pio.
		/// </summary>
		public NISTFoundSpectr FindLibrarySpectrById(int id)
		{
			var findedSpecrt = new NISTFoundSpectr();
			_pio.input_spec_loc = id;
			var libms = new MASS_SPECTRUM
				{
					mass = new uint[800],
					abund = new uint[800]
				};
			_pio.libms = libms;
			if (!Search(MSSEARCH_TYPE.NISTMS_DISPLAY_LIBRARY_SPEC))
			{
				return findedSpecrt;
			}
			findedSpecrt.mass = libms.mass;
			findedSpecrt.abund = libms.abund;
			findedSpecrt.IsSucceded = true;
			_pio.input_spec_loc = 0;
			_pio.libms = null;
			return findedSpecrt;
		}

		public string GetLibraryByNum(int libNum)
		{
			// Any index outside the library list gives "unknown".
			if (libNum < 0 || libNum >= LibrarySettings.Libraries.Count)
			{
				return "unknown";
			}
			return LibrarySettings.Libraries[libNum].Name;
		}

		/// <summary>
		/// Returns the raw error code of the installed-version query, then clear() resets _pio.
		/// </summary>
		private int InitVersion(string version)
		{
			_pio.string_in = version;
			_pio.nistms_search(MSSEARCH_TYPE.NISTMS_INSTALLED_VERSION);
			var res = _pio.error_code;
			_pio.clear();
			return res;
		}

		public bool IsInit { get; private set; }

		public bool FindLibraries()
		{
			var libraries = new List<NISTLibrary>();
			var path = LibrarySettings.Path;
			try
			{
				if (Directory.Exists(path))
				{
					// Each subdirectory is tested with GetLibraryType, and -1 skips it. A missing
					// Path still passes an empty list to CombineData, and the result depends on
					// whether any library remains afterwards.
					foreach (var dir in Directory.EnumerateDirectories(path))
					{
						var v = dir;
						var numbytes = v.Length;
						var type = SEARCH_IO.GetLibraryType(ref v, numbytes);
						if (type == -1)
						{
							continue;
						}
						libraries.Add(new NISTLibrary(v, (NISTLibraryType)type));
					}
				}
				LibrarySettings.CombineData(libraries);
				return LibrarySettings.Libraries.Any();
			}
			catch (Exception e)
			{
				StaticLog.Log(e, false);
			}
			return false;
		}

		/// <summary>
		/// Initializes all known libraries, checked or not, then activates only the checked ones.
		/// It fails early when none is checked, and its result reflects the initialize call only.
		/// </summary>
		private bool SetupLibraries()
		{
			var libs = new List<sbyte>();
			var libPaths = new StringBuilder();
			var allLibrs = LibrarySettings.Libraries;
			if (allLibrs.Any(a => a.IsChecked) == false)
			{
				return false;
			}
			foreach (var item in allLibrs)
			{
				libPaths.Append(item.Path);
				libPaths.Append("\r");
				libs.Add((sbyte) item.Type);
			}

			// The type list is terminated by a 0 entry.
			libs.Add(0);
			_pio.num_libs = (uint) allLibrs.Count;
			_pio.lib_types = libs.ToArray();
			// Drops the trailing separator, e.g. "A\rB\r" becomes "A\rB".
			_pio.lib_paths = libPaths.Length > 1 ? libPaths.ToString(0, libPaths.Length - 1) : string.Empty;
			// { inacive all
			_pio.active_libs = new sbyte[1];
			// }
			_pio.work_dir_path = Path.GetTempPath();

			Search(MSSEARCH_TYPE.NISTMS_INITIALIZE_ALL);
			// { active!
			var actLibs = new sbyte[16];
			// Active libraries are listed by 1-based position in a zero-padded 16-slot array, e.g.
			// with A unchecked and B and C checked, the list is {2, 3, 0, …}.
			var j = 0;
			sbyte i = 1;
			foreach (var item in allLibrs)
			{
				if (item.IsChecked)
				{
					actLibs[j++] = i;
				}
				i++;
			}
			_pio.active_libs = actLibs;
			// }

			return LastError == NISTError.None;
		}

		public bool InitEx()
		{
			try
			{
				InitVersion("2.1.3");
				// The return value of InitVersion is not checked. If anything throws before
				// FindLibraries returns, IsInit keeps its previous value.
				IsInit = FindLibraries();
			}
			catch (Exception e)
			{
				// wait for catch dlls missed exceptions
				StaticLog.Log(e, false);
			}
			return IsInit;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			// The handler is copied first so an unsubscription between the check and the call
			// cannot make it null.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Converts a name into the library's name key. On a failed lookup, string_in and name_info
		/// stay set on _pio; an exception also sets LastError to UNKNOWN.
		/// </summary>
		public string GetSearchName(string name)
		{
			try
			{
				_pio.string_in = name;
				_pio.name_info = new INC_NAME_INFO();
				if (!Search(MSSEARCH_TYPE.NISTMS_NAME_TO_NAME_INFO))
				{
					return string.Empty;
				}

				var res = _pio.name_info.name_key;
				_pio.name_info = null;
				_pio.string_in = null;
				return res;
			}
			catch (Exception e)
			{
				StaticLog.Log(e, false);
				LastError = NISTError.UNKNOWN;
			}
			return string.Empty;
		}

		public void CloseRI()
		{
			try
			{
				if (_riOpened)
				{
					// The flag is cleared before the native close, so the closed state holds even
					// if the close throws. Resetting _riTryOpened lets the next OpenRI try again.
					_riOpened = false;
					RI.RI_CloseDB(); // dll throw
				}
			}
			catch (Exception)
			{
				_riOpened = false;
			}
			_riTryOpened = false;
		}

		public void OpenRI()
		{
			try
			{
				if (_riTryOpened || _riOpened)
				{
					return;
				}
				_riTryOpened = true;
				NISTLibrary lib = null;
				// Prefers the first MAIN_LIB library and falls back to one named nist_ri, ignoring
				// case. With neither present, _riTryOpened stays true and no further attempt is
				// made.
				lib = LibrarySettings.Libraries.FirstOrDefault(a => a.Type == NISTLibraryType.MAIN_LIB) ??
				      LibrarySettings.Libraries.FirstOrDefault(a => a.Name.Equals("nist_ri", StringComparison.InvariantCultureIgnoreCase));
				if (lib == null)
				{
					return;
				}
				// Opening counts as successful only when RI_OpenDB returns 0.
				_riOpened = RI.RI_OpenDB(lib.Path, 0) == 0; // dll throw
			}
			catch (Exception e)
			{
				StaticLog.Log(e, false);
			}
		}

		/// <summary>
		/// Returns null when RI is disabled, the database is not open or the lookup fails.
		/// Otherwise it returns the estimate, if any, plus each stored record copied field by
		/// field.
		/// </summary>
		public RIInfo GetRIInfo(TagSTDATA tagStdata, int casNo, int nistNo)
		{
			if (!LibrarySettings.UseRI)
			{
				return null;
			}

			OpenRI();
			if (!_riOpened)
			{
				return null;
			}

			RI.RI_est_data estData = new RI.RI_est_data();
			RI.RIRec[] riRecsArray;
			if (!RI.Get_RI_Info(tagStdata, casNo, nistNo, out riRecsArray, ref estData))
			{
				return null;
			}

			var riInfo = new RIInfo();
			// An estimate value of -1 leaves RetentionIndex unset.
			if (estData.val != -1)
			{
				riInfo.RetentionIndex = new RetentionIndex
					{
						Value = estData.val,
						ClassError = estData.class_err,
						ClassName = estData.class_name
					};
			}

			if (riRecsArray != null)
			{
				foreach (var riRec in riRecsArray)
				{
					var item = new Welnovel.Analytic31.CommonClasses.RIRec();
					item.ActivePhase = riRec.ActivePhase;
					item.CarrierGas = riRec.CarrierGas;
					item.ColumnClass = riRec.ColumnClass;
					item.ColumnDiameter = riRec.ColumnDiameter;
					item.ColumnLength = riRec.ColumnLength;
					item.ColumnType = riRec.ColumnType;
					item.DataType = riRec.DataType;
					item.Description = riRec.Description;
					item.EndTemp = riRec.EndTemp;
					item.FinalHold = riRec.FinalHold;
					item.Formula = riRec.Formula;
					item.HeatRate = riRec.HeatRate;
					item.ID = riRec.ID;
					item.InitialHold = riRec.InitialHold;
					item.Name = riRec.Name;
					item.PhaseThickness = riRec.PhaseThickness;
					item.ProgramType = riRec.ProgramType;
					item.Source = riRec.Source;
					item.StartTemp = riRec.StartTemp;
					item.Substrate = riRec.Substrate;
					item.Value = riRec.Value;
					riInfo.RiRecs.Add(item);
				}
			}
			
			return riInfo;
		}

		/// <summary>
		/// Writes the spectrum to fixed-name .msd and .fil files in Paths.Temp, so each export
		/// overwrites the previous one. It then writes the .fil path into autoimp.msd in the
		/// library folder and starts nistms$.exe with /instrument. It returns NotFound when the
		/// program is missing and UnknownError on any exception.
		/// </summary>
		public ExportResult ExportToMSSearch(string name, string comment, double[] masses, double[] abound)
		{
			try
			{
				var exePath = Path.Combine(LibrarySettings.Path, "nistms$.exe");
				if (!File.Exists(exePath))
				{
					return ExportResult.NotFound;
				}

				var tempDir = Paths.Temp;

				var fileName = String.Format("{0}.{1}", "rennodex", "msd");

				var filFileName = String.Format("{0}.{1}", "rennodex", "fil");

				if (!Directory.Exists(tempDir))
				{
					Directory.CreateDirectory(tempDir);
				}

				var fullPath = Path.Combine(tempDir, fileName);
				var fullFilPath = Path.Combine(tempDir, filFileName);

				File.Create(fullPath).Close();
				File.Create(fullFilPath).Close();

				FillMSDFile(fullPath, name, comment, masses, abound);
				FillFilFile(fullFilPath, fullPath);

				var autoimp = String.Format(@"{0}\{1}", LibrarySettings.Path, "autoimp.msd");

				if(!File.Exists(autoimp))
				{
					File.Create(autoimp).Close();
				}

				File.WriteAllText(autoimp, fullFilPath);

				Process.Start(new ProcessStartInfo(exePath, "/instrument"));

				return ExportResult.Ok;

			}
			catch (Exception e)
			{
				StaticLog.Log(e, false);
			}
			return ExportResult.UnknownError;
		}

		private static void FillMSDFile(string fullPath, string name, string comment, double[] masses, double[] abound)
		{
			var y = abound;
			var x = masses;

			// Null or mismatched arrays write nothing, leaving the empty file created by the
			// caller.
			if (x == null || y == null || x.Length != y.Length)
			{
				return;
			}

			var lines = new string[x.Length + 3];

			comment = comment ?? "";

			// The name and comment are transliterated, and non-breaking spaces in the comment
			// become plain spaces.
			lines[0] = String.Format("{0}: {1}", "NAME",
			                         Welnovel.Analytic31.CommonClasses.Transliteration.Front(name));

			lines[1] = String.Format("{0}: {1}", "COMMENT",
			                         Welnovel.Analytic31.CommonClasses.Transliteration.Front(comment).Replace(
				                         Welnovel.Analytic31.CommonClasses.Utils.NBSP, ' '));
			lines[2] = String.Format("{0}: {1}", "Num Peaks", x.Length);

			for (int j = 0; j < x.Length; j++)
			{
				// The invariant culture keeps '.' as the decimal separator, e.g. mass 43.5 and
				// abundance 999 give "43.5 999".
				lines[j + 3] =
					String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", x[j], y[j]);
			}

			File.WriteAllLines(fullPath, lines);
		}

		private static void FillFilFile(string fullFilPath, string fullMSDPath)
		{
			// The null entry is written as an empty second line.
			var lines = new string[] {fullMSDPath, null};
			File.WriteAllLines(fullFilPath, lines);
		}
	}

	/// <summary>
	/// Observable entry for one library folder; each setter raises PropertyChanged even when the
	/// value is unchanged.
	/// </summary>
	public class NISTLibrary : BasePropertyChanged
	{
		private NISTLibraryType _type;
		private string _path;
		private string _name;
		private int _spectrsCount;
		private bool _isChecked;

		public NISTLibrary()
		{
		}

		public NISTLibrary(string path, NISTLibraryType type)
		{
			// Name is the last path segment, and SpectrsCount is read from the library through
			// SEARCH_IO.GetNumberOfEntries.
			Path = path;
			Name = System.IO.Path.GetFileName(path);
			SpectrsCount = SEARCH_IO.GetNumberOfEntries(path);
			Type = type;
		}

		public NISTLibraryType Type
		{
			get { return _type; }
			set
			{
				_type = value;
				OnPropertyChanged("Type");
			}
		}

		public string Path
		{
			get { return _path; }
			set
			{
				_path = value;
				OnPropertyChanged("Path");
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
		}

		public int SpectrsCount
		{
			get { return _spectrsCount; }
			set
			{
				_spectrsCount = value;
				OnPropertyChanged("SpectrsCount");
			}
		}

        public bool IsChecked
		{
			get { return _isChecked; }
			set
			{
				_isChecked = value;
				OnPropertyChanged("IsChecked");
			}
		}
	}
}
