namespace Welnovel.Analytic31.FileDataWriter
{
    using System;

    using Welnovel.A4MSD.SearchResult;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Chromatogram.Model;

    /// <summary>	Dummy msd writer. </summary>
    internal class DummyMsdWriter : IMsdWriter
    {
        /// <summary>	Gets a value indicating whether have msd data. </summary>
        /// <value>	true if have msd data, false if not. </value>
        public bool HaveMSData
        {
            // False, so ChromatogramWriter always passes a scan count of 0.
            get { return false; }
        }

        /// <summary>	Initializes the data. </summary>
        /// <param name="msdInfo">    	Information describing the msd. </param>
        /// <param name="chromatogram">	The chromatogram. </param>
        /// <param name="fileName">   	Filename of the file. </param>
        public void InitData(MSDInfo msdInfo, Chromatogram chromatogram, string fileName)
        {
        }

        /// <summary>	Starts a record. </summary>
        public void StartRecord()
        {
        }

        /// <summary>	Sets new count. </summary>
        /// <param name="newCount">	Number of new. </param>
        public void SetNewCount(int newCount)
        {
        }

        /// <summary>	Event queue for all listeners interested in Loaded events. </summary>
        public event Action Loaded;

        /// <summary>	Finish process. </summary>
        public void FinishProcess()
        {
        }

        /// <summary>	Gets the MSd search result. </summary>
        /// <value>	The MSd search result. </value>
        public MSDSearchResult MSDSearchResult
        {
            get { return null; }
        }

        /// <summary>	Sets MSd search result. </summary>
        /// <param name="msdSearchResult">	The MSd search result. </param>
        public void SetMSDSearchResult(MSDSearchResult msdSearchResult)
        {
        }

        /// <summary>	Resets the MSD channel builder. </summary>
        public void ResetMSDChannelBuilder()
        {
        }

        /// <summary>	Sets the record chromatogram. </summary>
        public void SetRecordChromatogram(Chromatogram chromatogram)
        {
           
        }

        public object GetMSDData()
        {
            // Null, so plugin data then has no MSD data.
            return null;
        }
    }
}
