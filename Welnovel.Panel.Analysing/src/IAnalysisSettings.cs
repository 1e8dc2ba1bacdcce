/*
 * Declares read-only analysis settings: frequency correction flags, passport filling, analytic,
 * connection and file names.
 */
namespace Welnovel.Panel.Analysing
{
	public interface IAnalysisSettings
	{
		bool CorrectFrequency { get; }
		bool CorrectFrequencyForIntegrables { get; }
		bool IsPassportFillingActive { get; }
		string Analytic { get; }
		string ConnectionName { get; }
		string FileName { get; }
	}
}
