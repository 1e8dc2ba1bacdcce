/*
 * Callbacks for building a report view: set up a layout, create graphs and tables by layout index,
 * update them with an append flag, and report the generated file.
 */
namespace Welnovel.Msd.Communication.Web
{
    public interface IEvent
    {
        void InitLayout(uint col, params uint[] indexes);

        void InitGraph(uint layoutIndex, string labelX, string labelY, string header);

        void UpdateGraph(uint layoutIndex, bool append, params GraphSeq[] seqs);

        void InitTable(uint layoutIndex, params string[] headers);

        void UpdateTable(uint layoutIndex, bool append, params TableCell[] cells);

        void ReportGenerated(string path, string serial, string timestamp);
    }
}
